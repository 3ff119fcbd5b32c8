/*
 * A hold attack that, for the local owner, places a target circle in front of the camera every
 * frame. OnHoldAttack sends RPC_SkillExtension at the circle and then kills the item on all
 * clients. Other clients do no aiming and do not show the circle. The lifetime timeout is off, so
 * the attack or another kill path ends the item.
 */
using UnityEngine;

namespace Ixvirex
{
    /// <summary>
    /// 落雨攻擊
    /// </summary>
    public class SkillItem_ArrowRain : SkillItem_HoldAttack
    {
        [SerializeField] private Transform m_MarkCircle;
        [SerializeField] private string m_RainEffectName = string.Empty;

        public override void SetData(int _userID, int _skItemID, string _skillID, float _lifeTime, Skillbase _linkSkill, int _weaponIndex, bool _isServerObject)
        {
            base.SetData(_userID, _skItemID, _skillID, _lifeTime, _linkSkill, _weaponIndex, _isServerObject);

            if (m_MarkCircle != null)
            {
                m_MarkCircle.gameObject.SetActive(mController == emControlMaster.MePlayer);
            }

            // Turned off after base.SetData; the item lasts until it attacks or is killed.
            mCheckLifeTime = false;
        }

        public override void Despawn()
        {
            base.Despawn();

            if (m_MarkCircle != null)
            {
                // Zero scale hides the circle until UpdateRainPoint sizes it again on the next
                // use.
                m_MarkCircle.localScale = Vector3.zero;
            }
        }

        protected override void Update()
        {
            base.Update();
            UpdateRainPoint();
        }

        protected void UpdateRainPoint()
        {
            if (mController != emControlMaster.MePlayer)
            {
                return;
            }

            Transform camTrans = CameraControlManager.Instance.CachedTrans;

            Vector3 camDir = camTrans.forward;
            // A pitch above horizontal is flattened so the aim ray never goes upward.
            camDir.y = Mathf.Min(0f, camDir.y);

            Ray r = new Ray(camTrans.position, camDir);
            Vector3 pos = Vector3.zero;

            float dot = Vector3.Dot(Vector3.up, camTrans.forward);
            // Euler x runs from 0 to 360. Looking up 30° gives x = 330 and adds 6; looking down
            // 30° gives x = 30 and subtracts 6. The range therefore grows when the camera looks up
            // and shrinks when it looks down.
            float addDis = (dot > 0f ? 360f - camTrans.rotation.eulerAngles.x : -Mathf.Abs(camTrans.rotation.eulerAngles.x)) * 0.2f;
            addDis = RawData.偵測半徑 + addDis;

            LayerMask hittedLayer = LayerManager.DefaultLayer;
            RaycastHit hit;
            // Stops at the first default-layer surface within range, or at the end of the ray. The
            // point is then dropped onto the ground below, or moved to the owner's height if there
            // is no ground, and lifted 0.05 above the surface.
            if (Physics.Raycast(r, out hit, addDis, hittedLayer))
            {
                pos = hit.point + Vector3.up * 0.05f;
            }
            else
            {
                pos = r.GetPoint(addDis);
            }

            float lastY = CharacterStatus.Instance.GetPlayerObj(UserID).transform.position.y;
            if (Physics.Raycast(pos, Vector3.down, out hit, float.MaxValue, hittedLayer))
            {
                pos = hit.point + Vector3.up * 0.05f;
            }
            else
            {
                pos = new Vector3(pos.x, lastY, pos.z);
            }

            if (m_MarkCircle != null)
            {
                m_MarkCircle.transform.position = pos;
                m_MarkCircle.transform.rotation = Quaternion.identity;
                // Scaled to the diameter, 影響半徑 times 2.
                float scale = RawData.影響半徑 * 2f;
                m_MarkCircle.transform.localScale = new Vector3(scale, scale, scale);
            }
        }

        /// <summary>
        /// Only the local owner triggers the attack, and only when there is a circle to aim with.
        /// </summary>
        protected override void OnHoldAttack()
        {
            if (mController == emControlMaster.MePlayer)
            {
                if (m_MarkCircle == null)
                {
                    return;
                }

                OnAttack(m_MarkCircle.transform.position);
            }
        }

        public void OnAttack(Vector3 _pos)
        {
            // Every client runs the rain effect at the circle position. The item is then hidden
            // locally and killed on all clients.
            GameNetwork.RPC("RPC_SkillExtension", GSRPCMode.All, UserID, _pos, Quaternion.identity, m_RainEffectName, WeaponIndex, SkillID, RawData.技能群組, SkillItemRID);

            m_MarkCircle.gameObject.SetActive(false);
            GameNetwork.RPC("RPC_KillSkillItem", GSRPCMode.All, SkillItemRID);
        }
    }
}

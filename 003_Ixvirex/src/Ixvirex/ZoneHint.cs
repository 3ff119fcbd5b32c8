/*
 * Shows a crouch or lean hint effect while the local player stands in this trigger facing it.
 * OnTriggerStay checks the facing angle and that the collider belongs to the local player. It then
 * creates a field unit once, places it on the hint, hooks the recycle and hide callbacks and
 * spreads the crouch markers through CrouchHintAdjust. After that it calls Show on every step. The
 * field unit later calls OnHideRule to decide when to hide and OnRecycle to hand itself back.
 * OnRecycle clears the reference, so the next stay creates a fresh unit.
 */
using UnityEngine;

namespace Ixvirex
{
    [RequireComponent(typeof(BoxCollider))]
    public class ZoneHint : MonoBehaviour
    {
        public enum HintType
        {
            Crouch = 0,
            AgainstL = 1,
            AgainstR = 2,
        }

        public const string ZONE_TAG = "Hint";

        [SerializeField]
        HintType mType = HintType.Crouch;

        [SerializeField]
        bool mIgnoreAngle = false;

        FieldUnit mFieldUnit = null;

        [SerializeField]
        float mWidth = 1f;

        void Start()
        {
            gameObject.tag = ZONE_TAG;
            gameObject.layer = LayerManager.ZoneLayerValue;
            gameObject.GetComponent<BoxCollider>().isTrigger = true;
        }

        void OnTriggerStay(Collider other)
        {
            // The angle test runs before the player lookup, so colliders that are not facing the
            // hint leave early.
            if (!CharacterStatus.IsExists || !CheckVisible(other.transform, this.transform.position))
            {
                return;
            }

            CharacterStatus.PlayerStatus playerStatus = null;
            if (!CharacterStatus.Instance.Table.TryGetValue(CharacterStatus.Instance.MinePlayerID, out playerStatus) || playerStatus == null)
            {
                return;
            }

            if (other.gameObject != playerStatus.Owner)
            {
                return;
            }

            if (null == FieldManager.Instance)
            {
                return;
            }

            // Created only once per field unit lifetime, because OnRecycle resets mFieldUnit to
            // null.
            if (null == mFieldUnit)
            {
                mFieldUnit = FieldManager.Instance.CreateFieldUnit(GetFieldUnitName());
                if (mFieldUnit != null)
                {
                    mFieldUnit.transform.position = this.transform.position;
                    mFieldUnit.transform.rotation = this.transform.rotation;

                    mFieldUnit.RecycleTimingFunc = OnRecycle;
                    mFieldUnit.HideTimingFunc = OnHideRule;

                    CrouchHintAdjust adjust = mFieldUnit.gameObject.GetComponent<CrouchHintAdjust>();
                    if(null != adjust)
                    {
                        adjust.Adjust(mWidth);
                    }

                }
            }

            if (null != mFieldUnit)
            {
                // Called on every physics step while the player stays inside the trigger.
                mFieldUnit.Show();
            }
        }

        string GetFieldUnitName()
        {
            // Every declared HintType has a case, so the empty name is left only for values
            // outside the enum.
            string unitName = string.Empty;
            switch (mType)
            {
                case HintType.AgainstL:
                    unitName = "EF_UI_HidePoint02";
                    break;
                case HintType.AgainstR:
                    unitName = "EF_UI_HidePoint03";
                    break;
                case HintType.Crouch:
                    unitName = "EF_UI_HidePoint01";
                    break;
            }
            return unitName;
        }

        void OnRecycle()
        {
            if (null != FieldManager.Instance)
            {
                FieldManager.Instance.RecycleFieldUnit(mFieldUnit);
            }
            mFieldUnit = null;
        }

        bool OnHideRule()
        {
            if(CharacterStatus.Instance == null)
            {
                return false;
            }

            // Hides when the local player is not standing and is within 5 units; for example,
            // crouching 3 units away hides the hint.
            return CharacterStatus.Instance.GetLocalPlayerRolePose() != Role.RolePose.Stand
                 && Vector3.Distance(this.transform.position, CharacterStatus.Instance.Table[CharacterStatus.Instance.MinePlayerID].Owner.transform.position) < 5.0f;
        }

        bool CheckVisible(Transform _center, Vector3 _unit)
        {
            if (null == _center)
            {
                return false;
            }

            if (mIgnoreAngle)
            {
                return true;
            }

            // Compares the collider's forward direction with the direction to the hint on the XZ
            // plane. Up to 22.5 degrees counts as facing, so a hint 45 degrees to the side fails.
            Vector3 subject = _unit - _center.position;
            float angle = Vector2.Angle(new Vector2(_center.forward.x, _center.forward.z).normalized, new Vector2(subject.x, subject.z).normalized);
            return angle <= 22.5f;
        }
    }
}

/*
 * Places a crouch wall and sets up the cover zones around it. SetData runs base setup and applies
 * the configured texture to every listed renderer. It sends the small-explosion RPC and
 * initialises the zone components once per object. It shakes the camera when the local player is
 * close, then calls CheckZoneAvailable. CheckZoneAvailable re-enables each AgainstZone and
 * switches off any zone whose standing space overlaps a solid obstacle that is not part of this
 * wall. Despawn spawns the break effect before handing off to the base.
 */
namespace Ixvirex
{
    using System.Collections.Generic;
    using System.Linq;

    using UnityEngine;

    public class SkillItem_CrouchWall : SkillItemBase
    {
        #region Public Fields
        [SerializeField]
        private string m_BreakEffect;
        [SerializeField]
        private string[] m_SmallExplosionEffect;

        [SerializeField]
        private List<Renderer> m_ChangeMat;
        private List<Material> mOriMaterials;
        private List<AgainstZone> mZoneList;

        private CrouchZone mCrouchZone;
        #endregion Public Fields

        private bool mIsOutlineSet = true;
        #region Public Methods

        public override void SetData(int _userID, int _skItemID, string _skillID, float _lifeTime, Skillbase _linkSkill, int _weaponIndex, bool _isServerObject)
        {
            base.SetData(_userID, _skItemID, _skillID, _lifeTime, _linkSkill, _weaponIndex, _isServerObject);
            if (WorldManager.Setting.CrouchWallStyle != null)
            {
                foreach(var render in m_ChangeMat)
                {
                    render.material.SetTexture("_MainTex", WorldManager.Setting.CrouchWallStyle);
                }
            }
            if (mIsOutlineSet == false)
            {
                mOriMaterials = new List<Material>();
                foreach(var render in m_ChangeMat)
                {
                    mOriMaterials.Add(render.materials[0]);
                }
                for(int i = 0; i < m_ChangeMat.Count; i++)
                {
                    Renderer render = m_ChangeMat[i];
                    List<Material> list = new List<Material>();
                    list.Add(mOriMaterials[i]);
                    Material newMat = new Material(mOriMaterials[i]);
                    newMat.shader = Shader.Find("Ixvirex/Tank/Outline");
                    newMat.SetColor("_OutlineColor", new Color(0.63f, 0, 0));
                    newMat.SetFloat("_Outline", 0.03f);
                    list.Add(newMat);
                    render.materials = list.ToArray();
                }
                mIsOutlineSet = true;
            }
            // Clamps the level to the last index of m_SmallExplosionEffect. For example, with 3
            // effects and RawData.等級 = 5, the index is Min(2, 5) = 2. An empty array gives -1, so
            // the lookup below would fail.
            int tmplv = Mathf.Min(m_SmallExplosionEffect.Length - 1, RawData.等級);
            

            // Only a controlled instance broadcasts the effect, so uncontrolled copies don't send
            // a duplicate RPC.
            if (mController != emControlMaster.None)
            {
                GameNetwork.RPC("RPC_SkillExtension", GSRPCMode.All, UserID, transform.position, transform.rotation, 
                    m_SmallExplosionEffect[tmplv], WeaponIndex, SkillID, RawData.技能群組, SkillItemRID);
            }
            // The zone list is cached on first use, so each AgainstZone is initialised only once
            // per object even across repeated SetData calls. The true argument also collects
            // inactive children. This matters because CheckZoneAvailable may have disabled zones
            // on a previous use.
            if (mZoneList == null)
            {
                mZoneList = gameObject.GetComponentsInChildren<AgainstZone>(true).ToList();
                foreach(var zone in mZoneList)
                {
                    zone.Init();
                }           
            }
            if(mCrouchZone == null)
            {
                // Without the include-inactive flag, only an active CrouchZone is found. A null
                // result would make the Init call throw.
                mCrouchZone = gameObject.GetComponentInChildren<CrouchZone>();
                mCrouchZone.Init();
            }

            // Shakes the camera only when the local player's owner is within 2 units of the wall.
            if(Vector3.Distance(CharacterStatus.Instance.Table[CharacterStatus.Instance.MinePlayerID].
                Owner.transform.position, transform.position) < 2)
            {
                CameraControlManager.Instance.ShakeCamera(0.4f, 0.05f, 1.2f, 1.2f);
            }
            // Runs last so the overlap tests use the wall's final position for this spawn.
            CheckZoneAvailable();
        }

        public override void Despawn()
        {
            SpawnManager.Instance.SpawnUnit("effect/hit_effect", m_BreakEffect, transform.position, transform.rotation);
            base.Despawn();
        }
        #endregion Public Methods
        private void CheckZoneAvailable()
        {
            // Each zone is switched on first, so a zone blocked on a previous placement gets a
            // fresh test.
            for (int i = 0; i < mZoneList.Count; i++)
            {
                mZoneList[i].gameObject.SetActive(true);
                // Tests a 0.425-radius sphere raised 0.9 above the zone origin against the
                // obstacle layer.
                Collider[] cols = Physics.OverlapSphere(mZoneList[i].transform.position + new Vector3(0, 0.9f, 0), 0.425f, LayerManager.ObstacleLayer);
                foreach(var col in cols)
                {
                    // Triggers, inactive objects and colliders whose direct parent is this wall
                    // are ignored. The wall's own pieces therefore don't block its zones. One
                    // qualifying hit is enough to disable the zone.
                    if(col.isTrigger == false && col.gameObject.activeInHierarchy == true && col.transform.parent != transform)
                    {
                        mZoneList[i].gameObject.SetActive(false);
                    }
                }
            }
        }
    }
}

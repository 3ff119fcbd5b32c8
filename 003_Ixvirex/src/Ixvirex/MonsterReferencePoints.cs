/*
 * Holds the named anchor transforms of a monster model (body, shoot, look, hands, title and bone
 * root) and manages its weapon and ragdoll. LoadWeapon instantiates a weapon from the
 * "monster/monster_weapon" bundle and mounts it on a hand, SetRagdoll links a MonsterRagdoll, and
 * ApplyRagdoll hands the current pose over to the ragdoll on death. Weapon and ragdoll can be set
 * in either order, because LoadWeapon and SetRagdoll each link the other if it is already present.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Ixvirex
{
    public class MonsterReferencePoints : MonoBehaviour
    {
        #region Serialize Field

        [SerializeField]
        Transform m_BodyPoint;
        [SerializeField]
        Transform m_ShootPoint;
        [SerializeField]
        Transform m_LookPoint;

        [SerializeField]
        Transform m_RightHand;
        [SerializeField]
        Transform m_LeftHand;

        /// <summary>
        /// These live bones' names must match the ragdoll's BoneMappingKeys for ApplyRagdoll to
        /// copy their poses.
        /// </summary>
        [SerializeField]
        public List<Transform> BoneList = new List<Transform>();

        [SerializeField]
        Transform m_BoneRoot;

        [SerializeField]
        Transform m_TitlePoint;

        #endregion

        Transform mRagdollRoot;

        WeaponOperator mWeapon;

        #region Properties

        public Transform BoneRoot
        {
            get { return m_BoneRoot; }
        }
        public Transform BodyPoint
        {
            get
            {
                return m_BodyPoint;
            }
        }
        public Transform ShootPoint
        {
            get
            {
                return m_ShootPoint;
            }
        }
        public Transform LookPoint
        {
            get
            {
                return m_LookPoint;
            }
        }
        public Transform RightHand
        {
            get
            {
                return m_RightHand;
            }
        }
        public Transform LeftHand
        {
            get
            {
                return m_LeftHand;
            }
        }
        public Transform TitlePoint
        {
            get { return m_TitlePoint; }
        }

        public MonsterRagdoll Ragdoll
        {
            get;
            private set;
        }

        #endregion

        /// <summary>
        /// The serialized shoot point is replaced by the weapon's shoot point for the chosen hand.
        /// mWeapon is overwritten even when loading fails, which leaves it null.
        /// </summary>
        public void LoadWeapon(string _modelID, bool _isRightHand = true)
        {
            ResourceMap<WeaponOperator> resMap = new ResourceMap<WeaponOperator>(GetObjFromBundle);
            WeaponOperator weapon = resMap.LoadRes(_modelID);
            if (weapon != null)
            {
                m_ShootPoint = _isRightHand ? weapon.RightHandShootPt : weapon.LeftHandShootPt;
                weapon.transform.parent = _isRightHand ? m_RightHand : m_LeftHand;
                weapon.transform.localPosition = Vector3.zero;
                // Resetting the local transform places the weapon exactly at the hand's origin,
                // with the hand's orientation and unit scale.
                weapon.transform.localRotation = Quaternion.identity;
                weapon.transform.localScale = Vector3.one;
                weapon.Clear();
                weapon.OpenLoD(true);

                if (Ragdoll != null)
                {
                    Ragdoll.SetWeapon(weapon);
                }
            }

            mWeapon = weapon;
        }

        public void SetRagdoll(Transform _root, MonsterRagdoll _ragdoll)
        {
            mRagdollRoot = _root;
            Ragdoll = _ragdoll;
            // Closing at once keeps the ragdoll hidden and kinematic until ApplyRagdoll.
            Ragdoll.Close();

            if (mWeapon != null)
            {
                Ragdoll.SetWeapon(mWeapon);
            }
        }

        public void ApplyRagdoll(Vector3 _hitPt, float _force)
        {
            if (Ragdoll == null) { return; }

            // Each live bone's world pose and layer is copied to the ragdoll before forces are
            // applied, so the ragdoll starts from where the model was when it was hit.
            for (int i = 0; i < BoneList.Count; i++)
            {
                Transform bone = BoneList[i];
                Ragdoll.SyncBone(bone.name, bone.position, bone.rotation, bone.gameObject.layer);
            }

            Ragdoll.AddForce(_hitPt, _force);

            if (mWeapon != null)
            {
                mWeapon.Clear();
                // Clear runs before SetRagDoll here, the reverse of the order in
                // MonsterRagdoll.Close.
                mWeapon.SetRagDoll();

                if (mWeapon.RightHandRagdoll != null)
                {
                    // The weapon's ragdoll hand parts are reparented under the ragdoll root, so
                    // they move with the ragdoll.
                    mWeapon.RightHandRagdoll.parent = mRagdollRoot;
                }

                if (mWeapon.LeftHandRagdoll != null)
                {
                    mWeapon.LeftHandRagdoll.parent = mRagdollRoot;
                }
            }
        }

        /// <summary>
        /// Loader used by ResourceMap; it logs an error and returns null when the bundle is not
        /// loaded.
        /// </summary>
        WeaponOperator GetObjFromBundle(string _name)
        {
            AssetBundle bundle;
            if (AssetMan.TryGetAsset("monster/monster_weapon", out bundle))
            {
                GameObject source = bundle.LoadAsset(_name, typeof(GameObject)) as GameObject;
                GameObject weapon = GameObject.Instantiate(source);
                return weapon.GetComponent<WeaponOperator>();
            }
            DebugHelper.LogErrorFormat("武器載入失敗:{0}", _name);
            return null;
        }
    }
}

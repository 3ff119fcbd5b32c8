/*
 * Attaches a character's right- and left-hand weapon models to hand points, reports their shoot
 * and ammo points, and pulls them back under this object when the character is cleared. SetModel
 * parents each model to its hand and hides its ragdoll copy, then picks the active hand by which
 * weapon has a shoot point. SetUsingHand can later override that choice, and GetUsingShootPoint
 * reads it. SetRagDoll swaps in a loose physics copy at the model's pose, and ClearRagDoll or
 * Clear return that copy kinematic and hidden.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Ixvirex
{
    public class WeaponOperator : MonoBehaviour
    {
        #region Variables
        /// <summary>
        /// A hand can be left unassigned; the property getters below return null for a missing
        /// struct.
        /// </summary>
        [SerializeField]
        WeaponStruct mRightHand;
        [SerializeField]
        WeaponStruct mLeftHand;

        //Weapon effects
        [SerializeField]
        GameObject[] mWeaponEffectList;

        /// <summary>
        /// The renderers DisplayWeapon switches together, also exposed through RendererList.
        /// </summary>
        [SerializeField]
        Renderer[] mRendererList;
        #endregion

        #region Property
        /// <summary>
        /// These getters yield null rather than throwing when the hand's struct is absent, so
        /// callers need to null-check the returned Transform.
        /// </summary>
        public Transform RightHandWeapon { get { return mRightHand != null ? mRightHand.WeaponModel : null; } }
        public Transform RightHandShootPt { get { return mRightHand != null ? mRightHand.ShootPt : null; } }
        public Transform RightHandAmmoPt { get { return mRightHand != null ? mRightHand.AmmoPt : null; } }
        public Transform RightHandRagdoll { get { return mRightHand != null ? mRightHand.RagDoll : null; } }

        public Transform LeftHandWeapon { get { return mLeftHand != null ? mLeftHand.WeaponModel : null; } }
        public Transform LeftHandShootPt { get { return mLeftHand != null ? mLeftHand.ShootPt : null; } }
        public Transform LeftHandAmmoPt { get { return mLeftHand != null ? mLeftHand.AmmoPt : null; } }
        public Transform LeftHandRagdoll { get { return mLeftHand != null ? mLeftHand.RagDoll : null; } }

        public Renderer[] RendererList { get { return mRendererList; } }
        #endregion

        #region Enum
        /// <summary>
        /// Inspector-serialized set of transforms for one hand's weapon: the held model, its shoot
        /// and ammo points, a separate ragdoll copy, and an optional LOD group.
        /// </summary>
        [System.Serializable]
        public class WeaponStruct
        {
            public Transform WeaponModel;
            public Transform ShootPt;
            public Transform RagDoll;
            public Transform AmmoPt;
            public LODGroup LoD;
        }
        #endregion

        // Use this for initialization
        void Awake()
        {
            // Puts the first Rigidbody found on this object or below it onto the ragdoll layer.
            Rigidbody rigidBody = gameObject.GetComponentInChildren<Rigidbody>();
            rigidBody.gameObject.layer = LayerManager.RagdollLayerValue;
        }

        /// <summary>
        /// Passing true hands both weapons back to automatic LOD selection, and false pins them to
        /// LOD 0; a hand with no struct or no LODGroup is skipped.
        /// </summary>
        public void OpenLoD(bool _isOpen)
        {
            if (mRightHand != null && mRightHand.LoD != null)
            {
                mRightHand.LoD.ForceLOD(_isOpen ? -1 : 0); //-1:auto, 0:force open
            }

            if (mLeftHand != null && mLeftHand.LoD != null)
            {
                mLeftHand.LoD.ForceLOD(_isOpen ? -1 : 0);
            }
        }

        public void DisplayWeapon(bool _isDisplay)
        {
            // With no list assigned there is nothing to show or hide.
            if (mRendererList == null) return;

            for (int i = 0; i < mRendererList.Length; i++)
            {
                mRendererList[i].enabled = _isDisplay;
            }
        }

        /// <summary>
        /// Without the player's CharacterOper nothing is attached and the using hand keeps its
        /// previous value.
        /// </summary>
        public void SetModel(CharacterStatus.PlayerStatus _playerStatus)
        {
            if (_playerStatus.CharacterOper == null) { return; }

            SetWepon(_playerStatus.CharacterOper.RightHandPt, mRightHand);
            SetWepon(_playerStatus.CharacterOper.LeftHandPt, mLeftHand);

            //Set current using hand
            if (mRightHand.ShootPt != null)
            {
                // The right hand takes precedence, so when both weapons have a ShootPt the right
                // one is used first.
                currentUsingHand = ShootState.ShootStyle.RightHand;
            }
            else if (mLeftHand.ShootPt != null)
            {
                currentUsingHand = ShootState.ShootStyle.LeftHand;
            }
            else
            {
                DebugHelper.LogError("WeaponStruct error, both hands have no ShootPt!");
            }
        }

        /// <summary>
        /// Holds the enum's default value until SetModel or SetUsingHand writes it; only
        /// GetUsingShootPoint reads it.
        /// </summary>
        ShootState.ShootStyle currentUsingHand;
        public void SetUsingHand(ShootState.ShootStyle _style)
        {
            currentUsingHand = _style;
        }

        //======================================================================================================================
        //Shoot
        //======================================================================================================================
        public ParticleSystem GetAmmoEffect()
        {

            ParticleSystem Effect = null;

            // The left ammo point is only tried when the right one is missing; the result is the
            // first ParticleSystem under that point, or null.
            if (RightHandAmmoPt != null)
            {
                Effect = RightHandAmmoPt.GetComponentInChildren<ParticleSystem>();
            }
            else if (LeftHandAmmoPt != null)
            {
                Effect = LeftHandAmmoPt.GetComponentInChildren<ParticleSystem>();
            }

            return Effect;
        }
        public Transform GetUsingShootPoint()
        {
            // Any style other than RightHand or LeftHand gives null.
            switch (currentUsingHand)
            {
                case ShootState.ShootStyle.RightHand: return RightHandShootPt;
                case ShootState.ShootStyle.LeftHand: return LeftHandShootPt; 
            }
            return null;
        }
        public Transform[] GetAllShootPoints()
        {
            // The result has zero, one or two entries, with the right hand first when both exist.
            List<Transform> allShootPoints = new List<Transform>();

            if (RightHandShootPt != null)
            {
                allShootPoints.Add(RightHandShootPt);
            }

            if (LeftHandShootPt != null)
            {
                allShootPoints.Add(LeftHandShootPt);
            }

            return allShootPoints.ToArray();
        }

        //======================================================================================================================
        //Clear
        //======================================================================================================================
        public void Clear()
        {
            // Models and ragdolls go back under this object before the effects are pulled back;
            // the models are not hidden here.
            RecycleWeapon(mRightHand);
            RecycleWeapon(mLeftHand);
            RecycleWeaponEffect();
        }
        public void ClearRagDoll()
        {
            // Resets only the ragdoll copies; the held models stay where they are.
            RecycleWeaponRagDoll(mRightHand);
            RecycleWeaponRagDoll(mLeftHand);
        }
        public void SetRagDoll()
        {
            // Meant to run while the models are still held, since each ragdoll copies its model's
            // current world pose.
            SetWeaponRagDoll(mRightHand);
            SetWeaponRagDoll(mLeftHand);
        }
        #region -> Set/Recycle weapon to hand -<
        void SetWepon(Transform _hand, WeaponStruct _weapon)
        {
            if (_weapon == null || _weapon.WeaponModel == null) return;

            // Zero local position and rotation snap the model's pivot onto the hand point.
            _weapon.WeaponModel.parent = _hand;
            _weapon.WeaponModel.localPosition = Vector3.zero;
            _weapon.WeaponModel.localRotation = Quaternion.identity;

            // The ragdoll copy stays hidden while the model is held, so only one version shows.
            if (_weapon.RagDoll != null) { _weapon.RagDoll.gameObject.SetActive(false); }
        }

        /// <summary>
        /// 讓武器有像seesaw在地上搖晃的效果，武器還是有像titan-fall1的重力
        /// </summary>
        void SetWeaponRagDoll(WeaponStruct _weapon)
        {
            // Needs both the model and the ragdoll, because the ragdoll takes its starting pose
            // from the model.
            if (_weapon != null && _weapon.WeaponModel != null && _weapon.RagDoll != null)
            {
                Rigidbody rgdBody = _weapon.RagDoll.GetComponent<Rigidbody>();
                // Physics is switched on before the copy is placed and shown.
                if (rgdBody) { rgdBody.isKinematic = false; }
                // A NaN or infinite position is not copied, leaving the ragdoll at its last
                // position instead.
                if (!CharacterStatus.IsNaNOrInfinity(_weapon.WeaponModel.position))
                {
                    _weapon.RagDoll.position = _weapon.WeaponModel.position;
                }
                if (!CharacterStatus.IsNaNOrInfinity(_weapon.WeaponModel.rotation))
                {
                    _weapon.RagDoll.rotation = _weapon.WeaponModel.rotation;
                }
                _weapon.RagDoll.gameObject.SetActive(true);
            }
        }
        void RecycleWeaponRagDoll(WeaponStruct _weapon)
        {
            if (_weapon != null && _weapon.RagDoll != null)
            {
                // Re-parenting under this object makes the copy follow the character again.
                _weapon.RagDoll.parent = transform;
                Rigidbody rgdBody = _weapon.RagDoll.GetComponent<Rigidbody>();
                if (rgdBody)
                {
                    // Kinematic with zeroed velocities, so activating it again does not resume the
                    // old motion.
                    rgdBody.isKinematic = true;
                    rgdBody.velocity = Vector3.zero;
                    rgdBody.angularVelocity = Vector3.zero;
                }
                _weapon.RagDoll.gameObject.SetActive(false);
            }
        }
        void RecycleWeapon(WeaponStruct _weapon)
        {
            if (_weapon != null && _weapon.WeaponModel != null)
            {
                _weapon.WeaponModel.parent = this.transform;

                // Shoot and ammo points go back under the model so they travel with it the next
                // time SetWepon attaches it.
                if (_weapon.ShootPt != null) { _weapon.ShootPt.parent = _weapon.WeaponModel; }
                if (_weapon.AmmoPt != null) { _weapon.AmmoPt.parent = _weapon.WeaponModel; }
            }

            // The ragdoll is reset even when the model is missing.
            RecycleWeaponRagDoll(_weapon);
        }

        void RecycleWeaponEffect()
        {
            if (mWeaponEffectList == null) return;

            for (int i = 0; i < mWeaponEffectList.Length; i++)
            {
                // Effects are only re-parented, not deactivated; null slots are skipped.
                if (mWeaponEffectList[i] != null) { mWeaponEffectList[i].transform.parent = transform; }
            }
        }
        #endregion

        public GameObject GetWeaponEffect(int _effectIndx)
        {
            if (mWeaponEffectList == null)
            {
                DebugHelper.LogWarningFormat("WeaponEffectList不存在, index:{0}", _effectIndx);
                return null;
            }
            else if (mWeaponEffectList.Length == 0 || mWeaponEffectList.Length <= _effectIndx || _effectIndx < 0)
            {
                DebugHelper.LogWarningFormat("WeaponEffect長度不符, list:{0}, index:{1}", mWeaponEffectList.Length, _effectIndx);
                return null;
            }

            return mWeaponEffectList[_effectIndx];
        }
    }
}

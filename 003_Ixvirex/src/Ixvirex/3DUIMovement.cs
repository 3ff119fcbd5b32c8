/*
 * Moves a UI object in local space so it follows the local player's role on screen. Each frame
 * UpdateMovement converts the role's body transform to a viewport point, derives a target local
 * position and Y rotation, and eases the transform a quarter of the way toward them. The target
 * depends on IsRight (which side to sit on), IsCentralBottom (pin to the bottom centre with no
 * tilt) and IsNear (which Z depth to use), all read from the singleton managers. Visibility comes
 * from two static events: role-data-ready caches the body transform and shows the object, and
 * alive-changed shows or hides it for roles this client maintains. The object starts inactive, so
 * nothing moves until one of those events shows it.
 */
namespace Ixvirex
{
    using Ixvirex;
    using UnityEngine;

    public class UI3DMovement : MonoBehaviour
    {
        /// <summary>
        /// Body transform of the local player's role, cached by On_RoleDataReady; Update stays idle
        /// while it is null.
        /// </summary>
        private Transform mCachedRoleTrans;
        private bool mIsVisible = true;
        private Vector3 mCachedViewPort = Vector3.zero;
        /// <summary>
        /// Target local position and Euler angles in degrees, recomputed by UpdateMovement; the
        /// transform is eased toward these each frame.
        /// </summary>
        private csPointInfo mCachedTargetPoint = new csPointInfo();

        private float mXDistance
        {
            get { return 0.2f; }
        }

        /// <summary>
        /// With mMaxPosX this is the clamp range for the centred X offset in viewport units:
        /// [-0.05, 0] normally, and [0, 0] in central-bottom mode, which pins the object
        /// horizontally at the centre.
        /// </summary>
        private float mMinPosX
        {
            get { return IsCentralBottom() ? 0f : -0.05f; }
        }

        private float mMaxPosX
        {
            get { return IsCentralBottom() ? 0f : 0f; }
        }

        /// <summary>
        /// Vertical offset in viewport units, later multiplied by 1152: -0.35 gives -403.2 and
        /// -0.25 gives -288.
        /// </summary>
        private float mPosY
        {
            get { return IsCentralBottom() ? -0.35f : -0.25f; }
        }

        /// <summary>
        /// Z used when IsNear is true; mDisFar's -100 is used otherwise.
        /// </summary>
        private float mDisNear
        {
            get { return -250f; }
        }

        private float mDisFar
        {
            get { return -100f; }
        }

        /// <summary>
        /// Largest Y tilt in degrees, reached when the role is 3 or more units in front of the
        /// camera; 0 in central-bottom mode.
        /// </summary>
        private float mMaxRotY
        {
            get { return IsCentralBottom() ? 0f : 30f; }
        }

        private float mRotX
        {
            get { return IsCentralBottom() ? 0f : 0f; }
        }

        /// <summary>
        /// Subscribes before deactivating so the handlers can reactivate the object later;
        /// OnDestroy removes both subscriptions.
        /// </summary>
        private void Start()
        {
            CharacterStatus.Event_RoleAliveChanged += On_RoleAliveChange;
            RoleController.Event_MyRoleDataReady += On_RoleDataReady;
            gameObject.SetActive(false);
        }

        private void Update()
        {
            // UpdateMovement dereferences every one of these, so a single missing manager or an
            // uncached transform skips the frame.
            if (!mIsVisible || MonoSingletonBase<CharacterStatus>.Instance == null ||
                MonoSingletonBase<CameraControlManager>.Instance == null || MonoSingletonBase<AttackManager>.Instance == null || mCachedRoleTrans == null)
            {
                return;
            }

            UpdateMovement();
        }

        private void OnDestroy()
        {
            CharacterStatus.Event_RoleAliveChanged -= On_RoleAliveChange;
            RoleController.Event_MyRoleDataReady -= On_RoleDataReady;
        }

        public void Show()
        {
            mIsVisible = true;
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            mIsVisible = false;
            gameObject.SetActive(false);
        }

        private void UpdateMovement()
        {
            // Viewport x runs from 0 at the left edge to 1 at the right, and z is the distance in
            // front of the camera in world units.
            Vector3 roleViewPort = MonoSingletonBase<CameraControlManager>.Instance.MainCam.WorldToViewportPoint(mCachedRoleTrans.position);
            if (mCachedViewPort != roleViewPort)
            {
                var isRight = IsRight();
                // Worked example with the role at viewport x 0.6: on the left side 0.6 + 0.2 - 0.5
                // = 0.3, which clamps to 0 and gives posX 0. On the right side 0.6 - 0.2 - 0.5 =
                // -0.1, which clamps to -0.05 and gives -0.05 * 2048 = -102.4.
                var posX = roleViewPort.x + (mXDistance * (isRight ? -1 : 1)) - 0.5f;
                posX = Mathf.Clamp(posX, mMinPosX, mMaxPosX) * 2048f;
                var posY = mPosY * 1152f;
                var posZ = IsNear() ? mDisNear : mDisFar;

                // Tilt grows with distance. At z = 1.5, Clamp01(0.5) = 0.5, so a 30-degree maximum
                // becomes 15 degrees, or -15 on the right side.
                var rotY = mMaxRotY * (isRight ? -1 : 1) * Mathf.Clamp01(roleViewPort.z / 3);

                mCachedTargetPoint.Position = new Vector3(posX, posY, posZ);
                mCachedTargetPoint.Rotation = new Vector3(mRotX, rotY, 0);
            }

            if (transform.position != mCachedTargetPoint.Position)
            {
                // Each frame covers 25% of the remaining gap, so the motion eases out and
                // approaches the target without landing on it exactly.
                transform.localPosition = Vector3.Lerp(transform.localPosition, mCachedTargetPoint.Position, 0.25f);
            }

            if (transform.eulerAngles != mCachedTargetPoint.Rotation)
            {
                transform.localRotation = Quaternion.Lerp(transform.localRotation, Quaternion.Euler(mCachedTargetPoint.Rotation), 0.25f);
            }
        }

        /// <summary>
        /// True when the pose is AgainstL, or when the pose is CrouchR while bullets are being
        /// released. A true result flips the sign of both the X offset and the Y tilt.
        /// </summary>
        private bool IsRight()
        {
            Ixvirex.Role.RolePose rolePose = CharacterStatus.Instance.GetLocalPlayerRolePose();
            if (rolePose == Ixvirex.Role.RolePose.AgainstL)
            {
                return true;
            }

            if (AttackManager.Instance.AttackState == AttackManager.AttackStatus.RelBullet && rolePose == Ixvirex.Role.RolePose.CrouchR)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// True when a manager is missing, and false only when none of the listed combat or camera
        /// cases applies. The null check must stay first because every later case reads aMgr.
        /// </summary>
        private bool IsCentralBottom()
        {
            AttackManager aMgr = AttackManager.Instance;
            CameraControlManager camMgr = CameraControlManager.Instance;
            if (aMgr == null || camMgr == null)
            {
                return true;
            }

            //觀察鏡開啟
            if (aMgr.IsSniperScopeOn)
            {
                return true;
            }
            //近戰站立
            if (aMgr.Weapon.WeaponType == WeaponType.Meele && CharacterStatus.Instance.GetLocalPlayerRolePose() == Ixvirex.Role.RolePose.Stand)
            {
                return true;
            }
            //重機蹲下
            if (aMgr.CurrentGunType == GunType.HeavyMachineGun &&
                CharacterStatus.Instance.Table[CharacterStatus.Instance.MinePlayerID].Frame.IsCrouch)
            {
                return true;
            }
            //掩體遊戲
            if (aMgr.CanCoverShooting && aMgr.WeaponControl.IsAttackMove && CharacterStatus.Instance.Table[CharacterStatus.Instance.MinePlayerID].Frame.IsCrouch)
            {
                return true;
            }
            //大招.AirForce
            if (camMgr.IsSpecialSkillCam)
                return true;

            return false;
        }

        /// <summary>
        /// Unlike IsCentralBottom, any attack-move alone counts here, with no cover-shooting or
        /// crouch condition, and the scope state does not matter.
        /// </summary>
        private bool IsNear()
        {
            AttackManager aMgr = AttackManager.Instance;
            CameraControlManager camMgr = CameraControlManager.Instance;
            if (aMgr == null)
            {
                return true;
            }

            //近戰站立
            if (aMgr.Weapon.WeaponType == WeaponType.Meele && CharacterStatus.Instance.GetLocalPlayerRolePose() == Ixvirex.Role.RolePose.Stand)
            {
                return true;
            }
            //重機蹲下
            if (aMgr.CurrentGunType == GunType.HeavyMachineGun &&
                CharacterStatus.Instance.Table[CharacterStatus.Instance.MinePlayerID].Frame.IsCrouch)
            {
                return true;
            }
            //掩體遊戲
            if (aMgr.WeaponControl.IsAttackMove)
            {
                return true;
            }
            //大招
            if (camMgr.IsSpecialSkillCam)
                return true;

            return false;
        }

        /// <summary>
        /// If no operator exists for the local player, the object is still shown, but Update keeps
        /// skipping until a body transform has been cached.
        /// </summary>
        private void On_RoleDataReady()
        {
            CharacterOperator charOp = CharacterStatus.Instance.GetPlayerOperator(CharacterStatus.Instance.MinePlayerID);
            if (charOp != null)
            {
                mCachedRoleTrans = charOp.RoleBodyPt;
            }

            Show();
        }

        /// <summary>
        /// Roles that GameLogic.IsMaintainByMine rejects are ignored, and every alive state except
        /// DIED counts as alive.
        /// </summary>
        private void On_RoleAliveChange(int _rid, CharacterStatus.PlayerStatus.AliveState _aliveStatus)
        {
            if (GameLogic.IsMaintainByMine(_rid))
            {
                var isAlive = _aliveStatus != CharacterStatus.PlayerStatus.AliveState.DIED;
                if (isAlive)
                {
                    Show();
                }
                else
                {
                    Hide();
                }
            }
        }
    }

    /// <summary>
    /// Mutable holder for a position and Euler angles; UpdateMovement overwrites the fields of one
    /// cached instance instead of creating new ones.
    /// </summary>
    public class csPointInfo
    {
        public Vector3 Position;
        public Vector3 Rotation;
    }
}

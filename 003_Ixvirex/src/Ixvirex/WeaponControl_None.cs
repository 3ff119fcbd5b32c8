using UnityEngine;

namespace Ixvirex
{
    /// <summary>발사 조건 처리 - 칼
    /// </summary>
    public class WeaponControl_None : WeaponControlBase
    {
        /// <summary>형식
        /// </summary>
        public override WeaponControlType ControlType
        {
            get { return WeaponControlType.None; }
        }

        public override bool IsAttackMove { get { return false; } }

        /// <summary>포즈 가능한지
        /// </summary>
        public override bool CanFirePose_InputEnd() { return false; }

        /// <summary>포즈 후 업데이트에서 체크
        /// </summary>
        public override bool CanFirePose_Update() { return false; }
        /// <summary>발사 포즈 후 발사가 가능한지?
        /// </summary>
        public override bool CanFire_PoseReady() { return false; }
        public override bool CanFire_InputBegin() { return false; }
        public override bool CanFire_InputEnd() { return false; }
        public override bool CanFire_Update() { return false; }

        public override bool CanFireStop_Reload() { return false; }
        public override bool CanFireStop_Update() { return false; }
    }
}

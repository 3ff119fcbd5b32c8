namespace Ixvirex.Role
{
    /// <summary>
    /// 角色動作狀態
    /// </summary>
    public enum ActionState
    {
        /// <summary>
        /// Action states; the Climb values stand for walls in each direction.
        /// </summary>
        Idle,
        Move,
        Sprint,
        Jump,
        Dodge,
        Throw,
        Rescue,
        Skill,
        /// <summary>重力朝左的攀爬 - 左壁</summary>
        ClimbL,
        /// <summary>重力朝左的攀爬 - 前壁</summary>
        ClimbF,
        /// <summary>重力朝左的攀爬 - 後壁</summary>
        ClimbB,   // 背面
        /// <summary>重力朝左的攀爬 - 右壁</summary>
        ClimbR,
        /// <summary>
        /// Paired states such as Fire and CeaseFire, Reload and CompleteReload, mark a start and
        /// its end.
        /// </summary>
        Fire,
        CeaseFire,
        Reload,
        CompleteReload,
        Repulse,
        RepulseOver,
        CanFireRepulse,
        CancelSkill,
		CancelSkillEnd,
    }
}

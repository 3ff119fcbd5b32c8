/*
 * Given the current animator state name, returns the state names for entering and leaving an
 * attack.
 */
namespace Ixvirex.Role {
    /// <summary>
    /// 進行攻擊用的Animator狀態管理者
    /// </summary>
    public interface IAtkInOutAnimatorStateMgr {
        string GetProceedAttackInState(string _currState);
        string GetProceedAttackOutState(string _currState);
    }
}

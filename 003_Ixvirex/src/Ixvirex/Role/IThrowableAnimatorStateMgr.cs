/*
 * Given the current animator state name, returns the throw-in and throw-out state names.
 */
namespace Ixvirex.Role {
    /// <summary>
    /// 要丟出去的道具使用時的Animator狀態管理者
    /// </summary>
    public interface IThrowableAnimatorStateMgr {
        string GetProceedThrowInState(string _currState);
        string GetProceedThrowOutState(string _currState);
    }
}

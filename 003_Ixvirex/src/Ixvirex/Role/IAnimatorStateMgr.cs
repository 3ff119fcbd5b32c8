/*
 * Resolves animator state hashes to paths and validates transitions; start messages are returned
 * by hash or path, end messages by hash only.
 */
namespace Ixvirex.Role {
    public interface IAnimatorStateMgr {
        string GetStateFullPathFromHash(int _fHash);
        bool IsValidTransition(string _fromState, string _toState);
        AnimatorStateMsg GetStateStartMsg(int _fHash);
        AnimatorStateMsg GetStateStartMsg(string _fPath);
        AnimatorStateMsg GetStateEndMsg(int _fHash);
    }
}

/*
 * Beginner reward notice reasons None, LevelUp, LosingStreak and CallbackUser, numbered 0 to 3.
 */
namespace Ixvirex.Tutorials.Lobby.BeginnerRewardsNotify {
    public enum RewardsNotifyType {
        None, LevelUp, LosingStreak, CallbackUser
    }
}

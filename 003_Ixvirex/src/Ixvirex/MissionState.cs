/*
 * Mission progress states from NotComplete through GotReward, plus Disable.
 */
namespace Ixvirex
{
    public enum MissionState
    {
        NotComplete,
        Progressing,
        Complete,
        GotReward,
        Disable,
    }
}

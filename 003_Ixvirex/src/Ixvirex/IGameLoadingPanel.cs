using UnityEngine;

namespace Ixvirex
{
    /// <summary>
    /// The loading screen GameLoading shows before a battle (one for PVP, one for PVE): set up
    /// once, refreshed as players load, faded out when the battle starts.
    /// </summary>
    public interface IGameLoadingPanel
    {
        void Initial();
        void UpdateLoadProgress();
        YieldInstruction FadeOut();
    }
}

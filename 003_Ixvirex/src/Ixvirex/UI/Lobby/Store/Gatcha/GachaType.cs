using UnityEngine;

namespace Ixvirex.UI.Lobby.Store.Gatcha
{
    /// <summary>
    /// 가챠 타입 - 노멀/레어/스페셜
    /// </summary>
    public enum GachaType
    {
        /// <summary>
        /// Kinds are declared in ascending order: Normal, Rare, Special.
        /// </summary>
        Normal,
        Rare,
        Special,
    }
}

/*
 * A sealed spawnable ammo unit that carries an integer Sn, which starts at -1.
 */
using UnityEngine;

namespace Ixvirex
{
    /// <summary>
    /// 子彈
    /// </summary>
    public sealed class Ammo : SpawnUnit
    {
        public int Sn = -1;

    }
}

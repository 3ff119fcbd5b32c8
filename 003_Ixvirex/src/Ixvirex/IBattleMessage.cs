using System;
using UnityEngine;

namespace Ixvirex
{
    /// <summary>
    /// One line of the battle message list: it plays in from a start position, moves up as newer
    /// lines arrive, and raises Event_OnDone once hidden so it can go back to the pool.
    /// </summary>
    public interface IBattleMessage
    {
        GameObject gameObject { get; }

        event Action<IBattleMessage> Event_OnDone;

        void SetStartPos(float _startPos);
        YieldInstruction Play();
        YieldInstruction Hide();
        YieldInstruction PlayMoveUpAnim(float _destPosY);
        YieldInstruction PlayScaleAnim();
    }
}

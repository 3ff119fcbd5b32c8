/*
 * Game-mode contract: delegates to set and read the GameLogic step, plus init and start
 * coroutines.
 */
using System.Collections;
using System;
using UnityEngine;
using Ixvirex.AI;

namespace Ixvirex
{
    internal interface IModeLogic
    {
        Action<GameLogic.Step> StepSetter{set;}
        Func<GameLogic.Step> StepGetter{set;}
        IEnumerator Init_co();
        IEnumerator Start_co();
    }
}

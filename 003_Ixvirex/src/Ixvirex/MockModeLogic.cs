/*
 * Fallback mode logic that does no initialisation and, when started, advances GameLogic straight
 * to GameBegin through StepSetter if one is assigned.
 */
using UnityEngine;
using System;
using System.Collections;

namespace Ixvirex
{
    internal class MockModeLogic : MonoBehaviour, IModeLogic {
        public Action<GameLogic.Step> StepSetter { get; set; }
        public Func<GameLogic.Step> StepGetter { get; set; }

    
        public IEnumerator Init_co() {
            yield break;
        }

        public IEnumerator Start_co() {
            if(StepSetter != null) StepSetter(GameLogic.Step.GameBegin);
            yield break;
        }
    }
}

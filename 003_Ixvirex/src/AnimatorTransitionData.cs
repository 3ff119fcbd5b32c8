/*
 * Stores an editable list of transitions, each linking a from-state hash to a to-state hash with a
 * duration and an IsFixed flag.
 */
using System.Collections.Generic;
using UnityEngine;
public class AnimatorTransitionData : MonoBehaviour
{

    [System.Serializable]
    public class TransitionData
    {
        public bool IsFixed;
        public int FromStateHash;
        public int ToStateHash;
        public float Duration;
    }

    public List<TransitionData> TransitionDatas = new List<TransitionData>();
}

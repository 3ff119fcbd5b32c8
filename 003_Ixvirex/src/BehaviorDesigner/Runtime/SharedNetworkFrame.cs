/*
 * Holds an Ixvirex.NetworkFrame as a Behavior Designer shared variable so that tree tasks can
 * share one frame. The implicit operator wraps a plain frame into a new shared variable.
 */
using UnityEngine;

namespace BehaviorDesigner.Runtime
{

    [System.Serializable]
    public class SharedNetworkFrame : SharedVariable
    {
        [SerializeField]
        private Ixvirex.NetworkFrame mValue;
        /// <summary>
        /// ValueChanged is called before the new frame is stored, and only when the new frame
        /// differs from the old one. SetValue stores the frame without calling it.
        /// </summary>
        public Ixvirex.NetworkFrame Value { get { return mValue; } set { if (mValue != value) { ValueChanged(); } mValue = value; } }

        public override object GetValue() { return mValue; }
        public override void SetValue(object value) { mValue = (Ixvirex.NetworkFrame)value; }

        public override string ToString()
        {
            return mValue.ToString();
        }

        public static implicit operator SharedNetworkFrame(Ixvirex.NetworkFrame value)
        {
            return new SharedNetworkFrame { mValue = value };
        }
    }
}

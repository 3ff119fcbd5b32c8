/*
 * Turns each button in a serialized array into a numbered choice and re-raises every click as
 * Event_OnChanged carrying that button's number.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using UnityEngine.Events;

namespace Ixvirex
{
    internal class DebugFunctionSelection : FunctionUIBase
    {
        public override string Title
        {
            get { return "FuncSelect"; }
        }

        [SerializeField]
        Button[] m_FunctionBtns;

        /// <summary>
        /// Starts with an empty handler, so raising it needs no null check even with no
        /// subscribers.
        /// </summary>
        public event Action<int> Event_OnChanged = (a)=>{};

        void Start()
        {
            for(int i=0; i < m_FunctionBtns.Length; i++)
            {
				// Numbers start at 1: the first button in the array reports 1, the second reports
				// 2.
				new ListButtonInvokeUnit(i+1, m_FunctionBtns[i]).Event_OnClick += (index) =>
                {
                    Event_OnChanged(index);
                };
            }
        }
    }
}

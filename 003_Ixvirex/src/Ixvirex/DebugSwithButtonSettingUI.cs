/*
 * Settings page for the debugger's switch button: nine position buttons report a zero-based
 * position, and a toggle reports the auto-activate choice through its own event.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;

namespace Ixvirex
{
    internal class DebugSwithButtonSettingUI : FunctionUIBase
    {
        public override string Title
        {
            get { return "秘Pos"; }
        }

        [SerializeField]
        Button[] m_PosBtns;

        [SerializeField]
        Toggle m_AutoActive;

        public event Action<int> Event_OnPosChanged = (a)=>{};
        public event Action<bool> Event_OnAutoActiveChanged = (a)=>{};

        void Start()
        {
            // Unless exactly nine buttons are assigned, nothing is wired, including the toggle
            // listener further down.
            if(m_PosBtns.Length != 9)
                return;

            for(int i=0; i < m_PosBtns.Length; i++)
            {
                // Positions are zero-based here, so the nine buttons report 0 through 8 in array
                // order.
                new ListButtonInvokeUnit(i, m_PosBtns[i]).Event_OnClick += (index) =>
                {
                    Event_OnPosChanged(index);
                };
            }

            m_AutoActive.onValueChanged.AddListener(AutoStartOnValueChanged);
        }

        /// <summary>
        /// Changing isOn on a UI Toggle invokes onValueChanged, so once Start has run, setting a
        /// different value here also raises Event_OnAutoActiveChanged.
        /// </summary>
        public bool AutoActive
        {
            set
            {
                m_AutoActive.isOn = value;
            }
        }

        void AutoStartOnValueChanged(bool _isOn)
        {
            Event_OnAutoActiveChanged(_isOn);
        }
    }
}

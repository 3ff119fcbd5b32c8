using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Keeps at most one ToggleEx of the group on (ToggleGroup for ToggleEx). The toggles register
    /// themselves while active; with allowSwitchOff false the last one on cannot be turned off by
    /// the player.
    /// </summary>
    [DisallowMultipleComponent]
    [AddComponentMenu("UI/Extensions/ToggleExGroup")]
    public class ToggleExGroup : UIBehaviour
    {
        [SerializeField] private bool m_AllowSwitchOff = false;
        private readonly List<ToggleEx> m_Toggles = new List<ToggleEx>();

        public bool allowSwitchOff { get { return m_AllowSwitchOff; } set { m_AllowSwitchOff = value; } }

        public void RegisterToggle(ToggleEx toggle)
        {
            if (!m_Toggles.Contains(toggle))
                m_Toggles.Add(toggle);
        }

        public void UnregisterToggle(ToggleEx toggle)
        {
            m_Toggles.Remove(toggle);
        }

        /// <summary>
        /// The toggle just turned on; every other toggle of the group goes off.
        /// </summary>
        public void NotifyToggleOn(ToggleEx toggle)
        {
            if (!m_Toggles.Contains(toggle))
                throw new System.ArgumentException(string.Format("Toggle {0} is not part of ToggleExGroup {1}", toggle, this));

            foreach (var t in m_Toggles.ToArray())
            {
                if (t != toggle)
                    t.isOn = false;
            }
        }

        public bool AnyTogglesOn()
        {
            return m_Toggles.Any(t => t.isOn);
        }

        public IEnumerable<ToggleEx> ActiveToggles()
        {
            return m_Toggles.Where(t => t.isOn);
        }

        /// <summary>
        /// Turns every toggle off, even when allowSwitchOff is false.
        /// </summary>
        public void SetAllTogglesOff()
        {
            bool oldAllowSwitchOff = m_AllowSwitchOff;
            m_AllowSwitchOff = true;
            foreach (var t in m_Toggles.ToArray())
                t.isOn = false;
            m_AllowSwitchOff = oldAllowSwitchOff;
        }
    }
}

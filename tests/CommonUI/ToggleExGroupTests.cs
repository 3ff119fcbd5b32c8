using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Ixvirex.Tests.CommonUI
{
    public class ToggleExGroupTests
    {
        static void Click(Component c)
        {
            ExecuteEvents.Execute(c.gameObject, new PointerEventData(null), ExecuteEvents.pointerClickHandler);
        }

        static ToggleEx[] Tabs(ToggleExGroup group, int count)
        {
            var tabs = new ToggleEx[count];
            for (int i = 0; i < count; i++)
            {
                var go = new GameObject("tab" + i);
                go.transform.SetParent(group.transform, false);
                tabs[i] = go.AddComponent<ToggleEx>();
                tabs[i].group = group;
            }
            return tabs;
        }

        [Fact]
        public void ClickingTabsKeepsExactlyOneOn()
        {
            var group = new GameObject("menu").AddComponent<ToggleExGroup>();
            var tabs = Tabs(group, 3);

            Click(tabs[0]);
            Click(tabs[2]);
            Assert.Equal(new[] { tabs[2] }, group.ActiveToggles().ToArray());

            // The last tab on cannot be clicked off while the group forbids switching off.
            Click(tabs[2]);
            Assert.True(tabs[2].isOn);
            Assert.False(tabs[0].isOn || tabs[1].isOn);
            Object.DestroyImmediate(group.gameObject);
        }

        [Fact]
        public void SetAllTogglesOffClearsTheGroupEvenWithoutSwitchOff()
        {
            var group = new GameObject("menu").AddComponent<ToggleExGroup>();
            var tabs = Tabs(group, 2);
            tabs[1].isOn = true;

            group.SetAllTogglesOff();

            Assert.False(group.AnyTogglesOn());
            Assert.False(group.allowSwitchOff);
            Object.DestroyImmediate(group.gameObject);
        }
    }
}

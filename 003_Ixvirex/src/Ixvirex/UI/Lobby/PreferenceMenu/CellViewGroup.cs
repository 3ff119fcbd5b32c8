/*
 * Lays out one scroller row made of a fixed set of CellView slots. It activates the first
 * ItemCount slots, fills each from the matching CellViewVO in the group's DataList, and
 * deactivates the rest.
 */
using Ixvirex.UI.NormalScroller;
using UnityEngine;

namespace Ixvirex.UI.Lobby.PreferenceMenu
{
    public class CellViewGroup : ScrollerContentBase
    {
        [SerializeField]
        private CellView[] m_Items = new CellView[0];

        private void Awake()
        {
            foreach (CellView unit in m_Items)
            {
                unit.Event_OnClick += OnClick;
            }
        }

        public override void SetData(ContentBaseData _data)
        {
            CellViewGroupVO data = _data as CellViewGroupVO;
            for (int i = 0; i < m_Items.Length; i++)
            {
                CellView item = m_Items[i];
                // Example: with three slots and ItemCount 2, slots 0 and 1 are filled and slot 2
                // is deactivated. DataList must hold at least that many entries.
                bool isActive = data.ItemCount > i;
                item.gameObject.SetActive(isActive);
                if (isActive)
                {
                    CellViewVO element = data.DataList[i];
                    item.SetData(element);
                }
            }
        }

        public override void Unlock()
        {

        }

        public override void Lock()
        {

        }

        public override void OnClick()
        {

        }
    }
}

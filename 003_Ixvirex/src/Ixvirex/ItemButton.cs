/*
 * Shows one item slot. SetData stores an item id and an amount, shows or hides the button, and
 * fills the amount and name labels. LoadIcon later uses the stored id to load the icon through a
 * coroutine. A click opens the lobby's item detail dialog for that id. SetData must run before
 * LoadIcon, because LoadIcon reads the stored id and does nothing when SetData has hidden the
 * button.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace Ixvirex
{
    class ItemButton : MonoBehaviour
    {
        [SerializeField]
        private UnityEngine.UI.RawImage m_Icon;
        [SerializeField]
        private Button m_Button;
        [SerializeField]
        private Text m_Amount;
        [SerializeField]
        private Text m_ItemName;

        /// <summary>
        /// Stays empty until SetData runs, so a click before then passes an empty id to the dialog.
        /// </summary>
        string mItemId = string.Empty;

        int mAmount = -1;

        void Start()
        {
            if (m_Button)
            {
                m_Button.onClick.AddListener(OnOpenItemDetail);
            }
        }

        void OnDestroy()
        {
            if (m_Button)
            {
                m_Button.onClick.RemoveListener(OnOpenItemDetail);
            }
        }

        void OnOpenItemDetail()
        {
            // The modal singleton or its dialog may be missing, and then a click does nothing.
            if (LobbyModal.Instance != null && LobbyModal.Instance.ItemDetailDialog != null)
            {
                LobbyModal.Instance.ItemDetailDialog.Show(mItemId);
            }
        }

        public void SetData(string _itemId, int _amount)
        {
            mItemId = _itemId;
            mAmount = _amount;
            // A null or empty id means an empty slot: the button object is hidden and the amount
            // label is switched off.
            bool isVisible = string.IsNullOrEmpty(mItemId) == false;
            m_Button.gameObject.SetActive(isVisible);

            if (isVisible)
            {
                // An amount of one or less shows no label, while an amount of 5 shows "X5".
                if (mAmount > 1)
                {
                    m_Amount.enabled = true;
                    m_Amount.text = string.Format("X{0}", mAmount);
                }
                else
                {
                    m_Amount.enabled = false;
                }

                if (m_ItemName != null)
                {
                    Data_Item data;
                    // If the id is not found in the item table, the raw id is shown as the name.
                    if (Data.Item.TryGet(mItemId, out data))
                    {
                        m_ItemName.text = Localization.Utility.GetItemName(data);
                    }
                    else
                    {
                        m_ItemName.text = mItemId;
                    }
                }
            }
            else
            {
                m_Amount.enabled = false;
            }
        }

        public YieldInstruction LoadIcon()
        {
            // Returns null for a hidden slot, so a coroutine that yields on it just resumes next
            // frame and loads nothing.
            if (!m_Button.gameObject.activeInHierarchy)
            {
                return null;
            }

            return StartCoroutine(LoadIcon_co(m_Icon, mItemId));
        }

        public IEnumerator LoadIcon_co(UnityEngine.UI.RawImage _img, string _itemId)
        {
            Data_Item data;
            // An unknown id ends the coroutine without touching the image.
            if (!Data.Item.TryGet(_itemId, out data))
            {
                yield break;
            }

            const string PATH = "pic/item/{0}";
            string iconPath = string.Format(PATH, data.ICON圖號);

            SetIconFromBoundleUnit loadUnit = AssetManUtility.SetIconFromBundle(_img, iconPath);
            // Yielding on the load unit's Wait lets callers of LoadIcon wait for the icon before
            // going on.
            yield return loadUnit.Wait();
        }

        public void Lock()
        {
            m_Button.interactable = false;
        }

        public void Unlock()
        {
            m_Button.interactable = true;
        }
    }
}

/*
 * Drives the in-match supply controls: a med pack button and a usable item button (both
 * UIItemButton), a floating pickup icon, and a nested buy confirmation box. Callers bind actions
 * through LinkMedButton and LinkItemButton, push counts and icons through the Refresh methods, and
 * pass ready-time stamps to the Update methods for the cooldown fill. BuyItemMessage looks up the
 * item's price row and checks the player's balance, then either opens the confirmation box or
 * shows an error code. The box's buy button sends the purchase request, and the socket reply,
 * subscribed in Awake, closes the box.
 */
using UnityEngine;
using Ixvirex.Networking;

namespace Ixvirex
{
    // 換裝與補給按鈕
	public class GameItemUI : MonoBehaviour 
	{
        [UnityEngine.SerializeField]
        private UIItemButton m_MedPackButton;

        [UnityEngine.SerializeField]
        private UIItemButton m_ItemUseButton;

        [UnityEngine.SerializeField]
        private UIItemMove m_ItemGetIcon;        

        [UnityEngine.SerializeField]
        private BuyCheckUI m_BuyCheck;


        /// <summary>
        /// Inspector group for the confirmation box. It is a plain serializable class, so it starts
        /// its coroutine through the UIManager singleton.
        /// </summary>
        [System.Serializable]
        private class BuyCheckUI
        {
            [UnityEngine.SerializeField]
            private GameObject m_MsgBoxRoot;

            [UnityEngine.SerializeField]
            private UnityEngine.UI.Button m_BuyButton;
            
            [UnityEngine.SerializeField]
            private UnityEngine.UI.Button m_CancelButton;

            [UnityEngine.SerializeField]
            private UnityEngine.UI.RawImage m_PayTypeImage;
            
            [UnityEngine.SerializeField]
            private UnityEngine.UI.Text m_TitleText;

            [UnityEngine.SerializeField]
            private UnityEngine.UI.Text m_ContentText;

            [UnityEngine.SerializeField]
            private Texture2D m_DiamondPic;
            
            [UnityEngine.SerializeField]
            private Texture2D m_MoneyPic;


            /// <summary>
            /// Button labels, found among each button's children on first use and cached.
            /// </summary>
            private UnityEngine.UI.Text mOkText;
            private UnityEngine.UI.Text mCancelText;

            public void ShowBuyMsgBox(string _itemID, int _payType)
            {
                // Returns early if the box is missing or already open. A second request while it
                // is open keeps the first item's listener.
                if (m_MsgBoxRoot == null || m_MsgBoxRoot.activeInHierarchy)
                {
                    return;
                }

                m_MsgBoxRoot.SetActive(true);

                if (m_CancelButton != null)
                {
                    m_CancelButton.gameObject.SetActive(true);
                    // Clearing before adding keeps reopened boxes from stacking handlers from
                    // earlier items.
                    m_CancelButton.onClick.RemoveAllListeners();
                    m_CancelButton.onClick.AddListener(CloseBuyMsgBox);
                    if (mCancelText == null)
                    {
                        mCancelText = m_CancelButton.GetComponentInChildren<UnityEngine.UI.Text>();
                    }
                    mCancelText.text = Localization.Get("介面文字/取消");
                }

                if (m_BuyButton != null)
                {
                    m_BuyButton.gameObject.SetActive(true);
                    m_BuyButton.onClick.RemoveAllListeners();
                    // The closure captures _itemID. When the connection is not in the Connected
                    // state it shows an error in the box instead of sending the request.
                    m_BuyButton.onClick.AddListener(() =>
                    {
                        if (NetworkManager.Instance.ConnectionStatus != ConnectionState.Connected)
                        {
                            MonoSingletonBase<UIManager>.Instance.StartCoroutine(NetworkError_co());
                        }
                        else
                        {
                            ClientData.Instance.CBuySceneItem(_itemID);
                        }
                    });
                    if (mOkText == null)
                    {
                        mOkText = m_BuyButton.GetComponentInChildren<UnityEngine.UI.Text>();
                    }
                    mOkText.text = Localization.Get("介面文字/購買");
                }

                // Same key that BuyItemMessage builds and checks for null before opening the box.
                Data_Pay_Ui tmp_PayCfg = Data.Pay_Ui["場物/" + _itemID];

                if (m_TitleText != null)
                {
                    // The title combines the item's localized name with the row's quantity, and
                    // the content shows the row's total price.
                    m_TitleText.text = string.Format(Localization.Get ("介面文字/戰鬥補充"), Localization.GetFormat ("道具名稱/{0}", _itemID), tmp_PayCfg.數量);
                }

                if (m_ContentText != null)
                {
                    m_ContentText.text = string.Format("{0}         {1}", Localization.Get ("介面文字/戰鬥花費"), tmp_PayCfg.總價);
                }

                if (m_PayTypeImage != null)
                {
                    // 0 shows the diamond picture, 1 the money picture, and any other value hides
                    // the icon. These are the codes BuyItemMessage assigns.
                    switch (_payType)
                    {
                        case 0:
                            m_PayTypeImage.enabled = true;
                            m_PayTypeImage.texture = m_DiamondPic;
                            break;
                        case 1:
                            m_PayTypeImage.enabled = true;
                            m_PayTypeImage.texture = m_MoneyPic;
                            break;
                        default:
                            m_PayTypeImage.enabled = false;
                            break;
                    }
                }
            }

            public void CloseBuyMsgBox()
            {
                m_MsgBoxRoot.SetActive(false);
            }

            /// <summary>
            /// Hides both buttons, clears the title and icon, shows a connection error text for 1.5
            /// seconds, then closes the box.
            /// </summary>
            private System.Collections.IEnumerator NetworkError_co()
            {
                m_BuyButton.gameObject.SetActive(false);
                m_CancelButton.gameObject.SetActive(false);

                m_TitleText.text = string.Empty;
                m_PayTypeImage.enabled = false;
                m_ContentText.text = string.Format("{0}\n{1}{2}", Localization.Get("錯誤代碼/標題/C0019"), Localization.Get("錯誤代碼/標題/E0021"), "！");

                yield return new WaitForSeconds(1.5f);

                CloseBuyMsgBox();
                yield break;
            }
        }        

        
        /// <summary>
        /// Clears old listeners and turns off dragging before binding. SetNormalTrigger binds
        /// nothing if the button has no plain Button component.
        /// </summary>
        public void LinkMedButton(UnityEngine.Events.UnityAction _action)
        {
            m_MedPackButton.RemoveActions();
            m_MedPackButton.SetDraggable(false);
            m_MedPackButton.SetNormalTrigger(_action);
        }

        public void RefreshMedUI(string _itemID, int _totalNum, int _buyLeftNum)
        {
            // 數字
            m_MedPackButton.SetItemNumber(_totalNum, _buyLeftNum);

            // 圖像
            m_MedPackButton.SetItemImage(_itemID);
        }


        /// <summary>
        /// A null item returns before RemoveActions, so the old listeners stay bound. StickyBullet
        /// items use the drag button: pressing fires _buttonPress, releasing fires _use, and
        /// dragging is allowed only while ItemNum is above 0. Every other type gets a plain click
        /// bound to _use.
        /// </summary>
        public void LinkItemButton(ItemManager.itemUnit _item, UnityEngine.Events.UnityAction _buttonPress, UnityEngine.Events.UnityAction _use)
        {
            if (_item == null)
            {
                return;
            }

            // Data.Item and the IGrocery lookup are not checked, so _item.ItemID must have an
            // entry with that data.
            IItem_Grocery iCfg = Data.Item[_item.ItemID].IGrocery;

            // Listeners are removed before SetButtonType so the surviving component starts empty.
            m_ItemUseButton.RemoveActions();

            switch (iCfg.Type)
            {
                case DataType.ThrowItemType.StickyBullet:
                    m_ItemUseButton.SetButtonType(1);
                    m_ItemUseButton.SetButtonPress(_buttonPress);
                    m_ItemUseButton.SetDragTrigger(_use);
                    m_ItemUseButton.SetDraggable(_item.ItemNum > 0);
                    break;
                default:
                    m_ItemUseButton.SetButtonType(0);
                    m_ItemUseButton.SetNormalTrigger(_use);
                    m_ItemUseButton.SetDraggable(false);
                    break;
            }
        }

        public void RefreshItemUI(ItemManager.itemUnit _item)
        {
            if (_item == null)
            {
                // A null item hides the button instead of showing stale numbers.
                m_ItemUseButton.gameObject.SetActive(false);
                return;
            }

            m_ItemUseButton.gameObject.SetActive(true);
            
            // 數字
            m_ItemUseButton.SetItemNumber(_item.ItemNum, _item.BuyLeft);

            // 圖像
            m_ItemUseButton.SetItemImage(_item.ItemID);
        }

        public void GetItem(string _iconName, int _num)
        {
            if (m_ItemGetIcon != null)
            {
                // The icon starts at the player's look point and drifts 100 units up: MovePosition
                // targets the look point minus (0, -100).
                m_ItemGetIcon.SetImage(_iconName);
                m_ItemGetIcon.SetNumber(_num);
                m_ItemGetIcon.Show(1.5f, true);
                m_ItemGetIcon.MovePosition(new Vector2(0f, -100f));
            }
        }

        public void UpdateItemUI(float _canItemUseTime, float _itemUseCD)
        {
            if (m_ItemUseButton != null)
            {
                if (_itemUseCD == 0f)
                {
                    m_ItemUseButton.SetCDFill(0f);
                }
                else
                {
                    // The fill is the remaining fraction of the cooldown. With a ready time of 10,
                    // Time.time of 7 and a cooldown of 6, fill is 3 / 6 = 0.5. Once the ready time
                    // passes it clamps to 0. A zero cooldown is handled first so it is never
                    // divided by.
                    m_ItemUseButton.SetCDFill(Mathf.Max(0f, (_canItemUseTime - Time.time)) / _itemUseCD);
                }
            }
        }

        public void UpdateMedUI(float _canMedUseTime, float _medUseCD)
        {
            if (m_MedPackButton != null)
            {
                if (_medUseCD == 0f)
                {
                    m_MedPackButton.SetCDFill(0f);
                }
                else
                {
                    // Same cooldown fill rule as UpdateItemUI, applied to the med pack button.
                    m_MedPackButton.SetCDFill(Mathf.Max(0f, (_canMedUseTime - Time.time)) / _medUseCD);
                }
            }
        }
        

        public void ShowButton(UIManager.ButtonType _type, bool _isShow)
        {
            switch (_type)
            {
                case UIManager.ButtonType.MedKit:
                    m_MedPackButton.gameObject.SetActive(_isShow);
                    break;

                case UIManager.ButtonType.Item:
                    // The item button appears only when ItemManager has a current item. Otherwise
                    // it stays hidden even if _isShow is true.
                    if (MonoSingletonBase<ItemManager>.Instance.CurrentItem != null)
                    { 
                        m_ItemUseButton.gameObject.SetActive(_isShow);
                    }
                    else
                    {
                        m_ItemUseButton.gameObject.SetActive(false);
                    }
                    break;
            }
        }


        public void BuyItemMessage(string _itemID)
        {
            string tmp_PayCfgKey = string.Format("場物/{0}", _itemID);

            Data_Pay_Ui tmp_PayCfg = Data.Pay_Ui[tmp_PayCfgKey];

            // A missing price row logs an error and stops before any balance check.
            if (tmp_PayCfg == null)
            {
                LoggerBase<Dean>.ErrorFormat("沒有對應的pay_ui資料 {0}", tmp_PayCfgKey);
                return;
            }

            bool tmp_IsCanBuy = false;
            int tmp_PayType = 0;
            string tmp_ErrorString = string.Empty;

            // The case compared against ClientData.Diamond gives pay type 0 and error E0014, and
            // the one compared against Gold gives pay type 1 and E0001. Any other currency keeps
            // tmp_IsCanBuy false and leaves the error string empty.
            switch (tmp_PayCfg.幣值)
            {
                case "鑽石":
                    tmp_PayType = 0;
                    tmp_ErrorString = "E0014";
                    if (ClientData.Instance.Diamond >= tmp_PayCfg.總價)
                    {
                        tmp_IsCanBuy = true;
                    };
                    break;
                case "金幣":
                    tmp_PayType = 1;
                    tmp_ErrorString = "E0001";
                    if (ClientData.Instance.Gold >= tmp_PayCfg.總價)
                    {
                        tmp_IsCanBuy = true;
                    }
                    break;
            }
            
            if (tmp_IsCanBuy)
            {
                // 請求購買
                if (m_BuyCheck != null)
                {
                    m_BuyCheck.ShowBuyMsgBox(_itemID, tmp_PayType);
                }
            }
            else
            {
                ErrorHandler.ShowError(tmp_ErrorString, 1);
            }

            // Logs the balance of the currency picked by pay type. An unrecognized currency keeps
            // pay type 0, so it logs the diamond balance.
            LoggerBase<Dean>.WarningFormat("{0}消費! {1}{2}  花費{3}", tmp_IsCanBuy ? "可以" : "不行", tmp_PayCfg.幣值, tmp_PayType == 0 ? ClientData.Instance.Diamond : ClientData.Instance.Gold, tmp_PayCfg.總價);
        }

        /// <summary>
        /// Every reply closes the box, whatever its error code.
        /// </summary>
        private void OnBuySceneItem(string _errorCode)
        {
            if (m_BuyCheck != null)
            {
                m_BuyCheck.CloseBuyMsgBox();
            }
        }


        private void Awake()
        {
            if (m_ItemUseButton != null)
            {
                // Init caches the button components before any Link method binds actions. The item
                // button starts hidden until RefreshItemUI or ShowButton reveals it.
                m_ItemUseButton.Init();
                m_ItemUseButton.gameObject.SetActive(false);
            }

            if (m_MedPackButton != null)
            {
                m_MedPackButton.Init();
            }
            
            if (m_ItemGetIcon != null)
            {
                // Passes a duration of 0 to the pickup icon's Show.
                m_ItemGetIcon.Show(0f, true);
            }

            if (m_BuyCheck != null)
            {
				m_BuyCheck.CloseBuyMsgBox();
            }
            
            // Subscribed here and removed in OnDestroy.
            ClientData.Instance.Socket_BuySceneItem += OnBuySceneItem;
        }
        
        private void OnDestroy()
		{
            ClientData.Instance.Socket_BuySceneItem -= OnBuySceneItem;
		}
	}
}

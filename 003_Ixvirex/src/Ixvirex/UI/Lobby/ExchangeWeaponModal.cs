/*
 * Shows a full-screen dialog in one of two modes chosen by args[0]. Exchange mode describes the
 * cost and, on confirm, sends a weapon_exchange socket request. Confirm mode shows a finished
 * exchange, and its button does nothing beyond the base behaviour. Show stores the mode and, in
 * exchange mode, the item id in mExcahngeData; ConfirmButton_OnClick serializes that object into
 * the request.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby
{
    public class ExchangeWeaponModal : FullScreenDialog
    {
        #region SerializeFields
        [SerializeField]
        private Text        m_TitleText;
        [SerializeField]
        private Image       m_ItemBg;
        [SerializeField]
        private RawImage    m_ItemImage;
        [SerializeField]
        private Text        m_Description;
        #endregion SerializeFields


        #region Fields
        private IconLoader mIconLoader;

        private ExchangeModalType mType;
        /// <summary>
        /// Template loaded in Awake with three placeholders, filled in Show with the required
        /// count, the material name and the exchanged item name.
        /// </summary>
        private string mDescription = string.Empty;

        /// <summary>
        /// Reused across shows, and item_id is set only in exchange mode, so a confirm-mode Show
        /// leaves the previous id in place.
        /// </summary>
        private ExchangeJsonData mExcahngeData = new ExchangeJsonData();
        #endregion Fields

        #region Methods
        protected override void Awake()
        {
            base.Awake();
            m_ConfirmTitle.text = Localization.Get("介面文字/確認");
            mDescription = Localization.Get("軍械庫/介面訊息07", "使用{0}個{1}兌換{2}");
            mIconLoader = new IconLoader(m_ItemImage, this, IconLoadPreAction.Default);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            m_ConfirmButton.onClick.RemoveAllListeners();
        }

        public override void Show(params object[] args)
        {
            base.Show(args);
            // A missing argument or a wrong argument type is caught and logged, which can leave
            // the dialog partly filled.
            try
            {
                // args[0] must be a boxed int; it is unboxed to int first and then cast to the
                // enum.
                mType = (ExchangeModalType)(int)args[0];
                switch (mType)
                {
                    case ExchangeModalType.exchage:
                        Members.ExchageInfo Exchangeinfo = (Members.ExchageInfo)args[1];
                        m_TitleText.text = Localization.Get("介面文字/兌換");
                        m_Description.text = string.Format(mDescription,
                            Exchangeinfo.RequireCount.ToString(),
                            Exchangeinfo.MaterialName,
                            Exchangeinfo.ExchangeItemName);
                        mIconLoader.Load(Exchangeinfo.ItemIconPath, string.Empty);
                        m_ItemBg.sprite = Ixvirex.Lobby.GetBGRankSprite(Exchangeinfo.ItemID);
                        mExcahngeData.item_id = Exchangeinfo.ItemID;
                        break;
                    case ExchangeModalType.confirm:
                        // Confirm mode expects args[1] to be the item id and args[2] the icon
                        // path, both strings.
                        string ExchangeID = (string)args[1];
                        string ExchangePath = (string)args[2];
                        m_TitleText.text = Localization.Get("軍械庫/介面訊息14", "兌換成功!");
                        m_Description.text = string.Empty;
                        mIconLoader.Load(ExchangePath, string.Empty);
                        m_ItemBg.sprite = Ixvirex.Lobby.GetBGRankSprite(ExchangeID);
                        break;
                }
            }
            catch (Exception e)
            {
                DebugHelper.LogException(e);
            }

        }

        protected override void ConfirmButton_OnClick()
        {
            base.ConfirmButton_OnClick();

            switch (mType)
            {
                case ExchangeModalType.exchage:
                    string jsonData = JsonTools.ToJson(mExcahngeData);
                    // The request text is the command name, a space, then the serialized
                    // ExchangeJsonData.
                    string args = $"weapon_exchange {jsonData}";
                    ISocketRequest request = SocketRequestFactory.Create(SocketReqMode.Default, args);
                    request.SetContent(string.Empty);
                    request.Send();
                    break;
                case ExchangeModalType.confirm:
                    break;
            }
        }
        #endregion Methods
    }

    /// <summary>
    /// Payload serialized into the weapon_exchange request.
    /// </summary>
    [Serializable]
    public class ExchangeJsonData
    {
        public string item_id;
    }
}

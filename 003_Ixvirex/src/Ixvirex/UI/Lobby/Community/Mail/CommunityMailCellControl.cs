namespace Ixvirex.UI.Lobby.Community.Mail
{
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    /// <summary>
    /// <para> 提供社群信箱 ScrollView 的 CellControl。 </para>
    /// </summary>
    public sealed class CommunityMailCellControl : CommunityCommonCellControll
    {
        /// <summary>
        /// <para> 儲存此 CellControll 當前負責顯示的信件資料。 </para>
        /// </summary>
        private MailData mMailData;

        /// <summary>
        /// <para> 點按列表中心時執行的部分。 </para>
        /// </summary>
        public event UnityAction<uint> OnClickReadMail = delegate (uint a) { };

        /// <summary>
        /// <para> 重新刷新各項 UI。 </para>
        /// </summary>
        public override void RefreshCellView()
        {
            if (null != this.mMailData)
            {
                this.SetMailData(this.mMailData);
            }
        }

        /// <summary>
        /// <para> 設定 View 時執行的部分。 </para>
        /// </summary>
        /// <param name="newView"> 將要被設定的 View。 </param>
        protected override void OnSetView(CommunityCommonCellView newView)
        {
            if (null == newView)
            {
                return;
            }

            // 設定表單中的 View。
            newView.HeaderIcon.sprite = SpriteSheet.GetSprite("pic_mail");
            // These are the elements ShowUI turns on; OnRemoveView clears the list so a reused
            // view does not pile up entries.
            this.mUIElements.Add(newView.HeaderIcon);
            this.mUIElements.Add(newView.TopText);
            this.mUIElements.Add(newView.BottomText);
            this.mUIElements.Add(newView.RemainDays);
            this.mUIElements.Add(newView.BigButton);
            this.mUIElements.Add(newView.BigButton.image);
            this.mUIElements.Add(newView.BigButtonText);
            newView.BigButton.onClick.AddListener(this.OnClickOpenMail);
            newView.BigButtonText.text = Localization.Get("介面文字/閱讀");

            // 顯示已經啟用的部分。
            this.ShowUI();
        }

        /// <summary>
        /// <para> 移除 View 時執行部分。 </para>
        /// </summary>
        /// <param name="oldView"> 舊的 View。 </param>
        protected override void OnRemoveView(CommunityCommonCellView oldView)
        {
            if (null == oldView)
            {
                return;
            }

            // 移除表單中的 View 的綁定。
            oldView.HeaderIcon.sprite = null;
            // Must drop the same listener added in OnSetView, or a reused view would open mail for
            // more than one cell.
            oldView.BigButton.onClick.RemoveListener(this.OnClickOpenMail);

            // 隱藏表單中所有的 UI。
            oldView.HideAll();
            this.mUIElements.Clear();

            // 還原默認值。
            this.OnClickReadMail = delegate (uint a) { };
        }

        /// <summary>
        /// <para> 點按閱讀按鈕時執行的部分。 </para>
        /// </summary>
        private void OnClickOpenMail()
        {
            // Expects SetMailData to have run first; mMailData is not null-checked here.
            this.OnClickReadMail(this.mMailData.Id);
        }

        /// <summary>
        /// <para> 負責設置信件內容。 </para>
        /// </summary>
        /// <param name="mailData"> 信件內容。 </param>
        public void SetMailData(MailData mailData)
        {
            this.mMailData = mailData;

            // Mail lasts 14 days from creation, in UTC; e.g. created 3.6 days ago gives 10.4,
            // shown as 10, and an expired mail shows a negative number.
            double remainDays = 14 - (System.DateTime.UtcNow - Utility.GetDateTime(mailData.CreationTime)).TotalDays;

            // 顯示標題等文字。
            this.mView.TopText.text = mailData.Subject;
            this.mView.BottomText.text = mailData.Sender;
            this.mView.RemainDays.text = string.Format(Localization.Get("介面文字/信件倒數"), Mathf.RoundToInt((float)remainDays));

            // 依據事實是否閱讀，設置圖標為已讀或未讀。
            if (mailData.HasReawrd)
            {
                this.mView.HeaderIcon.sprite = SpriteSheet.GetSprite("pic_gift");
            }
            else if (mailData.HasRead)
            {
                this.mView.HeaderIcon.sprite = SpriteSheet.GetSprite("pic_mail_off");
            }
            else
            {
                this.mView.HeaderIcon.sprite = SpriteSheet.GetSprite("pic_mail");
            }

            // The icons may differ in size, so the image takes each sprite's native size.
            this.mView.HeaderIcon.SetNativeSize();
        }
    }
}

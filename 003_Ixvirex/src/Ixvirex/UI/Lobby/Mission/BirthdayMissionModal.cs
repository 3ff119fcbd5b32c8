/*
 * Lets the player pick a birthday through three chained dropdowns and sends it to the server. Each
 * list starts with a "---" entry at index 0, which means nothing is chosen. Picking a year fills
 * and enables the month list, and picking a month fills the day list with that month's day count.
 * The confirm button turns on only when all three values are non-zero. Show subscribes to
 * ClientData.Instance.Socket_UpdateBirthday and rebuilds the lists; the server's reply hides the
 * dialog, and Hide removes the subscription.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Ixvirex.UI.Lobby.Mission
{
    public class BirthdayMissionModal : FullScreenDialog
    {
        [SerializeField] Text m_ButtonText;
        [SerializeField] Text m_TitleText;
        [SerializeField] FilterDropdown m_YearInput;
        [SerializeField] FilterDropdown m_MonthInput;
        [SerializeField] FilterDropdown m_DayInput;

        List<string> mYears = new List<string>();
        List<string> mMonths = new List<string>();
        List<string> mDays = new List<string>();

        protected override void Awake()
        {
            base.Awake();
            // Set Dialog Texts
            m_ButtonText.text = Localization.Get("介面文字/確認");
            m_TitleText.text = Localization.Get("介面文字/輸入生日", "輸入生日");

            // Add the listener of each input dropdown
            m_YearInput.onValueChanged.AddListener(a =>
            {
                SetupMonthInput();
            });
            m_MonthInput.onValueChanged.AddListener(a =>
            {
                SetupDayInput();
            });
            m_DayInput.onValueChanged.AddListener(a =>
            {
                OnDaysValueChange();
            });
            mIsBgButtonLocked = true;
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            // The listeners added in Awake are removed only here, so they stay attached for the
            // object's lifetime rather than per Show.
            m_YearInput.onValueChanged.RemoveAllListeners();
            m_MonthInput.onValueChanged.RemoveAllListeners();
            m_DayInput.onValueChanged.RemoveAllListeners();
        }

        public override void Show(params object[] args)
        {
            try
            {
                base.Show(args);
                // Paired with the removal in Hide, so the reply handler is attached while the
                // dialog is shown.
                ClientData.Instance.Socket_UpdateBirthday += Event_UpdateBirthday;
                
                // Init Birthday Modal Dropdowns
                Init();
            }
            catch(Exception e)
            {
                DebugHelper.LogException(e);
            }
        }
        private void Init()
        {
            // Returns the dialog to its first state. Only the year list is usable, the month and
            // day lists are emptied and locked, their IsChanged flags are cleared, and confirm
            // stays off until a full date is picked.
            m_YearInput.interactable = true;
            m_YearInput.IsChanged = false;
            m_MonthInput.interactable = false;
            m_MonthInput.IsChanged = false;
            m_MonthInput.Clear();
            m_DayInput.interactable = false;
            m_DayInput.IsChanged = false;
            m_DayInput.Clear();
            m_ConfirmButton.interactable = false;

            m_YearInput.captionText.text = Localization.Get("帳號設定/生日_年");
            m_YearInput.captionText.color = Ixvirex.Lobby.GRAY_COLOR;
            m_MonthInput.captionText.text = Localization.Get("帳號設定/生日_月");
            m_MonthInput.captionText.color = Ixvirex.Lobby.GRAY_COLOR;
            m_DayInput.captionText.text = Localization.Get("帳號設定/生日_日");
            m_DayInput.captionText.color = Ixvirex.Lobby.GRAY_COLOR;
            SetupYearInput();
        }
        public override void Hide()
        {
            base.Hide();
            ClientData.Instance.Socket_UpdateBirthday -= Event_UpdateBirthday;
        }

        void SetupYearInput()
        {
            mYears.Clear();
            m_YearInput.Clear();

            mYears.Add("---");
            // The newest year offered is the current year minus 11, and the list runs down to 1911
            // in descending order. For a current year Y it holds Y-1921 years after the "---"
            // entry.
            int nAge = DateTime.Now.Year - 11;
            for (int i = nAge; i >= 1911; i--)
                mYears.Add(i.ToString());
            m_YearInput.SetDropdownContent(mYears);
            // Index 0 selects "---", so the year starts unset.
            m_YearInput.value = 0;
        }
        void SetupMonthInput()
        {
            // Picking "---" again only turns confirm off and grays the caption; the month and day
            // lists keep their contents.
            if (m_YearInput.value == 0)
            {
                m_ConfirmButton.interactable = false;
                m_YearInput.captionText.text = Localization.Get("帳號設定/生日_年");
                m_YearInput.captionText.color = Ixvirex.Lobby.GRAY_COLOR;
            }
            else
            {
                m_YearInput.IsChanged = true;
                m_YearInput.captionText.color = Color.black;

                m_MonthInput.interactable = true;

                // 清除資料與選單
                mMonths.Clear();
                m_MonthInput.Clear();

                // 重設資料
                mMonths.Add("---");
                for (int i = 1; i <= 12; i++)
                    mMonths.Add(i.ToString());

                // 設定選單
                m_MonthInput.SetDropdownContent(mMonths);
                // Changing the year resets month to "---"; if a month had been chosen before, the
                // day list is cleared too and rebuilt once a month is picked again, so February
                // follows a leap-year change.
                m_MonthInput.value = 0;

                if (m_MonthInput.IsChanged)
                    SetupDayInput();
            }
        }
        void SetupDayInput()
        {
            // Confirm is turned off on every month change because the day list below is either
            // cleared or reset to "---".
            m_ConfirmButton.interactable = false;
            if (m_MonthInput.value == 0)
            {
                m_MonthInput.captionText.text = Localization.Get("帳號設定/生日_月");
                m_MonthInput.captionText.color = Ixvirex.Lobby.GRAY_COLOR;

                m_DayInput.interactable = false;
                m_DayInput.IsChanged = false;
                m_DayInput.Clear();
                m_DayInput.captionText.text = Localization.Get("帳號設定/生日_日");
                m_DayInput.captionText.color = Ixvirex.Lobby.GRAY_COLOR;
            }
            else
            {
                m_MonthInput.IsChanged = true;
                m_MonthInput.captionText.color = Color.black;

                m_DayInput.interactable = true;

                // The selected option texts are converted to numbers, and DateTime.DaysInMonth
                // returns 28 to 31. February gives 29 in a leap year and 28 otherwise, so the day
                // list length matches the chosen year and month.
                int nYear = Tools.ToInt32(m_YearInput.NowSelectOption);
                int nMonth = Tools.ToInt32(m_MonthInput.NowSelectOption);
                int nDay = DateTime.DaysInMonth(nYear, nMonth);

                // 清除資料與選單
                mDays.Clear();
                m_DayInput.Clear();

                // 重設資料
                mDays.Add("---");
                for (int i = 1; i <= nDay; i++)
                    mDays.Add(i.ToString());

                // 設定選單
                m_DayInput.SetDropdownContent(mDays);
                m_DayInput.value = 0;
            }
        }
        void OnDaysValueChange()
        {
            if (m_DayInput.value == 0)
            {
                m_ConfirmButton.interactable = false;
                m_DayInput.captionText.text = Localization.Get("帳號設定/生日_日");
                m_DayInput.captionText.color = Ixvirex.Lobby.GRAY_COLOR;
            }
            else
            {
                m_DayInput.IsChanged = true;
                m_DayInput.captionText.color = Color.black;

                // Year and month are checked again here, because a non-zero day alone does not
                // show that both are still set.
                m_ConfirmButton.interactable = m_YearInput.value != 0 && m_MonthInput.value != 0;
            }
        }

        protected override void ConfirmButton_OnClick()
        {
            int nYear = Tools.ToInt32(m_YearInput.NowSelectOption);
            int nMonth = Tools.ToInt32(m_MonthInput.NowSelectOption);
            int nDay = Tools.ToInt32(m_DayInput.NowSelectOption);

            // A year later than this year minus 11 is rejected with an error message, and nothing
            // is sent.
            if (nYear > DateTime.Today.Year - 11)
            {
                LobbyModal.Instance.SystemMessageDialog.Show(Localization.Get("錯誤代碼/標題/C0003"), Localization.Get("錯誤代碼/C0008"));
                return;
            }

            // D4 and D2 pad the numbers with zeros, so month 3 and day 7 are written as 03 and 07,
            // always in year-month-day order.
            string strDate = string.Format("{0:D4}-{1:D2}-{2:D2}", nYear, nMonth, nDay);
            GoogleAnalyticsHelper.LogBirthYear(strDate);
            // The doubled braces are format escapes, giving the command name followed by a JSON
            // object with one date field.
            string reqStr = string.Format("update_birthday {{\"date\":\"{0}\"}}", strDate);
            ISocketRequest request = SocketRequestFactory.Create(SocketReqMode.Default, reqStr);
            request.SetContent(Localization.Get("介面文字/處理中"));
            request.Send();
        }

        // 生日確認完成，成功送出
        void Event_UpdateBirthday(bool _result)
        {
            // The loading modal is hidden whatever the result. Only a successful update shows a
            // message, and the dialog closes in both cases.
            LobbyModal.Instance.LoadingModal.Hide();

            if (_result)
                LobbyModal.Instance.SystemMessageDialog.Show(string.Empty, Localization.Get("介面文字/成功送出"));
            
            Hide();
        }
    }
}

/*
 * A single shared modal message box with up to four buttons. Init starts an async load of the
 * prefab and stores the spawned component in Instance; until that finishes, the static Show and
 * Hide do nothing. Show fills the title and text, turns buttons on from the ButtonType flags and
 * registers OnBack with GlobalBack. Every way of closing goes through OnBack, which clears
 * per-button actions, restores default labels and hides the canvas group. A button click runs its
 * custom action, closes the panel, stores the result in LastResult and raises Event_OnClosed.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

namespace Ixvirex
{
    public class HintPanel : MonoBehaviour
    {
        /// <summary>
        /// Each single button has its own bit and the combined members OR them together. For
        /// example, 確認_取消 is 1 | 2 = 3, which shows the confirm and cancel buttons together.
        /// </summary>
        [Flags]
        public enum ButtonType
        {
            None = 0,
            確認 = 1 << 0,
            取消 = 1 << 1,
            儲值 = 1 << 2,
            客服回報 = 1 << 3,

            確認_取消 = 確認 | 取消,
            確認_儲值 = 確認 | 儲值,
            確認_客服回報 = 確認 | 客服回報
        }

        const int DEFAULT_FONTSIZE = 40;

        public static HintPanel Instance;

        [SerializeField]
        CanvasGroup m_CanvasGroup;

        [SerializeField]
        Buttons m_Buttons;

        [SerializeField]
        Texts m_Texts;

        /// <summary>
        /// Holds the button that most recently closed the panel. It is reset to None on every Show,
        /// because Show_Internal starts with Hide.
        /// </summary>
        public static ButtonType LastResult = ButtonType.None;

        /// <summary>
        /// Starts as a no-op, but Hide_Internal sets it to null. It is therefore invoked only after
        /// a null check, and handlers must be added after Show, not before.
        /// </summary>
        public static event Action<HintPanel.ButtonType> Event_OnClosed = (a) => { };

        /// <summary>
        /// One slot per button, in the order confirm, cancel, deposit, service report.
        /// CustomSetButton fills the slots and ClearEvent empties them on every close.
        /// </summary>
        public Action[] Event_Click = new Action[4];

        public static void Init()
        {
            if (Instance == null)
            {
                Undead.StartCo(CreateInstance());
            }
        }

        static System.Collections.IEnumerator CreateInstance()
        {
            var loadCo = Res.LoadAsyc<GameObject>("Prefabs/HintPanel");
            yield return loadCo;

            GameObject hintObj = null;
            // If the load did not finish, Instance stays null and a later Init call starts another
            // load.
            if (loadCo.isDone)
            {
                hintObj = loadCo.asset.InstantiateTo(Undead.Root);
                Instance = hintObj.GetComponent<HintPanel>();
            }
        }

        public static void Show(string _title, string _info, ButtonType _type, int _contentSize = DEFAULT_FONTSIZE)
        {
            if (Instance == null)
                return;

            Instance.Show_Internal(_title, _info, _type, _contentSize);
        }

        /// <summary>
        /// The returned coroutine yields each frame until the CanvasGroup is no longer
        /// interactable. Instance must exist when it runs.
        /// </summary>
        public static YieldInstruction Wait()
        {
            return Undead.StartCo(Wait_co());
        }

        public static void Hide()
        {
            if (Instance == null)
                return;

            Instance.Hide_Internal();
        }

        static System.Collections.IEnumerator Wait_co()
        {
            while (Instance.m_CanvasGroup.interactable)
            {
                yield return null;
            }
        }

        public void Awake()
        {
            Tools._Static.InitStaticVariable<HintPanel>(this, ref Instance);

            m_Buttons.確認.onClick.AddListener(ConfirmButton_OnClick);
            m_Buttons.取消.onClick.AddListener(CancelButton_OnClick);
            m_Buttons.前往儲值.onClick.AddListener(DepositButton_OnClick);
            m_Buttons.客服回報.onClick.AddListener(ServiceReportButton_OnClick);

            ResetButtonText();

            m_CanvasGroup.SetActiveWithAlpha(false);
        }

        void OnDestroy()
        {
            Tools._Static.DestroyStaticVariable<HintPanel>(this, ref Instance);
        }

        public void Show_Internal(string _title, string _info, ButtonType _type, int _contentSize)
        {
            // Closing first drops the previous dialog's actions, labels, result and Event_OnClosed
            // subscribers, so repeated Show calls start clean.
            Hide();

            m_Texts.標題.text = _title;
            m_Texts.內文.text = _info;
            m_Texts.內文.fontSize = _contentSize;

            if (_type == ButtonType.None)
            {
                m_Buttons.確認.gameObject.SetActive(false);
                m_Buttons.取消.gameObject.SetActive(false);
                m_Buttons.前往儲值.gameObject.SetActive(false);
                m_Buttons.客服回報.gameObject.SetActive(false);
            }

            SwitchButton(_type);

            GlobalBack.AddListener(OnBack);

            m_CanvasGroup.SetActiveWithAlpha(true);
        }

        public void SetContent(string _title, string _info)
        {
            m_Texts.標題.text = _title;
            m_Texts.內文.text = _info;
        }

        /// <summary>
        /// Call this after Show, because Show clears Event_Click and resets labels. Indices 0 to 3
        /// match the Event_Click slots and 4 or more is ignored. Because += is used, several
        /// actions can stack on one button until the next close.
        /// </summary>
        public void CustomSetButton(int _index, string _btnText, Action _action)
        {
            if (_index >= Event_Click.Length) return;

            Event_Click[_index] += _action;
            switch (_index)
            {
                case 0:
                    m_Texts.確認.text = _btnText;
                    m_Buttons.確認.gameObject.SetActive(true);
                    break;
                case 1:
                    m_Texts.取消.text = _btnText;
                    m_Buttons.取消.gameObject.SetActive(true);
                    break;
                case 2:
                    m_Texts.儲值.text = _btnText;
                    m_Buttons.前往儲值.gameObject.SetActive(true);
                    break;
                case 3:
                    m_Texts.客服回報.text = _btnText;
                    m_Buttons.客服回報.gameObject.SetActive(true);
                    break;
            }
        }

        public void Hide_Internal()
        {
            OnBack();
            LastResult = ButtonType.None;

            // Dropping every subscriber means one dialog's close handlers never fire for the next
            // dialog.
            HintPanel.Event_OnClosed = null;
        }

        void SwitchButton(ButtonType _type)
        {
            // Each button is shown only when its bit is set, so with ButtonType.None all four are
            // off.
            m_Buttons.確認.gameObject.SetActive((_type & ButtonType.確認) == ButtonType.確認);
            m_Buttons.取消.gameObject.SetActive((_type & ButtonType.取消) == ButtonType.取消);
            m_Buttons.前往儲值.gameObject.SetActive((_type & ButtonType.儲值) == ButtonType.儲值);
            m_Buttons.客服回報.gameObject.SetActive((_type & ButtonType.客服回報) == ButtonType.客服回報);
        }

        void OnBack()
        {
            GlobalBack.RemoveListener(OnBack);
            ClearEvent();
            ResetButtonText();

            m_CanvasGroup.SetActiveWithAlpha(false);
        }

        void ConfirmButton_OnClick()
        {
            if (Event_Click[0] != null)
                Event_Click[0]();

            OnClickButton(ButtonType.確認);
        }

        void CancelButton_OnClick()
        {
            if (Event_Click[1] != null)
                Event_Click[1]();

            OnClickButton(ButtonType.取消);
        }

        void DepositButton_OnClick()
        {
            if (Event_Click[2] != null)
                Event_Click[2]();

            OnClickButton(ButtonType.儲值);
        }

        void ServiceReportButton_OnClick()
        {
            if (Event_Click[3] != null)
                Event_Click[3]();

            OnClickButton(ButtonType.客服回報);
        }

        void OnClickButton(ButtonType _result)
        {
            // The custom action has already run. Closing happens before LastResult and
            // Event_OnClosed are set, so handlers see the panel hidden and its actions cleared.
            OnBack();

            LastResult = _result;

            if (HintPanel.Event_OnClosed != null)
                HintPanel.Event_OnClosed(_result);
        }

        void ClearEvent()
        {
            for (int i = 0; i < Event_Click.Length; i++)
            {
                Event_Click[i] = null;
            }
        }

        /// <summary>
        /// Restores the localized default labels so custom text from CustomSetButton does not carry
        /// into the next dialog.
        /// </summary>
        void ResetButtonText()
        {
            m_Texts.確認.text = Localization.Get("介面文字/確認");
            m_Texts.取消.text = Localization.Get("介面文字/取消");
            m_Texts.儲值.text = Localization.Get("介面文字/前往購買");
            m_Texts.客服回報.text = Localization.Get("標題/連絡客服");
        }

        [Serializable]
        class Texts
        {
            public Text 標題;
            public Text 內文;
            public Text 確認;
            public Text 取消;
            public Text 儲值;
            public Text 客服回報;
        }

        [Serializable]
        class Buttons
        {
            public Button 確認;
            public Button 取消;
            public Button 前往儲值;
            public Button 客服回報;
        }
    }
}

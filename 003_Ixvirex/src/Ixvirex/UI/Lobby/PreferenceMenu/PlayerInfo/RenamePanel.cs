/*
 * Panel for renaming the player. Awake wires the buttons, the input field and the ClientData
 * Socket_Named event, and OnDestroy removes the same handlers. Show opens the panel and registers
 * OnBack with GlobalBack. Confirm sends a rename request and locks the panel until Socket_Named
 * reports back, and on success a hint appears and the panel closes. Closing by cancel, back or
 * success always unregisters back handling, hides the canvas and runs Callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using static Ixvirex.Tools;

namespace Ixvirex.UI.Lobby.PreferenceMenu.PlayerInfo
{
    class RenamePanel : MonoBehaviour
    {
        public Action Callback;

        [SerializeField]
        private CanvasGroup m_Canvas;

        [SerializeField]
        private InputField m_InputField;

        [SerializeField]
        private Texts m_Texts;

        [SerializeField]
        private Buttons m_Buttons;

        private void Awake()
        {
            m_Buttons.Cancel.onClick.AddListener(OnBack);
            m_Buttons.Confirm.onClick.AddListener(OnRename);
            m_InputField.onValueChange.AddListener(OnInputFieldValueChanged);
            ClientData.Instance.Socket_Named += Socket_Named;

            // The confirm label shows the 總價 of this Pay_Ui entry when the entry exists; otherwise
            // the label keeps the prefab's text.
            if (Data.Pay_Ui["更改名稱"] != null)
            {
                m_Texts.Confirm.text = Data.Pay_Ui["更改名稱"].總價.ToString();
            }
            
            m_Texts.Cancel.text = Localization.Get("個人資訊/退出命名");
            m_Texts.InputHint.text = Localization.Get("介面文字/命名字元提示");
            m_Texts.Title.text = Localization.Get("個人資訊/重新命名");
            // Confirm stays disabled until the input holds a non-empty formatted name.
            m_Buttons.Confirm.interactable = false;
        }

        private void OnDestroy()
        {
            m_Buttons.Cancel.onClick.RemoveListener(OnBack);
            m_Buttons.Confirm.onClick.RemoveListener(OnRename);
            m_InputField.onValueChange.RemoveListener(OnInputFieldValueChanged);
            ClientData.Instance.Socket_Named -= Socket_Named;
        }

        public void Show()
        {
            m_Canvas.SetActiveWithAlpha(true);
            GlobalBack.AddListener(OnBack);
        }

        public void Close()
        {
            OnBack();
        }

        private void OnBack()
        {
            GlobalBack.RemoveListener(OnBack);
            m_Canvas.SetActiveWithAlpha(false);
            if (Callback != null)
            {
                Callback();
            }
        }

        private void OnRename()
        {
            m_Canvas.interactable = false;
            // Backslashes are escaped before quotes, so the backslashes added for quotes are not
            // doubled. For example, a"b becomes a\"b inside the JSON string.
            var escapedName = (m_InputField.text ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"");
            SocketRequestFactory.Create(SocketReqMode.Important, string.Format("rename {{\"name\":\"{0}\"}}", escapedName)).Send();
        }

        private void OnInputFieldValueChanged(string _txt)
        {
            var replaced = _String.UserNameFormat(_txt);
            // The formatted text replaces what was typed.
            m_InputField.text = replaced;
            m_Buttons.Confirm.interactable = !string.IsNullOrEmpty(replaced);
        }

        private void Socket_Named(bool _isOkay)
        {
            if (_isOkay)
            {
                var caption = Localization.Get("系統訊息/改名成功");
                var description = string.Format(Localization.Get("系統訊息/改名成功內文"), ClientData.Instance.UserData.name);
                HintPanel.Show(caption, description, HintPanel.ButtonType.確認, 40);
                Close();
            }
            // Interactivity comes back on both outcomes, so after a failed rename the player can
            // edit the name and retry.
            m_Canvas.interactable = true;
        }

        [Serializable]
        private class Texts
        {
            public Text Title;
            public Text InputHint;
            public Text Cancel;
            public Text Confirm;
        }

        [Serializable]
        private class Buttons
        {
            public Button Cancel;
            public Button Confirm;
        }
    }
}

/*
 * Runs the player-naming panel. Input is filtered through a name formatter, which enables or locks
 * the confirm button. The random button steps through a name list from the server and requests a
 * new list when the current one runs out. Confirm sends a rename command with the name escaped for
 * JSON. Socket replies either refill the random list, or close the panel and fire the completion
 * callback, or unlock the buttons after a failed rename.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.EventSystems;

namespace Ixvirex.UI.Lobby.Rename {
    public class RenamePanel : MonoBehaviour {
        public const string PREFAB_NAME = "Prefabs/RenamePanel";

        public Action OnCompletedCallback;
        public Action OnAgainCallback;

        [SerializeField]
        private InputField m_InputField;
        [SerializeField]
        private Button m_ConfirmButton;
        [SerializeField]
        private Button m_AgainButton;
        [SerializeField]
        private Button m_RandomButton;
        [SerializeField]
        private Text m_Placeholder;
        [SerializeField]
        private Text m_Title;
        [SerializeField]
        private Text m_ConfirmButtonTitle;
        [SerializeField]
        private Text m_AgainButtonTitle;

        /// <summary>
        /// Index of the next cached random name to show.
        /// </summary>
        private int mCurrentIndex;
        private List<string> mCachedList = new List<string>();

        private void Awake() {
            ClientData client = ClientData.Instance;
            client.Socket_RandomName += Event_RandomName;
            client.Socket_Named += Event_Named;
            m_InputField.onValueChange.AddListener(OnInputFieldChange);
        }

        private void OnDestroy() {
            ClientData client = ClientData.Instance;
            if(client != null) {
                client.Socket_RandomName -= Event_RandomName;
                client.Socket_Named -= Event_Named;
            }
            m_InputField.onValueChange.RemoveListener(OnInputFieldChange);
        }

        private void Start() {
            m_ConfirmButtonTitle.text = Localization.Get("介面文字/下一步");
            m_AgainButtonTitle.text = Localization.Get("介面文字/重新教學");
            m_Title.text = Localization.Get("介面文字/命名標題");
            m_Placeholder.text = Localization.Get("介面文字/命名字元提示");
            // Confirm stays disabled until the input holds a valid name.
            m_ConfirmButton.interactable = false;
            OnRandomName();
        }

        #region NGUI

        public void ShowAgainButton() {
            m_AgainButton.gameObject.SetActive(true);
        }      

        public void OnInputFieldChange(string _value) {
            string validText = Tools._String.UserNameFormat(_value);
            // The formatted text is written back into the field. An empty result locks only
            // confirm and leaves the random button enabled.
            m_InputField.text = validText;
            if (!String.IsNullOrEmpty(validText)) {
                UnlockAll();
            }
            else {
                LockConfirmButton();
            }
        }

        public void OnRandomName() {
            int total = mCachedList.Count;
            // With a cached list of 3, calls show indices 0, 1 and 2. The fourth call has index 3,
            // and 3 + 1 > 3, so a new list is requested with both buttons locked.
            if (total == 0 || mCurrentIndex + 1 > total) {
                LockAll();
                string command = "random_name";
                ISocketRequest request = SocketRequestFactory.Create(SocketReqMode.Default, command);
                request.SetContent(Localization.Get("系統訊息/處理中"));
                request.Send();
            }
            else {
                m_InputField.text = mCachedList[mCurrentIndex];
                mCurrentIndex++;
            }
        }

        public void OnConfirm() {
            LockAll();
            // Backslashes are escaped before quotes so the added backslashes are not doubled. For
            // example, a"b becomes a\"b.
            string escapedName = (m_InputField.text ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"");
            // Doubled braces in the format string produce literal braces, giving rename
            // {"name":"..."}.
            string command = string.Format(@"rename {{""name"":""{0}""}}", escapedName);
            ISocketRequest request = SocketRequestFactory.Create(SocketReqMode.Default, command);
            request.SetContent(Localization.Get("系統訊息/處理中"));
            request.Send();
        }

        public void OnAgain() {
            if (OnAgainCallback != null) {
                OnAgainCallback();
            }
            gameObject.SetActive(false);
        }

        #endregion

        /// <summary>
        /// Re-enables the random button and re-evaluates confirm from the current text.
        /// </summary>
        private void OnReconnectFallback() {
            m_RandomButton.interactable = true;
            OnInputFieldChange(m_InputField.text);
        }

        private void LockAll() {
            m_ConfirmButton.interactable = false;
            m_RandomButton.interactable = false;
        }

        private void LockConfirmButton() {
            m_ConfirmButton.interactable = false;
        }

        private void UnlockAll() {
            m_ConfirmButton.interactable = true;
            m_RandomButton.interactable = true;
        }

        private void Event_RandomName(List<string> _list) {
            RequestBase.HideUI();
            // The new list replaces the cache and the index restarts at 0, so OnRandomName shows
            // the first entry. An empty list triggers another request.
            mCachedList = _list;
            mCurrentIndex = 0;
            OnRandomName();
        }

        private void Event_Named(bool _result) {
            RequestBase.HideUI();
            if (_result) {
                // The analytics event is logged only on a successful rename, before the panel
                // closes.
                AppsFlyerHelper.LogEvent("name", null);
                gameObject.SetActive(false);
                if (OnCompletedCallback != null) {
                    OnCompletedCallback();
                }
            }
            else {
                // A failed rename re-enables both buttons so the player can edit the name or try
                // again.
                UnlockAll();
            }
        }
    }
}

/*
 * Shows a message dialog whose title comes from args[0] and body from args[1]. A missing argument
 * gives empty text. The close button is visible only when Event_Cancel has a handler.
 */
namespace Ixvirex.UI.Lobby
{
    using System;

    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.EventSystems;
    using UnityEngine.Events;
    
    public class SystemMessageDialog : FullScreenDialog
    {
        [SerializeField]
        protected Text m_TitleText = default;
        [SerializeField]
        protected Text m_ContentText = default;

        public override void Show(params object[] args)
        {
            // A failure, such as a null argument, is logged rather than thrown. The close button
            // is still updated afterwards.
            try
            {
                m_TitleText.text = (args.Length > 0) ? args[0].ToString() : string.Empty;
                m_ContentText.text = (args.Length > 1) ? args[1].ToString() : string.Empty;

                base.Show(args);
            }
            catch (Exception ex)
            {
                DebugHelper.LogException(ex);
            }

            if (this.m_CloseButton != null)
            {
                // The close button is shown only when a cancel handler is attached.
                this.m_CloseButton.gameObject.SetActive(this.Event_Cancel != null);
            }
        }
    }
}

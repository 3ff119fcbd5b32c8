/*
 * Full-screen dialog whose Show takes the content text from the first argument and the title from
 * the second, both through ToString, then opens the base dialog.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Iap
{
    public class IapDialog : FullScreenDialog
    {
        [SerializeField] protected Text m_TitleText;
        [SerializeField] protected Text m_ContentText;

        /// <summary>
        /// A null argument or unset text field throws inside the try; the exception is logged and
        /// base.Show is not reached.
        /// </summary>
        public override void Show(params object[] args)
        {
            try
            {
                if (args.Length > 0)
                    m_ContentText.text = args[0].ToString();

                if (args.Length > 1)
                    m_TitleText.text = args[1].ToString();

                base.Show(args);
            }
            catch (Exception exception)
            {
                DebugHelper.LogException(exception);
            }
        }
    }
}

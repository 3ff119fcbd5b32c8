/*
 * A dialog whose title comes from args[0] and whose body comes from args[1]; a missing argument
 * gives an empty string. Any exception is logged rather than thrown.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.PreferenceMenu
{
    public class WarningModal : FullScreenDialog
    {
        [SerializeField] protected Text m_TitleText;
        [SerializeField] protected Text m_ContentText;

        public override void Show(params object[] args)
        {
            try
            {
                // Show clears the previous confirm handler, so a caller must assign Event_Confirm
                // after calling Show.
                Event_Confirm = null;
                m_TitleText.text = args.Length > 0 ? args[0].ToString() : string.Empty;
                m_ContentText.text = args.Length > 1 ? args[1].ToString() : string.Empty;
                base.Show(args);
            }
            catch (System.Exception e)
            {
                DebugHelper.LogException(e);
            }
            
        }
    }
}

/*
 * Turns the single-play screen on and off. Show and Hide toggle this panel's canvas and pass the
 * same call on to the role-selection panel, so the two appear and disappear together.
 */
using Ixvirex;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex
{
    [AddComponentMenu ("GunsRush/UI/Lobby/Game/SinglePlay/SinglePlayPanel")]
    public class SinglePlayPanel : PanelEx
    {
        #region Inspector

        [SerializeField]
        private PanelEx m_RoleSelectPanel;

        [SerializeField]
        private PanelEx m_ChapterSelectPanel;

        #endregion Inspector

        public override void Show(params object[] args)
        {
            m_Canvas.enabled = true;
            // Arguments given to Show are not passed on, so the role panel is shown with none.
            m_RoleSelectPanel.Show();
        }

        public override void Hide()
        {
            m_Canvas.enabled = false;
            m_RoleSelectPanel.Hide();
        }
    }
}

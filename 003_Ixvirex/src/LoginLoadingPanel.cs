/*
 * Loading panel whose Show enables the canvas and displays the first argument as text, or clears
 * the text when no argument is given. Hide only disables the canvas.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class LoginLoadingPanel : PanelEx
{
    [SerializeField]
    private Text m_Text;

    public override void Show(params object[] args)
    {
        m_Canvas.enabled = true;
        if (args.Length > 0)
        {
            m_Text.text = args[0].ToString();
        }
        else
        {
            m_Text.text = string.Empty;
        }
    }

    public override void Hide()
    {
        m_Canvas.enabled = false;
    }
}

/*
 * Login screen panel. Awake hides the edit steps and the account-login object, then hooks up
 * whichever of the four buttons are assigned. Show and Hide switch canvas, opacity and raycast
 * blocking together. The account button reveals the login object.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoginMainPanel : PanelEx
{
    [SerializeField]
    private CanvasGroup m_CanvasGroup;

    [SerializeField]
    private GameObject m_EditObj;

    [SerializeField]
    private GameObject m_EditObjStep1;

    [SerializeField]
    private GameObject m_EditObjStep2;

    [SerializeField]
    private GameObject m_IxvirexLoginObj;

    [SerializeField]
    private Button m_FightButton;                //出擊按鈕

    [SerializeField]
    private Button m_ContinueButton;             //繼續遊戲按鈕

    [SerializeField]
    private Text m_MainBtnText;                  // if no token => show : 出擊
                                                 //else => show : 繼續

    [SerializeField]
    private Button m_FacebookButton;             //facebook登入

    [SerializeField]
    private Button m_IxvirexButton;             //帳號登入

    /// <summary>
    /// base.Awake runs first. The child objects are then hidden, so the panel always starts with
    /// them inactive whatever their state in the scene.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        m_EditObj.SetActive(false);
        m_EditObjStep1.SetActive(false);
        m_EditObjStep2.SetActive(false);
        m_IxvirexLoginObj.SetActive(false);

        if (m_FightButton != null)
        {
            m_FightButton.onClick.AddListener(FightButtonOnClick);
        }

        if (m_ContinueButton != null)
        {
            m_ContinueButton.onClick.AddListener(ContinueButtonOnClick);
        }

        if (m_FacebookButton != null)
        {
            m_FacebookButton.onClick.AddListener(FBButtonOnClick);
        }

        if (m_IxvirexButton != null)
        {
            m_IxvirexButton.onClick.AddListener(GSButtonOnClick);
        }
    }

    public override void Show(params object[] args)
    {
        m_Canvas.enabled = true;
        m_CanvasGroup.alpha = 1;
        m_CanvasGroup.blocksRaycasts = true;
    }

    /// <summary>
    /// Alpha and blocksRaycasts change with the canvas, so a hidden panel neither shows nor catches
    /// clicks.
    /// </summary>
    public override void Hide()
    {
        m_Canvas.enabled = false;
        m_CanvasGroup.alpha = 0;
        m_CanvasGroup.blocksRaycasts = false;
    }

    public void FightButtonOnClick()
    {
    }

    public void ContinueButtonOnClick()
    {   
    }

    public void FBButtonOnClick()
    {
    }

    public void GSButtonOnClick()
    {
        // Null-checked like the button wiring, so a panel without the login object ignores the
        // click.
        if (m_IxvirexLoginObj != null)
        {
            m_IxvirexLoginObj.SetActive(true);
        }
    }
}

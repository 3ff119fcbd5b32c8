/*
 * Entrance screen panel. Show makes its canvas visible and clickable, and when a logo is assigned
 * it plays a DOTween intro on the logo, the effect and the main background. Hide switches all
 * three canvas settings back off.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class EntrancePanel : PanelEx
{
    [SerializeField]
    private CanvasGroup m_CanvasGroup;

    [SerializeField]
    private Image m_MainBG;

    [SerializeField]
    private Image m_botBG;

    [SerializeField]
    private Image m_logoObj;

    [SerializeField]
    private Image m_effectObj;

    protected override void Awake()
    {
        base.Awake();
    }

    public override void Show(params object[] args)
    {
        m_Canvas.enabled = true;
        m_CanvasGroup.alpha = 1;
        m_CanvasGroup.blocksRaycasts = true;

        if (m_logoObj != null)
        {
            // Traced timeline: the two prepended intervals stack into 2.6 s of waiting. Then, for
            // 0.6 s, the logo grows to 1.2 and the effect to 150 while the effect turns a further
            // -40 degrees. Next, for 0.6 s, both return to scale 1 while the effect turns another
            // -80 degrees. Last, the main background slides to anchor (0, 1536) over 2 s, for 5.8
            // s in all.
            Sequence tmpSeq = DOTween.Sequence();
            tmpSeq.PrependInterval(2);
            tmpSeq.Append(m_logoObj.rectTransform.DOScale(new Vector3(1.2f, 1.2f, 1), 0.6f)).Join(m_effectObj.rectTransform.DOScale(new Vector3(150, 150, 1), 0.6f)).Join(m_effectObj.rectTransform.DORotate(new Vector3(0, 0, -40), 0.6f, RotateMode.LocalAxisAdd));
            tmpSeq.Append(m_logoObj.rectTransform.DOScale(new Vector3(1f, 1f, 1), 0.6f)).Join(m_effectObj.rectTransform.DOScale(new Vector3(1, 1, 1), 0.6f)).Join(m_effectObj.rectTransform.DORotate(new Vector3(0, 0, -80), 0.6f, RotateMode.LocalAxisAdd));
            tmpSeq.PrependInterval(0.6f);        //需要配合特效影片
            tmpSeq.Append(m_MainBG.rectTransform.DOAnchorPos(new Vector2(0, 1536), 2));
        }
    }

    public override void Hide()
    {
        m_Canvas.enabled = false;
        m_CanvasGroup.alpha = 0;
        m_CanvasGroup.blocksRaycasts = false;
    }
}

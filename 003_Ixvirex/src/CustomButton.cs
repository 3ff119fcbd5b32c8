using Ixvirex;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// Battle HUD touch button that reports press, release, enter and exit through UnityEvents. A
/// draggable one follows the finger and goes back to its saved position on request; a locked one
/// ignores touches. It can carry a tutorial hint.
/// </summary>
[RequireComponent(typeof(RectTransform))]
public class CustomButton : MonoBehaviour,
    IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, IDragHandler, ITutorialHint
{
    public UnityEvent onPointerDown = new UnityEvent();
    public UnityEvent onPointerUp = new UnityEvent();
    public UnityEvent onPointerEnter = new UnityEvent();
    public UnityEvent onPointerExit = new UnityEvent();

    [SerializeField]
    protected bool isDraggable = false;
    [SerializeField]
    protected GameObject m_HintRoot;

    protected RectTransform rectTrans;
    /// <summary>
    /// RectTransform of the Canvas the button sits on; touch positions are turned into its space.
    /// </summary>
    protected RectTransform BelongCanvas;
    /// <summary>
    /// The rest position a draggable button returns to.
    /// </summary>
    protected Vector3 initPos;
    protected bool mIsLocked = false;

    protected virtual void Awake()
    {
        rectTrans = GetComponent<RectTransform>();
        initPos = rectTrans.localPosition;
        var canvas = GetComponentInParent<Canvas>();
        if (canvas != null)
            BelongCanvas = canvas.GetComponent<RectTransform>();
    }

    protected virtual void Start()
    {
    }

    protected virtual void OnDestroy()
    {
        onPointerDown.RemoveAllListeners();
        onPointerUp.RemoveAllListeners();
        onPointerEnter.RemoveAllListeners();
        onPointerExit.RemoveAllListeners();
    }

    public virtual void OnPointerDown(PointerEventData eventData)
    {
        if (!mIsLocked)
            onPointerDown.Invoke();
    }

    public virtual void OnPointerUp(PointerEventData eventData)
    {
        if (!mIsLocked)
            onPointerUp.Invoke();
    }

    public virtual void OnPointerEnter(PointerEventData eventData)
    {
        if (!mIsLocked)
            onPointerEnter.Invoke();
    }

    public virtual void OnPointerExit(PointerEventData eventData)
    {
        if (!mIsLocked)
            onPointerExit.Invoke();
    }

    /// <summary>
    /// A draggable button follows the finger in the space of its canvas.
    /// </summary>
    public virtual void OnDrag(PointerEventData eventData)
    {
        if (mIsLocked || !isDraggable || BelongCanvas == null)
            return;

        Vector2 pos = Tools.TouchToCanvasPos(BelongCanvas, eventData.position, MonoSingletonBase<UIManager>.Instance.UICamera);
        rectTrans.localPosition = new Vector3(pos.x, pos.y, rectTrans.localPosition.z);
    }

    public void SaveButtonPosition(Vector3 _pos)
    {
        initPos = _pos;
    }

    public void ResetButtonPosition()
    {
        rectTrans.localPosition = initPos;
    }

    public void Lock()
    {
        mIsLocked = true;
    }

    public void Unlock()
    {
        mIsLocked = false;
    }

    /// <summary>
    /// The hint is stretched over the hint root and stays hidden until OpenHint.
    /// </summary>
    public void LoadHint(RectTransform _hint)
    {
        m_HintRoot.SetActive(false);
        _hint.SetParent(m_HintRoot.transform, false);
        _hint.anchorMin = Vector2.zero;
        _hint.anchorMax = Vector2.one;
        _hint.pivot = new Vector2(0.5f, 0.5f);
        _hint.offsetMin = Vector2.zero;
        _hint.offsetMax = Vector2.zero;
        _hint.SetDefaultScale();
    }

    public void OpenHint()
    {
        if (m_HintRoot != null)
            m_HintRoot.SetActive(true);
    }

    public void CloseHint()
    {
        if (m_HintRoot != null)
            m_HintRoot.SetActive(false);
    }
}

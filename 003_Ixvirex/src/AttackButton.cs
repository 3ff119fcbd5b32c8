/*
 * Attack button that replaces the CustomButton pointer handlers without calling their base
 * versions. A press stores the current local position, and a release puts a draggable button back
 * there. Leaving the button raises the exit callback only when dragging is off. Each callback is
 * raised only if it is set.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Ixvirex;

public class AttackButton : CustomButton
{
    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        initPos = rectTrans.localPosition;

        if (onPointerDown != null)
        {
            onPointerDown.Invoke();
        }
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        if (isDraggable)
        {
            rectTrans.localPosition = initPos;
        }

        if (onPointerUp != null)
        {
            onPointerUp.Invoke();
        }
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        if (isDraggable)
        {
            return;
        }

        // 如果回退進教學，boardcast會報錯，故預先檢查.
        if (onPointerExit != null)
        {
            onPointerExit.Invoke();
        }
    }
}

// Stand-in for UnityEngine.UI.Selectable, ColorBlock and AnimationTriggers (engine not available):
// tracks pointer inside/down and selection, works out the selection state (Disabled when it or a
// parent CanvasGroup is not interactable) and applies the colour tint or animation trigger.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [System.Serializable]
    public partial struct ColorBlock
    {
        public Color normalColor;
        public Color highlightedColor;
        public Color pressedColor;
        public Color disabledColor;
        public float colorMultiplier;
        public float fadeDuration;

        public static ColorBlock defaultColorBlock
        {
            get
            {
                return new ColorBlock
                {
                    normalColor = new Color32(255, 255, 255, 255),
                    highlightedColor = new Color32(245, 245, 245, 255),
                    pressedColor = new Color32(200, 200, 200, 255),
                    disabledColor = new Color32(200, 200, 200, 128),
                    colorMultiplier = 1f,
                    fadeDuration = 0.1f,
                };
            }
        }
    }

    [System.Serializable]
    public partial class AnimationTriggers
    {
        public string normalTrigger = "Normal";
        public string highlightedTrigger = "Highlighted";
        public string pressedTrigger = "Pressed";
        public string disabledTrigger = "Disabled";
    }

    public partial class Selectable : UIBehaviour,
        IMoveHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }
        protected enum SelectionState { Normal, Highlighted, Pressed, Disabled }

        private static readonly List<Selectable> s_List = new List<Selectable>();
        public static List<Selectable> allSelectables { get { return s_List; } }

        [SerializeField] private Transition m_Transition = Transition.ColorTint;
        [SerializeField] private ColorBlock m_Colors = ColorBlock.defaultColorBlock;
        [SerializeField] private AnimationTriggers m_AnimationTriggers = new AnimationTriggers();
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private Graphic m_TargetGraphic;

        private bool isPointerInside, isPointerDown, hasSelection;

        public Transition transition { get { return m_Transition; } set { m_Transition = value; OnSetProperty(); } }
        public ColorBlock colors { get { return m_Colors; } set { m_Colors = value; OnSetProperty(); } }
        public AnimationTriggers animationTriggers { get { return m_AnimationTriggers; } set { m_AnimationTriggers = value; OnSetProperty(); } }
        public Graphic targetGraphic { get { return m_TargetGraphic; } set { m_TargetGraphic = value; OnSetProperty(); } }
        public Image image { get { return m_TargetGraphic as Image; } set { m_TargetGraphic = value; } }
        public Animator animator { get { return GetComponent<Animator>(); } }

        public bool interactable
        {
            get { return m_Interactable; }
            set
            {
                if (m_Interactable == value) return;
                m_Interactable = value;
                if (!m_Interactable && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
                    EventSystem.current.SetSelectedGameObject(null);
                OnSetProperty();
            }
        }

        // Not interactable when switched off here or by a CanvasGroup above (up to one that ignores
        // its parent groups).
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (var t = transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group == null || !group.enabled) continue;
                if (!group.interactable) return false;
                if (group.ignoreParentGroups) break;
            }
            return true;
        }

        protected SelectionState currentSelectionState
        {
            get
            {
                if (!IsInteractable()) return SelectionState.Disabled;
                if (isPointerDown && isPointerInside) return SelectionState.Pressed;
                if (isPointerInside || hasSelection) return SelectionState.Highlighted;
                return SelectionState.Normal;
            }
        }

        protected bool IsPressed() { return IsActive() && isPointerDown && isPointerInside; }

        /// <summary>
        /// Property changes always snap to the new look here, while Unity's Selectable fades over
        /// fadeDuration in play mode.
        /// </summary>
        private void OnSetProperty() { EvaluateAndTransitionToSelectionState(true); }

        private void EvaluateAndTransitionToSelectionState(bool instant)
        {
            if (IsActive()) DoStateTransition(currentSelectionState, instant);
        }

        protected virtual void InstantClearState()
        {
            isPointerInside = isPointerDown = hasSelection = false;
            // Only the colour tint is reset here, while Unity's Selectable also fires the normal
            // trigger for Animation and clears the swapped sprite for SpriteSwap.
            if (m_Transition == Transition.ColorTint && m_TargetGraphic != null)
                m_TargetGraphic.CrossFadeColor(Color.white, 0f, true, true);
        }

        /// <summary>
        /// SpriteSwap changes nothing in this stub, while Unity's Selectable puts the matching
        /// sprite from its spriteState on the target image.
        /// </summary>
        protected virtual void DoStateTransition(SelectionState state, bool instant)
        {
            if (!gameObject.activeInHierarchy) return;
            string trigger = null;
            Color tint = Color.white;
            switch (state)
            {
                case SelectionState.Normal: tint = m_Colors.normalColor; trigger = m_AnimationTriggers.normalTrigger; break;
                case SelectionState.Highlighted: tint = m_Colors.highlightedColor; trigger = m_AnimationTriggers.highlightedTrigger; break;
                case SelectionState.Pressed: tint = m_Colors.pressedColor; trigger = m_AnimationTriggers.pressedTrigger; break;
                case SelectionState.Disabled: tint = m_Colors.disabledColor; trigger = m_AnimationTriggers.disabledTrigger; break;
            }
            // For Animation, the trigger is set alone here, while Unity's Selectable first resets
            // the other state triggers and skips an animator that is not active and enabled.
            if (m_Transition == Transition.ColorTint && m_TargetGraphic != null)
                m_TargetGraphic.CrossFadeColor(tint * m_Colors.colorMultiplier, instant ? 0f : m_Colors.fadeDuration, true, true);
            else if (m_Transition == Transition.Animation && animator != null && !string.IsNullOrEmpty(trigger))
                animator.SetTrigger(trigger);
        }

        public virtual void Select()
        {
            if (EventSystem.current == null || EventSystem.current.alreadySelecting) return;
            EventSystem.current.SetSelectedGameObject(gameObject);
        }

        protected override void Awake()
        {
            if (m_TargetGraphic == null) m_TargetGraphic = GetComponent<Graphic>();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            s_List.Add(this);
            if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject) hasSelection = true;
            EvaluateAndTransitionToSelectionState(true);
        }

        protected override void OnDisable()
        {
            s_List.Remove(this);
            InstantClearState();
            base.OnDisable();
        }

        protected override void OnCanvasGroupChanged() { EvaluateAndTransitionToSelectionState(true); }

        /// <summary>
        /// Move events do nothing here, while Unity's Selectable selects the neighbouring
        /// selectable in the move direction, following its navigation settings.
        /// </summary>
        public virtual void OnMove(AxisEventData eventData) { }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (IsInteractable() && EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(gameObject, eventData);
            isPointerDown = true;
            EvaluateAndTransitionToSelectionState(false);
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            isPointerDown = false;
            EvaluateAndTransitionToSelectionState(false);
        }

        public virtual void OnPointerEnter(PointerEventData eventData) { isPointerInside = true; EvaluateAndTransitionToSelectionState(false); }
        public virtual void OnPointerExit(PointerEventData eventData) { isPointerInside = false; EvaluateAndTransitionToSelectionState(false); }
        public virtual void OnSelect(BaseEventData eventData) { hasSelection = true; EvaluateAndTransitionToSelectionState(false); }
        public virtual void OnDeselect(BaseEventData eventData) { hasSelection = false; EvaluateAndTransitionToSelectionState(false); }
    }
}

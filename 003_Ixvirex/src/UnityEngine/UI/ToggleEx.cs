/*
 * A toggle built on Selectable that joins a ToggleExGroup and raises onValueChanged with both the
 * sender and its new state. Clicks and submits flip the state through isOn, while SetUI changes it
 * without the callback. Every real change applies the group rule and then PlayEffect, an empty
 * hook that subclasses use to show the state. Group membership follows the active state: OnEnable
 * re-registers with the stored group, and OnDisable unregisters without forgetting it.
 */
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;
namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    [AddComponentMenu("UI/Extensions/ToggleEx")]
    public class ToggleEx :
        Selectable, IPointerClickHandler, ISubmitHandler, ICanvasElement
    {
        [Serializable]
        public class ToggleExEvent : UnityEvent<ToggleEx, bool> { }

        [SerializeField] protected ToggleExGroup m_Group;
        [SerializeField][Tooltip("Is the toggle currently on or off?")]
        protected bool m_IsOn;
        public ToggleExEvent onValueChanged = new ToggleExEvent();

        protected ToggleEx() { }

        public ToggleExGroup group
        {
            get { return m_Group; }
            set
            {
                SetToggleGroup(value, true);
                PlayEffect();
            }
        }

        public bool isOn
        {
            get { return m_IsOn; }
            set { Set(value); }
        }

        /// <summary>
        /// Passing set as false keeps m_Group. This lets OnDisable unregister and OnEnable
        /// re-register the same group, and only the group setter replaces it.
        /// </summary>
        protected virtual void SetToggleGroup(ToggleExGroup group, bool @set)
        {
            var prev_group = m_Group;
            if (m_Group != null)
                m_Group.UnregisterToggle(this);

            // See notes in Toggle.cs about the reasoning
            if (@set == true)
                m_Group = group;

            if (m_Group != null && IsActive())
                m_Group.RegisterToggle(this);

            // Joining a different group while on tells that group this toggle is on. The
            // re-registration from OnEnable passes the same group, so it skips this step.
            if (group != null && group != prev_group && isOn && IsActive())
                m_Group.NotifyToggleOn(this);
        }

        /// <summary>
        /// Updates the state without invoking onValueChanged, though the group rule and PlayEffect
        /// still run.
        /// </summary>
        public void SetUI(bool value)
        {
            Set(value, false);
        }

        // Whether the toggle is on or off.
        protected virtual void Set(bool value)
        {
            Set(value, true);
        }

        // Whether the toggle is on or off.
        protected virtual void Set(bool value, bool need_callback)
        {
            // An unchanged value returns here, so neither the effect nor the callback fires.
            if (m_IsOn == value)
                return;
            m_IsOn = value;

            // The group could be set to null when not active. In this case let us not try to set to an off state either.
            if (m_Group != null && IsActive())
            {
                // Turning on, or turning off while the group reports no toggle on and forbids
                // switch-off, forces the state on. For example, take the only on toggle of a group
                // with allowSwitchOff false: when it is clicked, m_IsOn becomes false, and if
                // AnyTogglesOn then returns false it snaps back to true, so the callback reports
                // true.
                if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this);
                }
            }

            // Always play the transition
            PlayEffect();
            if (need_callback)
            {
                onValueChanged.Invoke(this, m_IsOn);
            }
        }

        protected virtual void InternalToggle()
        {
            if (!IsActive() || !IsInteractable())
                return;

            // Goes through the isOn setter, so onValueChanged fires.
            isOn = !isOn;
        }

        /// <summary>
        ///     ///可以由显示和动画实现扩展
        /// </summary>
        protected virtual void PlayEffect() { }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetToggleGroup(m_Group, false);
            PlayEffect();
        }

        protected override void Start()
        {
            PlayEffect();
        }

        protected override void OnDisable()
        {
            SetToggleGroup(null, false);
            base.OnDisable();
        }

        public virtual void LayoutComplete()
        {}

        public virtual void GraphicUpdateComplete()
        {}

        public virtual void Rebuild(CanvasUpdate executing)
        { }                

        public virtual void OnPointerClick(UnityEngine.EventSystems.PointerEventData data)
        {
            if (data.button != UnityEngine.EventSystems.PointerEventData.InputButton.Left)
                return;

            InternalToggle();
        }

        public override void OnPointerExit(UnityEngine.EventSystems.PointerEventData data)
        {
            base.OnPointerExit(data);
            // Clearing the EventSystem selection keeps the toggle from staying selected after the
            // pointer leaves or is released.
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
        }

        public override void OnPointerUp(UnityEngine.EventSystems.PointerEventData data)
        {
            base.OnPointerUp(data);
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
        }

        public virtual void OnSubmit(UnityEngine.EventSystems.BaseEventData data)
        {
            InternalToggle();
        }

        UnityEngine.Transform ICanvasElement.transform { get { return transform; } }

        bool ICanvasElement.IsDestroyed()
        {
            return IsDestroyed();
        }
    }
}

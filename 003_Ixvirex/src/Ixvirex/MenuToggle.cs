/*
 * Lobby menu toggle whose animator follows the on state rather than the pointer. An on toggle
 * always gets the highlighted trigger, an off one follows its selection state, and a check-mark
 * image tracks isOn. Pointer up and pointer exit clear the EventSystem selection so the toggle
 * doesn't keep a selected look after use.
 */
namespace Ixvirex {
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    [AddComponentMenu("GunsRush/UI/Lobby/MainMenu/MenuToggle")]
    public class MenuToggle : ToggleEx
                            , IEventSystemHandler
                            , IPointerUpHandler
                            , IPointerExitHandler
    {
        [SerializeField]
        private Image m_CheckMarkImage;

        protected override void PlayEffect() {
            if (animator == null)
                return;

            if (!animator.gameObject.activeInHierarchy)
                return;

            // All four triggers are reset before one is set, so a trigger still pending from an
            // earlier state can't fire after this one.
            animator.ResetTrigger(animationTriggers.normalTrigger);
            animator.ResetTrigger(animationTriggers.pressedTrigger);
            animator.ResetTrigger(animationTriggers.highlightedTrigger);
            animator.ResetTrigger(animationTriggers.disabledTrigger);
            var triggerName = string.Empty;

            if (isOn) {
                triggerName = animationTriggers.highlightedTrigger;
            } else {
                switch (currentSelectionState) {
                    case SelectionState.Normal:
                        triggerName = animationTriggers.normalTrigger;
                        break;
                    case SelectionState.Pressed:
                        triggerName = animationTriggers.pressedTrigger;
                        break;
                    case SelectionState.Highlighted:
                        triggerName = animationTriggers.highlightedTrigger;
                        break;
                    case SelectionState.Disabled:
                        triggerName = animationTriggers.disabledTrigger;
                        break;
                }
            }

            animator.SetTrigger(triggerName);

            try {
                // A failure here, such as an unassigned image, is logged with the object's name
                // instead of propagating out of PlayEffect.
                m_CheckMarkImage.enabled = isOn;
            } catch (System.Exception e) {
                DebugHelper.LogFormat("{0} : {1}", gameObject.name, e);
            }
        }

        public override void OnPointerExit(PointerEventData data) {
            base.OnPointerExit(data);

            // Clearing the selection before replaying the effect lets an off toggle fall back to
            // its pointer-based trigger.
            EventSystem.current.SetSelectedGameObject(null);
            PlayEffect();
        }

        public override void OnPointerUp(PointerEventData data) {
            base.OnPointerUp(data);

            EventSystem.current.SetSelectedGameObject(null);
        }
    }
}

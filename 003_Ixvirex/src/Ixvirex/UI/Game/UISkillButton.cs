/*
 * Defines the skill button components used in battle. SkillButtonBase is a Button subclass with
 * three no-op delegate hooks, and two variants raise those hooks on release or on click.
 * UISkillButton bundles a skill button's UI references. It clears listeners when the button goes
 * back to the pool, positions the button, attaches tutorial hints, and locks or unlocks both
 * possible button components together.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Ixvirex.UI.Game
{
    public class SkillButtonBase : Button
    {
        /// <summary>
        /// The hooks start as no-op actions, so they can be invoked without a null check and
        /// extended with +=.
        /// </summary>
        public UnityEngine.Events.UnityAction Event_OnPointDown = () => { };
        public UnityEngine.Events.UnityAction Event_OnPointUp = () => { };
        public UnityEngine.Events.UnityAction Event_OnPointClick = () => { };

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // The hooks are reset on destroy, so the destroyed button no longer references its
            // subscribers.
            this.Event_OnPointDown = () => { };
            this.Event_OnPointUp = () => { };
            this.Event_OnPointClick = () => { };
        }
    }

    // Passive_UI
    public class SkillButton_AttackHold : SkillButtonBase
    {
        private bool mIsPointerEnter;

        public override void OnPointerEnter(PointerEventData eventData)
        {
            base.OnPointerEnter(eventData);
            mIsPointerEnter = true;
        }

        public override void OnPointerExit(PointerEventData eventData)
        {
            base.OnPointerExit(eventData);
            mIsPointerEnter = false;
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            // A release only counts while the pointer is still over the button. Lifting the
            // pointer after sliding off does nothing, not even the base handler.
            if(mIsPointerEnter)
            {
                base.OnPointerUp(eventData);
                this.Event_OnPointUp();
            }
        }
    }

    // Fixed_UI
    public class SkillButton_Fixed : SkillButtonBase
    {
        public override void OnPointerClick( PointerEventData eventData )
        {
            // The base click runs the onClick listeners before the hook fires.
            base.OnPointerClick(eventData);
            this.Event_OnPointClick();
        }
    }

    public class UISkillButton : MonoBehaviour,ITutorialHint
    {
        public SkillButtonBase UIButton;
        public CustomButton UIButton_Cus;
        public Image UICDImage;
        public Image UIBlockImage;
        public Text UICDText;
        public RawImage UIIcon;
        [Tooltip("新手教學提示專用")]
        public GameObject HintRoot;

        public List<UIBullet> UIFieldCount;
        public Image UsingPic;
        private RectTransform mRectTrans;

        /// <summary>
        /// Trigger type recorded by SetUIType. GameSkillUI's pool matches reused buttons on it.
        /// </summary>
        public SkillData.TriggerType UIType { get; private set; }

        public void RemoveEvents()
        {
            // Only UnityEvent listeners are cleared. The delegate hooks on UIButton are not
            // touched here.
            if (null != UIButton)
            {
                UIButton.onClick.RemoveAllListeners();
            }

            if(null != UIButton_Cus)
            {
                UIButton_Cus.onPointerDown.RemoveAllListeners();
                UIButton_Cus.onPointerUp.RemoveAllListeners();
                UIButton_Cus.onPointerExit.RemoveAllListeners();
            }
        }

        public void SetUIType(SkillData.TriggerType _Type)
        {
            UIType = _Type;
        }

        public void SetMovePos(Vector3 _targetPos)
        {
            // The RectTransform is fetched on first use and then cached.
            if (mRectTrans == null)
            {
                mRectTrans = this.gameObject.GetComponent<RectTransform>();
            }

            mRectTrans.localPosition = _targetPos;

            if (null != UIButton_Cus)
            {
                // The same position is also handed to the custom button.
                UIButton_Cus.SaveButtonPosition(_targetPos);
            }
        }

        public void LoadHint(RectTransform _hint)
        {
            // The hint is parented without keeping its world position and stretched to fill
            // HintRoot with zero offsets. It stays hidden until OpenHint is called.
            HintRoot.SetActive(false);
            _hint.SetParent(HintRoot.transform, false);
            _hint.anchorMax = Vector2.one;
            _hint.anchorMin = Vector2.zero;
            _hint.pivot = new Vector2(0.5f, 0.5f);
            _hint.offsetMax = Vector2.zero;
            _hint.offsetMin = Vector2.zero;

            _hint.SetDefaultScale();
        }

        public void OpenHint()
        {
            if (HintRoot == null)
                return;
            HintRoot.SetActive(true);
        }

        public void CloseHint()
        {
            if (HintRoot == null)
                return;
            HintRoot.SetActive(false);
        }


        public void Lock()
        {
            if (this.UIButton != null)
            {
                this.UIButton.interactable = false;
                this.UIButton.enabled = false;

                if (this.UIButton.targetGraphic != null)
                {
                    // Tints the target graphic with the button's disabled color. Unlock sets it to
                    // white rather than restoring an earlier color.
                    this.UIButton.targetGraphic.color = this.UIButton.colors.disabledColor;
                }
            }
            if (null != this.UIButton_Cus)
            {
                this.UIButton_Cus.Lock();
                this.UIButton_Cus.enabled = false;
            }
        }

        public void Unlock()
        {
            if (UIButton != null)
            {
                this.UIButton.enabled = true;
                this.UIButton.interactable = true;

                if (this.UIButton.targetGraphic != null)
                {
                    this.UIButton.targetGraphic.color = Color.white;
                }
            }

            if (null != this.UIButton_Cus)
            {
                this.UIButton_Cus.Unlock();
                this.UIButton_Cus.enabled = true;
            }
        }
    }
}

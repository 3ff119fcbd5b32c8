/*
 * UI for one skill button: the button, the cooldown and block images, the icon and the tutorial
 * hint root. On pointer release, unless an attack is being held, it finds the UISkillButton under
 * the pointer and marks only that button's skill as the attack link across SkillManager's
 * dictionary. It then asks SkillManager to set the attack skill. It also repositions the button,
 * attaches and toggles tutorial hints, and enables or disables the Button.
 */
using Ixvirex.TableSystem;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Ixvirex
{
    public class UISkillButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler, ITutorialHint
    {

        public Button UIButton;
        public CustomButton UIButton_Cus;
        public Image UICDImage;
        public Image UIBlockImage;
        public Text UICDText;

        public SkillData.TriggerType UIType { get; private set; }
        public RawImage UIIcon;

        [Tooltip("新手教學提示專用")]
        public GameObject HintRoot;

        /// <summary>
        /// Removes every listener, including those added elsewhere, from both button kinds, and
        /// skips any that are null.
        /// </summary>
        public void RemoveEvents()
        {
            if (UIButton != null)
            {
                UIButton.onClick.RemoveAllListeners();
            }

            if (UIButton_Cus != null)
            {
                UIButton_Cus.onPointerDown.RemoveAllListeners();
                UIButton_Cus.onPointerUp.RemoveAllListeners();
                UIButton_Cus.onPointerExit.RemoveAllListeners();
            }
        }

        public List<UIBullet> UIFieldCount;
        public Image UsingPic;

        private RectTransform mRectTrans;

        public void SetUIType(SkillData.TriggerType _Type)
        {
            this.UIType = _Type;
        }

        // 按下
        public void OnPointerDown(PointerEventData _data)
        {
        }

        // 滑出
        public void OnPointerExit(PointerEventData _data)
        {
        }

        // 放開
        public void OnPointerUp(PointerEventData _data)
        {
            // 有 ... 正進行投擲，所以不改變投擲鍵
            if (AttackManager.Instance.IsHolding)
            {
                return;
            }

            // pointerCurrentRaycast is the object under the pointer at release, which can differ
            // from where the press began.
            RaycastResult HittedObj = _data.pointerCurrentRaycast;
            UISkillButton HittedUI = null;
            // 找到按下的技能 UI
            if (HittedObj.gameObject != null)
            {
                // GetComponentInParent lets hits on child graphics such as the icon or text
                // resolve to their owning button.
                HittedUI = HittedObj.gameObject.GetComponentInParent<UISkillButton>();
            }

            // 有找到 UI 
            if (HittedUI != null)
            {
                // 設置所有技能攻擊鍵
                foreach (KeyValuePair<Skillbase, UISkillButton> SD in SkillManager.Instance.SkillUIDict)
                {
                    // Each skill whose button is the hit one is set true, and every other skill
                    // false.
                    SD.Key.IsAttackLink = (SD.Value == HittedUI);
                }
            }
            else
            {
                // 設置原本攻擊鍵
                foreach (KeyValuePair<Skillbase, UISkillButton> SD in SkillManager.Instance.SkillUIDict)
                {
                    SD.Key.IsAttackLink = SD.Key.IsAttackLink;
                }
            }

            // 設置主角攻擊鍵
            SkillManager.Instance.SetAttackSkill();
        }

        /// <summary>
        /// Caches the RectTransform on the first call; the custom button, if present, also saves
        /// the new position.
        /// </summary>
        public void SetMovePos(Vector3 _targetPos)
        {
            if (mRectTrans == null)
            {
                mRectTrans = this.gameObject.GetComponent<RectTransform>();
            }

            mRectTrans.localPosition = _targetPos;

            if (UIButton_Cus != null)
            {
                UIButton_Cus.SaveButtonPosition(_targetPos);
            }
        }

        public void LoadHint(RectTransform _hint)
        {
            // LoadHint needs HintRoot to be set. The hint stays hidden after loading until
            // OpenHint is called.
            HintRoot.SetActive(false);

            // Passing false keeps local values; anchors 0..1 with zero offsets then stretch the
            // hint over the whole HintRoot.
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
            // Does nothing when no hint root is assigned.
            if (HintRoot == null)
            {
                return;
            }

            HintRoot.SetActive(true);
        }

        public void CloseHint()
        {
            if (HintRoot == null)
            {
                return;
            }

            HintRoot.SetActive(false);
        }

        public void Lock()
        {
            // Only the standard Button is disabled; the CustomButton is left as it is.
            UIButton.enabled = false;
        }

        public void Unlock()
        {
            UIButton.enabled = true;
        }
    }
}

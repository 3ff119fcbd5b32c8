/*
 * Builds and manages the on-screen skill buttons for a battle. CreateSkillButton takes the battle
 * skills from the SkillManager singleton. For each skill it reuses a pooled button or clones the
 * template for that trigger type, wires the button's input to the skill and registers the pair in
 * SkillManager.SkillUIDict, then places the buttons on the configured slots. The show, hide, lock
 * and hint methods then act on the resulting mButtonMenu list through 1-based indices. Update
 * turns the link image into a pointer aimed at whatever icon SetLinkSkill last supplied, and
 * SetSkillHold switches between the two hold effects.
 */
using Ixvirex.UI.Game;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Ixvirex
{
    public class GameSkillUI : MonoBehaviour
    {
        [SerializeField]
        private UISkillButton m_FixedButton;
        [SerializeField]
        private UISkillButton m_DragButton;
        [SerializeField]
        private UISkillButton m_PassiveButton;
        [SerializeField]
        private UnityEngine.UI.Image m_SkillLink;
        public UnityEngine.UI.Image SkillLink { get { return m_SkillLink; } }
        [SerializeField]
        private GameObject m_PreHoldEffect;
        [SerializeField]
        private GameObject m_HoldingEffect;

        /// <summary>
        /// Layout slots for the buttons. ArrangementSkillButtons reads slot i for the i-th button,
        /// so there must be at least as many entries as battle skills.
        /// </summary>
        [SerializeField]
        private List<RectTransform> m_SkillButtonPos;
        /// <summary>
        /// Set to true only at the end of a full CreateSkillButton run. The early return when
        /// templates are missing leaves it as it was.
        /// </summary>
        public bool IsUIInitialed { get; private set; }
        /// <summary>
        /// Icon the link image points toward. A null value makes Update hide the link image.
        /// </summary>
        private UnityEngine.UI.Image mLinkSkillIcon;
        /// <summary>
        /// Pool of buttons detached from their skills by a previous CreateSkillButton call.
        /// CreateSingleSkillUI takes from it when the trigger type matches.
        /// </summary>
        private List<UISkillButton> mButtonRecycle = new List<UISkillButton>();
        /// <summary>
        /// Buttons in skill order. A button's index plus one is the public index used by
        /// ShowButton, HideButton, LockButton and the hint methods.
        /// </summary>
        private List<UISkillButton> mButtonMenu = new List<UISkillButton>();

        void Awake()
        {
        }

        /// <summary>
        /// Update is called once per frame
        /// </summary>
        void Update()
        {
            if (mLinkSkillIcon != null)
            {
                SkillLink.enabled = true;
                // LookRotation with forward fixed on the z axis turns the local up axis toward the
                // target icon. For example, a target straight to the right gives up = (1,0,0) and
                // a z angle of 270 degrees.
                Quaternion rotation = Quaternion.LookRotation(Vector3.forward, mLinkSkillIcon.rectTransform.position - SkillLink.rectTransform.position);
                // Only the z angle is kept, so the image stays flat in the canvas plane and only
                // spins around its normal.
                Quaternion result = Quaternion.Euler(new Vector3(0,0,rotation.eulerAngles.z));
                SkillLink.rectTransform.localRotation = result;
            }
            else
            {
                SkillLink.enabled = false;
            }
        }

        private void OnDestroy()
        {
        }

        public void ShowAll()
        {
            for(int i = 0; i < mButtonMenu.Count ; i++)
            {
                mButtonMenu[i].gameObject.SetActive(true);
            }
        }

        public void HideAll()
        {
            for (int i = 0; i < mButtonMenu.Count; i++)
            {
                mButtonMenu[i].gameObject.SetActive(false);
            }
        }

        public void UnlockAll()
        {
            for (int i = 0; i < mButtonMenu.Count; i++)
            {
                mButtonMenu[i].Unlock();
            }
        }

        public void ShowButton(int _index)
        {
            // Indices are 1-based. With three buttons, 1 to 3 are accepted, while 0 or 4 are
            // logged and ignored.
            if(_index > mButtonMenu.Count || _index <= 0)
            {
                DebugHelper.LogErrorFormat("SkillButton Out of range:{0}", _index);
                return;
            }
            mButtonMenu[_index-1].gameObject.SetActive(true);
        }
        public void HideButton(int _index)
        {
            if (_index > mButtonMenu.Count || _index <= 0)
            {
                DebugHelper.LogErrorFormat("SkillButton Out of range:{0}", _index);
                return;
            }
            mButtonMenu[_index-1].gameObject.SetActive(false);
        }
        public void LockButton(int _index)
        {
            if (_index > mButtonMenu.Count || _index <= 0)
            {
                DebugHelper.LogErrorFormat("SkillButton Out of range:{0}", _index);
                return;
            }
            mButtonMenu[_index-1].Lock();
        }
        public void LoadButtonHint(int _index, RectTransform _hint)
        {
            if (_index > mButtonMenu.Count || _index <= 0)
            {
                DebugHelper.LogErrorFormat("SkillButton Out of range:{0}", _index);
                // The hint that could not be attached is destroyed, so the caller's hint object is
                // not left behind.
                Destroy(_hint.gameObject);
                return;
            }
            mButtonMenu[_index-1].LoadHint(_hint);
        }
        public void ShowButtonHint(int _index)
        {
            if (_index > mButtonMenu.Count || _index <= 0)
            {
                DebugHelper.LogErrorFormat("SkillButton Out of range:{0}", _index);
                return;
            }
            mButtonMenu[_index-1].OpenHint();
        }
        public void CloseAllButtonHints()
        {
            for(int i = 0; i < mButtonMenu.Count; i++)
            {
                mButtonMenu[i].CloseHint();
            }
        }

        public void SetLinkSkill(UnityEngine.UI.Image _linkSkill)
        {
            mLinkSkillIcon = _linkSkill;
        }

        /// <summary>
        /// Status 1 shows only the pre-hold effect, 2 shows only the holding effect, and any other
        /// value hides both. Nothing happens unless both effect objects are assigned.
        /// </summary>
        public void SetSkillHold(int _status)
        {
            if (m_PreHoldEffect == null || m_HoldingEffect == null)
                return;
            switch(_status)
            {
                case 1:
                    m_PreHoldEffect.SetActive(true);
                    m_HoldingEffect.SetActive(false);
                    break;
                case 2:
                    m_PreHoldEffect.SetActive(false);
                    m_HoldingEffect.SetActive(true);
                    break;
                default:
                    m_PreHoldEffect.SetActive(false);
                    m_HoldingEffect.SetActive(false);
                    break;
            }
        }

        // 產生Skillbase的UI
        public void CreateSkillButton()
        {
            // Every button from the previous build goes back into the pool before the dictionary
            // is cleared. Its listeners are removed, it is hidden, and its skill is detached from
            // it.
            foreach (var skill in MonoSingletonBase<SkillManager>.Instance.SkillUIDict)
            {
                mButtonRecycle.Add(skill.Value);
                skill.Value.RemoveEvents();
                skill.Value.gameObject.SetActive(false);
                skill.Key.SetUI(null);
            }
            MonoSingletonBase<SkillManager>.Instance.SkillUIDict.Clear();
            // A fresh list is assigned, so the index-based methods only see the buttons built
            // below.
            mButtonMenu = new List<UISkillButton>();

            // Only the fixed and passive templates are checked. If either is missing, the method
            // returns with the menu empty and the old buttons pooled.
            if (m_FixedButton == null || m_PassiveButton == null )
            {
                Dean.Log("沒有設定Skill按鈕UI參照物件");
                return;
            }
            for (int i = 0; i < MonoSingletonBase<SkillManager>.Instance.MyBattleSkillList.Count; i++)
            {
                Skillbase _skill = MonoSingletonBase<SkillManager>.Instance.MyBattleSkillList[i] as Skillbase;
                UISkillButton instance = null;
                instance = CreateSingleSkillUI(_skill);
                // Each new button starts on the first slot. ArrangementSkillButtons moves it to
                // its own slot after the loop.
                instance.SetMovePos(m_SkillButtonPos[0].localPosition);
                mButtonMenu.Add(instance);
                // The trigger type decides the wiring. A click triggers a fixed skill. Press and
                // release on the custom button press and then trigger a drag skill. A release over
                // the button links an attack-hold skill.
                switch (_skill.SData.ActionType)
                {
                    case SkillData.TriggerType.FixedButton:
                        instance.UIButton.Event_OnPointClick += _skill.TriggerSkill;
                        break;
                    case SkillData.TriggerType.DragButton:
                        instance.UIButton_Cus.onPointerDown.AddListener(_skill.PressSkill);
                        instance.UIButton_Cus.onPointerUp.AddListener(_skill.TriggerSkill);
                        break;
                    case SkillData.TriggerType.AttackHold:
                        instance.UIButton.Event_OnPointUp += _skill.LinkSkill;
                        break;
                    default:
                        DebugHelper.LogWarning("未處理的技能Type: " + _skill.SData.ActionType);
                        break;
                }
                MonoSingletonBase<SkillManager>.Instance.SkillUIDict.Add(_skill, instance);
                _skill.SetUI(instance);
                instance.SetUIType(_skill.SData.ActionType);
                // Only the skill whose button is first in the menu is marked as the attack link.
                _skill.IsAttackLink = mButtonMenu.IndexOf(instance) == 0;
                AssetManUtility.SetIconFromBundle(instance.UIIcon, string.Format("pic/character_skill/{0}", MonoSingletonBase<SkillManager>.Instance.MyBattleSkillList[i].SData.IconName));
            }

            // SetAttackSkill runs only after every skill has its button and link flag. The buttons
            // are then laid out and the UI is flagged as ready.
            MonoSingletonBase<SkillManager>.Instance.SetAttackSkill();
            ArrangementSkillButtons();
            IsUIInitialed = true;
        }

        private void ArrangementSkillButtons()
        {
            for (int i = 0; i < mButtonMenu.Count; i++)
            {
                mButtonMenu[i].gameObject.SetActive(true);
                var targetPosition = m_SkillButtonPos[i].localPosition;
                mButtonMenu[i].SetMovePos(targetPosition);
            }
        }

        private UISkillButton CreateSingleSkillUI(Skillbase _skill)
        {
            UISkillButton instance = null;
            // A pooled button is reused only when its UIType equals the skill's trigger type. The
            // first match is taken out of the pool.
            for (int i = 0; i < mButtonRecycle.Count; i++)
            {
                if(mButtonRecycle[i].UIType == _skill.SData.ActionType)
                {
                    instance = mButtonRecycle[i];
                    mButtonRecycle.Remove(instance);
                    break;
                }
            }

            if(instance == null)
            {
                UISkillButton template = null;
                switch (_skill.SData.ActionType)
                {
                    case SkillData.TriggerType.FixedButton:
                        template = m_FixedButton;
                        break;
                    case SkillData.TriggerType.DragButton:
                        template = m_DragButton;
                        break;
                    case SkillData.TriggerType.AttackHold:
                        template = m_PassiveButton;
                        break;
                }
                // A new clone is parented to the UI manager's Canvas0 and moved to the last
                // sibling position, so it renders above that canvas's earlier children.
                instance = Instantiate(template, Vector3.zero, Quaternion.identity) as UISkillButton;
                instance.transform.SetParent(MonoSingletonBase<UIManager>.Instance.Canvas0.transform);
                instance.transform.SetAsLastSibling();
            }
            instance.gameObject.SetActive(true);
            // Both reused and newly cloned buttons are activated and have their scale forced back
            // to one.
            instance.GetComponent<RectTransform>().localScale = Vector3.one;
            return instance;
        }

    }
}

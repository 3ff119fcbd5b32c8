/*
 * Sets up the in-game HUD each time this object is enabled, either hiding every button and skill
 * or resetting locks and hints and then applying the Inspector lists to show, hide, lock or hint
 * single buttons. Extra GameObjects are switched on or off afterwards in both cases. Normal
 * buttons go through the UIManager singleton, and skill buttons go through its SkillUI using slot
 * numbers 1 to 3. Skill show and hide changes are also broadcast on two static events. Awake
 * caches the singleton, and Unity runs it before OnEnable, so the first activation can already use
 * it.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Ixvirex.Tutorials
{
    public class GameUISettings : MonoBehaviour
    {
        /// <summary>
        /// When true, OnEnable takes the hide-everything branch and ignores the show, hide, lock
        /// and hint lists; the element lists still apply.
        /// </summary>
        [SerializeField]
        private bool m_IsHideAll = false;
        /// <summary>
        /// The button lists are processed in the order show, hide, lock, hints, so a button listed
        /// in both m_ShowButtons and m_HideButtons ends up hidden. Types outside a loop's switch
        /// cases, such as MedKit or Item, are skipped without any error.
        /// </summary>
        [SerializeField]
        private TutorialData.ButtonType[] m_ShowButtons = new TutorialData.ButtonType[0];
        [SerializeField]
        private TutorialData.ButtonType[] m_HideButtons = new TutorialData.ButtonType[0];
        [SerializeField]
        private TutorialData.ButtonType[] m_LockButtons = new TutorialData.ButtonType[0];
        [Tooltip("實際同時只會顯示一個,用Array比較好控制顯示")]
        [SerializeField]
        private TutorialData.ButtonType[] m_ShowHints = new TutorialData.ButtonType[0];

        /// <summary>
        /// Applied after the button setup in both branches; m_HideElements runs after this list, so
        /// an object listed in both ends inactive.
        /// </summary>
        [SerializeField]
        private GameObject[] m_ShowElements = new GameObject[0];
        [SerializeField]
        private GameObject[] m_HideElements = new GameObject[0];


        /// <summary>
        /// Static, so subscribers hear from every GameUISettings instance; the code shown raises it
        /// only with Skill_1 to Skill_3 or SkillHint.
        /// </summary>
        public static event Action<TutorialData.ButtonType> Event_ShowSkillButton = null;

        public static event Action<TutorialData.ButtonType> Event_HideSkillButton = null;

        private UIManager mUI = null;

        private void Awake()
        {
            mUI = MonoSingletonBase<UIManager>.Instance;
        }

        private void OnEnable()
        {
            if(m_IsHideAll)
            {
                // This branch does no unlock or hint reset; it hides everything and then notifies
                // hide listeners for all three skill slots and the skill hint.
                mUI.HideAllButtons();
                mUI.SkillUI.HideAll();
                if(Event_HideSkillButton != null)
                {
                    Event_HideSkillButton(TutorialData.ButtonType.Skill_1);
                    Event_HideSkillButton(TutorialData.ButtonType.Skill_2);
                    Event_HideSkillButton(TutorialData.ButtonType.Skill_3);
                    Event_HideSkillButton(TutorialData.ButtonType.SkillHint);
                }
            }
            else
            {
                // Locks and hints are reset on both the main buttons and the skill UI first, so
                // only this object's lists decide the final state.
                mUI.UnlockAllButtons();
                mUI.CloseAllButtonHints();
                mUI.SkillUI.UnlockAll();
                mUI.SkillUI.CloseAllButtonHints();

                for(int i = 0; i < m_ShowButtons.Length; ++i)
                {
                    var button = m_ShowButtons[i];
                    switch (button)
                    {
                        case TutorialData.ButtonType.Attack:
                        case TutorialData.ButtonType.Dodge:
                        case TutorialData.ButtonType.Reload:
                            // Only the three types that ConvertUIButton maps directly reach it
                            // here, so its error fallback is not triggered from this loop.
                            mUI.ShowButton(ConvertUIButton(button));
                            break;

                        case TutorialData.ButtonType.Skill_1:
                        case TutorialData.ButtonType.Skill_2:
                        case TutorialData.ButtonType.Skill_3:
                            // ConvertSkillButton turns Skill_1 to Skill_3 into slots 1 to 3, so
                            // for example Skill_2 shows skill slot 2; the listeners are then told
                            // which skill became visible.
                            mUI.SkillUI.ShowButton(ConvertSkillButton(button));
                            if (Event_ShowSkillButton != null)
                            {
                                Event_ShowSkillButton(button);
                            }
                            break;

                        // SkillHint has no button of its own in this loop; it is only forwarded to
                        // the show listeners.
                        case TutorialData.ButtonType.SkillHint:
                            if (Event_ShowSkillButton != null)
                            {
                                Event_ShowSkillButton(TutorialData.ButtonType.SkillHint);
                            }
                            break;
                    }
                }

                for (int i = 0; i < m_HideButtons.Length; ++i)
                {
                    var button = m_HideButtons[i];
                    switch (button)
                    {
                        case TutorialData.ButtonType.Attack:
                        case TutorialData.ButtonType.Dodge:
                        case TutorialData.ButtonType.Reload:
                            mUI.HideButton(ConvertUIButton(button));
                            break;

                        case TutorialData.ButtonType.Skill_1:
                        case TutorialData.ButtonType.Skill_2:
                        case TutorialData.ButtonType.Skill_3:
                            mUI.SkillUI.HideButton(ConvertSkillButton(button));
                            if (Event_HideSkillButton != null)
                            {
                                Event_HideSkillButton(button);
                            }
                            break;

                        case TutorialData.ButtonType.SkillHint:
                            if (Event_HideSkillButton != null)
                            {
                                Event_HideSkillButton(TutorialData.ButtonType.SkillHint);
                            }
                            break;
                    }
                }

                // Locking covers only the normal buttons and the skill slots; SkillHint entries
                // are ignored.
                for (int i = 0; i < m_LockButtons.Length; ++i)
                {
                    var button = m_LockButtons[i];
                    switch (button)
                    {
                        case TutorialData.ButtonType.Attack:
                        case TutorialData.ButtonType.Dodge:
                        case TutorialData.ButtonType.Reload:
                            mUI.LockButton(ConvertUIButton(button));
                            break;

                        case TutorialData.ButtonType.Skill_1:
                        case TutorialData.ButtonType.Skill_2:
                        case TutorialData.ButtonType.Skill_3:
                            mUI.SkillUI.LockButton(ConvertSkillButton(button));
                            break;
                    }
                }

                // Attack and Dodge use the UIManager hint, and Skill_1 to Skill_3 use SkillUI
                // slots 1 to 3; Reload and every other type get no hint.
                for (int i = 0; i < m_ShowHints.Length; ++i)
                {
                    var button = m_ShowHints[i];
                    switch (button)
                    {
                        case TutorialData.ButtonType.Attack:
                            mUI.ShowButtonHint(UIManager.ButtonType.Attack);
                            break;

                        case TutorialData.ButtonType.Dodge:
                            mUI.ShowButtonHint(UIManager.ButtonType.Dodge);
                            break;

                        case TutorialData.ButtonType.Skill_1:
                            mUI.SkillUI.ShowButtonHint(1);
                            break;

                        case TutorialData.ButtonType.Skill_2:
                            mUI.SkillUI.ShowButtonHint(2);
                            break;

                        case TutorialData.ButtonType.Skill_3:
                            mUI.SkillUI.ShowButtonHint(3);
                            break;
                    }
                }

            }

            for(int i = 0; i < m_ShowElements.Length; ++i)
            {
                m_ShowElements[i].SetActive(true);
            }
            for (int i = 0; i < m_HideElements.Length; ++i)
            {
                m_HideElements[i].SetActive(false);
            }
        }

        /// <summary>
        /// Maps Attack, Dodge, Reload, MedKit and Item one to one; any other value logs an error
        /// and returns Item as the fallback.
        /// </summary>
        private UIManager.ButtonType ConvertUIButton(TutorialData.ButtonType _type)
        {
            switch (_type)
            {
                case TutorialData.ButtonType.Attack: return UIManager.ButtonType.Attack;
                case TutorialData.ButtonType.Dodge: return UIManager.ButtonType.Dodge;
                case TutorialData.ButtonType.Reload: return UIManager.ButtonType.Reload;
                case TutorialData.ButtonType.MedKit: return UIManager.ButtonType.MedKit;
                case TutorialData.ButtonType.Item: return UIManager.ButtonType.Item;
            }

            DebugHelper.LogErrorFormat("無法轉換UIButton, ButtonType:{0}", _type);

            return UIManager.ButtonType.Item;
        }

        /// <summary>
        /// Returns the 1-based skill slot for Skill_1 to Skill_3; any other type logs an error and
        /// returns -1.
        /// </summary>
        private int ConvertSkillButton(TutorialData.ButtonType _type)
        {
            switch (_type)
            {
                case TutorialData.ButtonType.Skill_1: return 1;
                case TutorialData.ButtonType.Skill_2: return 2;
                case TutorialData.ButtonType.Skill_3: return 3;
            }

            DebugHelper.LogErrorFormat("無法轉換技能按鈕:{0}", _type);
            return -1;
        }
    }
}

/*
 * A collapsible tutorial panel that shows skill names and descriptions behind a single main
 * button. Clicking the button expands the panel and hides the UI's 3D objects. Any camera drag,
 * own skill use, reload or action-button press collapses it again, and while this object is active
 * it shows those 3D objects back. Tutorial settings events turn each skill's texts on or off and
 * activate or deactivate the whole hint, and Initial fills the texts from localization. Awake
 * hooks the static events and starts collapsed, and OnDestroy must unhook the same set.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tutorials.Game
{
    public class SkillHint : MonoBehaviour
    {
        [SerializeField]
        Button m_MainButton;
        [SerializeField]
        CanvasGroup m_CanvasGroup;
        [SerializeField]
        Text[] m_SkillTitles = new Text[0];
        [SerializeField]
        Text[] m_SkillDescriptions = new Text[0];

        /// <summary>
        /// Collapsing at the end of Awake, through OnContentSensor_Click, makes the panel start
        /// hidden behind the main button.
        /// </summary>
        void Awake()
        {
            InputManager.Event_CameraControlBegin += Event_InputAnything;
            InputManager.Event_CameraControlEnd += Event_InputAnything;
            SkillManager.Event_MeUseSkill += Event_UseSkill;
            AttackManager.Event_PressReload += Event_Reload;
            UIManager.Event_ActionButtonDown += Event_ActionButtonDown;

            GameUISettings.Event_ShowSkillButton += Event_ShowSkillButton;
            GameUISettings.Event_HideSkillButton += Event_HideSkillButton;
            Ixvirex.Game.GameEventDispatcher.Event_OnWaitingForReborn += Event_OnWaitingForReborn;

            m_MainButton.onClick.AddListener(OnMainButton_Click);
            OnContentSensor_Click();
        }

        /// <summary>
        /// The events are static, so without these removals they would keep calling into this
        /// destroyed component. Each += in Awake needs a matching -= here.
        /// </summary>
        void OnDestroy()
        {
            InputManager.Event_CameraControlBegin -= Event_InputAnything;
            InputManager.Event_CameraControlEnd -= Event_InputAnything;
            SkillManager.Event_MeUseSkill -= Event_UseSkill;
            AttackManager.Event_PressReload -= Event_Reload;
            UIManager.Event_ActionButtonDown -= Event_ActionButtonDown;

            GameUISettings.Event_ShowSkillButton -= Event_ShowSkillButton;
            GameUISettings.Event_HideSkillButton -= Event_HideSkillButton;
            Ixvirex.Game.GameEventDispatcher.Event_OnWaitingForReborn -= Event_OnWaitingForReborn;

            m_MainButton.onClick.RemoveListener(OnMainButton_Click);
        }

        /// <summary>
        /// Fills title i and description i from localization keys built by inserting the skill
        /// name. For example, skill "S1" gives the description key "tip/S1". _skills must be no
        /// longer than either text array, or the indexing throws.
        /// </summary>
        public void Initial(string[] _skills)
        {
            for (int i = 0; i < _skills.Length; i++)
            {
                var title = m_SkillTitles[i];
                var desc = m_SkillDescriptions[i];
                string skill = _skills[i];
                title.text = Localization.GetFormat("技能名稱/{0}", skill);
                desc.text = Localization.GetFormat("tip/{0}", skill);
            }
        }

        public void Open()
        {
            OnMainButton_Click();
        }

        /// <summary>
        /// Sets the collapsed state: main button shown, panel hidden. Unlike OnContentSensor_Click,
        /// it leaves the 3D objects as they are.
        /// </summary>
        public void Hide()
        {
            m_MainButton.gameObject.SetActive(true);
            m_CanvasGroup.SetActiveWithAlpha(false);
        }

        /// <summary>
        /// Sets the expanded state, the reverse of Hide. The 3D objects are hidden only when a
        /// UIManager exists and holds them.
        /// </summary>
        void OnMainButton_Click()
        {
            m_MainButton.gameObject.SetActive(false);
            m_CanvasGroup.SetActiveWithAlpha(true);
            if (UIManager.IsExists && UIManager.Instance.UI_3DObjects != null)
            {
                UIManager.Instance.UI_3DObjects.Hide();
            }
        }

        /// <summary>
        /// Always collapses first. It then restores the 3D objects only while this object itself is
        /// active, so an inactive hint that still receives input events does not show them.
        /// </summary>
        void OnContentSensor_Click()
        {
            Hide();

            if (!gameObject.activeSelf)
            {
                return;
            }

            if (UIManager.IsExists && UIManager.Instance.UI_3DObjects != null)
            {
                UIManager.Instance.UI_3DObjects.Show();
            }
        }

        void Event_InputAnything(int _fingerID, Vector2 _pos)
        {
            OnContentSensor_Click();
        }

        void Event_UseSkill(SkillType _skillType)
        {
            OnContentSensor_Click();
        }

        void Event_Reload()
        {
            OnContentSensor_Click();
        }

        void Event_ActionButtonDown()
        {
            OnContentSensor_Click();
        }

        /// <summary>
        /// Only collapses; the 3D objects are not shown again on this path.
        /// </summary>
        void Event_OnWaitingForReborn()
        {
            Hide();
        }

        /// <summary>
        /// Skill_1, Skill_2 and Skill_3 enable the text pair at index 0, 1 and 2, and SkillHint
        /// activates the whole hint. Any other button type is ignored.
        /// </summary>
        void Event_ShowSkillButton(TutorialData.ButtonType _btnType)
        {
            switch (_btnType)
            {
                case TutorialData.ButtonType.Skill_1:
                    m_SkillTitles[0].enabled = true;
                    m_SkillDescriptions[0].enabled = true;
                    break;
                case TutorialData.ButtonType.Skill_2:
                    m_SkillTitles[1].enabled = true;
                    m_SkillDescriptions[1].enabled = true;
                    break;
                case TutorialData.ButtonType.Skill_3:
                    m_SkillTitles[2].enabled = true;
                    m_SkillDescriptions[2].enabled = true;
                    break;

                case TutorialData.ButtonType.SkillHint:
                    this.gameObject.SetActive(true);
                    break;
            }
        }

        void Event_HideSkillButton(TutorialData.ButtonType _btnType)
        {
            switch (_btnType)
            {
                case TutorialData.ButtonType.Skill_1:
                    m_SkillTitles[0].enabled = false;
                    m_SkillDescriptions[0].enabled = false;
                    break;
                case TutorialData.ButtonType.Skill_2:
                    m_SkillTitles[1].enabled = false;
                    m_SkillDescriptions[1].enabled = false;
                    break;
                case TutorialData.ButtonType.Skill_3:
                    m_SkillTitles[2].enabled = false;
                    m_SkillDescriptions[2].enabled = false;
                    break;

                // Collapsing before deactivating lets OnContentSensor_Click still see the object
                // as active and show the 3D objects back. In the reverse order they would stay
                // hidden.
                case TutorialData.ButtonType.SkillHint:
                    OnContentSensor_Click();
                    this.gameObject.SetActive(false);
                    break;
            }
        }
    }
}

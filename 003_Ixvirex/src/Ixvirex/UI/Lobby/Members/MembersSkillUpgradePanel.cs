/*
 * Shows a character's skill tree as a row of skill cells and lets the player upgrade the next
 * skill with gold or diamonds. Show takes a RoleData, rebuilds every cell from the role's skills
 * and subscribes to the upgrade socket event; Hide unsubscribes and fades out. The upgrade buttons
 * open a confirm dialog. A successful socket reply plays the arrow and level-up animations, and
 * their end handlers rebuild the data and show a success message. One reusable tween fades the
 * canvas group in and out and gates raycasts, so the panel takes no input while fading out.
 */
namespace Ixvirex.UI.Lobby.Members
{
    using DG.Tweening;
    using DG.Tweening.Core;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;

    [AddComponentMenu("GunsRush/UI/Lobby/Members/MembersSkillUpgradePanel")]
    public class MembersSkillUpgradePanel : PanelEx
    {
        [SerializeField]
        private CanvasGroup m_CanvasGroup;
        [SerializeField]
        private ButtonEx m_UpgradeDiamondButton;
        [SerializeField]
        private Text m_UpgradeDiamondText;
        [SerializeField]
        private ButtonEx m_UpgradeGoldButton;
        [SerializeField]
        private Text m_UpgradeGoldText;
        [SerializeField]
        private Text m_UpgradeLevelText;
        [SerializeField]
        private Text m_SkillNameText;
        [SerializeField]
        private Text m_UpgradeText;
        [SerializeField]
        private Effect m_NowSkillEffect;
        [SerializeField]
        private Effect m_NextSkillEffect;
        [SerializeField]
        private Skill[] m_Skills;
        /// <summary>
        /// Counts end events of the next cell's arrow animation since the last successful upgrade;
        /// the level-up animation starts on the second one.
        /// </summary>
        [NonSerialized]
        private int mCount;
        [NonSerialized]
        private Tweener mShowHideTween;
        [NonSerialized]
        private RoleData mRole;
        [NonSerialized]
        private Skill mSelectedSkill;
        [NonSerialized]
        private Skill mNextSkill;
        /// <summary>
        /// Whether each upgrade button applies to the current next skill. RebuildData sets these
        /// flags, and SkillCell_OnClick uses them to restore the buttons when the next skill is
        /// selected again.
        /// </summary>
        [NonSerialized]
        private bool mUpgradeGoldActived;
        [NonSerialized]
        private bool mUpgradeDiamondActived;
        /// <summary>
        /// One colour pair per skill level index: the first colour tints the icon and its
        /// bottom-right corner, the second its two top corners.
        /// </summary>
        public static readonly Color[][] SKILL_LEVEL_COLORS = new Color[][] { new Color[] { new Color(0.39215687f, 0.39215687f, 0.39215687f), new Color(0.39215687f, 0.39215687f, 0.39215687f) }, new Color[] { Color.white, Color.white }, new Color[] { new Color(0f, 0.627451f, 0.627451f), new Color(0.78431374f, 0.9019608f, 0.78431374f) }, new Color[] { new Color(0f, 0.47058824f, 0.78431374f), new Color(0.78431374f, 1f, 1f) }, new Color[] { new Color(0.627451f, 0.3137255f, 0.78431374f), new Color(1f, 0.9019608f, 1f) }, new Color[] { new Color(1f, 0.9411765f, 0.47058824f), new Color(1f, 1f, 0.9411765f) } };
        private static readonly Color SKILL_UNLEARNED_COLOR = new Color(0.39215687f, 0.39215687f, 0.39215687f);
        private static readonly Color SKILL_SELECTED_COLOR = new Color(1f, 0.7058824f, 0f);

        protected override void Awake()
        {
            this.m_UpgradeGoldButton.onClick.AddListener(new UnityAction(this.UpgradeGoldButton_OnClick));
            this.m_UpgradeDiamondButton.onClick.AddListener(new UnityAction(this.UpgradeDiamondButton_OnClick));
            // Drives canvas alpha from 0 to 1 over 0.2 seconds. It is kept alive and paused so
            // that Show and Hide can replay it forwards and backwards.
            this.mShowHideTween = DOTween.To(new DOSetter<float>(this.ShowHideTweem_OnExecute), 0f, 1f, 0.2f);
            this.mShowHideTween.OnPlay(new TweenCallback(this.ShowHideTween_OnPlay));
            this.mShowHideTween.OnComplete(new TweenCallback(this.ShowHideTween_OnComplete));
            // Completion and rewind both go to one handler, which checks the play direction.
            this.mShowHideTween.OnRewind(new TweenCallback(this.ShowHideTween_OnComplete));
            this.mShowHideTween.SetAutoKill(false);
            this.mShowHideTween.Pause<Tweener>();
            for (int i = 0; i < this.m_Skills.Length; i++)
            {
                // Orders are 1-based, so order minus one indexes both m_Skills and the skill
                // tree's orders.
                this.m_Skills[i].order = i + 1;
                this.m_Skills[i].CellClicked += new UnityAction<Skill>(this.SkillCell_OnClick);
                this.m_Skills[i].button.onClick.AddListener(new UnityAction(this.m_Skills[i].Button_OnClick));
                // All cells share these end handlers, which act on mNextSkill rather than on the
                // cell that raised the event.
                this.m_Skills[i].levelupAnim.OnEnd.AddListener(new UnityAction<UltraAnim, string>(this.LevelUpAnim_OnSectionEnd));
                this.m_Skills[i].levelupArrowAnim.OnEnd.AddListener(new UnityAction<UltraAnim, string>(this.LevelupArrowAnim_OnSectionEnd));
            }
        }

        protected override void OnDestroy()
        {
            // The tween was created with auto-kill off, so it has to be killed here.
            this.mShowHideTween.Kill(false);
            this.mShowHideTween = null;
            for (int i = 0; i < this.m_Skills.Length; i++)
            {
                this.m_Skills[i].CellClicked -= new UnityAction<Skill>(this.SkillCell_OnClick);
                this.m_Skills[i].button.onClick.RemoveListener(new UnityAction(this.m_Skills[i].Button_OnClick));
                this.m_Skills[i].levelupAnim.OnEnd.RemoveListener(new UnityAction<UltraAnim, string>(this.LevelUpAnim_OnSectionEnd));
                this.m_Skills[i].levelupArrowAnim.OnEnd.RemoveListener(new UnityAction<UltraAnim, string>(this.LevelupArrowAnim_OnSectionEnd));
                this.m_Skills[i].StopAllAnim();
            }
        }

        public override void Hide()
        {
            // Unsubscribed before fading, so replies that arrive after Hide are not handled.
            ClientData.Instance.Socket_UpgradeSkill -= new UnityAction<int, string>(this.Socket_UpgradeSkill);
            this.mShowHideTween.PlayBackwards();
        }

        /// <summary>
        /// Last step of a successful upgrade: it stops the arrow animation on the upgraded cell,
        /// rebuilds all cells from the role data and shows the success dialog.
        /// </summary>
        private void LevelUpAnim_OnSectionEnd(UltraAnim anim, string section)
        {
            this.mNextSkill.levelupArrowAnim.Stop();
            this.RebuildData();
            LobbyModal.Instance.SystemMessageDialog.Show(new object[] { Localization.Get("系統訊息標題/升級成功"), Localization.Get("系統訊息/升級成功") });
        }

        private void LevelupArrowAnim_OnSectionEnd(UltraAnim anim, string section)
        {
            // Socket_UpgradeSkill resets this count to 0. The arrow's first end event only raises
            // it to 1; the second starts the level-up animation.
            this.mCount++;
            if (this.mCount == 2)
            {
                this.mNextSkill.levelupAnim.PlaySection("play", 0);
            }
        }

        private void RebuildData()
        {
            // Clearing the selection first makes the later SkillCell_OnClick call redraw even when
            // the same cell is picked again.
            this.mSelectedSkill = null;
            this.mUpgradeDiamondActived = false;
            this.mUpgradeGoldActived = false;
            for (int i = 0; i < this.m_Skills.Length; i++)
            {
                this.m_Skills[i].level = 0;
                this.m_Skills[i].selected = false;
            }
            // Skill entries with order 0 or below have no cell and are skipped; cells not covered
            // keep level 0.
            foreach (KeyValuePair<string, Data_CharacterSkillTree.Skill> pair in this.mRole.Skills)
            {
                if (pair.Value.order > 0)
                {
                    this.m_Skills[pair.Value.order - 1].level = pair.Value.level;
                }
            }
            // Cells are refreshed before the first cell's arrow is set below, because Refresh also
            // sets that arrow.
            for (int j = 0; j < this.m_Skills.Length; j++)
            {
                this.m_Skills[j].Refresh(this.mRole);
            }
            if (this.mRole.NextSkill != null)
            {
                // A gold upgrade needs the skill enabled, enough gold and enough role level. For
                // example, require_level 10 with role level 8 leaves the button visible but
                // disabled and shows the level requirement text.
                if (this.mRole.NextSkill.require_gold > 0)
                {
                    this.mUpgradeGoldActived = true;
                    this.m_UpgradeGoldText.text = this.mRole.NextSkill.require_gold.ToString();
                    this.m_UpgradeLevelText.text = string.Format(Localization.Get("技術提升/介面訊息02"), this.mRole.NextSkill.require_level);
                    this.m_UpgradeGoldButton.interactable = (this.mRole.NextSkill.enabled == 1) && (ClientData.Instance.UserData.Gold >= this.mRole.NextSkill.require_gold);
                    this.m_UpgradeGoldButton.interactable &= this.mRole.Level >= this.mRole.NextSkill.require_level;
                    this.m_UpgradeLevelText.enabled = this.mRole.Level < this.mRole.NextSkill.require_level;
                }
                else
                {
                    this.mUpgradeGoldActived = false;
                }
                // The diamond button appears only for enabled skills and checks only the diamond
                // count, not role level.
                if ((this.mRole.NextSkill.require_diamond > 0) && (this.mRole.NextSkill.enabled == 1))
                {
                    this.mUpgradeDiamondActived = true;
                    this.m_UpgradeDiamondText.text = this.mRole.NextSkill.require_diamond.ToString();
                    this.m_UpgradeDiamondButton.interactable = ClientData.Instance.UserData.Diamond >= this.mRole.NextSkill.require_diamond;
                }
                else
                {
                    this.mUpgradeDiamondActived = false;
                }
                // NextSkill.order is 1-based and must map to an existing cell.
                this.mNextSkill = this.m_Skills[this.mRole.NextSkill.order - 1];
                this.m_UpgradeText.text = Localization.Get("提升等級");
                this.m_UpgradeText.enabled = true;
                // The first cell's arrow is hidden when the next upgrade is that cell's first
                // level. It is also hidden when the cell is at its top level, such as level 3 in a
                // four-entry list.
                if ((((this.mNextSkill.level == 0) && (this.mNextSkill.order == 1)) || (this.m_Skills[0].level == (this.mRole.SkillTree.orders[0].skills.Length - 1))))
                {
                    this.m_Skills[0].arrowImage.enabled = false;
                }
                else
                {
                    this.m_Skills[0].arrowImage.enabled = true;
                }
                this.SkillCell_OnClick(this.mNextSkill);
            }
            else
            {
                // With nothing left to upgrade, both buttons stay hidden and the first cell is
                // selected.
                this.mNextSkill = null;
                this.mUpgradeDiamondActived = false;
                this.mUpgradeGoldActived = false;
                this.SkillCell_OnClick(this.m_Skills[0]);
            }
            // Reapplies button visibility after the selection, matching what SkillCell_OnClick set
            // for the next skill.
            this.m_UpgradeGoldButton.gameObject.SetActive(this.mUpgradeGoldActived);
            this.m_UpgradeDiamondButton.gameObject.SetActive(this.mUpgradeDiamondActived);
        }

        private void ShowHideTween_OnComplete()
        {
            // When a fade-out ends, the canvas is turned off and cell animations are stopped; when
            // a fade-in ends, input is enabled again.
            if (this.mShowHideTween.isBackwards)
            {
                this.m_Canvas.enabled = false;
                for (int i = 0; i < this.m_Skills.Length; i++)
                {
                    this.m_Skills[i].StopAllAnim();
                }
            }
            else
            {
                this.m_CanvasGroup.blocksRaycasts = true;
            }
        }

        private void ShowHideTween_OnPlay()
        {
            // Input is cut as soon as a fade-out starts. For a fade-in, the canvas is enabled
            // first so the alpha change can be seen.
            if (this.mShowHideTween.isBackwards)
            {
                this.m_CanvasGroup.blocksRaycasts = false;
            }
            else
            {
                this.m_Canvas.enabled = true;
            }
        }

        private void ShowHideTweem_OnExecute(float value)
        {
            this.m_CanvasGroup.alpha = value;
        }

        public override void Show(params object[] args)
        {
            // A bad or missing RoleData argument is logged, and the panel still fades in.
            try
            {
                this.mRole = (RoleData) args[0];
                this.RebuildData();
                // Subscribed after RebuildData, so the handler sees the cells built for this role.
                ClientData.Instance.Socket_UpgradeSkill += new UnityAction<int, string>(this.Socket_UpgradeSkill);
            }
            catch (Exception exception)
            {
                DebugHelper.LogException(exception);
            }
            this.mShowHideTween.PlayForward();
        }

        private void Socket_UpgradeSkill(int ret, string err)
        {
            // A ret of 1 means success. The buttons and upgrade text stay hidden until the
            // animations end and RebuildData redraws them.
            if (ret == 1)
            {
                this.mCount = 0;
                this.m_UpgradeDiamondButton.gameObject.SetActive(false);
                this.m_UpgradeGoldButton.gameObject.SetActive(false);
                this.m_UpgradeText.enabled = false;
                LobbyModal.Instance.LoadingModal.Hide();
                // When the first cell is upgraded while the last cell is still at level 0, the
                // arrow step is skipped and the level-up animation plays at once, so mCount is not
                // used.
                if ((this.mNextSkill.order == 1) && (this.m_Skills[this.m_Skills.Length - 1].level == 0))
                {
                    this.mNextSkill.levelupAnim.PlaySection("play", 0);
                }
                else
                {
                    this.mNextSkill.levelupArrowAnim.PlaySection("play", -1);
                }
            }
            else
            {
                LobbyModal.Instance.LoadingModal.Hide();
                // The error code selects both the title key and the message key.
                LobbyModal.Instance.SystemMessageDialog.Show(new object[] { Localization.Get(string.Format("錯誤代碼/標題/{0}", err)), Localization.Get(string.Format("錯誤代碼/{0}", err)) });
            }
        }

        private void SkillCell_OnClick(Skill cell)
        {
            // Clicking the already selected cell does nothing.
            if (this.mSelectedSkill != cell)
            {
                if (this.mSelectedSkill != null)
                {
                    this.mSelectedSkill.selected = false;
                }
                this.mSelectedSkill = cell;
                this.mSelectedSkill.selected = true;
                // The cell's level indexes the entry list for its order: the current entry gives
                // the name and current effect, and the next entry gives the next effect.
                Data_CharacterSkillTree.OrderSkills skills = this.mRole.SkillTree.orders[this.mSelectedSkill.order - 1];
                // Entries without a skill id use their name as the localisation prefix; the others
                // use the skill id.
                if (string.IsNullOrEmpty(skills.skills[this.mSelectedSkill.level].skillId))
                {
                    this.m_SkillNameText.text = Localization.Get(string.Format("{0}/名稱", skills.skills[this.mSelectedSkill.level].name));
                    this.m_NowSkillEffect.text.text = Localization.Get(string.Format("{0}/tip", skills.skills[this.mSelectedSkill.level].name));
                    // At the top level, such as level 3 of four entries, there is no next entry,
                    // so a fixed message is shown.
                    if (this.mSelectedSkill.level < (skills.skills.Length - 1))
                    {
                        this.m_NextSkillEffect.text.text = Localization.Get(string.Format("{0}/tip", skills.skills[this.mSelectedSkill.level + 1].name));
                    }
                    else
                    {
                        this.m_NextSkillEffect.text.text = Localization.Get("技術提升/介面訊息03");
                    }
                }
                else
                {
                    this.m_SkillNameText.text = Localization.Get(string.Format("技能名稱/{0}", skills.skills[this.mSelectedSkill.level].skillId));
                    this.m_NowSkillEffect.text.text = Localization.Get(string.Format("tip/{0}", skills.skills[this.mSelectedSkill.level].skillId));
                    if (this.mSelectedSkill.level < (skills.skills.Length - 1))
                    {
                        this.m_NextSkillEffect.text.text = Localization.Get(string.Format("tip/{0}", skills.skills[this.mSelectedSkill.level + 1].skillId));
                    }
                    else
                    {
                        this.m_NextSkillEffect.text.text = Localization.Get("技術提升/介面訊息03");
                    }
                }
                // Only the next upgradeable skill shows the upgrade buttons and text, using the
                // flags that RebuildData stored.
                if (this.mSelectedSkill == this.mNextSkill)
                {
                    this.m_UpgradeDiamondButton.gameObject.SetActive(this.mUpgradeDiamondActived);
                    this.m_UpgradeGoldButton.gameObject.SetActive(this.mUpgradeGoldActived);
                    this.m_UpgradeText.enabled = this.mUpgradeGoldActived || this.mUpgradeDiamondActived;
                }
                else
                {
                    this.m_UpgradeDiamondButton.gameObject.SetActive(false);
                    this.m_UpgradeGoldButton.gameObject.SetActive(false);
                    this.m_UpgradeText.enabled = false;
                }
            }
        }

        private void UpgradeDiamondButton_OnClick()
        {
            // The confirm dialog receives the role and a currency tag naming the chosen payment.
            LobbyModal.Instance.SkillUpgradeConfirmDialog.Show(new object[] { this.mRole, "diamond" });
        }

        private void UpgradeGoldButton_OnClick()
        {
            LobbyModal.Instance.SkillUpgradeConfirmDialog.Show(new object[] { this.mRole, "gamoney" });
        }

        [Serializable]
        private class Effect
        {
            public Image bgImage;
            public Text text;
        }

        /// <summary>
        /// One skill cell: order and level are set at runtime, and the widgets are assigned in the
        /// inspector.
        /// </summary>
        [Serializable]
        private class Skill
        {
            [NonSerialized]
            public int order;
            [NonSerialized]
            public int level;
            [NonSerialized]
            public Sprite sprite;
            public Button button;
            public ImageEx iconImage;
            public Image circleImage;
            public Image arrowImage;
            public UltraAnim nextAnim;
            public UltraAnim levelupAnim;
            public UltraAnim levelupArrowAnim;
            public Text levelText;

            public event UnityAction<Skill> CellClicked;

            public void Refresh(RoleData role)
            {
                Data_CharacterSkillTree skillTree = role.SkillTree;
                // Picks this cell's entry list by order and its current entry by level, so the
                // level must lie within that list.
                Data_CharacterSkillTree.OrderSkills skills = skillTree.orders[this.order - 1];
                Data_CharacterSkillTree.Skill skill = skills.skills[this.level];
                if (skill.enabled == 1)
                {
                    // Shows the level over the top level; for example, level 2 in a four-entry
                    // list gives 2/3. Disabled entries show a fixed text instead.
                    this.levelText.text = string.Format("{0}/{1}", this.level, skills.skills.Length - 1);
                }
                else
                {
                    this.levelText.text = Localization.Get("技術提升/介面訊息01");
                }
                this.iconImage.color = MembersSkillUpgradePanel.SKILL_LEVEL_COLORS[this.level][0];
                this.iconImage.rightBottomColor = MembersSkillUpgradePanel.SKILL_LEVEL_COLORS[this.level][0];
                this.iconImage.leftTopColor = MembersSkillUpgradePanel.SKILL_LEVEL_COLORS[this.level][1];
                this.iconImage.rightTopColor = MembersSkillUpgradePanel.SKILL_LEVEL_COLORS[this.level][1];
                // The cell holding the next upgrade gets the highlighted arrow and plays its next
                // animation; the others get the plain arrow and stop that animation.
                if ((role.NextSkill != null) && (role.NextSkill.order == this.order))
                {
                    this.arrowImage.color = MembersSkillUpgradePanel.SKILL_SELECTED_COLOR;
                    this.arrowImage.sprite = SpriteSheet.GetSprite("pic_arrow_skill");
                    this.nextAnim.PlaySection("play", -1);
                }
                else
                {
                    this.arrowImage.color = MembersSkillUpgradePanel.SKILL_UNLEARNED_COLOR;
                    this.arrowImage.sprite = SpriteSheet.GetSprite("pic_arrow_stage");
                    this.nextAnim.Stop();
                }
                // The first cell's arrow disappears once that cell has any level.
                if ((this.order == 1) && (this.level > 0))
                {
                    this.arrowImage.enabled = false;
                }
                else
                {
                    this.arrowImage.enabled = true;
                }
                // Skill is a plain class, so the coroutine runs on ClientData.Instance.
                ClientData.Instance.StartCoroutine(this.LoadIcon(skill));
            }

            private IEnumerator LoadIcon(Data_CharacterSkillTree.Skill skill)
            {
                // Waits for the bundle load, then wraps the whole texture in a centred sprite; a
                // missing texture clears the icon.
                LoadBundleIconUnit unit = AssetManUtility.LoadIconFromBundle(string.Format("pic/character_skill/{0}", skill.icon));
                yield return unit.Wait();
                if (unit.Texture != null)
                {
                    this.sprite = Sprite.Create(unit.Texture, new Rect(0f, 0f, unit.Texture.width, unit.Texture.height), new Vector2(0.5f, 0.5f));
                }
                else
                {
                    this.sprite = null;
                }
                this.iconImage.sprite = this.sprite;
            }

            public void StopAllAnim()
            {
                this.nextAnim.Stop();
                this.levelupAnim.Stop();
                this.levelupArrowAnim.Stop();
            }

            /// <summary>
            /// Write-only: selection only toggles the circle image.
            /// </summary>
            public bool selected
            {
                set
                {
                    this.circleImage.enabled = value;
                }
            }

            public void Button_OnClick()
            {
                if (this.CellClicked != null)
                {
                    this.CellClicked(this);
                }
            }
        }
    }
}

/*
 * Confirms spending currency on a role's next skill upgrade. Show fills the dialog from a RoleData
 * and a money type, and keeps the role name, skill pk and money type in fields.
 * ConfirmButton_OnClick turns those fields into an upgrade_skill socket command. The skill icon
 * loads in a coroutine and is applied only if the dialog still shows the same skill.
 */
using System.Collections.Generic;
using System;
using System.Collections;

using UnityEngine.UI;
using UnityEngine;
using Localization = Ixvirex.Localization;


namespace Ixvirex.UI.Lobby.Members
{
    public class MembersSkillUpgradeConfirmDialog : FullScreenDialog
    {
        #region Serailize Field
        [SerializeField]
        protected ImageEx m_IconImage;
        [SerializeField]
        protected Image m_MoneyIconImage;
        [SerializeField]
        protected Text m_ConfirmText;
        [SerializeField]
        protected Text m_MoneyText;
        [SerializeField]
        protected Text m_ContentText;
        #endregion //Serailize Field Region

        #region Private Field
        protected string mRole;
        protected string mSkillPk;
        protected string mMoneyType;
        #endregion //Private Field Region

        #region Public Method
        public override void Show(params object[] args)
        {
            try
            {
                // Content is filled before base.Show. If args are missing or of the wrong type,
                // the exception is logged and the dialog is not shown.
                RefreshContent(args);
                base.Show(args);
            }
            catch(System.Exception _ex)
            {
                DebugHelper.LogException(_ex);
            }
        }

        #endregion //Public Method Region

        #region Private Method

        protected void RefreshContent(object[] args)
        {
            // args[0] must be a RoleData with a NextSkill, and args[1] must be the money type
            // string.
            var role = (RoleData)args[0];
            var skill = role.NextSkill;

            mRole = role.Name;
            mSkillPk = skill.pk;
            mMoneyType = (string)args[1];

            m_ConfirmText.text = "確定要以";

            m_ContentText.text = string.Format("升級技能{0}?", Localization.Get(string.Format("{0}/名稱", skill.name)));

            // Index 0 of the level's colour pair tints the image and its right-bottom corner;
            // index 1 tints the two top corners.
            m_IconImage.color = MembersSkillUpgradePanel.SKILL_LEVEL_COLORS[skill.level][0];
            m_IconImage.rightBottomColor = MembersSkillUpgradePanel.SKILL_LEVEL_COLORS[skill.level][0];
            m_IconImage.leftTopColor = MembersSkillUpgradePanel.SKILL_LEVEL_COLORS[skill.level][1];
            m_IconImage.rightTopColor = MembersSkillUpgradePanel.SKILL_LEVEL_COLORS[skill.level][1];

            // The coroutine runs on ClientData.Instance rather than on this dialog.
            ClientData.Instance.StartCoroutine(LoadIcon(skill));
            // Any other money type leaves the previous sprite and amount in place.
            switch (mMoneyType)
            {
                case "gamoney":
                    m_MoneyIconImage.sprite = SpriteSheet.GetSprite("pic_coin");
                    m_MoneyText.text = skill.require_gold.ToString();
                    break;
                case "diamond":
                    m_MoneyIconImage.sprite = SpriteSheet.GetSprite("pic_coin_GS");
                    m_MoneyText.text = skill.require_diamond.ToString();
                    break;
            }
        }

        protected override void ConfirmButton_OnClick()
        {
            // The payload follows the command word as a JSON object, for example upgrade_skill
            // {"role":"x","skill_id":"y","money_type":"diamond"}, with every value escaped first.
            string s = string.Format("upgrade_skill {{\"role\":\"{0}\",\"skill_id\":\"{1}\",\"money_type\":\"{2}\"}}",
                EscapeJson(mRole), EscapeJson(mSkillPk), EscapeJson(mMoneyType));

            ISocketRequest req = SocketRequestFactory.Create(SocketReqMode.Default, s);
            req.SetContent(string.Empty);
            // The dialog hides right after sending, without waiting for a reply.
            req.Send();

            Hide();
        }

        private static string EscapeJson(string value)
        {
            if (value == null)
                return string.Empty;

            // Backslashes are doubled before quotes are escaped. The reverse order would double
            // the backslash just added, turning a"b into a\\"b instead of a\"b.
            return value.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }

        protected IEnumerator LoadIcon(Data_CharacterSkillTree.Skill skill)
        {
            var unit = AssetManUtility.LoadIconFromBundle(string.Format("pic/character_skill/{0}", skill.icon));
            yield return unit.Wait();

            // The pk check drops a texture that arrives after the dialog was reopened for another
            // skill; the canvas check skips a hidden dialog.
            if (unit.Texture != null && string.Equals(skill.pk, mSkillPk) && m_Canvas.enabled)
            {
                m_IconImage.sprite = Sprite.Create(unit.Texture, new Rect(0, 0, unit.Texture.width, unit.Texture.height), new Vector2(0.5f, 0.5f));
            }
        }
        #endregion //Private Method Region
    }
}

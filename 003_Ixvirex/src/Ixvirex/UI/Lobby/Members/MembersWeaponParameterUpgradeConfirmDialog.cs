/*
 * Asks the player to confirm upgrading one weapon parameter and sends the upgrade command on
 * confirm. Show expects a backpack id string, a CellData naming the parameter, and a bool for
 * upgrading all. It builds the question from a localized prefix and the parameter text.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Members
{
    public class MembersWeaponParameterUpgradeConfirmDialog : FullScreenDialog
    {
        [SerializeField] protected Text m_ContentText;

        private string mBackpack;
        private MembersWeaponParametersUpgradePanel.CellData mWeaponData;
        private bool mAll;

        private string mContentPrefix = string.Empty;

        protected override void Awake()
        {
            base.Awake();
            mContentPrefix = Localization.Get("介面文字/提升確認", "確定要提升");
        }

        public override void Show(params object[] args)
        {
            try
            {
                base.Show();
                RefreshContent(args);
            }
            catch (Exception e)
            {
                DebugHelper.LogException(e);
            }
        }

        protected void RefreshContent(object[] args)
        {
            // A wrong type or count in args throws here; Show logs it after the dialog is already
            // shown.
            mBackpack = (string)args[0];
            mWeaponData = (MembersWeaponParametersUpgradePanel.CellData)args[1];
            mAll = (bool)args[2];

            string paramText = WeaponItem.GetWeaponParameterText(mWeaponData.WeaponType, mWeaponData.ParamName);
            m_ContentText.text = string.Format("{0}{1}?", mContentPrefix, paramText);
        }

        protected override void ConfirmButton_OnClick()
        {
            // 強化武器屬性
            var param = WeaponItem.ConvertWeaponParamToFormat(mWeaponData.ParamName);
            // e.g. id 42 with all set gives upgrade {"id":"42","ability":"…","all":"1"}, where
            // ability is the converted parameter name; without all, the third field is omitted.
            var requestStr = string.Format("upgrade {{\"id\":\"{0}\",\"ability\":\"{1}\"{2}}}", 
                mBackpack, param, mAll ? ",\"all\":\"1\"" : string.Empty);
            var request = SocketRequestFactory.Create(SocketReqMode.Default, requestStr);
            request.SetContent(Localization.Get("介面文字/升級中"));
            request.Send();
            this.Hide();
        }
    }
}

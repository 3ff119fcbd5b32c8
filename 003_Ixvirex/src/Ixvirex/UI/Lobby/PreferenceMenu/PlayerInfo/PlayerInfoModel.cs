/*
 * Builds the local player's PlayerDetailData from the ClientData singleton. GetMyData refreshes
 * one kept instance and returns it, so every caller gets the same object, overwritten on each
 * call. RefreshMyData copies the account and rank fields. RefreshMyBestRoles then fills the role
 * list from the roles ordered by exp.
 */
using System.Collections.Generic;

namespace Ixvirex.UI.Lobby.PreferenceMenu.PlayerInfo
{
    public class PlayerInfoModel
    {
        private ClientData mClient;

        private ClientData.PlayerDetailData mMyDetailData = new ClientData.PlayerDetailData();

        public PlayerInfoModel()
        {
            mClient = ClientData.Instance;
        }

        public ClientData.PlayerDetailData GetMyData()
        {
            RefreshMyData();
            return mMyDetailData;
        }

        private void RefreshMyData()
        {
            var userData = mClient.UserData;
            var rolesByExp = mClient.RolesByExp;
            // The first role in RolesByExp is treated as the best one, so that list must not be
            // empty.
            var bestRole = rolesByExp[0];

            mMyDetailData.UID = userData.fuid;
            mMyDetailData.Nickname = mClient.UserName;
            mMyDetailData.IsMe = true;
            mMyDetailData.Level = userData.level;
            mMyDetailData.Exp = userData.exp;
            mMyDetailData.FirePower = bestRole.GetRoleFirePowerWithGun(mClient.BestRole.GunData);
            mMyDetailData.GameRecord = userData.record;
            mMyDetailData.HeadIconURL = userData.mugshot.url;
            // Without rank data, the group is None and every group's record is -1, which
            // CellView_Rank shows as no lines plus its tip.
            mMyDetailData.RankGroup = mClient.MySimpleRankData == null ? RankGroupType.None : mClient.MySimpleRankData.RankGroup;
            mMyDetailData.RankRecord = mClient.MySimpleRankData == null ? new Dictionary<RankGroupType, int>{
                {RankGroupType.Bronze, -1},
                {RankGroupType.Silver, -1},
                {RankGroupType.Gold, -1},
                {RankGroupType.Platinum, -1},
                {RankGroupType.Diamond, -1},
            } : mClient.MySimpleRankData.RankRecord;

            // Top 3 role data.
            RefreshMyBestRoles(rolesByExp, mMyDetailData.Roles);
        }

        private void RefreshMyBestRoles(
            List<RoleData> _fromDataList,
            List<ClientData.PlayerDetailData.RoleData> _toDataList)
        {
            _toDataList.Clear();

            for (var i = 0; i < _fromDataList.Count; ++i)
            {
                // The cap is checked before mock roles are skipped, so only the first three source
                // roles are considered, and any mock ones among them leave fewer than three. For
                // example, real, mock, real, real yields two roles.
                if (i >= 3)
                {
                    break;
                }
                var fromData = _fromDataList[i];
                var mock = fromData.IsMock;

                if (mock)
                {
                    continue;
                }

                var toData = new ClientData.PlayerDetailData.RoleData();
                toData.Role = fromData.Name;
                toData.TableID = fromData.Id;
                toData.Level = fromData.Level;
                toData.Exp = fromData.Exp;
                toData.Force = fromData.Arm;
                toData.EquippedSkin = fromData.Skin;
                toData.WeaponID = fromData.GunData.Detail.Id;
                toData.WeaponIcon = fromData.GunData.Detail.ICON圖號;
                // A missing gun value counts as weapon level 1.
                toData.WeaponLevel = fromData.GunData.Value == null ? 1 : fromData.GunData.Value.level;
                toData.WeaponRank = fromData.GunData.Detail.品級;

                _toDataList.Add(toData);
            }
        }
    }
}

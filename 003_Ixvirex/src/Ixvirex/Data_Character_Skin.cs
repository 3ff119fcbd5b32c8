/*
 * Character-skin table row that ties a role name and skin model to an exchange cost.
 */
using System;
using Ixvirex;


namespace Ixvirex
{
    [Serializable]
    public class Data_Character_Skin : DataUnit
    {
        [DataMapping("名稱")]
        public string RoleName;

        [DataMapping("SKIN模型")]
        public string SkinModel;

        [DataMapping("兌換材料")]
        public string RequireMaterial;

        [DataMapping("需求數量")]
        public string RequireCount;

        [DataMapping("隱藏寶箱兌換")]
        public int HideChestBuy;

        public bool IsMine(string role, string skinModel)
        {
            // This is an exact, case-sensitive match on both fields; a null role or skinModel
            // throws, unlike the static string.Equals used in DataUnitMan_Skin.
            if (role.Equals(RoleName) && skinModel.Equals(SkinModel))
            {
                return true;
            }
            return false;
        }

        public bool IsExchangeable()
        {
            // Exchangeable means only that a material is set; RequireCount is not checked.
            if (!string.IsNullOrEmpty(RequireMaterial))
            {
                return true;
            }
            return false;
        }
    }
}

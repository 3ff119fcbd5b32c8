/*
 * Keeps one character's server state (level, exp, equipped gun id, skins and skills) together with
 * its character and skill-tree table rows, and derives stats such as HP, battle force and fire
 * power from them. UpdateData is the single refresh path: the constructor calls it, and later
 * server dictionaries go through it again. GunData is resolved from ClientData.Instance.Backpack
 * by the gun id. Static helpers change entries in ClientData.Instance.Roles directly, and
 * GenerateMockRole builds one level-1 role per table row and caches it.
 */
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

namespace Ixvirex
{
    /// <summary>
    /// 角色登入資料
    /// </summary>
    public class RoleData
    {
        private string mName = null;
        private string mId = null;
        private string mGun = null;
        private int mExp = 0;
        private int mLevel = 0;
        private string mSkin = null;
        private int mArm = 0;
        private Data_Character mDetail;
        private Data_CharacterSkillTree mSkillTree;
        private Data_CharacterSkillTree.Skill mNextSkill;
        private Dictionary<string, int> mSkins = new Dictionary<string, int>();
        private Dictionary<string, Data_CharacterSkillTree.Skill> mSkills = new Dictionary<string, Data_CharacterSkillTree.Skill>();

        public RoleData(string name, Dictionary<string, object> dict)
        {
            // SkillWeights must exist before UpdateData runs, because RefreshSkill clears and
            // refills it.
            SkillWeights = new List<float>();
            RealName = name;
            // Name drops the "free_" prefix, so RealName "free_A" gives Name "A" while IsTrial
            // stays true; skill trees are looked up by this stripped name.
            mName = RealName.Replace("free_", string.Empty);
            UpdateData(dict);
        }

        public string Name { get { return mName; } }
        public string RealName { get; private set; }
        public string Id { get { return mId; } }
        public string Gun { get { return mGun; } }
        public int Exp { get { return mExp; } }
        public int Level { get { return mLevel; } }
        public string Skin { get { return mSkin; } }
        public int Arm { get { return mArm; } }
        public List<float> SkillWeights { get; private set; }
        public Data_Character Detail { get { return mDetail; } }
        public Data_CharacterSkillTree SkillTree { get { return mSkillTree; } }
        public Data_CharacterSkillTree.Skill NextSkill { get { return mNextSkill; } }
        public Dictionary<string, int> Skins { get { return mSkins; } }
        public Dictionary<string, Data_CharacterSkillTree.Skill> Skills { get { return mSkills; } }

        public WeaponItem GunData { get; private set; }
        /// <summary>
        /// True whenever no WeaponItem was found in the backpack for the gun id, not only for roles
        /// built by GenerateMockRole.
        /// </summary>
        public bool IsMock { get { return GunData == null; } }
        public double BeginDate { get; private set; }
        public double EndDate { get; private set; }
        public bool IsTrial { get { return RealName.Contains("free"); } }
        public bool HasTrialData { get { return BeginDate > 0 && EndDate > 0; } }

        /// <summary> 已生成過的替代數據 (因生成較耗資源) </summary>
        private static Dictionary<string, RoleData> mMockRoleCached = new Dictionary<string, RoleData>();

        /// <summary> 生成替代角色(第一步亂數等級)  </summary>
        public static RoleData GenerateMockRole(Data_Character _role)
        {
            // Cached per table Id, so later calls return the same instance, and any UpdateData on
            // it is seen by every holder.
            if(mMockRoleCached.ContainsKey(_role.Id))
                return mMockRoleCached[_role.Id];

            var skinDict = new Dictionary<string, object>();
            skinDict.Add("001", 1);
            var dict = new Dictionary<string, object>();
            dict.Add("role_id", _role.Id);
            // This dictionary has no "skill" key, so RefreshSkill falls back to the level-0 skill
            // weights, and skin "001" flagged 1 becomes the equipped skin.
            dict.Add("gun", -1);
            dict.Add("exp", 0);
            dict.Add("level", 1);
            dict.Add("skin", skinDict);
            var result = new RoleData(_role.名稱, dict);
            mMockRoleCached.Add(_role.Id, result);
            return result;
        }

        public void UpdateData(Dictionary<string, object> dict)
        {
            // Each read uses the current value as its default, so a partial dictionary keeps
            // earlier fields, while the trial dates in SetTrialData default to 0 instead. mId is
            // read before the character lookup and mGun before UpdateEquipedGunData.
            mId = ObjectUtility.GetStringValue(dict, "role_id", mId);
            mGun = ObjectUtility.GetStringValue(dict, "gun", mGun);
            mExp = ObjectUtility.GetIntValue(dict, "exp", mExp);
            mLevel = ObjectUtility.GetIntValue(dict, "level", mLevel);
            mArm = ObjectUtility.GetIntValue(dict, "arm", mArm);
            SetTrialData(dict);
            Data.Character.rawData.TryGetValue(mId, out mDetail);
            RefreshSkill(dict);
            RefreshSkin(dict);
            UpdateEquipedGunData();
        }

        public void SetTrialData(Dictionary<string, object> dict)
        {
            BeginDate = ObjectUtility.GetDoubleValue(dict, "begin_date", 0d);
            EndDate = ObjectUtility.GetDoubleValue(dict, "end_date", 0d);
        }

        public void RefreshSkill(Dictionary<string, object> dict)
        {
            if(dict == null) { return; }
            SkillWeights.Clear();
            // The skill tree is keyed by Name, not Id; when no tree is found SkillWeights stays
            // empty and mNextSkill keeps its previous value.
            if(Data.CharacterSkillTree.rawData.TryGetValue(mName, out mSkillTree) && mSkillTree != null)
            {
                var skillList = ObjectUtility.GetListValue(dict, "skill", null);
                Data_CharacterSkillTree.Skill skill;
                string nextSkillID = ObjectUtility.GetStringValue(dict, "next_skill", string.Empty);
                if(!string.IsNullOrEmpty(nextSkillID)) { mSkillTree.Skills.TryGetValue(nextSkillID, out mNextSkill); }
                else { mNextSkill = null; }
                //===有skill欄位才走這個, 因為trial role沒有skill欄位 ===
                if( skillList != null)
                {
                    // mSkills is only added to or overwritten here and never cleared, while
                    // SkillWeights is rebuilt from just the listed skills that exist in the tree.
                    for(int j=0; j<skillList.Count; ++j)
                    {
                        dict = ObjectUtility.GetDictionaryValue(skillList, j, null);
                        if(dict == null) { continue; }
                        string skillId = ObjectUtility.GetStringValue(dict, "skill_id", string.Empty);
                        if(string.IsNullOrEmpty(skillId)) { continue; }
                        if(mSkillTree.Skills.TryGetValue(skillId, out skill))
                        {
                            mSkills[skillId] = skill;
                            SkillWeights.Add(mSkills[skillId].weightedValue);
                        }
                    }
                }
                else //=== 角色預設加成 ===
                {
                    foreach(var item in mSkillTree.Skills)
                    {
                        // Without a skill list, the weights of all level-0 skills in the tree are
                        // used.
                        if(item.Value.level == 0) { SkillWeights.Add(item.Value.weightedValue); }
                    }
                }
            }
        }

        /// <summary> 重新整理角色外觀 </summary>
        private void RefreshSkin(Dictionary<string, object> dict)
        {
            if(dict == null) { return; }
            var skins = ObjectUtility.GetDictionaryValue(dict, "skin", null);
            if(skins != null)
            {
                int flag = 0;
                foreach(KeyValuePair<string, object> k in skins)
                {
                    // Values that don't parse as integers are skipped; when several skins carry 1
                    // the last one iterated becomes mSkin, and with none mSkin keeps its old
                    // value.
                    if(int.TryParse(k.Value.ToString(), out flag))
                    {
                        mSkins[k.Key] = flag;
                        if(flag == 1) { mSkin = k.Key; }
                    }
                }
            }
        }

        /// <summary> 將裝備中的外觀取下, 並將指定外觀設為裝備 </summary>
        public static void ChangeSkin(string role, string skin)
        {
            RoleData rd = null;
            if(string.IsNullOrEmpty(skin)) { return; }
            if(ClientData.Instance.Roles.TryGetValue(role, out rd) && rd != null)
            {
                // Only local data changes: the old skin is flagged 0 and the new one 1, and the
                // new key is added to mSkins even if it was not there before.
                if(string.Equals(skin, rd.mSkin)) { return; }
                rd.mSkins[rd.mSkin] = 0;
                rd.mSkins[skin] = 1;
                rd.mSkin = skin;
            }
        }

        /// <summary> 替換裝備 </summary>
        public static void EquipWeapon(string role, string equipId)
        {
            RoleData rd = null;
            if(ClientData.Instance.Roles.TryGetValue(role, out rd) && rd != null)
            {
                rd.mGun = equipId;
                // mGun changes in any case, but GunData is replaced only when the backpack holds
                // that id, otherwise the previous weapon stays; an entry that isn't a WeaponItem
                // sets it to null.
                if(ClientData.Instance.Backpack.ContainsKey(rd.mGun)) { rd.GunData = ClientData.Instance.Backpack[rd.mGun] as WeaponItem; }
            }
        }

        public void UpdateEquipedGunData()
        {
            if(ClientData.Instance.Backpack.ContainsKey(mGun)) { GunData = ClientData.Instance.Backpack[mGun] as WeaponItem; }
        }

        /// <summary> 取得是否有此外觀 </summary>
        public bool HasSkin(string _skinModel)
        {
            // True for any known skin key, whether its flag is 0 or 1.
            return mSkins.ContainsKey(_skinModel);
        }

        public bool IsMyWeaponType(string type)
        {
            return type == Detail.武器;
        }

        /// <summary> 取得角色參數值 </summary>
        public float GetParameterValue(Parameter _param)
        {
            switch(_param)
            {
                case Parameter.HP:
                    float hp = 0, hpTop = 0;
                    int lv = mLevel;
                    // HP rises linearly from HP值 at level 1 to HP值上限 at the level cap: with 100,
                    // 200 and a cap of 11, level 6 gives 100 + 100 * 5 / 10 = 150. A cap of 1
                    // returns early, before the division by cap minus 1.
                    lv = Mathf.Clamp(lv, 1, mDetail.角色等級上限);
                    hp = mDetail.HP值;
                    hpTop = mDetail.HP值上限;
                    if(mDetail.角色等級上限 == 1) { return Mathf.Round(hp); }
                    hp += (hpTop - hp) * (lv - 1) / (mDetail.角色等級上限 - 1);
                    return Mathf.Round(hp);
                case Parameter.SP:
                    return Detail.SP值;
                case Parameter.Attack:
                    // Weapon stats add the weapon table value to the item's own value; without
                    // GunData they are 0.
                    return IsMock ? 0 : GunData.Detail.攻擊力 + GunData.Value.damage;
                case Parameter.Critical:
                    return IsMock ? 0 : (GunData.Detail.爆擊 + GunData.Value.critical);
                case Parameter.Penetrate:
                    return IsMock ? 0 : (GunData.Detail.穿透力 + GunData.Value.penetrate);
                case Parameter.Reload:
                    return IsMock ? 0 : (GunData.Detail.裝填速度 + GunData.Value.reload);
                case Parameter.RoleBattleForce:
                    // Battle force multiplies HP by 1 plus each skill weight: HP 150 with weights
                    // 0.1 and 0.2 gives 150 * 1.1 * 1.2 = 198.
                    var result = GetParameterValue(Parameter.HP);
                    for(int i = 0; i < SkillWeights.Count; ++i)
                        result *= (1 + SkillWeights[i]);
                    return result;
                case Parameter.GunFirePower:
                    return IsMock ? 0 : GunData.Value.firePower;
                case Parameter.RoleFirePower:
                    return GetRoleFirePowerWithGun(GunData);
            }
            return 0;
        }

        /// <summary> 取得角色火力-限定武器 </summary>
        public int GetRoleFirePowerWithGun(WeaponItem _gun)
        {
            if(_gun == null) return 0;
            // A role without GunData uses its battle force in place of mArm; the weapon's fire
            // power falls back to Detail.基礎火力 when it is 0, and each weapon level above 1 adds 1%:
            // fire power 500, arm 100 and level 11 give (500 + 100) * 1.1 = 660.
            float arm = (IsMock) ? GetParameterValue(Parameter.RoleBattleForce) : mArm;
            float fp = (_gun.Value.firePower != 0) ? _gun.Value.firePower : _gun.Detail.基礎火力;
            float research = 1 + (_gun.Value.level - 1) * 0.01f;
            var result = (fp + arm) * research;
            return Mathf.RoundToInt(result);
        }

        /// <summary> type(道具表內武器代號) </summary>
        public static string GetRoleNameByWeaponType(string type)
        {
            // Returns the name of the first character row whose 武器 matches, in dictionary
            // enumeration order, or an empty string when none does.
            foreach(var item in Data.Character.rawData)
            {
                if(item.Value.武器 == type)
                    return item.Value.名稱;
            }
            return string.Empty;
        }

        public static string GetRoleDefaultWeaponID(string name)
        {
            // Same scan keyed by 名稱, returning that row's 預設武器編號 or an empty string.
            foreach(var item in Data.Character.rawData)
            {
                if(item.Value.名稱 == name)
                    return item.Value.預設武器編號;
            }
            return string.Empty;
        }

        public enum Parameter
        {
            /// <summary>
            /// Explicit values keep each number fixed even if members are reordered.
            /// </summary>
            HP = 0,
            SP = 1,
            Attack = 2,
            Critical = 3,
            Penetrate = 4,
            Reload = 5,
            RoleBattleForce = 6, /// 實際戰鬥力, 取得角色 hp & skill1, skill2, skill3 運算完的結果
            GunFirePower = 7,
            RoleFirePower = 8, /// 角色火力 = 武器火力 + 新兵經驗值
        }
    }
}

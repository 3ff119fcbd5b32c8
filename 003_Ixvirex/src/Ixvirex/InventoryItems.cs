/*
 * Inventory item subclasses of ItemData, each built either from a loose server record (a type list
 * plus a field dictionary) or from a BackpackUnit, and each reading its kind-specific value from
 * slot 1 of the type data. WeaponItem carries the most state: a weapon type, the equipped
 * character and a WeaponExtra holding per-parameter upgrade levels and stat values. It maps
 * parameter labels such as "射速" to format keys, localized text, icon names, interpolated stat
 * values and upgrade requirements from Data.Material. A static cache builds weapons from Data.Item
 * rows by id. The upgrade checks read backpack counts and gold from ClientData.Instance.
 */
using JsonFx.Json;
using System.Collections.Generic;
using UnityEngine;


namespace Ixvirex
{
	public class WeaponItem : ItemData
	{
		//
		// typedef
		//

		public enum WType : int
		{
			/// <summary>
			/// Numbering starts at 1 and runs in order to drone = 15, matching the integers
			/// ConvertWeaponNameToType returns. A weapon type of 0 is never a member, and the
			/// list-based constructor logs an error for it.
			/// </summary>
			Rifle = 1,
			Sniper,
			DualGun,
			Bow,
			DualKatana,
			Poker,
			FlameThrower,
			MachineGun,
			ChargedParticleGun,
			GrandCannon,
			AutomaticSniper,
			PowerGlove,
			Shotgun,
			Crossbow,
			drone
		}

        //
        // static summary api
        //

        private static Dictionary<string, WeaponItem> mCachedWeapons = new Dictionary<string, WeaponItem>();
        /// <summary>
        /// Maps each of the fifteen weapon labels to its WType integer; for example "霰彈槍" returns
        /// 13, which casts to Shotgun. An unknown or null name logs a warning and returns -1, which
        /// matches no WType member.
        /// </summary>
        public static int ConvertWeaponNameToType(string name)
        {
            switch (name)
            {
                case "步槍": return 1;
                case "狙擊槍": return 2;
                case "雙槍": return 3;
                case "獵弓": return 4;
                case "雙刀": return 5;
                case "撲克牌": return 6;
                case "火焰槍": return 7;
                case "重機槍": return 8;
                case "粒子槍": return 9;
                case "巨型砲": return 10;
                case "連狙槍": return 11;
                case "拳套": return 12;
                case "霰彈槍": return 13;
                case "連弩": return 14;
                case "飛行器": return 15;
                default:
                    DebugHelper.LogWarningFormat("沒有設定的武器種類: {0}", name);
                    return -1;
            }
        }

        /// <summary>
        /// Turns a parameter label into the short key used in the "extend_status" and
        /// "extend_status_level" dictionaries, with "star" for "武器星等". An unknown label logs a
        /// warning and returns an empty string.
        /// </summary>
        public static string ConvertWeaponParamToFormat(string param)
        {
            switch (param)
            {
                case "武器星等": return "star";
                case "傷害力": return "damage";
                case "射速": return "rate";
                case "暴擊": return "critical";
                case "裝填時間": return "reload";
                case "穿透力": return "penetrate";
                case "彈匣容量": return "clip";
                case "預熱時間": return "preheat";
                case "爆炸範圍": return "blast";
                default:
                    DebugHelper.LogWarningFormat("沒有設定的武器參數: {0}", param);
                    return string.Empty;
            }
        }

        /// <summary>
        /// Returns the localized caption for a parameter, taking the weapon type into account. Any
        /// label not listed, including "爆炸範圍", returns an empty string without a warning.
        /// </summary>
        public static string GetWeaponParameterText(int _wtype, string _parameter)
        {
            switch (_parameter)
            {
                case "武器星等":
                    return Localization.Get("調整武器/介面訊息30");
                case "傷害力":
                    return Localization.Get("調整武器/介面訊息31");
                case "射速":
                    {
                        // DualKatana and PowerGlove share one caption here, with a fallback text
                        // passed as the second argument; every other type, including values
                        // outside WType, takes the default.
                        switch ((WeaponItem.WType)_wtype)
                        {
                            case WeaponItem.WType.DualKatana:
                            case WeaponItem.WType.PowerGlove:
                                return Localization.Get("介面文字/攻擊間隔", "攻擊間隔");
                            default:
                                return Localization.Get("調整武器/介面訊息12");
                        }
                    }
                case "暴擊":
                    return Localization.Get("調整武器/介面訊息11");
                case "裝填時間":
                    {
                        // For this parameter the two melee types get different captions from each
                        // other, unlike the rate case above.
                        switch ((WeaponItem.WType)_wtype)
                        {
                            case WType.DualKatana:
                                return Localization.Get("介面文字/揮刀速度", "揮刀速度");
                            case WType.PowerGlove:
                                return Localization.Get("介面文字/揮拳速度", "揮拳速度");
                            default:
                                return Localization.Get("調整武器/介面訊息34");
                        }
                    }
                case "穿透力":
                    return Localization.Get("調整武器/介面訊息35");
                case "彈匣容量":
                    return Localization.Get("調整武器/介面訊息19");
                case "預熱時間":
                    return Localization.Get("調整武器/介面訊息17");
            }
            return string.Empty;
        }

		/// <summary>
		/// Returns a WeaponItem for a Data.Item id, building it once and then reusing it from the
		/// static cache. A null or empty id returns null. A null build result is not cached, so
		/// that id is looked up again on every call. Entries are never removed here.
		/// </summary>
		public static WeaponItem GetCachedWeaponItem( string id )
		{
			if ( string.IsNullOrEmpty( id ) )
				return null;

			WeaponItem item = null;
			if ( !mCachedWeapons.TryGetValue( id, out item ) )
			{
				item = CreateMockWeaponItem( Data.Item[ id ] );
				if ( item != null )
					mCachedWeapons.Add( id, item );
			}
			return item;
		}

		/// <summary>
		/// Builds a weapon from static item data alone: type slot 0 holds the string "11" and slot
		/// 1 holds the weapon type from item.物品類型. The record has an empty item_extra, so upgrade
		/// state comes from the WeaponExtra defaults.
		/// </summary>
		private static WeaponItem CreateMockWeaponItem( Data_Item item )
		{
			if ( item == null )
				return null;

			List<object> type = new List<object>();
			Dictionary<string, object> dict = new Dictionary<string, object>();

			// Slot order matters because the WeaponItem constructor reads the weapon type from
			// index 1. An unrecognized 物品類型 puts -1 there instead of 0.
			type.Add( 11.ToString() );
			type.Add( ConvertWeaponNameToType( item.物品類型 ) );
			dict.Add( "item_id", item.Id );
			dict.Add( "item_extra", string.Empty );

			return new WeaponItem( type, dict );
		}

        /// <summary>
        /// Upgrade state of one weapon: overall level, exp, reinforce, fire power and lock flag,
        /// plus a level and a current value for each tunable parameter. Both constructors give the
        /// same defaults: every parameter level is 1 and every value is 0 when its block is
        /// missing.
        /// </summary>
        public class WeaponExtra
        {
            /// <summary>
            /// Fire power is stored as received and rounded only when read through firePower.
            /// </summary>
            private float mFirePowerRaw;

            public WeaponExtra(Dictionary<string, object> dict)
            {
                level = ObjectUtility.GetIntValue(dict, "level", 1);
                exp = ObjectUtility.GetIntValue(dict, "exp", 0);
                reinforce = ObjectUtility.GetIntValue(dict, "reinforce", 0);
                mFirePowerRaw = ObjectUtility.GetFloatValue(dict, "firepower", 0);
                locked = ObjectUtility.GetIntValue(dict, "lock", 0);

                // The same local is reused for both nested blocks, "extend_status_level" first and
                // "extend_status" second.
                Dictionary<string, object> esl = null;
                // If the levels block is absent, every parameter level falls back to 1. If the
                // block exists but lacks a key, only that level falls back to 1 through the
                // default argument.
                if ((esl = ObjectUtility.GetDictionaryValue<string, object>(dict, "extend_status_level", null)) != null)
                {
                    damageLevel = ObjectUtility.GetIntValue(esl, "damage", 1);
                    penetrateLevel = ObjectUtility.GetIntValue(esl, "penetrate", 1);
                    criticalLevel = ObjectUtility.GetIntValue(esl, "critical", 1);
                    rateLevel = ObjectUtility.GetIntValue(esl, "rate", 1);
                    clipLevel = ObjectUtility.GetIntValue(esl, "clip", 1);
                    reloadLevel = ObjectUtility.GetIntValue(esl, "reload", 1);
                    preheatLevel = ObjectUtility.GetIntValue(esl, "preheat", 1);
                    blastLevel = ObjectUtility.GetIntValue(esl, "blast", 1);
                }
                else
                {
                    damageLevel = 1;
                    penetrateLevel = 1;
                    criticalLevel = 1;
                    rateLevel = 1;
                    clipLevel = 1;
                    reloadLevel = 1;
                    preheatLevel = 1;
                    blastLevel = 1;
                }

                if ((esl = ObjectUtility.GetDictionaryValue<string, object>(dict, "extend_status", null)) != null)
                {
                    damage = ObjectUtility.GetFloatValue(esl, "damage", 0);
                    penetrate = ObjectUtility.GetFloatValue(esl, "penetrate", 0);
                    critical = ObjectUtility.GetFloatValue(esl, "critical", 0);
                    rate = ObjectUtility.GetFloatValue(esl, "rate", 0);
                    // The clip value arrives as a float and is truncated toward zero, so 12.9
                    // becomes 12.
                    clip = (int)ObjectUtility.GetFloatValue(esl, "clip", 0);
                    reload = ObjectUtility.GetFloatValue(esl, "reload", 0);
                    preheat = ObjectUtility.GetFloatValue(esl, "preheat", 0);
                    blast = ObjectUtility.GetFloatValue(esl, "blast", 0);
                }
                else
                {
                    damage = 0;
                    critical = 0;
                    rate = 0;
                    clip = 0;
                    reload = 0;
                    preheat = 0;
                    blast = 0;
                    penetrate = 0;
                }
            }

            /// <summary>
            /// Mirrors the dictionary constructor field for field, but reads the typed
            /// BackpackUnit.ItemExtra. It dereferences _ex directly, so it needs a non-null
            /// ItemExtra.
            /// </summary>
            public WeaponExtra(BackpackUnit.ItemExtra _ex)
            {
                level = _ex.level;
                exp = _ex.exp;
                reinforce = _ex.reinforce;
                mFirePowerRaw = _ex.firepower;
                locked = _ex.@lock;
                if (_ex.extend_status_level != null)
                {
                    BackpackUnit.ItemExtra.ExtendStatusLevel esl = _ex.extend_status_level;
                    damageLevel = esl.damage;
                    penetrateLevel = esl.penetrate;
                    criticalLevel = esl.critical;
                    rateLevel = esl.rate;
                    clipLevel = esl.clip;
                    reloadLevel = esl.reload;
                    preheatLevel = esl.preheat;
                    blastLevel = esl.blast;
                }
                else
                {
                    damageLevel = 1;
                    penetrateLevel = 1;
                    criticalLevel = 1;
                    rateLevel = 1;
                    clipLevel = 1;
                    reloadLevel = 1;
                    preheatLevel = 1;
                    blastLevel = 1;
                }
                if (_ex.extend_status != null)
                {
                    BackpackUnit.ItemExtra.ExtendStatus es = _ex.extend_status;
                    damage = es.damage;
                    penetrate = es.penetrate;
                    critical = es.critical;
                    rate = es.rate;
                    // The same truncating cast as the dictionary path, so both sources yield the
                    // same int clip.
                    clip = (int)es.clip;
                    reload = es.reload;
                    preheat = es.preheat;
                    blast = es.blast;
                }
                else
                {
                    damage = 0;
                    critical = 0;
                    rate = 0;
                    clip = 0;
                    reload = 0;
                    preheat = 0;
                    blast = 0;
                    penetrate = 0;
                }
            }

            //
            // property declaration
            //

            public int level { get; private set; }
            public int exp { get; private set; }
            public int reinforce { get; private set; }

            /// <summary>
            /// Mathf.RoundToInt rounds halves to the nearest even number, so a raw 2.5 gives 2 and
            /// 3.5 gives 4.
            /// </summary>
            public int firePower { get { return Mathf.RoundToInt(mFirePowerRaw); } }
            public int locked { get; private set; }

            public float damage { get; private set; }
            public float penetrate { get; private set; }
            public float critical { get; private set; }
            public float rate { get; private set; }
            public int clip { get; private set; }
            public float reload { get; private set; }
            public float preheat { get; private set; }
            public float blast { get; private set; }

            public int damageLevel { get; private set; }
            public int penetrateLevel { get; private set; }
            public int criticalLevel { get; private set; }
            public int rateLevel { get; private set; }
            public int clipLevel { get; private set; }
            public int reloadLevel { get; private set; }
            public int preheatLevel { get; private set; }
            public int blastLevel { get; private set; }
        }

        /// <summary>
        /// A weapon type of 0 means the source gave none; -1 can arrive from an unknown name
        /// through the Data.Item path.
        /// </summary>
        private int mWeaponType;
        /// <summary>
        /// Empty when no character has the weapon equipped. EquipWeapon changes this locally.
        /// </summary>
        private string mEquipedCharacter;
        private WeaponItem.WeaponExtra mExtra;

        public WeaponItem( System.Collections.Generic.List<object> type, System.Collections.Generic.Dictionary<string, object> dict )
            : base( type, dict )
        {
			// Index 1 of the type list holds the weapon type, with 0 as the default when it is
			// missing.
			mWeaponType = ObjectUtility.GetIntValue( type, 1, 0 );
			if ( mWeaponType == 0 )
			{
				DebugHelper.LogErrorFormat( "{0} Server沒有設定武器種類資料", mId );
			}

            mEquipedCharacter = ObjectUtility.GetStringValue( dict, "equiped", string.Empty );
            // A missing or non-dictionary "item_extra" is passed on as whatever GetDictionaryValue
            // returns for its null default.
            mExtra = new WeaponExtra( ObjectUtility.GetDictionaryValue<string, object>( dict, "item_extra", null ) );
        }

        public WeaponItem( BackpackUnit _unit )
            : base( _unit )
        {
            // Unlike the list constructor, this path logs nothing when the weapon type is 0.
            mWeaponType = _unit.item_type.GetInt( 1, 0 );
            mEquipedCharacter = _unit.equiped;
            mExtra = new WeaponExtra(_unit.item_extra);
        }

        //
        // property declaration
        //

        public int WeaponType { get { return mWeaponType; } }
        public string EquipedCharacter { get { return mEquipedCharacter; } }
        public WeaponExtra Value { get { return mExtra; } }

        //
        // instance api (others)
        //

        public Data_Material.LevelRequirement GetParameterRequirement(string parameter)
        {
            Data_Material _dm = null;
            if (!Data.Material.TryGet(mWeaponType.ToString(), out _dm) || _dm.Parameter == null || _dm.Parameter.ParamOptions == null)
                return null;

            for (int i = 0; i < _dm.Parameter.ParamOptions.Length; ++i)
            {
                Data_Material.ParamOption po = _dm.Parameter.ParamOptions[i];
                if (po.Option == parameter)
                {
                    // The level is looked up only after a matching option is found. The entry
                    // whose Level equals the current level is the cost of the next step. For
                    // example, rateLevel 3 selects the Level == 3 entry of the "射速" option.
                    int lv = GetParameterLevel(parameter);
                    for (int j = 0; j < po.Levels.Length; ++j)
                    {
                        Data_Material.LevelRequirement lr = po.Levels[j];
                        if (lr.Level == lv)
                        {
                            return lr;
                        }
                    }
                }
            }
            return null;
        }

        public bool IsUpgradable()
        {
            // Only these six parameters count toward the upgrade hint. Clip, blast and preheat are
            // never checked here. All six lookups run before the OR, so each requirement is
            // fetched even when an earlier one already passes.
            bool b0 = IsParameterUpgradable(GetParameterRequirement("武器星等"));
            bool b1 = IsParameterUpgradable(GetParameterRequirement("射速"));
            bool b2 = IsParameterUpgradable(GetParameterRequirement("暴擊"));
            bool b3 = IsParameterUpgradable(GetParameterRequirement("傷害力"));
            bool b4 = IsParameterUpgradable(GetParameterRequirement("穿透力"));
            bool b5 = IsParameterUpgradable(GetParameterRequirement("裝填時間"));
            return b0 || b1 || b2 || b3 || b4 || b5;
        }

        /// <summary>
        /// A parameter can be upgraded only if the backpack holds at least Count of the item named
        /// by Detail.兌換道具編號 and the user has at least Gold. A null requirement, meaning no data or
        /// no matching level, counts as not upgradable.
        /// </summary>
        private bool IsParameterUpgradable(Data_Material.LevelRequirement _levelReq)
        {
            if (_levelReq == null)
                return false;

            bool b1 = ClientData.Instance.GetItemCountInBackpack(Detail.兌換道具編號, null) >= _levelReq.Count;
            bool b2 = ClientData.Instance.UserData.Gold >= _levelReq.Gold;
            return b1 && b2;
        }

        /// <summary>
        /// Returns a parameter's stat value at its current level shifted by diff, so a caller can
        /// preview a level before or after an upgrade. "武器星等" returns the level itself plus diff,
        /// without clamping. Labels not listed, including "彈匣容量", return 0.
        /// </summary>
        public float GetParameterValue(string parameter, int diff)
        {
            float min, max;
            int level;
            switch (parameter)
            {
                case "武器星等":
                    return mExtra.level + diff;
                case "射速":
                    min = mDetail.射速;
                    max = mDetail.射速上限;
                    level = mExtra.rateLevel;
                    break;
                case "暴擊":
                    min = mDetail.爆擊;
                    max = mDetail.爆擊上限;
                    level = mExtra.criticalLevel;
                    break;
                case "傷害力":
                    min = mDetail.攻擊力;
                    max = mDetail.攻擊力上限;
                    level = mExtra.damageLevel;
                    break;
                case "穿透力":
                    min = mDetail.穿透力;
                    max = mDetail.穿透力上限;
                    level = mExtra.penetrateLevel;
                    break;
                case "裝填時間":
                    min = mDetail.裝填速度;
                    max = mDetail.裝填速度上限;
                    level = mExtra.reloadLevel;
                    break;
                case "爆炸範圍":
                    min = mDetail.爆炸範圍;
                    max = mDetail.爆炸範圍上限;
                    level = mExtra.blastLevel;
                    break;
                case "預熱時間":
                    min = mDetail.預熱時間;
                    max = mDetail.預熱時間上限;
                    level = mExtra.preheatLevel;
                    break;
                default:
                    return 0;
            }

            // The shifted level is clamped to the range 1 through mDetail.等級上限. With 等級上限 = 5, a
            // level 4 and diff 3 gives 7, which is clamped to 5, and a diff of -9 gives a level of
            // 1.
            level += diff;
            if (level <= 0)
                level = 1;
            if (level > mDetail.等級上限)
                level = mDetail.等級上限;

            // Linear interpolation from min at level 1 to max at the top level, done in float. For
            // example, min 10, max 30, 等級上限 5 and level 3 give 10 + 20 * 2 / 4 = 20.
            min = min + (max - min) * (level - 1) / (mDetail.等級上限 - 1);

            return min;
        }

        /// <summary>
        /// Returns the stored level for a label, falling back to 1 for unknown labels. Unlike
        /// GetParameterValue, it also covers "彈匣容量". GetParameterRequirement uses it to choose the
        /// cost row.
        /// </summary>
        public int GetParameterLevel(string parameter)
        {
            switch (parameter)
            {
                case "傷害力":
                    return mExtra.damageLevel;
                case "穿透力":
                    return mExtra.penetrateLevel;
                case "武器星等":
                    return mExtra.level;
                case "射速":
                    return mExtra.rateLevel;
                case "暴擊":
                    return mExtra.criticalLevel;
                case "彈匣容量":
                    return mExtra.clipLevel;
                case "裝填時間":
                    return mExtra.reloadLevel;
                case "爆炸範圍":
                    return mExtra.blastLevel;
                case "預熱時間":
                    return mExtra.preheatLevel;
            }
            return 1;
        }

        /// <summary>
        /// Maps a parameter label to its material icon sprite name. Unknown labels return an empty
        /// string.
        /// </summary>
        public static string GetParameterIconName(string parameter)
        {
            switch (parameter)
            {
                case "射速": return "material_01";
                case "暴擊": return "material_02";
                case "彈匣容量": return "material_03";
                case "裝填時間": return "material_04";
                case "爆炸範圍": return "material_05";
                case "預熱時間": return "material_06";
                case "傷害力": return "material_07";
                case "武器星等": return "material_08";
                case "穿透力": return "material_09";
            }
            return string.Empty;
        }

        /// <summary>
        /// Moves the equipped marker between two backpack weapons on the client only. The new
        /// weapon gets the role, and the old one is cleared. An id that is not found, or that is
        /// not a WeaponItem, is skipped, so either half can apply alone.
        /// </summary>
        public static void EquipWeapon(string equipedId, string unequipId, string role)
        {
            WeaponItem equiped = ClientData.Instance.GetItemInBackpack(equipedId) as WeaponItem;
            WeaponItem unequip = ClientData.Instance.GetItemInBackpack(unequipId) as WeaponItem;
            if (equiped != null) equiped.mEquipedCharacter = role;
            if (unequip != null) unequip.mEquipedCharacter = string.Empty;
        }
    }

    /// <summary>
    /// An item with no kind-specific data beyond what ItemData keeps.
    /// </summary>
    public class NormalItem : ItemData
    {
        public NormalItem(List<object> type, Dictionary<string, object> dict) : base(type, dict) { }
        public NormalItem(BackpackUnit _u) : base(_u) { }
    }

    /// <summary>
    /// Type slot 1 holds an integer exposed as Value, defaulting to 0 when missing. Both
    /// constructors read the same slot.
    /// </summary>
    public class CharacterExpItem : ItemData
    {
        public CharacterExpItem(List<object> type, Dictionary<string, object> dict) : base(type, dict)
        {
            mExpRatio = ObjectUtility.GetIntValue(type, 1, 0);
        }

        public CharacterExpItem(BackpackUnit _u) : base(_u)
        {
            mExpRatio = _u.item_type.GetInt(1, 0);
        }

        public int Value { get { return mExpRatio; } }

        private int mExpRatio;
    }

    /// <summary>
    /// Type slot 1 holds the integer exposed as Value, defaulting to 0, read the same way from
    /// either source.
    /// </summary>
    public class WeaponMaterialItem : ItemData
    {
        public WeaponMaterialItem(List<object> type, Dictionary<string, object> dict) : base(type, dict)
        {
            mExp = ObjectUtility.GetIntValue(type, 1, 0);
        }

        public WeaponMaterialItem(BackpackUnit _u) : base(_u)
        {
            mExp = _u.item_type.GetInt(1, 0);
        }

        public int Value { get { return mExp; } }
        private int mExp;
    }

    /// <summary>
    /// Type slot 1 is read as a string id exposed as Value, defaulting to an empty string.
    /// </summary>
    public class InGameItem : ItemData
    {
        public InGameItem(List<object> type, Dictionary<string, object> dict) : base(type, dict)
        {
            mEffectId = ObjectUtility.GetStringValue(type, 1, string.Empty);
        }

        public InGameItem(BackpackUnit _u) : base(_u)
        {
            mEffectId = _u.item_type.GetString(1, string.Empty);
        }

        public string Value { get { return mEffectId; } }

        private string mEffectId;
    }

    /// <summary>
    /// Type slot 1 holds the string id exposed as Value, empty when missing. The layout matches
    /// ChestItem.
    /// </summary>
    public class ChestKeyItem : ItemData
    {
        public ChestKeyItem(List<object> type, Dictionary<string, object> dict) : base(type, dict)
        {
            mLuckyBagId = ObjectUtility.GetStringValue(type, 1, string.Empty);
        }

        public ChestKeyItem(BackpackUnit _u) : base(_u)
        {
            mLuckyBagId = _u.item_type.GetString(1, string.Empty);
        }

        public string Value { get { return mLuckyBagId; } }

        private string mLuckyBagId;
    }

    /// <summary>
    /// Type slot 1 holds the string id exposed as Value, empty when missing. The layout matches
    /// ChestKeyItem.
    /// </summary>
    public class ChestItem : ItemData
    {
        public ChestItem(List<object> type, Dictionary<string, object> dict) : base(type, dict)
        {
            mLuckyBagId = ObjectUtility.GetStringValue(type, 1, string.Empty);
        }

        public ChestItem(BackpackUnit _u) : base(_u)
        {
            mLuckyBagId = _u.item_type.GetString(1, string.Empty);
        }

        public string Value { get { return mLuckyBagId; } }

        private string mLuckyBagId;
    }

    /// <summary>
    /// Type slot 1 holds the string id exposed as Value, empty when missing, read the same way from
    /// either source.
    /// </summary>
    public class SkinMaterialItem : ItemData
    {
        public SkinMaterialItem(List<object> type, Dictionary<string, object> dict) : base(type, dict)
        {
            mSkinId = ObjectUtility.GetStringValue(type, 1, string.Empty);
        }

        public SkinMaterialItem(BackpackUnit _u) : base(_u)
        {
            mSkinId = _u.item_type.GetString(1, string.Empty);
        }

        public string Value { get { return mSkinId; } }

        private string mSkinId;
    }
}

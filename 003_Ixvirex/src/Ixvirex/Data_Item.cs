/*
 * Wraps one item table row, whose fields carry DataMapping keys, and presents it through the
 * IItem_Grocery and IItem_Weapon views, which only rename fields. When OnLoaded runs, the row
 * registers itself in one of three static lookups chosen by 道具類別. It then rewrites its four
 * purchase fields through Tools.ConvertIntOverflow. Later calls read that shared state.
 * GetExchangeRequireCount resolves weapon materials through WeaponData, so weapon rows must be
 * loaded first. GetMallSellInfo and IsBuyAvailable read the purchase fields as OnLoaded rewrote
 * them.
 */
using System;
using System.Collections.Generic;

namespace Ixvirex
{
	[Serializable]
	public class Data_Item : DataUnit, IItem_Grocery, IItem_Weapon
	{
		// 道具
		public static Dictionary<string, Data_Item> WeaponData = new Dictionary<string, Data_Item>();
		/// <summary>
		/// WeaponData, WeaponMatData and SkinMatData are static, so every loaded row shares them.
		/// Each is keyed by Id and filled only from OnLoaded, and nothing in this class removes
		/// entries.
		/// </summary>
		public static Dictionary<string, Data_Item> WeaponMatData = new Dictionary<string, Data_Item>();
		public static Dictionary<string, Data_Item> SkinMatData = new Dictionary<string, Data_Item>();
		/// <summary>
		/// Every field in this block carries a DataMapping key identical to its own identifier.
		/// </summary>
		[DataMapping("名稱")] public string 名稱;
		[DataMapping("物品類型")] public string 物品類型;
		[DataMapping("ICON圖號")] public string ICON圖號;
		[DataMapping("模型3D外觀")] public string 模型3D外觀;
		[DataMapping("起始等級")] public int 起始等級;
		[DataMapping("等級上限")] public int 等級上限;
		[DataMapping("是否開放兌換")] public int 是否開放兌換;
		[DataMapping("不開放試用")] public int 不開放試用;
		[DataMapping("兌換道具編號")] public string 兌換道具編號;
		[DataMapping("所需數量")] public int 所需數量;
		[DataMapping("品級")] public int 品級;
		[DataMapping("基礎火力")] public int 基礎火力;
		[DataMapping("回收價格")] public int 回收價格;
		[DataMapping("升級價格")] public int 升級價格;
		[DataMapping("武器屬性")] public int 武器屬性;
		[DataMapping("屬性傷害")] public float 屬性傷害;
		[DataMapping("屬性傷害上限")] public float 屬性傷害上限;
		[DataMapping("攻擊力")] public float 攻擊力;
		[DataMapping("攻擊力上限")] public float 攻擊力上限;
		[DataMapping("爆擊")] public float 爆擊;
		[DataMapping("爆擊上限")] public float 爆擊上限;
		[DataMapping("爆擊傷害倍率")] public float 爆擊傷害倍率;
		[DataMapping("穿透力")] public float 穿透力;
		[DataMapping("穿透力上限")] public float 穿透力上限;
		[DataMapping("射速")] public float 射速;
		[DataMapping("射速上限")] public float 射速上限;
		[DataMapping("預熱時間")] public float 預熱時間;
		[DataMapping("預熱時間上限")] public float 預熱時間上限;
		[DataMapping("裝填速度")] public float 裝填速度;
		[DataMapping("裝填速度上限")] public float 裝填速度上限;
		[DataMapping("彈匣容量")] public int 彈匣容量;
		[DataMapping("彈匣容量上限")] public int 彈匣容量上限;
		[DataMapping("機動性")] public float 機動性;
		[DataMapping("機動性上限")] public float 機動性上限;
		[DataMapping("箭雨蓄氣")] public int 箭雨蓄氣;
		[DataMapping("多重鎖定蓄氣")] public int 多重鎖定蓄氣;
		[DataMapping("蓄氣擊蓄氣")] public int 蓄氣擊蓄氣;
		[DataMapping("彈道")] public string 彈道;
		[DataMapping("膠囊半徑")] public float 膠囊半徑;
		[DataMapping("射程")] public float 射程;
		[DataMapping("命中判定")] public string 命中判定;
		[DataMapping("傷害衰減距離")] public float 傷害衰減距離;
		[DataMapping("鎖定衰減距離")] public float 鎖定衰減距離;
		[DataMapping("後座力角度上限")] public float 後座力角度上限;
		[DataMapping("後座力增加速率")] public float 後座力增加速率;
		[DataMapping("後座力停留時間")] public float 後座力停留時間;
		[DataMapping("後座力衰減速率")] public float 後座力衰減速率;
		[DataMapping("穩定性")] public float 穩定性;
		[DataMapping("精準度")] public float 精準度;
		[DataMapping("武器操作模組")] public int 武器操作模組;
		[DataMapping("武器操作模組01")] public int 武器操作模組01;
		[DataMapping("同時擊發彈數")] public int 同時擊發彈數;
		[DataMapping("爆炸範圍")] public float 爆炸範圍;
		[DataMapping("爆炸範圍上限")] public float 爆炸範圍上限;
		[DataMapping("準星編號")] public int 準星編號;
		[DataMapping("死亡慣性力")] public int 死亡慣性力;
		[DataMapping("實彈半徑")] public float 實彈半徑;
		[DataMapping("實彈初速")] public float 實彈初速;
		[DataMapping("強制引爆時間")] public int 強制引爆時間;
		[DataMapping("擊中Buff")] public string 擊中Buff;
		[DataMapping("Buff持續時間")] public int Buff持續時間;
		[DataMapping("Buff持續時間上限")] public int Buff持續時間上限;
		[DataMapping("開火時改變跑速")] public float 開火時改變跑速;
		[DataMapping("開火時靈敏度增減")] public float 開火時靈敏度增減;
		[DataMapping("鎗火特效")] public string 鎗火特效;
		[DataMapping("使用特效")] public string 使用特效;
		[DataMapping("子彈特效")] public string 子彈特效;
		[DataMapping("擊中特效")] public string 擊中特效;
		[DataMapping("爆炸特效")] public string 爆炸特效;
		[DataMapping("使用音效")] public string 使用音效;
		[DataMapping("Reload音效")] public string Reload音效;
		[DataMapping("爆炸音效")] public string 爆炸音效;
		[DataMapping("Loop音效")] public string Loop音效;
		[DataMapping("蓄氣中音效")] public string 蓄氣中音效;
		[DataMapping("蓄氣攻擊音效")] public string 蓄氣攻擊音效;
		[DataMapping("品階類別")] public int 品階類別;
		[DataMapping("道具類別")] public int 道具類別;
		[DataMapping("道具常數1")] public string 道具常數1;
		[DataMapping("道具常數2")] public int 道具常數2;
		[DataMapping("效果時間")] public int 效果時間;
		[DataMapping("背包堆疊")] public int 背包堆疊;
		[DataMapping("領取後存在天數")] public int 領取後存在天數;
		[DataMapping("傷害力")] public float 傷害力;
		[DataMapping("偵測範圍")] public float 偵測範圍;
		[DataMapping("效果範圍")] public float 效果範圍;
		[DataMapping("冷卻時間")] public int 冷卻時間;
		[DataMapping("使用時動畫")] public string 使用時動畫;
		[DataMapping("篩選類別")] public string 篩選類別;
		[DataMapping("購買幣值1")] public int 購買幣值1;
		[DataMapping("購買單價1")] public int 購買單價1;
		[DataMapping("購買幣值2")] public int 購買幣值2;
		[DataMapping("購買單價2")] public int 購買單價2;
		[DataMapping("購買管道")] public int 購買管道;

		// IItem_Grocery
		string IItem_Grocery.IconId => ICON圖號;
		/// <summary>
		/// Each IItem_Grocery member is an explicit implementation that forwards one field. It can
		/// only be reached through an IItem_Grocery reference such as IGrocery.
		/// </summary>
		string IItem_Grocery.ModelId => 模型3D外觀;
		string IItem_Grocery.UseEffect => 使用特效;
		string IItem_Grocery.ExplosionEffect => 爆炸特效;
		string IItem_Grocery.ExplosionSound => 爆炸音效;
		int IItem_Grocery.Level => 品階類別;
		int IItem_Grocery.Type => 道具類別;
		/// <summary>
		/// Value is a string. GetExchangeRequireCount uses it as a skin key for skin materials and
		/// as a WeaponData key for weapon materials.
		/// </summary>
		string IItem_Grocery.Value => 道具常數1;
		int IItem_Grocery.Value2 => 道具常數2;
		int IItem_Grocery.Expire => 效果時間;
		int IItem_Grocery.MaxStack => 背包堆疊;
		int IItem_Grocery.Exist => 領取後存在天數;
		/// <summary>
		/// SellPrice reads the same 回收價格 field as IItem_Weapon.Price, and Rank shares 品級 with
		/// IItem_Weapon.Rank.
		/// </summary>
		int IItem_Grocery.SellPrice => 回收價格;
		float IItem_Grocery.ExplosionRadius => 爆炸範圍;
		float IItem_Grocery.Damage => 傷害力;
		float IItem_Grocery.DetectRadius => 偵測範圍;
		float IItem_Grocery.EffectRadius => 效果範圍;
		/// <summary>
		/// ColdDownTime is a float property over the int field 冷卻時間, so the value is widened and
		/// has no fractional part.
		/// </summary>
		float IItem_Grocery.ColdDownTime => 冷卻時間;
		string IItem_Grocery.UseAnim => 使用時動畫;
		string IItem_Grocery.FilterType => 篩選類別;
		int IItem_Grocery.Rank => 品級;
		int IItem_Grocery.BuyCurrency1 => 購買幣值1;
		int IItem_Grocery.BuyPrice1 => 購買單價1;
		int IItem_Grocery.BuyCurrency2 => 購買幣值2;
		int IItem_Grocery.BuyPrice2 => 購買單價2;
		int IItem_Grocery.BuyPath => 購買管道;


		// IItem_Weapon
		// 通用
		string IItem_Weapon.Name => Localization.GetFormat("道具名稱/{0}", Id);
		string IItem_Weapon.Genre => 物品類型;
		/// <summary>
		/// Name and Tip do not read 名稱. Both build a localization key from Id; for example, Id
		/// "W01" gives "道具TIP/W01" here.
		/// </summary>
		string IItem_Weapon.Tip => Localization.GetFormat("道具TIP/{0}", Id);
		string IItem_Weapon.Icon => ICON圖號;
		int IItem_Weapon.LevelMin => 起始等級;
		int IItem_Weapon.LevelMax => 等級上限;

		// 道具
		string IItem_Weapon.ExchangeItemId => 兌換道具編號;
		int IItem_Weapon.ExchangeItemAmount => 所需數量;

		// 武器
		int IItem_Weapon.Rank => 品級;
		int IItem_Weapon.Price => 回收價格;
		/// <summary>
		/// Attack comes from the int 基礎火力, while Damage comes from the float 攻擊力. Each Max member
		/// below pairs a stat with its 上限 column.
		/// </summary>
		float IItem_Weapon.Attack => 基礎火力;
		float IItem_Weapon.Damage => 攻擊力;
		float IItem_Weapon.DamageMax => 攻擊力上限;
		int IItem_Weapon.Attribute => 武器屬性;
		float IItem_Weapon.AttributeDamage => 屬性傷害;
		float IItem_Weapon.AttributeDamageMax => 屬性傷害上限;
		float IItem_Weapon.Critical => 爆擊;
		float IItem_Weapon.CriticalMax => 爆擊上限;
		float IItem_Weapon.CriticalRate => 爆擊傷害倍率;
		float IItem_Weapon.Through => 穿透力;
		float IItem_Weapon.ThroughMax => 穿透力上限;
		float IItem_Weapon.Interval => 射速;
		float IItem_Weapon.IntervalMax => 射速上限;
		float IItem_Weapon.Warmup => 預熱時間;
		float IItem_Weapon.WarmupMax => 預熱時間上限;
		float IItem_Weapon.Reload => 裝填速度;
		float IItem_Weapon.ReloadMax => 裝填速度上限;
		int IItem_Weapon.Bullet => 彈匣容量;
		int IItem_Weapon.BulletMax => 彈匣容量上限;
		float IItem_Weapon.Movement => 機動性;
		float IItem_Weapon.MovementMax => 機動性上限;
		int IItem_Weapon.HoldTime1 => 箭雨蓄氣;
		int IItem_Weapon.HoldTime2 => 多重鎖定蓄氣;
		int IItem_Weapon.HoldTime3 => 蓄氣擊蓄氣;
		string IItem_Weapon.Track => 彈道;
		float IItem_Weapon.CapsuleRadius => 膠囊半徑;
		float IItem_Weapon.Distance => 射程;
		string IItem_Weapon.ShootType => 命中判定;
		float IItem_Weapon.DamageDecreaseDistance => 傷害衰減距離;
		float IItem_Weapon.LockDecreaseDistance => 鎖定衰減距離;
		float IItem_Weapon.RecoilAngleMax => 後座力角度上限;
		float IItem_Weapon.RecoilIncreateSpeed => 後座力增加速率;
		float IItem_Weapon.RecoilDecreaseSpeed => 後座力衰減速率;
		float IItem_Weapon.RecoilAvailableDuration => 後座力停留時間;
		float IItem_Weapon.Stability => 穩定性;
		float IItem_Weapon.Precision => 精準度;
		int IItem_Weapon.OperateModule => 武器操作模組;
		int IItem_Weapon.OperateModule01 => 武器操作模組01;
		int IItem_Weapon.BulletPerShot => 同時擊發彈數;
		float IItem_Weapon.EntityBulletRadius => 實彈半徑;
		float IItem_Weapon.EntityBulletSpeed => 實彈初速;
		int IItem_Weapon.EntityBulletLifeTime => 強制引爆時間;
		string IItem_Weapon.Buff => 擊中Buff;
		int IItem_Weapon.BuffTime => Buff持續時間;
		int IItem_Weapon.BuffTimeMax => Buff持續時間上限;
		float IItem_Weapon.FireMoveSpeed => 開火時改變跑速;
		float IItem_Weapon.FireRotSpeed => 開火時靈敏度增減;

		// 炸彈
		float IItem_Weapon.ExplosionRange => 爆炸範圍;
		/// <summary>
		/// ExplosionRange reads the same 爆炸範圍 field as IItem_Grocery.ExplosionRadius, so both views
		/// report one value.
		/// </summary>
		float IItem_Weapon.ExplosionRangeMax => 爆炸範圍上限;

		// 特效
		string IItem_Weapon.OutwardId => 模型3D外觀;
		int IItem_Weapon.SightId => 準星編號;
		float IItem_Weapon.Impluse => 死亡慣性力;
		string IItem_Weapon.Effect => 使用特效;
		string IItem_Weapon.GunFireEffect => 鎗火特效;
		string IItem_Weapon.BulletEffect => 子彈特效;
		string IItem_Weapon.HitEffect => 擊中特效;
		string IItem_Weapon.ExplosionEffect => 爆炸特效;
		string IItem_Weapon.SoundEffect => 使用音效;
		string IItem_Weapon.ReloadSound => Reload音效;

		public override void OnLoaded()
		{
			// base.OnLoaded runs before any lookup registration or field rewrite.
			base.OnLoaded();

			// The cast does not validate the int. A number with no matching case, or a type such
			// as ChestKey, skips all three cases, and the row is registered in no lookup.
			var type = (ItemDataType)道具類別;

			switch (type)
			{
				case ItemDataType.Weapon:
				// If two rows share an Id, the first one loaded stays in the dictionary and later
				// ones are skipped. Without this check, Add would throw on the duplicate key.
				if (!WeaponData.ContainsKey(Id))
					WeaponData.Add(Id, this);
				break;

				case ItemDataType.WeaponMaterial:

				if (!WeaponMatData.ContainsKey(Id))
					WeaponMatData.Add(Id, this);
				break;

				case ItemDataType.SkinMaterial:
				if (!SkinMatData.ContainsKey(Id))
					SkinMatData.Add(Id, this);
				break;
			}

			// The four purchase fields are rewritten in place by Tools.ConvertIntOverflow with 0
			// as its second argument. Every purchase check in this class reads the rewritten
			// values.
			購買幣值1 = Tools.ConvertIntOverflow(購買幣值1, 0);
			購買單價1 = Tools.ConvertIntOverflow(購買單價1, 0);
			購買幣值2 = Tools.ConvertIntOverflow(購買幣值2, 0);
			購買單價2 = Tools.ConvertIntOverflow(購買單價2, 0);
		}

		/// <summary>
		/// Builds the payload for buying _reqCount units. Only weapon and skin material rows fill
		/// it; any other type gets an empty dictionary. Shape: item_id, then sell holding one entry
		/// with amount, day -1 and a two-slot price list.
		/// </summary>
		public Dictionary<string, object> GetMallSellInfo(int _reqCount)
		{
			Dictionary<string, object> data = new Dictionary<string, object>();
			List<object> saleList = new List<object>();
			Dictionary<string, object> sell = new Dictionary<string, object>();
			List<object> priceList = new List<object>();
			var type = (ItemDataType)道具類別;

			switch (type)
			{
				case ItemDataType.WeaponMaterial:
				case ItemDataType.SkinMaterial:
					data.Add("item_id", Id);
					sell = new Dictionary<string, object>();
					var goldPrice = 0;
					var diamondPrice = 0;

					// Only the slot 1 currency is consulted. Code 1 fills the gold slot (index 0)
					// and code 2 the diamond slot (index 1). Example: _reqCount 3, 購買單價1 50, 購買幣值1
					// 2 gives [0, 150]; any other code leaves [0, 0].
					if (購買幣值1 == 1)
					{
						//戰幣
						goldPrice = _reqCount * 購買單價1;
					}
					else if (購買幣值1 == 2)
					{
						diamondPrice = _reqCount * 購買單價1;
					}

					priceList.Add(goldPrice);
					priceList.Add(diamondPrice);

					sell.Add("amount", _reqCount);
					sell.Add("day", -1);
					sell.Add("price", priceList);
					saleList.Add(sell);
					data.Add("sell", saleList);
					break;
			}

			return data;
		}

		/// <summary>
		/// Returns how many more of this material are needed: the target requirement minus the
		/// count of this Id already in the backpack. Types other than the two material kinds return
		/// 0.
		/// </summary>
		public int GetExchangeRequireCount()
		{
			int count = 0;
			var type = (ItemDataType)道具類別;

			switch (type)
			{
				case ItemDataType.SkinMaterial:
				// For skin materials, FilterType names the role and Value the skin. The skin's
				// RequireCount goes through Tools.ToInt32. Example: RequireCount 30 with 12 held
				// gives 18; holding 35 gives -5.
				var target = IGrocery.FilterType;
				var targetSkin = IGrocery.Value;
				Data_Character_Skin skin = null;
				Data.Skin.TryGetByRole(target, targetSkin, out skin);
				count = Tools.ToInt32(skin.RequireCount) - ClientData.Instance.GetItemCountInBackpack(Id);
				break;

				case ItemDataType.WeaponMaterial:
				// For weapon materials, Value is a weapon Id looked up in WeaponData, so that
				// weapon row must already have run OnLoaded. The target is the weapon's 所需數量, not
				// this row's.
				var value = IGrocery.Value;
				Data_Item item = null;
				WeaponData.TryGetValue(value, out item);
				count = item.所需數量 - ClientData.Instance.GetItemCountInBackpack(Id);
				break;
			}

			return count;
		}

		/// <summary>
		/// Maps a type to a fixed display label. Any value not listed, including Voucher, returns
		/// "Undefined".
		/// </summary>
		public static string ConvertTypeToText(ItemDataType type)
		{
			switch (type)
			{
				case ItemDataType.Accessories:      return "配件";
				case ItemDataType.RoleExpItem:      return "角色經驗加倍卡";
				case ItemDataType.WeaponMaterial:   return "武器碎片";
				case ItemDataType.GameItem:         return "武器技能道具";
				case ItemDataType.ChestKey:         return "寶箱鑰匙";
				case ItemDataType.ChestItem:        return "寶箱";
				case ItemDataType.SkinMaterial:     return "角色SKIN碎片";
				case ItemDataType.BattleItem_Melee: return "戰鬥道具(近戰)";
				case ItemDataType.BattleItem_Throw: return "戰鬥道具(投擲)";
				case ItemDataType.BattleItem_Put:   return "戰鬥道具(放置)";
				case ItemDataType.BattleItem_Supply:return "戰鬥道具(補給)";
				case ItemDataType.Weapon:           return "武器";
				case ItemDataType.BattleItem_Passive: return "戰鬥道具(被動)";
				default: return "Undefined";
			}
		}

		public static bool IsConsumableItemInLobby(ItemDataType type)
		{
			// Only ChestItem, RoleExpItem and Voucher count as consumable in the lobby.
			// IsConsumableInLobby applies this test to the row's own 道具類別.
			return type == ItemDataType.ChestItem
			    || type == ItemDataType.RoleExpItem
			    || type == ItemDataType.Voucher;
		}

		/// <summary>
		/// The interface members are explicit, so IGrocery and IWeapon are the way to read them
		/// from a Data_Item reference. Both properties return this same instance.
		/// </summary>
		public IItem_Grocery IGrocery => this;

		public bool IsBuyAvailable()
		{
			// A row is buyable when either currency slot holds code 1 or 2. Example: 購買幣值1 0 and
			// 購買幣值2 2 gives true, although GetMallSellInfo prices only from slot 1.
			var currency1 = (購買幣值1 == 1 || 購買幣值1 == 2);
			var currency2 = (購買幣值2 == 1 || 購買幣值2 == 2);
			return currency1 || currency2;
		}

		public bool IsConsumableInLobby => IsConsumableItemInLobby((ItemDataType)道具類別);

		public bool IsBuyFromActivity()
		{
			return 購買管道 == 3;
		}

		public IItem_Weapon IWeapon => this;
	}
}

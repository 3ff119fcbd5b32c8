/*
 * Tracks the local player's med kits and collectable items, their cooldowns, the single-player
 * drop tables and the throw preview, and turns button presses into item-use requests. In
 * multiplayer, SetUsableItem overwrites the counts with absolute server values. In single mode,
 * AddUsableItem changes them by a delta, and MapItem pickups feed it through GetRandomItem. A
 * press runs PressItemButton (preview) and then TriggerItemUse (checks and decrement). That
 * reaches ActionItemUse directly, or for throwables only after the role raises its item action,
 * and then SendUseItem, which calls UseItem locally or sends the request to the server. Counts are
 * split into free and bought units so CFinishItemConsume can report only bought units that were
 * spent.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Ixvirex {
public sealed class ItemManager : MonoSingletonBase<ItemManager>
{
    #region 常數
    /// <summary>
    /// 回復藥品的ID
    /// </summary>
    public const string MED_PACK_ID = "80025";

    /// <summary>
    /// 單人難度的類別
    /// </summary>
    private const string SINGLE_LEVEL = "單人關卡";

    /// <summary>
    /// 一般的道具
    /// </summary>
    private const string DROP_NORMAL = "一般";

    /// <summary>
    /// 調整的道具
    /// </summary>
    private const string DROP_ADJUST = "調整";

    /// <summary>
    /// 活動的道具
    /// </summary>
    private const string DROP_SPECIAL = "活動";

    /// <summary>
    /// 活動調整的道具
    /// </summary>
    private const string DROP_SPECIAL_ADJUST = "活動調整";

    /// <summary>
    /// 每種道具的通用CD時間
    /// </summary>
    private const float COMMON_ITEM_USE_CD = 3.0f;

    #endregion

    #region 欄位、屬性
    /// <summary>
    /// 藥品數量
    /// </summary>
    private IntCode mMedKitNum;

    /// <summary>
    /// 剩餘能購買藥品的數量
    /// </summary>
    private IntCode mMedKitBuyLeft;

    /// <summary>
    /// 已經購買藥品的數量
    /// </summary>
    private IntCode mMedKitTotalBuy;

    /// <summary>
    /// 藥品數量
    /// </summary>
    public int MedKitNum { 
        // Each count lives in an IntCode wrapper and is read and written only through its Value.
        get { return mMedKitNum.Value; } 
        private set { mMedKitNum.Value = value; } 
    }

    /// <summary>
    /// 剩餘能購買藥品的數量
    /// </summary>
    public int MedKitBuyLeft { 
        get { return mMedKitBuyLeft.Value; } 
        private set { mMedKitBuyLeft.Value = value; } 
    }

    /// <summary>
    /// 已經購買藥品的數量
    /// </summary>
    public int MedKitTotalBuy { 
        get { return mMedKitTotalBuy.Value; } 
        private set { mMedKitTotalBuy.Value = value; } 
    }

    /// <summary>
    /// 所有擁有的道具
    /// </summary>
    private List<itemUnit> mCollectableItems = new List<itemUnit>();

    /// <summary>
    /// 獲勝時掉落道具機率表
    /// </summary>
    private Dictionary<string, float> mDropDict_Win = new Dictionary<string, float>();

    /// <summary>
    /// 落後時掉落道具機率表
    /// </summary>
    private Dictionary<string, float> mDropDict_Lose = new Dictionary<string, float>();

    /// <summary>
    /// 获胜道具掉落机率和
    /// </summary>
    private float mTotalRatio_Win = 0f;

    /// <summary>
    /// 失败道具掉落机率和
    /// </summary>
    private float mTotalRatio_Lose = 0f;

    /// <summary>
    /// 目前能用來施放的道具
    /// </summary>
    public itemUnit CurrentItem {
        get {
            // An empty list gives null, and PressItemButton, CanUseItem and CheckDespawnThrowLine
            // all test for that.
            if (mCollectableItems.Count == 0) {
                return null;
            }
            // The current item is the last list entry; AddUsableItem moves a unit to the end
            // whenever its count stays above zero, so the latest non-empty item becomes current.
            return mCollectableItems[mCollectableItems.Count - 1];
        }
    }
    /// <summary>
    /// 投擲物品的初始角度
    /// </summary>
    private float mInitAngle = 15f;

    /// <summary>
    /// 投擲物速度
    /// </summary>
    private float mInitSpeed = 15f;

    /// <summary>
    /// 投擲物距離
    /// </summary>
    private float mFlyDis = 20f;

    /// <summary>
    /// 醫藥包CD的快取
    /// </summary>
    private float mCanMedUseTime = 0f;

    /// <summary> 
    /// 目前使用道具的快取
    /// </summary>
    private float mCanItemUseTime = 0f;

    /// <summary>
    /// 最近一次使用道具的時間
    /// </summary>
    private float mLastItemUseTime = 0f;

    /// <summary>
    /// 投擲物的路徑
    /// </summary>
    private ThrowLine mThrowLine;

    /// <summary>
    /// 投擲物的角度
    /// </summary>
    private Quaternion mUseAngle;

    /// <summary>
    /// 投擲物的位置
    /// </summary>
    private Vector3 mUsePos;

    /// <summary>
    /// 使用道具的call back
    /// </summary>
    public static event System.Action<int, string, ItemAction> Event_PlayerUseItem;
    /// <summary>
    /// 目前道具點的狀態
    /// </summary>
    private Dictionary<int, MapItem> mItemDict {
        // Read through ItemPointManager on every access; the map-point set is not cached here.
        get { return ItemPointManager.Instance.ItemDict; }
    }

    /// <summary>
    /// 道具畫面
    /// </summary>
    private GameItemUI mUI {
        get { return MonoSingletonBase<UIManager>.Instance.ItemUI; }
    }
    #endregion

    #region 流程
    void Awake()
    {
        // The singleton field is assigned here and cleared again in OnDestroy.
        mInstance = this;
        mMedKitNum = new IntCode(0);
        mMedKitBuyLeft = new IntCode(0);
        mMedKitTotalBuy = new IntCode(0);
        // These are static events, so OnDestroy must remove the same handlers or they would keep
        // calling a destroyed instance.
        RoleController.Event_MyRoleDataReady += OnRoleDataReady;
        RoleController.Event_RolePlayItemAction += OnRolePlayItemAction;
        CharacterStatus.Event_RoleAliveChanged += OnRoleAliveChange;
        // Only Single and Tutorial listen for step changes, to open every item point at game over;
        // OpenAllItem itself acts only in Single.
        switch(ClientData.Instance.GameRoom.GameMode) {
            case GameMode.Single:
            case GameMode.Tutorial:
                GameLogic.Instance.Event_OnStep += Instance_Event_OnStep;
                break;
        }
    }

#pragma warning disable IDE1006 // Naming Styles
    void Instance_Event_OnStep(GameLogic _g) {
#pragma warning restore IDE1006 // Naming Styles
        // Unsubscribes on the first step at or past GameOver, so OpenAllItem runs once.
        if (_g.CurrentStep >= GameLogic.Step.GameOver) {
            GameLogic.Instance.Event_OnStep -= Instance_Event_OnStep;
            OpenAllItem();
        }
    }

    void Update()
    {
        // 投掷物UI更新
        UpdateThrowLine();
        // The throw preview and the respawn check run every frame, even before GameBegin; only the
        // cooldown UI waits for the game to start.
        UpdateItemSpawn(Time.deltaTime);
        if (GameLogic.Instance.CurrentStep < GameLogic.Step.GameBegin) {
            return;
        }
        if (MonoSingletonBase<UIManager>.IsExists && mUI != null) {
            // Each cooldown bar gets the ready time and the full cooldown length; mItemUseCD is
            // the span of the latest item cooldown, mMedUseCD the table value.
            mUI.UpdateItemUI(mCanItemUseTime, mItemUseCD);
            mUI.UpdateMedUI(mCanMedUseTime, mMedUseCD);
        }
    }

    void OnDestroy()
    {
        mInstance = null;
        RoleController.Event_MyRoleDataReady -= OnRoleDataReady;
        RoleController.Event_RolePlayItemAction -= OnRolePlayItemAction;
        CharacterStatus.Event_RoleAliveChanged -= OnRoleAliveChange;
        // The static event is wiped rather than unsubscribed, dropping every listener so none
        // carries over to a later instance.
        Event_PlayerUseItem = null;
    }
    #endregion

    #region Public函式
    /// <summary>
    /// 設定玩家可使用的道具
    /// </summary>
    public void SetUsableItem(string _itemID, int _totalNum, int _acquiredNum, int _changeNum, float _cdTime)
    {
        // Multiplayer path with absolute totals; single mode returns here and uses AddUsableItem
        // instead.
        if (GameLogic.IsSingleMode) {
            return;
        }
        if (!MonoSingletonBase<UIManager>.IsExists) {
            return;
        }
        Dean.LogFormat("設定Item : {0}[{1}]，數量{2}", _itemID, Localization.GetFormat("道具名稱/{0}", _itemID), _totalNum);
        if (string.IsNullOrEmpty(_itemID)) {
            return;
        }
        if (_itemID == MED_PACK_ID) {
            MedKitNum = _totalNum;
            // _acquiredNum counts free units, so the rest of _totalNum is the bought remainder;
            // e.g. total 5 and acquired 2 give BuyLeft 3.
            MedKitBuyLeft = _totalNum - _acquiredNum;
            mUI.RefreshMedUI(MED_PACK_ID, MedKitNum, MedKitBuyLeft);
            mCanMedUseTime = Time.time + _cdTime;
        } else {
            // Only one non-medkit item is held in this mode: the list is rebuilt with the free
            // units, then the bought units are added with _isBuy, leaving ItemNum equal to the
            // total and BuyLeft equal to total minus acquired.
            mCollectableItems.Clear();
            mCollectableItems.Add(new itemUnit(_itemID, _acquiredNum, false));
            CurrentItem.AddNumber(_totalNum - _acquiredNum, true);
            mCanItemUseTime = Time.time + _cdTime;
            // Recording the last-use time with the new ready time makes mItemUseCD report _cdTime
            // as the bar's full length.
            mLastItemUseTime = Time.time;
            // Relinked because CurrentItem is now a new object.
            mUI.LinkItemButton(CurrentItem, PressItemButton, TriggerItemUse);
            mUI.RefreshItemUI(CurrentItem);
            // Removes the throw preview if the new item is not a sticky throwable.
            CheckDespawnThrowLine();
        }
        // 顯示效果
        if (_changeNum > 0) {
            // Only gains show the pickup popup, using the item's icon.
            mUI.GetItem(Data.Item[_itemID].IGrocery.IconId, _changeNum);
        }
    }

    /// <summary>
    /// 更改可用道具，單人用
    /// </summary>
    public void AddUsableItem(string _itemID, int _num, bool _isBuy = false)
    {
        // Single-mode counterpart of SetUsableItem: _num is a delta, negative for a use.
        if (!GameLogic.IsSingleMode) {
            return;
        }
        Dean.LogFormat("{0}Item : {1}[{2}]", _num > 0 ? "得到" : "使用", _itemID, Localization.GetFormat("道具名稱/{0}", _itemID));
        if (string.IsNullOrEmpty(_itemID)) {
            return;
        }
        itemUnit current;
        if (_itemID == MED_PACK_ID) {
            // The compound assignment adds first, and the result is then floored at 0; e.g. 2 med
            // kits minus 5 stores 0.
            MedKitNum = Mathf.Max(0, MedKitNum += _num);
            if (_isBuy && _num >= 0) {
                MedKitBuyLeft += _num;
                MedKitTotalBuy += _num;
            }
            // Capping BuyLeft at the held count spends free units first. With 3 free and 2 bought
            // (Num 5, BuyLeft 2), three uses leave Num 2 and BuyLeft 2. A fourth use drops both to
            // 1, so bought consumption is 1.
            MedKitBuyLeft = Mathf.Clamp(MedKitBuyLeft, 0, MedKitNum);
            mUI.RefreshMedUI(MED_PACK_ID, MedKitNum, MedKitBuyLeft);
        } else {
            // A new unit starts at 0 and is raised through AddNumber, so the bought split and
            // clamping match those of existing units.
            current = SearchItemUnit(_itemID);
            if (current == null) {
                current = new itemUnit(_itemID, 0, _isBuy);
                current.AddNumber(_num, _isBuy);
                mCollectableItems.Add(current);
            } else {
                current.AddNumber(_num, _isBuy);
            }
            // An emptied unit leaves the list and is put back at the front only if it was ever
            // bought, so its purchase record still reaches CFinishItemConsume. If it was the last
            // unit it is re-added, which keeps CurrentItem non-null so the buy prompt can open.
            if (current.ItemNum <= 0) {
                mCollectableItems.Remove(current);
                if (current.TotalBuy > 0) {
                    mCollectableItems.Insert(0, current);
                }
                if (mCollectableItems.Count == 0) {
                    mCollectableItems.Add(current);
                }
            } else {
                // A unit that still holds items moves to the end and becomes CurrentItem.
                mCollectableItems.Remove(current);
                mCollectableItems.Add(current);
            }
            // The sign of _num selects the pickup or the use rule in SetItemUseCD.
            SetItemUseCD(_num, _itemID);
            mUI.LinkItemButton(CurrentItem, PressItemButton, TriggerItemUse);
            mUI.RefreshItemUI(CurrentItem);
            CheckDespawnThrowLine();
        }
        // 顯示效果
        if (_num > 0) {
            mUI.GetItem(Data.Item[_itemID].IGrocery.IconId, _num);
        }
    }

    /// <summary>
    /// 通關後回報的Item消耗記錄
    /// </summary>
    public JfxItem[] CFinishItemConsume()
    {
        List<JfxItem> items = new List<JfxItem>();
        // Lists, per unit still in the list, only bought units that were spent (TotalBuy minus
        // BuyLeft); free pickups never appear.
        for (int i = 0; i < mCollectableItems.Count; i++) {
            string id = mCollectableItems[i].ItemID;
            int num = mCollectableItems[i].GetBuyConsume();
            if (num > 0) {
                items.Add(new JfxItem { item_id = id, item_num = num });
            }
        }
        // Med kits use the same formula on the manager's own counters.
        int medNum = MedKitTotalBuy - MedKitBuyLeft;
        if (medNum > 0) {
            items.Add(new JfxItem { item_id = MED_PACK_ID, item_num = medNum });
        }
        return items.ToArray();
    }
    #endregion

    #region 通訊&事件
    ///---------------------<通訊與事件>---------------------

    private void OnRoleDataReady()
    {
        // Resets the counts and rebuilds the list from the room's item dictionary; every entry is
        // built as bought, so BuyLeft and TotalBuy start equal to the count.
        MedKitNum = 0;
        MedKitBuyLeft = 0;
        mCollectableItems = new List<itemUnit>();
        foreach (var item in ClientData.Instance.GameRoom.ItemDict) {
            if (item.Key == MED_PACK_ID) {
                // The chained assignment sets all three med-kit counters to the room count.
                MedKitNum = MedKitBuyLeft = MedKitTotalBuy = item.Value;
                continue;
            }
            mCollectableItems.Add(new itemUnit(item.Key, item.Value, true));
        }
        // The med button is linked only here, while the item button is relinked whenever the
        // current item may change.
        mUI.LinkMedButton(TriggerMedPack);
        mUI.RefreshMedUI(MED_PACK_ID, MedKitNum, MedKitBuyLeft);
        mUI.LinkItemButton(CurrentItem, PressItemButton, TriggerItemUse);
        mUI.RefreshItemUI(CurrentItem);
        CheckDespawnThrowLine();
    }

    /// <summary>
    /// 根據道具ID取得道具單元
    /// </summary>
    /// <param name="_itemID">道具ID</param>
    private itemUnit SearchItemUnit(string _itemID)
    {
        itemUnit target = null;
        // Linear search that returns the first unit with the id, or null.
        for (int i = 0; i < mCollectableItems.Count; i++) {
            if (mCollectableItems[i].ItemID == _itemID) {
                target = mCollectableItems[i];
                break;
            }
        }
        return target;
    }
    #endregion

    #region 內部函式

    /// <summary>
    /// 目前是否勝利中
    /// </summary>
    private bool mIsWinning
    {
        // A tie counts as winning, so the win table is used when the scores are equal.
        get { return MonoSingletonBase<UIManager>.Instance.ScoreUI.MyTeamScore >= MonoSingletonBase<UIManager>.Instance.ScoreUI.FoeScore; }
    }

    /// <summary>
    /// 取得隨機掉落的道具ID
    /// </summary>
    public string GetRandomItem()
    {
        string result = string.Empty;
        //判斷掉落表的總值
        float f_ratioTotal = mIsWinning ? mTotalRatio_Win : mTotalRatio_Lose;
        Dictionary<string, float> dict = mIsWinning ? mDropDict_Win : mDropDict_Lose;
        // Each table value is a running total (see AddToDict), so the loop keeps the entry with
        // the smallest cumulative value not below f. E.g. ratios A=2 and B=3 store A:2 and B:5
        // with total 5; f=3.1 skips A and returns B, while f=1.4 returns A. An empty table returns
        // the empty string.
        float f = Random.Range(0, f_ratioTotal);
        float fFindingDropItemID = float.MaxValue;
        foreach (var item in dict) {
            if (item.Value <= fFindingDropItemID && item.Value >= f) {
                result = item.Key;
                fFindingDropItemID = item.Value;
            }
        }
        return result;
    }

    /// <summary>
    /// 取得道具攻擊力
    /// [0]、[1] 道具攻擊力 * 攻擊調整
    /// [2] 道具攻擊力 * 破壞調整
    /// </summary>
    public float[] GetItemDamage(int _user, string _itemID)
    {
        // Negates the table Damage, so a positive Damage gives negative entries. Slots 0 and 1 use
        // the user's damage adjustment and slot 2 the demolish adjustment; e.g. Damage 100 with
        // adjustments 1.2 and 0.5 gives [-120, -120, -50].
        float[] result = new float[3];
        float dmgAdjust = MonoSingletonBase<CharacterStatus>.Instance.GetDamageAdjusting(_user);
        float demoAdjust = MonoSingletonBase<CharacterStatus>.Instance.GetDemolishAdjusting(_user);
        float itemAtk = -Data.Item[_itemID].IGrocery.Damage;
        float itemAtfAdjust = itemAtk * dmgAdjust;
        float itemDefAdjust = itemAtk * demoAdjust;
        result[0] = itemAtfAdjust;
        result[1] = itemAtfAdjust;
        result[2] = itemDefAdjust;
        return result;
    }

    #region 道具 Spawn/Despawn
    /// <summary>
    /// 單人道具掉落的初始化
    /// </summary>
    public void InitItemData(bool _isSpecial = false)
    {
        if (ClientData.Instance.GameRoom.GameMode != GameMode.Single) {
            return;
        }
        // Tries a key that includes the chapter from GetSinglePlayChapter and falls back to the
        // chapter-less key when no such row exists. The winning table uses the normal or event
        // kind, the losing table the matching adjusted kind.
        string index = string.Format("{0}/{1}/{2}", SINGLE_LEVEL, GetSinglePlayChapter(), _isSpecial ? DROP_SPECIAL : DROP_NORMAL);
        var test = Data.Drop_Item[index];
        if (test == null) {
			index = string.Format("{0}/{1}", SINGLE_LEVEL, _isSpecial ? DROP_SPECIAL : DROP_NORMAL);
		}
        SetupDropDict(index, ref mTotalRatio_Win, ref mDropDict_Win);
        index = string.Format("{0}/{1}/{2}", SINGLE_LEVEL, GetSinglePlayChapter(), _isSpecial ? DROP_SPECIAL_ADJUST : DROP_ADJUST);
		test = Data.Drop_Item[index];
		if (test == null) {
			index = string.Format("{0}/{1}", SINGLE_LEVEL, _isSpecial ? DROP_SPECIAL_ADJUST : DROP_ADJUST);
		}
        SetupDropDict(index, ref mTotalRatio_Lose, ref mDropDict_Lose);
    }

    /// <summary>
    /// 設定道具掉落表
    /// </summary>
    private void SetupDropDict(string _dataIndex, ref float _totalRatio, ref Dictionary<string, float> _dict)
    {
        // A missing row skips the clear, so the previous table and total stay as they were.
        Data_Drop_Item item_Drop = Data.Drop_Item[_dataIndex];
        if (item_Drop == null) {
            Dean.WarningFormat("沒有對應的DropItem資料 {0}", _dataIndex);
            return;
        }
        _dict.Clear();
        _totalRatio = 0f;
        // Up to ten id/ratio slot pairs; AddToDict skips empty ids and NaN ratios.
        AddToDict(item_Drop.場物編號1, item_Drop.掉落機率1, ref _totalRatio, ref _dict);
        AddToDict(item_Drop.場物編號2, item_Drop.掉落機率2, ref _totalRatio, ref _dict);
        AddToDict(item_Drop.場物編號3, item_Drop.掉落機率3, ref _totalRatio, ref _dict);
        AddToDict(item_Drop.場物編號4, item_Drop.掉落機率4, ref _totalRatio, ref _dict);
        AddToDict(item_Drop.場物編號5, item_Drop.掉落機率5, ref _totalRatio, ref _dict);
        AddToDict(item_Drop.場物編號6, item_Drop.掉落機率6, ref _totalRatio, ref _dict);
        AddToDict(item_Drop.場物編號7, item_Drop.掉落機率7, ref _totalRatio, ref _dict);
        AddToDict(item_Drop.場物編號8, item_Drop.掉落機率8, ref _totalRatio, ref _dict);
        AddToDict(item_Drop.場物編號9, item_Drop.掉落機率9, ref _totalRatio, ref _dict);
        AddToDict(item_Drop.場物編號10, item_Drop.掉落機率10, ref _totalRatio, ref _dict);
    }

    private void AddToDict(string _itemID, float _itemRatio, ref float _totalRatio, ref Dictionary<string, float> _dict)
    {
        // Stores the running sum rather than the slot's own ratio, which GetRandomItem depends on;
        // a repeated item id makes Dictionary.Add throw after the total has already been raised.
        if (!string.IsNullOrEmpty(_itemID) && !float.IsNaN(_itemRatio)) {
            _totalRatio += _itemRatio;
            _dict.Add(_itemID, _totalRatio);
        }
    }

    private string GetSinglePlayChapter()
    {
        Data_Single_Section_2 info = ClientData.Instance.GameRoom.SinglePlayInfo;
        // Joins the three section fields of the single-play info with underscores into the chapter
        // part of the drop key.
        return string.Format("{0}_{1}_{2}", info.誰的關卡, info.關卡章, info.關卡節);
    }

    /// <summary>
    /// 單機單人用，通關時打開所有道具點
    /// </summary>
    private void OpenAllItem()
    {
        if (ClientData.Instance.GameRoom.GameMode != GameMode.Single) {
            return;
        }
        if(SpawnPointManager.Instance == null) {
            return;
        }
        // Reopens every registered map point.
        foreach (var item in mItemDict) {
            ItemPointManager.Instance.SetItemOpen(item.Key);
        }
    }

    private void UpdateItemSpawn(float _deltaTime)
    {
        if (ClientData.Instance.GameRoom.GameMode != GameMode.Single) {
            return;
        }
        if (StageTimer.TimeModel == null) {
            return;
        }
        if (SpawnPointManager.Instance == null) {
            return;
        }
        // Only inactive points are checked; they reopen once the stage timer is more than 120
        // below the time stored at close, e.g. a point closed at 300 returns when the timer reads
        // under 180.
        foreach (var item in mItemDict) {
            if (item.Value.gameObject.activeInHierarchy) {
                continue;
            }
            bool isRespawn = item.Value.CloseTime - StageTimer.TimeModel.Time > 120f;
            if (isRespawn) {
                ItemPointManager.Instance.SetItemOpen(item.Key);
            }
        }
    }

    /// <summary>
    /// 獲得/使用道具後設定道具使用CD。
    /// 獲得道具:需要至少延遲3秒以上才能使用。
    /// 使用道具:使用CD是以道具CD為准。
    /// </summary>
    /// <param name="_numChange">使用改變的道具數量</param>
    private void SetItemUseCD(int _numChange ,string _itemID)
    {
        // The table cooldown is in milliseconds; 1500 becomes 1.5 s.
        float ownItemCD = Data.Item[_itemID].IGrocery.ColdDownTime * 0.001f;
        if (_numChange >= 0) {
            // On a gain, only a running cooldown with under 3 s left is stretched to 3 s from now:
            // 1 s left becomes 3 s, 5 s left stays, and a finished cooldown stays ready.
            if (mCanItemUseTime > Time.time && mCanItemUseTime - Time.time < COMMON_ITEM_USE_CD) {
                mCanItemUseTime = Time.time + COMMON_ITEM_USE_CD;
                mLastItemUseTime = Time.time;
            }
        } else {
            // On a use, the cooldown restarts at the item's own length.
            mCanItemUseTime = Time.time + ownItemCD;
            mLastItemUseTime = Time.time;
        }
    }

    /// <summary>
    /// 動作中（換武器 or 道具)
    /// </summary>
    public bool IsActing { get; private set; }

    private float mMedUseCD {
        get { return Data.Item[MED_PACK_ID].IGrocery.ColdDownTime * 0.001f; }
    }

    private float mItemUseCD {
        // Full length of the latest item cooldown, measured from when it was set to when it ends.
        get { return mCanItemUseTime - mLastItemUseTime; }
    }

    /// <summary>
    /// 執行道具的使用，並和碰撞判定產生關聯
    /// </summary>
    public void UseItem(int _user, Vector3 _pos, Quaternion _rot, string _itemID, int _entityBulletSn = 0)
    {
        Dean.LogFormat("玩家 {0} 使用道具 {1}  實體子彈ID {2}", _user, _itemID, _entityBulletSn);
        // Durations from the table are milliseconds and are converted to seconds below.
        IItem_Grocery item = Data.Item[_itemID].IGrocery;
        switch (item.Type) {
            // SpecialBullet spawns nothing here.
            case DataType.ThrowItemType.SpecialBullet: // 襲擊防禦
                break;
            case DataType.ThrowItemType.StickyBullet: // 障礙威脅
                // The sticky unit is launched along rot's forward at mInitSpeed, with 9.8 passed
                // as the gravity argument.
                StickyBulletUnit bullet = SpawnManager.Instance.SpawnUnit("effect/other_effect", item.UseEffect, _pos, _rot, null, 30f) as StickyBulletUnit;
                WeaponData weaponData = new WeaponData(){
                    ID = _itemID,
                    EntityBulletLifeTime = item.Expire * 0.001f,
                    HitRadius = item.ExplosionRadius,
                    EntityBulletRadius = item.DetectRadius,
                    EntityBulletSpeed = mInitSpeed,
                    ExplosionEffectName = item.ExplosionEffect
                };
                BulletInfo info = new BulletInfo(_user, _entityBulletSn);
                bullet.SetParam(info, weaponData, -1, DamageSource.Item);
                bullet.SetBehaviour(_rot * Vector3.forward, 9.8f);
                break;
            case DataType.ThrowItemType.MineBullet: // 地雷威脅 
                // Mines stay where they spawn: zero speed and zero direction.
                MineBulletUnit mine = SpawnManager.Instance.SpawnUnit("effect/other_effect", item.UseEffect, _pos, _rot, null, 30f) as MineBulletUnit;
                WeaponData mineWeaponData = new WeaponData() {
                    ID = _itemID,
                    EntityBulletLifeTime = item.Expire * 0.001f,
                    HitRadius = item.ExplosionRadius,
                    EntityBulletRadius = item.DetectRadius,
                    EntityBulletSpeed = 0f,
                    ExplosionEffectName = item.ExplosionEffect
                };
                BulletInfo mineInfo = new BulletInfo(_user, _entityBulletSn);
                mine.SetParam(mineInfo, mineWeaponData, -1, DamageSource.Item);
                mine.SetBehaviour(Vector3.zero, 0f);
                break;
            case DataType.ThrowItemType.Buff: // 使用BUFF
                // Only the client that maintains the user applies the buff, using Value and Value2
                // (milliseconds to seconds).
                if (GameLogic.IsMaintainByMine(_user)) {
                    IItem_Grocery buff = Data.Item[_itemID].IGrocery;
                    MonoSingletonBase<BuffManager>.Instance.SetPlayerBuff(_user, _user, buff.Value, buff.Value2 * 0.001f);
                }
                break;
        }
    }

    /// <summary>
    /// 醫藥包觸發
    /// </summary>
    private void TriggerMedPack()
    {
        if (!CanUseMedPack()) {
            return;
        }
        // With no kits held the buy prompt opens instead of a use.
        if (MedKitNum <= 0) {
            mUI.BuyItemMessage(MED_PACK_ID);
        } else {
            // The cooldown starts before the decrement and send; AddUsableItem returns at once
            // outside single mode, so the local count changes only in single mode.
            mCanMedUseTime = Time.time + mMedUseCD;
            AddUsableItem(MED_PACK_ID, -1);
            ClientData.Instance.GameStatus.AddItemUse(MED_PACK_ID);
            SendUseItem(Vector3.zero, Quaternion.identity, MED_PACK_ID);
        }
    }

    /// <summary>
    /// 按下道具按鈕時，產生投擲雷射
    /// </summary>
    private void PressItemButton()
    {
        if (CurrentItem == null) {
            return;
        }
        if (CurrentItem.ItemNum <= 0) {
            return;
        }
        IItem_Grocery item = Data.Item[CurrentItem.ItemID].IGrocery;
        // Only a held sticky throwable spawns the trajectory preview, and an existing preview is
        // reused.
        if (item.Type == DataType.ThrowItemType.StickyBullet) {
            if (mThrowLine == null) {
                mThrowLine = SpawnManager.Instance.SpawnUnit("effect/other_effect", "ThrowLine01", Vector3.zero, Quaternion.identity, null, 30f) as ThrowLine;
            }
        }
    }

    /// <summary>
    /// 扳機鍵觸發
    /// </summary>
    private void TriggerItemUse()
    {
        // Release always removes the preview, even when the use is then refused.
        if (mThrowLine != null) {
            mThrowLine.Despawn();
            mThrowLine = null;
        }
        if (!CanUseItem()) {
            return;
        }
        //  當道具數量小於等於0時，視為購買
        if (CurrentItem.ItemNum <= 0) {
            // CanUseItem does not check the count, so empty units are caught here.
            mUI.BuyItemMessage(CurrentItem.ItemID);
            return;
        }
        // IsActing stays true until ActionItemUse runs or the local role's alive state changes.
        IsActing = true;
        string id = CurrentItem.ItemID;
        // The count drops before the use is sent (single mode only, see AddUsableItem), which also
        // starts the use cooldown through SetItemUseCD.
        AddUsableItem(id, -1);
        ClientData.Instance.GameStatus.AddItemUse(id);
        IItem_Grocery item = Data.Item[id].IGrocery;
        ItemAction action = ItemAction.None;
        // Throwables raise Event_PlayerUseItem and stop; the send happens when
        // OnRolePlayItemAction later calls ActionItemUse. Other types send at once.
        switch (item.Type) {
            case DataType.ThrowItemType.StickyBullet:
                //投擲型道具
                action = ItemAction.Throw;
                break;
            default:
                ActionItemUse(id);
                return;
        }
        if (Event_PlayerUseItem != null) {
            Event_PlayerUseItem(MonoSingletonBase<CharacterStatus>.Instance.MinePlayerID, id, action);
        }
    }

    private void OnRolePlayItemAction(string _itemID)
    {
        // Completes a deferred throw started in TriggerItemUse.
        ActionItemUse(_itemID);
    }

    /// <summary>
    /// 角色死亡時中斷換武器扔道具的動作
    /// </summary>
    private void OnRoleAliveChange(int _playerID, CharacterStatus.PlayerStatus.AliveState _aliveStatus) {
        // Any alive-state change of a role this client maintains clears the flag, whether it is a
        // death or a revival.
        if (!GameLogic.IsMaintainByMine(_playerID)) {
            return;
        }
        IsActing = false;
    }

    /// <summary>
    /// 道具使用資料決定好了，決定位置角度並發送使用
    /// </summary>
    private void ActionItemUse(string _itemID)
    {
        IsActing = false;
        IItem_Grocery item = Data.Item[_itemID].IGrocery;
        Vector3 pos = Vector3.zero; Quaternion rot = Quaternion.identity;
        switch (item.Type) {
            //威脅型道具
			case DataType.ThrowItemType.StickyBullet:
				// When IsAgainst is true the aim is not recomputed, and the last values cached by
				// UpdateThrowLine or an earlier call are sent.
				if (!MonoSingletonBase<CharacterStatus>.Instance.Table[MonoSingletonBase<CharacterStatus>.Instance.MinePlayerID].Frame.IsAgainst) {
					RefreshThrowData();
				}
                pos = mUsePos;
                rot = mUseAngle;
                break;
            case DataType.ThrowItemType.MineBullet:
                // Mines drop at the player object's transform; other items start from RoleBodyPt.
                Transform mineTrans = MonoSingletonBase<CharacterStatus>.Instance.GetPlayerObj(MonoSingletonBase<CharacterStatus>.Instance.MinePlayerID).transform;
                pos = mineTrans.position;
                rot = mineTrans.rotation;
                break;
            default:
                Transform trans = MonoSingletonBase<CharacterStatus>.Instance.GetPlayerOperator(MonoSingletonBase<CharacterStatus>.Instance.MinePlayerID).RoleBodyPt;
                pos = trans.position;
                rot = trans.rotation;
                break;
        }
        SendUseItem(pos, rot, _itemID);
    }

    /// <summary>
    /// 發送道具使用封包(單機或多人)
    /// </summary>
    private void SendUseItem(Vector3 _pos, Quaternion _rot, string _itemID)
    {
        // Position and rotation components are rounded to 4 decimals before either path.
        _pos.Set(Tools.DoFloatRound(_pos.x, 4), Tools.DoFloatRound(_pos.y, 4), Tools.DoFloatRound(_pos.z, 4));
        _rot.Set(
            Tools.DoFloatRound(_rot.x, 4),
            Tools.DoFloatRound(_rot.y, 4),
            Tools.DoFloatRound(_rot.z, 4),
            Tools.DoFloatRound(_rot.w, 4)
        );
        // Single mode applies the use locally with bullet serial 0; otherwise only a request goes
        // to ClientData.
        if (GameLogic.IsSingleMode) {
            UseItem(MonoSingletonBase<CharacterStatus>.Instance.MinePlayerID, _pos, _rot, _itemID);
        } else {
            ClientData.Instance.CUseItem(_pos, _rot, _itemID);
        }
    }

    /// <summary>
    /// 是否能使用道具
    /// </summary>
    private bool CanUseItem()
    {
        // Stops at the first failed check: life and buffs, a current item, the item cooldown, then
        // no climbing.
        if (!CanUseCommon()) {
            return false;
        }
        if (CurrentItem == null) {
            return false;
        }
        if (mCanItemUseTime > Time.time) {
            return false;
        }
        // Any of the four climb states blocks use.
        if (MonoSingletonBase<CharacterStatus>.Instance.GetLocalPlayerActionState() == Role.ActionState.ClimbB
            || MonoSingletonBase<CharacterStatus>.Instance.GetLocalPlayerActionState() == Role.ActionState.ClimbF
            || MonoSingletonBase<CharacterStatus>.Instance.GetLocalPlayerActionState() == Role.ActionState.ClimbL
            || MonoSingletonBase<CharacterStatus>.Instance.GetLocalPlayerActionState() == Role.ActionState.ClimbR) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// 是否能使用醫藥包
    /// </summary>
    private bool CanUseMedPack()
    {
        if (!CanUseCommon()) {
            return false;
        }
        if (mCanMedUseTime > Time.time) {
            return false;
        }
        return true;
    }

    private bool CanUseCommon()
    {
        // Shared by items and med kits: the local player must be alive and have neither
        // ProhibitItem nor Invincible_Lv3.
        if (!MonoSingletonBase<CharacterStatus>.Instance.IsPlayerAlive(MonoSingletonBase<CharacterStatus>.Instance.MinePlayerID)) {
            return false;
        }
        if (MonoSingletonBase<CharacterStatus>.Instance.HasBuff(MonoSingletonBase<CharacterStatus>.Instance.MinePlayerID, BuffStatus.ProhibitItem)) {
            return false;
        }
        if (MonoSingletonBase<CharacterStatus>.Instance.HasBuff(MonoSingletonBase<CharacterStatus>.Instance.MinePlayerID, BuffStatus.Invincible_Lv3)) {
            return false;
        }
        return true;
    }
    #endregion

    #region 投擲物相關
    /// <summary>
    /// 更新投擲物VFX位置
    /// </summary>
    private void UpdateThrowLine()
    {
        if (mThrowLine == null) {
            return;
        }
        // While CanUseItem fails the preview is hidden, not removed.
        bool isActive = CanUseItem();
        mThrowLine.gameObject.SetActive(isActive);
        if (!isActive) {
            return;
        }
        RefreshThrowData();
        // Launch velocity is the aim's forward times 15; the fourth argument is distance over
        // speed, 20/15 ≈ 1.33, with gravity -9.8.
        Vector3 iniSpeed = mUseAngle * Vector3.forward * mInitSpeed;
        Quaternion quaRotation = MonoSingletonBase<CharacterStatus>.Instance.GetPlayerOperator(MonoSingletonBase<CharacterStatus>.Instance.MinePlayerID).RoleBodyPt.rotation;
        mThrowLine.SetThrowLine(mUsePos, quaRotation, iniSpeed, mFlyDis / mInitSpeed, -9.8f);
    }

    /// <summary>
    /// 目前道具不是投擲型時回收投擲物VFX
    /// </summary>
    private void CheckDespawnThrowLine()
    {
        if (CurrentItem == null) {
            return;
        }
        // Called after each change of CurrentItem to drop a preview that no longer belongs to a
        // throwable.
        if (Data.Item[CurrentItem.ItemID].IGrocery.Type != DataType.ThrowItemType.StickyBullet) {
            if (mThrowLine != null) {
                mThrowLine.Despawn();
                mThrowLine = null;
            }
        }
    }

    /// <summary>
    /// 刷新道具投擲物位置和角度
    /// </summary>
    private void RefreshThrowData()
    {
        // The aim is the main camera rotation pitched 15 degrees upward; the start point comes
        // from AttackManager.
        mUseAngle = MonoSingletonBase<CameraControlManager>.Instance.MainCamTrans.rotation * Quaternion.Euler(new Vector3(-mInitAngle, 0f, 0f));
        mUsePos = MonoSingletonBase<AttackManager>.Instance.GetMyThrowPos();
    }
    #endregion
    #endregion

    #region 結構
    /// <summary>
    /// 使用的道具單元
    /// </summary>
    public class itemUnit
    {
        /// <summary>
        /// ItemNum is publicly settable, while the purchase counters change only through the
        /// constructor and AddNumber.
        /// </summary>
        private IntCode mItemNum = new IntCode(0);
        private IntCode mBuyLeft = new IntCode(0);
        private IntCode mTotalBuy = new IntCode(0);
        public string ItemID { get; private set; }

        public int ItemNum { 
            get { return mItemNum.Value; } 
            set { mItemNum.Value = value; }
        }

        public int BuyLeft {
            get { return mBuyLeft.Value; }
            private set { mBuyLeft.Value = value; }
        }

        public int TotalBuy {
            get { return mTotalBuy.Value; }
            private set { mTotalBuy.Value = value; }
        }

        public itemUnit(string _id, int _number, bool _isBuy)
        {
            ItemID = _id;
            ItemNum = _number;
            // A unit built as bought counts all its initial units as purchased; otherwise BuyLeft
            // and TotalBuy start at 0.
            if (_isBuy) {
                BuyLeft = TotalBuy = _number;
            }
        }

        public void AddNumber(int _num, bool _isBuy)
        {
            // Same rules as med kits: add, then floor at 0. Only non-negative bought deltas raise
            // the bought counters, and BuyLeft is capped at ItemNum so free units are spent first.
            ItemNum = Mathf.Max(0, ItemNum += _num);
            if (_isBuy && _num >= 0) {
                BuyLeft += _num;
                TotalBuy += _num;
            }
            BuyLeft = Mathf.Clamp(BuyLeft, 0, ItemNum);
        }
        public int GetBuyConsume()
        {
            // Bought units spent so far.
            return TotalBuy - BuyLeft;
        }
    }
    #endregion
}
}

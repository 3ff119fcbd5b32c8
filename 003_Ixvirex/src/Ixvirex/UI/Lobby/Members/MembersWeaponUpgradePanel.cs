/*
 * Shows one backpack weapon and lets the player level it up with chosen material items or, when
 * its reinforce flag is 1, rank it up with required materials. Show records the weapon's backpack
 * id, subscribes to the enhance and reinforce replies and calls ReloadData. ReloadData rebuilds
 * the matching cell list, fills the details and reloads the scroller, which is drawn through the
 * delegate methods. Level-up cells report count changes to MaterialCount_Changed, which previews
 * the level reached, the gold cost and the exp bar. The button sends a text command, and a
 * successful reply reloads from the backpack, while Hide undoes the subscriptions and fades the
 * panel out.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Ixvirex;
using JsonFx.Json;
using EnhancedUI.EnhancedScroller;

namespace Ixvirex.UI.Lobby.Members
{
    [AddComponentMenu("GunsRush/UI/Lobby/Members/MembersWeaponUpgradePanel")]
    public class MembersWeaponUpgradePanel : PanelEx, IEnhancedScrollerDelegate
    {
        /// <summary>
        /// Faded between alpha 0 and 1 by the show/hide tween; its blocksRaycasts is on only while
        /// the panel is open.
        /// </summary>
        [SerializeField]
        CanvasGroup m_CanvasGroup;
        [SerializeField]
        EnhancedScroller m_EnhancedScroller = null;
        [SerializeField]
        MembersWeaponUpgradeMaterialCell m_LevelUpMaterialCellPrefab = null;
        [SerializeField]
        MembersWeaponRankUpMaterialCell m_RankUpMaterialCellPrefab = null;
        [SerializeField]
        Image m_RankImage = null;
        [SerializeField]
        Text m_NameText = null;
        [SerializeField]
        Text m_PowerText = null;
        [SerializeField]
        Text m_UpgradeConsumeText = null;
        [SerializeField]
        Text m_UpgradeConsumeTitleText = null;
        [SerializeField]
        Text m_RequireExpText = null;
        [SerializeField]
        Text m_IncreaseExpText = null;
        [SerializeField]
        Slider m_CurrentExpSlider = null;
        [SerializeField]
        Slider m_IncreaseExpSlider = null;
        [SerializeField]
        Image m_LockImage = null;
        [SerializeField]
        Text m_LevelText = null;
        [SerializeField]
        Image[] m_StarImages = null;
        [SerializeField]
        Button m_UpgradeButton = null;
        [SerializeField]
        Text m_UpgradeButtonText = null;
        [SerializeField]
        UltraAnim m_UpgradeButtonAnim = null;
        [SerializeField]
        Text m_NoMaterialText = null;
        [SerializeField]
        Text m_TitleText = null;
        [SerializeField]
        Canvas m_DetailCanvas = null;
        [SerializeField]
        UltraAnim m_LevelupAnim = null;

        /// <summary>
        /// Backpack entry id of the weapon, taken from Show's first argument and sent as the id in
        /// both upgrade commands.
        /// </summary>
        string mBackpackId;
        /// <summary>
        /// Level-table index and exp where the preview bar stands now, so the next animation starts
        /// from there. ReloadData sets the index to level + 1 because the bar for level L uses
        /// Levels[L + 1].exp as its maximum.
        /// </summary>
        int mCachedLevel;
        int mCachedExp;

        /// <summary>
        /// Bar animation started on ClientData.Instance, so it is stopped there before a new one
        /// starts and in Hide.
        /// </summary>
        Coroutine mExpRoutine;

        #region Level Up Material
        /// <summary>
        /// One backpack stack of level-up material. count is how many the player has chosen,
        /// starting at 0, and MaterialCount_Changed reads it back after a cell reports a change.
        /// </summary>
        public class LevelUpCellData
        {
            public string backpack;             //装备的ID
            public WeaponMaterialItem item;     //强化材料信息
            public int count;                   //数量
            /// <summary>
            /// Set to -1 for every level-up entry built in ReloadData.
            /// </summary>
            public int required;
            public bool downloaded;
            public Texture2D icon;
        }
        readonly List<LevelUpCellData> mLevelUpData = new List<LevelUpCellData>();
        #endregion

        #region Rank Up Material
        /// <summary>
        /// One material that the rank-up needs; count is the backpack stock and required the amount
        /// the star data asks for.
        /// </summary>
        public class RankUpCellData
        {
            public Data_Item item;              //升星材料信息
            public int count;
            public int required;
            public bool downloaded;
            public Texture2D icon;
        }
        readonly List<RankUpCellData> mRankUpData = new List<RankUpCellData>();
        #endregion

        WeaponItem mWeaponItem;
        /// <summary>
        /// Level table read from key "0" in Show, the same whatever the weapon; ReloadData and the
        /// exp math index into its Levels array.
        /// </summary>
        Data_Weapon_Level mWeaponLevel;
        /// <summary>
        /// Threshold of the next level, Levels[level + 1]; null when the weapon is already at the
        /// last entry of the table.
        /// </summary>
        Data_Weapon_Level.LevelDetail mLevelDetail;
        /// <summary>
        /// Star data for the weapon's current level, or null when the weapon has no star data; its
        /// Level caps the level preview.
        /// </summary>
        Data_Star.RankUpgradeInfo mRankUpgradeInfo;
        /// <summary>
        /// True when the weapon's reinforce flag is 1; switches the cell list, the cell prefab and
        /// the command the button sends.
        /// </summary>
        bool mIsRankingUp;

        #region Panel
        /// <summary>
        /// Reused for both directions: it runs 0 to 1 over 0.4 seconds, playing fires
        /// ShowHideTween_OnStart and rewinding to the start fires ShowHideTween_OnComplete.
        /// Auto-kill is off so it survives between plays.
        /// </summary>
        Tween mShowHideTween;

        protected override void Awake()
        {
            mShowHideTween = DOTween.To(ShowHideTween_Execute, 0f, 1f, 0.4f)
                .SetAutoKill(false)
                .OnPlay(ShowHideTween_OnStart)
                .OnRewind(ShowHideTween_OnComplete)
                .Pause<Tween>();

            m_UpgradeButton.onClick.AddListener(UpgradeButton_OnClick);
            m_EnhancedScroller.Delegate = this;

            // Starts hidden; Hide plays the tween backwards, so the rewind callback disables the
            // canvas.
            Hide();
        }

        protected override void OnDestroy()
        {
            // The tween is not auto-killed, so it has to be killed here.
            mShowHideTween.Kill(false);
            mShowHideTween = null;

            m_UpgradeButton.onClick.RemoveListener(UpgradeButton_OnClick);
        }

        /// <summary>
        /// Expects args[0] to be the weapon's backpack id. Any exception in the steps below only
        /// disables the detail canvas, and the panel is not faded in.
        /// </summary>
        public override void Show(params object[] args)
        {
            try
            {
                mBackpackId = args[0].ToString();
                // mWeaponLevel has to be set before ReloadData, which indexes into it.
                mWeaponLevel = Data.Weapon_Level.rawData["0"];

                // A normalized position of 1 is the top of the list.
                m_EnhancedScroller.ScrollRect.verticalNormalizedPosition = 1f;

                // Each Show adds one handler and each Hide removes one, so calls must come in
                // pairs to avoid handling a reply twice.
                ClientData.Instance.Socket_Enhance += Socket_Enhance;
                ClientData.Instance.Socket_ReinForce += Socket_ReinForce;

                ReloadData();

                // Jumping to the start first makes the fade begin from alpha 0 even if the tween
                // was part-way.
                mShowHideTween.Goto(0f, false);
                mShowHideTween.PlayForward();
            }
            catch (Exception)
            {
                m_DetailCanvas.enabled = false;
            }
        }

        public override void Hide()
        {
            ClientData.Instance.Socket_Enhance -= Socket_Enhance;
            ClientData.Instance.Socket_ReinForce -= Socket_ReinForce;

            if (mExpRoutine != null)
            {
                ClientData.Instance.StopCoroutine(mExpRoutine);
                mExpRoutine = null;
            }

            if (mShowHideTween != null)
            {
                // Jumping to the end first makes the fade start from alpha 1; reaching the start
                // then triggers ShowHideTween_OnComplete, which disables the canvas.
                mShowHideTween.Goto(mShowHideTween.Duration(false), false);
                mShowHideTween.PlayBackwards();
            }
            
            if (Ixvirex.Lobby.Instance != null)
            {
                // Removes the 3D weapon preview that RefreshWeaponDetail shows.
                Ixvirex.Lobby.Instance.WeaponStudio.Hide();
            }
        }
        #endregion

        /// <summary>
        /// Sends the upgrade as one command string with empty content; the reply comes back through
        /// Socket_Enhance or Socket_ReinForce.
        /// </summary>
        void UpgradeButton_OnClick()
        {
            StringBuilder sbReq = new StringBuilder();

            if (mIsRankingUp)
            {
                // Rank-up needs only the weapon id, e.g. reinforce {"id":"W1"}; braces are doubled
                // to escape them in AppendFormat.
                sbReq.AppendFormat("reinforce {{\"id\":\"{0}\"}}", mBackpackId);
                
            }
            else
            {
                // 強化消耗心的武器升級材料清單
                Dictionary<string, object> levels = new Dictionary<string, object>();
                sbReq.AppendFormat("enhance {{\"id\":\"{0}\",\"ability\":", mBackpackId);
                
                // Only materials with a chosen count go into ability, keyed by backpack id: with A
                // at 3 and B at 0 the command is enhance {"id":"W1","ability":{"A":3}}.
                for (int i = 0; i < mLevelUpData.Count; i++)
                {
                    if (mLevelUpData[i].count > 0)
                    {
                        levels[mLevelUpData[i].backpack] = mLevelUpData[i].count;
                    }
                }

                sbReq.Append(ObjectUtility.ToJsonString(levels));

                // Closes the object opened before id.
                sbReq.Append("}");
            }
            
            string ss = sbReq.ToString();
            ISocketRequest request = SocketRequestFactory.Create(SocketReqMode.Default, ss);
            request.SetContent(string.Empty);
            request.Send();
        }

        #region data

        /// <summary>
        /// Runs whenever a level-up cell's count changes. It sums the exp and gold of the chosen
        /// materials, shows the button only if there is exp to add and the gold covers it, then
        /// walks the level table to find the level the weapon would reach and shows it in the level
        /// text and the preview bar.
        /// </summary>
        void MaterialCount_Changed()
        {
            int totalexp = 0;
            int saexp = 0;
            int totalprice = 0;
            int init_lv = mWeaponItem.Value.level;
            // Level cap for the preview: the star data's rank-up level, or 100 when the weapon has
            // none.
            int max_lv = mRankUpgradeInfo == null ? 100 : mRankUpgradeInfo.Level;
            
            for (int i = 0; i < mLevelUpData.Count; i++)
            {
                totalexp += mLevelUpData[i].count * mLevelUpData[i].item.Value;
                totalprice += mLevelUpData[i].count * mLevelUpData[i].item.Detail.升級價格;
            }

            if (totalexp > 0 && totalprice <= ClientData.Instance.Gold)
            {
                m_UpgradeButton.gameObject.SetActive(true);

                if (!m_UpgradeButtonAnim.IsPlaying)
                {
                    m_UpgradeButtonAnim.PlaySection("play", -1);
                }
            }
            else
            {
                m_UpgradeButton.gameObject.SetActive(false);
                m_UpgradeButtonAnim.Stop();
            }
           
            saexp = totalexp;

            // From here totalexp is the whole exp pool, while saexp keeps the materials' share for
            // display.
            totalexp += mWeaponItem.Value.exp;

            // Each pass moves to the next table index and pays its threshold; the loop stops when
            // the pool is used up, at the end of the table or once the index passes max_lv.
            // Example: level 5, exp 30, materials 100, Levels[6].exp 80, Levels[7].exp 120 gives
            // 130, then 50 at index 6, then -70 at index 7.
            do
            {
                init_lv++;
                totalexp -= mWeaponLevel.Levels[init_lv].exp;
            }
            while (totalexp > 0 && init_lv + 1 < mWeaponLevel.Levels.Length && init_lv <= max_lv);
            
            // A negative pool means index init_lv was not reached, so the level reached is init_lv
            // - 1; the example shows 5->6 in green, and only the level is shown when nothing was
            // gained.
            if (totalexp < 0)
            {
                if (mWeaponItem.Value.level == init_lv - 1)
                {
                    m_LevelText.text = mWeaponItem.Value.level.ToString();
                }
                else if (max_lv >= init_lv - 1)
                {
                    m_LevelText.text = string.Format("{0}-><color=#64ff00>{1}</color>", mWeaponItem.Value.level, init_lv - 1);
                }
            }
            else
            {
                // A pool of exactly 0 or more means init_lv itself was reached, shown capped at
                // max_lv.
                if (init_lv < max_lv)
                {
                    m_LevelText.text = string.Format("{0}-><color=#64ff00>{1}</color>", mWeaponItem.Value.level, init_lv);
                }
                else
                {
                    m_LevelText.text = string.Format("{0}-><color=#64ff00>{1}</color>", mWeaponItem.Value.level, max_lv);
                }
            }

            // Adding the threshold back turns a negative pool into exp inside the bar: 120 + (-70)
            // = 50 in the example, which is 130 - 80. With no materials it gives back the weapon's
            // own exp, and with a pool of 0 the bar is full.
            var nextLevel = mWeaponLevel.Levels[init_lv];
            totalexp = nextLevel.exp + totalexp;
            m_IncreaseExpText.text = saexp.ToString();

            m_IncreaseExpSlider.maxValue = nextLevel.exp;
            m_IncreaseExpSlider.value = totalexp;

            // Gold cost turns red when ClientData.Instance.Gold is below it.
            m_UpgradeConsumeText.text = string.Format("<color={0}>{1}</color>", totalprice <= ClientData.Instance.Gold ? "white" : "red", totalprice);

            if (mExpRoutine != null)
            {
                ClientData.Instance.StopCoroutine(mExpRoutine);
                mExpRoutine = null;
            }

            // Animates from where the last preview left the bar, then stores the new end for the
            // next change.
            mExpRoutine = ClientData.Instance.StartCoroutine(ExpSliderTween(mCachedLevel, mCachedExp, init_lv, totalexp));
            mCachedLevel = init_lv;
            mCachedExp = totalexp;
        }
        
        /// <summary>
        /// Moves the preview bar across level bars from (start_lv, start_exp) to (end_lv, end_exp),
        /// 0.1 seconds per bar with values snapped to whole numbers. Going up, each bar fills to
        /// its maximum and the next starts at 0; going down, each bar drains to 0 and the one below
        /// starts full. Example from (6, 50) to (8, 20): bar 6 fills from 50, bar 7 from 0, then
        /// bar 8 goes from 0 to 20.
        /// </summary>
        IEnumerator ExpSliderTween(int start_lv, int start_exp, int end_lv, int end_exp)
        {
            int diff = start_lv <= end_lv ? 1 : -1;

            // Going down from an empty bar, the animation starts instead on the bar below at its
            // full value.
            if (diff < 0 && start_exp == 0)
            {
                start_lv = start_lv - 1;
                start_exp = mWeaponLevel.Levels[start_lv].exp;
            }

            for (int i = start_lv; i != end_lv; i += diff)
            {
                int level_exp = diff > 0 ? mWeaponLevel.Levels[i].exp : 0;
                m_IncreaseExpSlider.maxValue = mWeaponLevel.Levels[i].exp;
                m_IncreaseExpSlider.value = start_exp;
                yield return m_IncreaseExpSlider.DOValue((float)level_exp, 0.1f, true).WaitForCompletion();
                start_exp = diff > 0 ? 0 : mWeaponLevel.Levels[i + diff].exp;
            }

            // The last bar uses Levels[end_lv].exp as its maximum and only animates when its start
            // and target differ.
            int level_exp_2 = mWeaponLevel.Levels[end_lv].exp;
            m_IncreaseExpSlider.value = start_exp;
            m_IncreaseExpSlider.maxValue = level_exp_2;

            if (start_exp != end_exp)
            {
                yield return m_IncreaseExpSlider.DOValue((float)end_exp, 0.1f, true);
            }
        }

        /// <summary>
        /// ret 1 means success: the weapon is read again from the backpack and the level-up
        /// animation plays. Any other ret uses msg as the key suffix for a localized error title
        /// and body.
        /// </summary>
        void Socket_Enhance(int ret, string msg)
        {
            if (ret == 1)
            {
                ReloadData();
                m_LevelupAnim.PlaySection("play", 0);
            }
            else
            {
                LobbyModal.Instance.SystemMessageDialog.Show(Localization.Get(string.Format("錯誤代碼/標題/{0}", msg)), Localization.Get(string.Format("錯誤代碼/{0}", msg)));
            }
        }

        /// <summary>
        /// Reply to the reinforce command, handled the same way as Socket_Enhance.
        /// </summary>
        void Socket_ReinForce(int ret, string msg)
        {
            if (ret == 1)
            {
                ReloadData();
                m_LevelupAnim.PlaySection("play", 0);
            }
            else
            {
                LobbyModal.Instance.SystemMessageDialog.Show(Localization.Get(string.Format("錯誤代碼/標題/{0}", msg)), Localization.Get(string.Format("錯誤代碼/{0}", msg)));
            }
        }
        #endregion


        /// <summary>
        /// Rebuilds all panel state from the backpack entry mBackpackId, so it runs on Show and
        /// after each successful reply. It needs mWeaponLevel from Show and a WeaponItem at that
        /// id.
        /// </summary>
        void ReloadData()
        {
            mLevelUpData.Clear();
            mRankUpData.Clear();
            mIsRankingUp = false;

            mWeaponItem = ClientData.Instance.GetItemInBackpack(mBackpackId) as WeaponItem;
            // Resets the preview bar's start to the weapon's stored exp, since chosen counts are
            // dropped along with the old cell data.
            mCachedLevel = mWeaponItem.Value.level + 1;
            mCachedExp = mWeaponItem.Value.exp;
            mRankUpgradeInfo = null;

            Data_Star starInfo;
            if (Data.Star.TryGet(mWeaponItem.Id, out starInfo))
            {
                mRankUpgradeInfo = starInfo.FindRankUpgradeInfo(mWeaponItem.Value.level);
            }

            if (mWeaponItem.Value.level + 1 < mWeaponLevel.Levels.Length)
            {
                mLevelDetail = mWeaponLevel.Levels[mWeaponItem.Value.level + 1];
            }
            else
            {
                mLevelDetail = null;
            }

            // In rank-up mode mRankUpgradeInfo is used without a null check, so a weapon with
            // reinforce 1 needs star data for its current level.
            if (mWeaponItem.Value.reinforce == 1)
            {
                mIsRankingUp = true;
                m_TitleText.text = Localization.Get("升星");

                Data_Star.Material[] reqs = mRankUpgradeInfo.RequireMaterials;
                Data_Item itemData;
                int count;
                bool rankable = true;

                // Materials missing from the item table are left out of the list and don't affect
                // rankable; the button shows only if every listed material's stock meets its
                // requirement.
                for (int i = 0; i < reqs.Length; i++)
                {
                    if (Data.Item.rawData.TryGetValue(reqs[i].Id, out itemData))
                    {
                        count = ClientData.Instance.GetItemCountInBackpack(reqs[i].Id, mBackpackId);

                        if (count < reqs[i].Require)
                        {
                            rankable = false;
                        }

                        mRankUpData.Add(new RankUpCellData()
                        {
                            item = itemData,    //材料道具的 item.json 資料
                            count = count,      //材料的庫存數量
                            required = reqs[i].Require  //材料的需求數量
                        });
                    }
                }

                m_UpgradeButton.gameObject.SetActive(rankable);
                m_NoMaterialText.enabled = false;
            }
            else
            {
                if (mLevelDetail != null)
                {
                    m_TitleText.text = Localization.Get("升級");

                    //從背包中取得武器升級材料清單
                    List<string> backpack_material = ClientData.Instance.GetItemInBackpackWithType(2);
                    WeaponMaterialItem itemInfo;

                    // Keeps only backpack entries of type 2 that are WeaponMaterialItem; each
                    // starts with no count chosen.
                    for (int i = 0; i < backpack_material.Count; i++)
                    {
                        itemInfo = ClientData.Instance.GetItemInBackpack(backpack_material[i]) as WeaponMaterialItem;
                        if (itemInfo != null)
                        {
                            mLevelUpData.Add(new LevelUpCellData()
                            {
                                backpack = backpack_material[i],
                                item = itemInfo,
                                count = 0,
                                required = -1
                            });

                        }
                    }

                    // The button stays hidden until MaterialCount_Changed finds chosen exp and
                    // enough gold.
                    m_UpgradeButton.gameObject.SetActive(false);
                    m_NoMaterialText.enabled = mLevelUpData.Count == 0;
                }
                else
                {
                    // Last level of the table: no materials are listed and nothing can be sent.
                    m_TitleText.text = Localization.Get("武器強化");
                    m_UpgradeButton.gameObject.SetActive(false);
                    m_NoMaterialText.enabled = false;
                }
            }

            // The scroller reload comes last because the cell count and cell type depend on
            // mIsRankingUp and the lists just built.
            RefreshWeaponDetail();

            m_EnhancedScroller.ReloadData();
        }

        /// <summary>
        /// Fills the fixed weapon details and picks one of three layouts: rank-up when the weapon
        /// sits at its star cap level with enough exp for the next level, level-up when a next
        /// level exists, and a dashed, empty layout at the last level. Then it shows the weapon in
        /// the studio preview.
        /// </summary>
        void RefreshWeaponDetail()
        {
            m_RankImage.sprite = Ixvirex.Lobby.GetWeaponRankSprite(mWeaponItem.Detail.品級);
            m_LockImage.enabled = mWeaponItem.Value.locked == 1;
            Ixvirex.Lobby.SetStarSpritesByWeaponLevel(mWeaponItem.Value.level, m_StarImages);
            m_NameText.text = Localization.Get(string.Format("道具名稱/{0}", mWeaponItem.Detail.Id));
            // Shown power is the item's firePower plus the base value from its data.
            m_PowerText.text = (mWeaponItem.Value.firePower + mWeaponItem.Detail.基礎火力).ToString();
            m_LevelText.text = mWeaponItem.Value.level.ToString();

            if (mRankUpgradeInfo != null && mRankUpgradeInfo.Level == mWeaponItem.Value.level && mLevelDetail != null && mWeaponItem.Value.exp >= mLevelDetail.exp)
            {
                m_UpgradeConsumeTitleText.text = Localization.Get("升星消耗");
                m_UpgradeButtonText.text = Localization.Get("升星");
                m_UpgradeConsumeText.text = mRankUpgradeInfo.Gold.ToString();

                m_RequireExpText.text = "---";
                m_IncreaseExpText.text = "---";

                m_CurrentExpSlider.minValue = 0;
                m_IncreaseExpSlider.minValue = 0;

                if (mLevelDetail != null)
                {
                    m_CurrentExpSlider.maxValue = mLevelDetail.exp;
                    m_CurrentExpSlider.value = mWeaponItem.Value.exp;
                    m_IncreaseExpSlider.maxValue = mLevelDetail.exp;
                    m_IncreaseExpSlider.value = mWeaponItem.Value.exp;
                }
                else
                {
                    m_CurrentExpSlider.maxValue = 0;
                    m_CurrentExpSlider.value = 0;
                    m_IncreaseExpSlider.maxValue = 0;
                    m_IncreaseExpSlider.value = 0;
                }
            }
            else if (mLevelDetail != null)
            {
                m_UpgradeConsumeTitleText.text = "升級消耗";
                m_UpgradeButtonText.text = "升級";

                m_RequireExpText.text = mLevelDetail.exp.ToString();
                m_IncreaseExpText.text = "0";

                m_CurrentExpSlider.minValue = 0;
                m_CurrentExpSlider.maxValue = mLevelDetail.exp;
                m_CurrentExpSlider.value = mWeaponItem.Value.exp;

                m_IncreaseExpSlider.minValue = 0;
                m_IncreaseExpSlider.maxValue = mLevelDetail.exp;
                m_IncreaseExpSlider.value = mWeaponItem.Value.exp;
            }
            else
            {
                m_UpgradeConsumeText.text = "---";

                m_RequireExpText.text = "---";
                m_IncreaseExpText.text = "---";

                m_CurrentExpSlider.minValue = 0;
                m_CurrentExpSlider.maxValue = 0;
                m_CurrentExpSlider.value = 0;

                m_IncreaseExpSlider.minValue = 0;
                m_IncreaseExpSlider.maxValue = 0;
                m_IncreaseExpSlider.value = 0;
            }
            
            Ixvirex.Lobby.Instance.WeaponStudio.Show(mWeaponItem.Id, WeaponDemoPos.Warehouse);
        }

        #region Tween & Unity Events
        void ShowHideTween_Execute(float value)
        {
            m_CanvasGroup.alpha = value;
        }

        void ShowHideTween_OnStart()
        {
            // Fires on every play; only the forward direction opens the panel.
            if (mShowHideTween != null && !mShowHideTween.isBackwards)
            {
                m_Canvas.enabled = true;
                m_CanvasGroup.alpha = 1f;
                m_CanvasGroup.blocksRaycasts = true;
                m_DetailCanvas.enabled = true;
            }
        }

        void ShowHideTween_OnComplete()
        {
            // Rewinding reached the start, so the panel is closed and stops taking input.
            if (mShowHideTween != null && mShowHideTween.isBackwards)
            {
                m_Canvas.enabled = false;
                m_CanvasGroup.alpha = 0f;
                m_CanvasGroup.blocksRaycasts = false;
            }
        }
        #endregion

        #region IEnhancedScrollerDelegate

        /// <summary>
        /// The count follows the mode set in ReloadData.
        /// </summary>
        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            return mIsRankingUp ? mRankUpData.Count : mLevelUpData.Count;
        }

        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            // Every cell has the same fixed size of 288.
            return 288;
        }

        /// <summary>
        /// Takes a recycled or new cell from the current mode's prefab and binds it to the entry at
        /// dataIndex.
        /// </summary>
        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            if (mIsRankingUp)
            {
                MembersWeaponRankUpMaterialCell cell = scroller.GetCellView(m_RankUpMaterialCellPrefab).GetComponent<MembersWeaponRankUpMaterialCell>();
                cell.UpdateData(mRankUpData[dataIndex]);
                return cell;
            }
            else
            {
                MembersWeaponUpgradeMaterialCell cell = scroller.GetCellView(m_LevelUpMaterialCellPrefab).GetComponent<MembersWeaponUpgradeMaterialCell>();
                cell.UpdateData(mLevelUpData[dataIndex]);
                return cell;
            }
        }

        /// <summary>
        /// Only level-up cells get a MaterialCountChanged handler, added once when the cell is
        /// created; recycled cells keep it.
        /// </summary>
        public EnhancedScrollerCellView InstantiateCellView(EnhancedScroller scroller, EnhancedScrollerCellView prefab)
        {
            if (mIsRankingUp)
            {
                MembersWeaponRankUpMaterialCell cell = Instantiate(prefab).GetComponent<MembersWeaponRankUpMaterialCell>();
                return cell;
            }
            else
            {
                MembersWeaponUpgradeMaterialCell cell = Instantiate(prefab).GetComponent<MembersWeaponUpgradeMaterialCell>();
                cell.MaterialCountChanged += MaterialCount_Changed;
                return cell;
            }
        }

        #endregion
    }
}

/*
 * The base class for the local player's skills. It tracks cooldown, decides whether a skill can be
 * used, drives the skill button UI, and sends the use request online or runs it locally.
 * mCDTimeNow counts up toward SData.CDTime at one unit per second in UpdateSkill, and the skill
 * counts as ready only when the two are equal. The data constructor subscribes to kill, game-begin
 * and buff events, and ReleaseSkill unsubscribes them. UseSkill applies the self buff, restarts
 * the cooldown and plays the animation, while placing the skill object goes through SendUseSkill.
 */
using UnityEngine;
using Ixvirex.UI.Game;

namespace Ixvirex
{
	public abstract class Skillbase : ISkill, ISkillEffect
	{
		protected bool		mIsAttackLink;		// 攻擊連結功能
		protected float		mCDTimeNow;			// 目前技能冷卻時間
        protected UISkillButton mUI;            // 技能UI資訊
        protected bool      mIsPressingButton;  // 玩家是否正在按下技能按鈕
		protected CharacterStatus.PlayerStatus mMyStatus;
		protected CharacterOperator	mMyOperator;
		protected bool      mIsOtherActionBlockUse = false;
		protected float		mAniBlockTime;
        protected float     mAniDelayTime;
		private Transform	mUseTransValue;
        private SkillData   mSkillData;

        /// <summary> 執行技能效果 </summary>
        public abstract void PerformSkillEffect(UseSkillData _data);

        // 技能道具列表
        protected System.Collections.Generic.List<SkillItemBase> mSkillItemList = new System.Collections.Generic.List<SkillItemBase>();
        
        // 技能觸發後是否要等冷卻完才能重新按
        protected bool mIsCdBlockUse = true;

		#region Public Method

		public Skillbase()
		{
		}

		public Skillbase(SkillData _data)
		{
			mSkillData = _data;
			// Starting the timer at CDTime makes a new skill ready at once.
			mCDTimeNow = SData.CDTime;
			if (MonoSingletonBase<CharacterStatus>.IsExists)
			{
				// These lookups use mUser, which is always the local player's ID.
				mMyOperator = MonoSingletonBase<CharacterStatus>.Instance.GetPlayerOperator(this.mUser);
				MonoSingletonBase<CharacterStatus>.Instance.Table.TryGetValue(this.mUser, out this.mMyStatus);
				if (mMyOperator != null) mUseTransValue = mMyOperator.RoleBodyPt;
				if (this.mMyStatus == null) DebugHelper.LogErrorFormat("Skillbase無法取得使用者{0} status", mUser);
			}

			// These handlers stay attached until ReleaseSkill removes them.
			CharacterStatus.Event_RoleKilled += OnRoleKilled;
			ClientData.Instance.Socket_GameBegin += OnGameBegin;
            BuffManager.Event_MineBuffChanged += OnMineBuffChanged;
		}

        /// <summary>
        /// The getter and setter read mUI, so SetUI must run first. Only an AttackHold button keeps
        /// a true value.
        /// </summary>
        public bool IsAttackLink { get { return mIsAttackLink; } set { if (mUI.UIType == SkillData.TriggerType.AttackHold) mIsAttackLink = value; else mIsAttackLink = false; } }

        /// <summary>
        /// 是否強制封鎖技能
        /// </summary>
        protected bool IsForceBlocked { get; private set; }

        protected int mUser { get { return CharacterStatus.Instance.MinePlayerID; } }
        protected int mWeaponIndex { get { return MonoSingletonBase<AttackManager>.Instance.IndexOfPlayerWeapon(this.mUser, MonoSingletonBase<AttackManager>.Instance.Weapon); } }

        /// <summary> 技能使用的座標點 </summary>
        protected Transform mUseTrans { get { return mUseTransValue; } set { mUseTransValue = value; } }

        /// <summary> 觸發類型 </summary>
        protected SkillData.TriggerType mTriggerType { set { if (mSkillData != null)mSkillData.ActionType = value; } }

        /// <summary> 玩家 id </summary>
        public int User { get { return mUser; } }

        /// <summary> 設定技能UI </summary>
        public void SetUI(UISkillButton _ui)
        {
            mUI = _ui;
            if (mUI == null) return;
            // Field markers are fanned out 36 degrees apart around zero; with FieldMax 3 they sit
            // at -36, 0 and 36 degrees. Markers past FieldMax are hidden.
            float index = -18 * Mathf.Max(0, SData.FieldMax - 1);
            float each = 36f;
            for (int i = 0; i < mUI.UIFieldCount.Count; i++)
            {
                mUI.UIFieldCount[i].gameObject.SetActive(i < SData.FieldMax);
                mUI.UIFieldCount[i].transform.localRotation = Quaternion.Euler(new Vector3(0, 0, index + i * each));
            }

            UISkillCount();
            // Outside single mode the skill starts blocked until OnGameBegin clears the block. In
            // single mode it is blocked only if that skill type is locked.
            IsForceBlocked = (GameLogic.IsSingleMode == false) || SinglePlayHelper.IsSkillLocked((int)SData.SType);
            mUI.UIBlockImage.gameObject.SetActive(IsForceBlocked);
        }

        /// <summary>
        /// 當技能物件生成時呼叫
        /// </summary>
        /// <param name="_skillItem"></param>
        public void AddSkillItem(SkillItemBase _skillItem)
        {
            // A duplicate item is ignored, and the marker count is refreshed either way.
            if(mSkillItemList.Contains(_skillItem) == false) mSkillItemList.Add(_skillItem);
            UISkillCount();
        }
      
        /// <summary>
        /// 當技能物件消失時呼叫
        /// </summary>
        /// <param name="_skillItem"></param>
        public void RemoveSkillItem(SkillItemBase _skillItem)
        {
            if (mSkillItemList.Contains(_skillItem) == true) mSkillItemList.Remove(_skillItem);
            UISkillCount();
        }

        #endregion Public Method

        #region Protected method
        protected void OnGameBegin(SGameBegin _beginData)
        {
            IsForceBlocked = false;
            mUI.UIBlockImage.gameObject.SetActive(IsForceBlocked);
        }

        protected void OnMineBuffChanged(string _buffID, int _senderRID, bool _isON)
        {
            if (mUI != null && mUI.UIBlockImage != null)
            {
                // The block image shows for a forced block or for a ProhibitSkill buff on the
                // local player.
                mUI.UIBlockImage.gameObject.SetActive(IsForceBlocked || CharacterStatus.Instance.HasBuff(this.mUser, BuffStatus.ProhibitSkill));
            }
        }

        protected void OnRolePlaySkillAction(bool _isSuccess, SkillData _data)
        {
            DebugHelper.LogFormat("{0} 技能動畫回傳 [{1}]", SData.SType.ToString(), _isSuccess ? "成功" : "失敗");
            if (_isSuccess)
            {
                RolePlaySkillAction();
            }
        }

        protected virtual void RolePlaySkillAction() { }

        protected void OnRoleKilled(int _victim , int _murderer)
        {
            if (GameLogic.IsMaintainByMine(_murderer))
            {
                // Raising the timer shortens the remaining cooldown, capped at ready. With CDTime
                // 10, timer 3 and KillReduceCD 2, the 7 s left becomes 5.
                mCDTimeNow = Mathf.Min(SData.CDTime, mCDTimeNow + SData.KillReduceCD);
            }
        }

        protected void UISkillCount()
        {
            if (mUI == null) return;
            for (int i = 0; i < mUI.UIFieldCount.Count; i++)
            {
                // The first Count markers are shown as filled, one for each live skill item.
                mUI.UIFieldCount[i].ShowBullet(i < mSkillItemList.Count);
            }
        }

        protected virtual void UseSkill()
        {
            LoggerBase<Dean>.LogFormat("本機使用技能:{0}，套用自身Buff:{1}，{2}秒", this.SData.SType, this.SData.BuffId_1, this.SData.BuffTime_1);
            BuffManager.Instance.SetPlayerBuff(this.mUser, this.mUser, SData.BuffId_1, SData.BuffTime_1);
            this.SetSkillCD(SData.CDTime);

			// When the field is full, the oldest item, at index 0, is asked over the network to be
			// removed; items marked as server objects are left alone.
			if(SData.FieldMax > 0 && mSkillItemList.Count >= SData.FieldMax )
			{
				//場上已無空位給新技能物件生成，刪除最舊的技能物件
				SkillItemBase removeTarget = mSkillItemList[0];
				if( removeTarget.IsServerObject == false )
				{
					GameNetwork.RPC("RPC_KillSkillItem", GSRPCMode.All, removeTarget.SkillItemRID);
				}	
			}

            // The animation result comes back through OnRolePlaySkillAction, which calls
            // RolePlaySkillAction only on success.
            MonoSingletonBase<CharacterStatus>.Instance.LocalPlayerPlaySkillAnimation(SData, OnRolePlaySkillAction, mAniDelayTime);
            MonoSingletonBase<SkillManager>.Instance.MeUseSkill(SData.SType, mAniBlockTime);
        }

        protected void SendUseSkill(Vector3 _pos , Quaternion _rot , int[] _targetRID = null)
        {
            // Position and rotation components are rounded to 4 decimals before they are sent or
            // used locally.
            _pos.Set(Tools.DoFloatRound(_pos.x, 4),Tools.DoFloatRound(_pos.y, 4),Tools.DoFloatRound(_pos.z, 4));
            _rot.Set(Tools.DoFloatRound(_rot.x, 4),Tools.DoFloatRound(_rot.y, 4),Tools.DoFloatRound(_rot.z, 4),Tools.DoFloatRound(_rot.w, 4));
            // Online games send the request to the server. Otherwise the skill runs locally with a
            // new serial RID and IsServerObject set to false.
            if (ClientData.Instance.GameRoom.NetworkType == ClientType.OnlineGame)
                ClientData.Instance.CUseSkill(_pos, _rot, SData.SkillID, _targetRID);
            else
				MonoSingletonBase<SkillManager>.Instance.UseSkill(new UseSkillData
				{
					User = this.mUser, 
					SkItemID = RidManager.GetSerialRID(this.mUser) , 
					Pos = _pos , Rot = _rot , 
					SkillID = SData.SkillID , 
					WeaponIndex = this.mWeaponIndex ,
					IsServerObject = false
					, TargetRID = _targetRID 
				});
        }

        #endregion Protected method

        #region Other
        /// <summary>技能資料</summary>
        public SkillData SData { get { return mSkillData; } }

        /// <summary> 技能是否可使用 </summary>
        public virtual bool CanUseSkill() 
		{
            //強制封鎖技能
            if (IsForceBlocked == true) return false;

			if(this.mMyStatus.Frame.CurrentActionState == Role.ActionState.Repulse)return false;
			if(this.mMyStatus.IsFreeze) return false; 
			if(this.mMyStatus.IsAlive == false) return false; 
			// With mIsCdBlockUse set, any remaining cooldown blocks use; a subclass that clears it
			// allows use during cooldown.
			if(mIsCdBlockUse && this.mCDTimeNow != this.SData.CDTime) return false;
			if(this.mMyStatus.Buff.HasBuff(BuffStatus.ProhibitSkill) ) return false;
			// SkillManager's ActionBlockTimer blocks only the skills that set
			// mIsOtherActionBlockUse.
			if(mIsOtherActionBlockUse && MonoSingletonBase<SkillManager>.Instance.ActionBlockTimer > 0f ) return false;
			if(this.mMyStatus.Buff.HasBuff(BuffStatus.Invincible_Lv3) ) return false;
			return true; 
		}

		/// <summary> 觸發技能 </summary>
		public void TriggerSkill() 
		{
            mIsPressingButton = false;
			if( CanUseSkill() ) UseSkill();
		}

		/// <summary>按住技能</summary>
		public void PressSkill() {
            mIsPressingButton = true;
        }

		/// <summary> 設定技能冷卻時間 </summary>
		public virtual void SetSkillCD(float _cdTime) 
		{
			// Passing the full CDTime restarts the whole cooldown, and passing 0, as ResetSkill
			// does, makes the skill ready.
			this.mCDTimeNow = this.SData.CDTime - _cdTime;
		}

		/// <summary> 技能重置 </summary>
		public virtual void ResetSkill() 
		{
			SetSkillCD(0);
            mIsPressingButton = false;

        }

		/// <summary> 技能連結 </summary>
		public virtual void LinkSkill() {}
		#endregion Other

		/// <summary> 更新技能 </summary>
		public virtual void UpdateSkill() 
		{
			// Advances the timer by Time.deltaTime seconds without going past CDTime.
			mCDTimeNow = Mathf.MoveTowards(mCDTimeNow, SData.CDTime, 1f / 1 * Time.deltaTime);
			if (mUI == null) return;

			if (mUI.UIButton != null)
			{
				var isInteractable = CanUseSkill();
				if (mUI.UIButton.interactable != isInteractable)
				{
					mUI.UIButton.interactable = isInteractable;
				}
			}

			// With CDTime 10 and a timer of 3, the fill is 1 - 0.3 = 0.7.
			var fillAmount = SData.CDTime == 0 ? 0 : (1 - mCDTimeNow / SData.CDTime);

            if (mIsCdBlockUse == false)
            {
                mUI.UICDImage.fillAmount = 0;
            }
            else if (mUI.UICDImage.fillAmount != fillAmount)
            {
                mUI.UICDImage.fillAmount = fillAmount;
            }

			// Remaining seconds round up, so 0.2 s left still shows 1. The text is hidden at 0 or
			// when the cooldown does not block use.
			var cdValue = Mathf.CeilToInt(SData.CDTime - mCDTimeNow);
            if (cdValue == 0 || mIsCdBlockUse == false)
            {
                mUI.UICDText.gameObject.SetActive(false);
            }
            else
            {
                mUI.UICDText.gameObject.SetActive(true);
                mUI.UICDText.text = cdValue.ToString();
            }

            if (mUI.UsingPic != null)
            {
                mUI.UsingPic.enabled = this.IsAttackLink;
                if (IsAttackLink)
                {
                    // The link icon turns only about the z axis, using the z angle of a look
                    // rotation built from the two UI positions.
                    var lookAt = Quaternion.LookRotation(mUI.UsingPic.rectTransform.position, UIManager.Instance.SkillUI.SkillLink.rectTransform.position);
                    var angleZ = new Vector3(0, 0, lookAt.eulerAngles.z);
                    mUI.UsingPic.rectTransform.localRotation = Quaternion.Euler(angleZ);
                }
            }
        }

		public virtual void ReleaseSkill () {
			CharacterStatus.Event_RoleKilled -= OnRoleKilled;
			ClientData.Instance.Socket_GameBegin -= OnGameBegin;
            BuffManager.Event_MineBuffChanged -= OnMineBuffChanged;
        }
	}
}

/*
 * Base for spawned skill objects that ties a skill table row to a pooled scene unit with HP, a
 * lifetime, an owner and a network target. SetData must run after each respawn. It sets SkillID,
 * which makes RawData resolvable, then HP from the table's summon HP, links the item to its skill
 * and picks who controls it from the owner ID. Each frame, Update advances LifeTime and drives HP
 * to zero when the table lifetime runs out or when the owner of a non-server item is gone or dead.
 * SetHP at zero despawns at once, or after mDespawnDelayTime through Invoke. Respawn subscribes
 * the stage-timeout and disconnect handlers; Despawn and OnDestroy unsubscribe them.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Ixvirex
{
    /// <summary>
    /// 技能道具
    /// </summary>
    public abstract class SkillItemBase : SpawnUnit
    {
        /// <summary>
        /// Set by SetData from the owner ID. None makes SetTarget send nothing, and subclasses
        /// check it to skip sending attacks from this client.
        /// </summary>
        public enum emControlMaster
        {
            None,
            MePlayer,
            SingleAI,
        }

        /// <summary>
        /// One model variant. ChangeLook shows it when the HP fraction is at or below Persent and
        /// no other entry has a smaller qualifying threshold.
        /// </summary>
        [System.Serializable]
        public class csShowPersent
        {
            public GameObject ShowObj;
            public float Persent;
        }

        /// <summary>
        /// Empty or null disables HP-based model switching.
        /// </summary>
        [SerializeField] protected List<csShowPersent>  m_LookList;

        private string mSkillID = string.Empty;
        /// <summary>
        /// The setter keeps the value even when RawData resolves to null; it only logs the failure.
        /// RawData reads this ID.
        /// </summary>
        public string SkillID
        {
            get { return mSkillID; }
            protected set
            {
                mSkillID = value;

                if (RawData == null)
                {
                    DebugHelper.LogException(new System.Exception("SkillItem Raw Data NULL!!"));
                }
            }
        }

        /// <summary>
        /// 對應到 RawData_CharacterSkill 的系統ID
        /// </summary>
        public Data_CharacterSkill RawData
        {
            // Looked up from Data.CharacterSkill on every access, with no cache, so it always
            // follows the current SkillID.
            get 
            {
                return Data.CharacterSkill[SkillID];
            }
        }

        public int WeaponIndex
        {
            get;
            protected set;
        }

        public int UserID
        {
            get;
            protected set;
        }

        public int SkillItemRID
        {
            get;
            protected set;
        }

        /// <summary>
        /// 該道具的技能 存活時間
        /// </summary>
        public float LifeTime
        {
            get;
            protected set;
        }

        private ILockableTarget mAttackTarget;
        private GameObject mAttachObject;

        public float HP
        {
            get;
            protected set;
        }

        public Skillbase LinkRoleSkill
        {
            get;
            protected set;
        }

        protected emControlMaster mController;

        public bool IsServerObject
        {
            get;
            protected set;
        }

        /// <summary>
        /// Read in SetData: true creates or reuses a health bar, false destroys any bar left from
        /// earlier use.
        /// </summary>
        protected bool mIsNeedBloodUI;

        public ILockableTarget AttackTarget
        {
            get { return mAttackTarget; }
            set 
            {
                // SetTarget runs before the field is stored, so it compares against the old target
                // and only broadcasts real changes.
                SetTarget(value);
                mAttackTarget = value;
            }
        }

        public int[] TargetRID
        {
            get;
            set;
        }

        /// <summary>
        /// 要跟隨物件
        /// </summary>
        public GameObject AttachObject
        {
            get { return mAttachObject; }
            set { mAttachObject = value; }
        }

        /// <summary>
        /// Zero or less makes death despawn immediately. Subclasses set it in their SetData.
        /// </summary>
        protected float mDespawnDelayTime;

        /// <summary>
        /// Converts the table delay from milliseconds to seconds, e.g. 1500 becomes 1.5; a
        /// non-positive value becomes 0.
        /// </summary>
        protected float mAttackDelay
        {
            get
            {
                if (RawData.延遲n秒出招 <= 0)
                {
                    return 0f;
                }

                return RawData.延遲n秒出招 * 0.001f;
            }
        }

        protected UISimpleBlood mBloodUI;

        /// <summary>
        /// Subclasses set this false to stop UpdateLifeTime from killing the item on timeout.
        /// </summary>
        protected bool mCheckLifeTime = true;

        /// <summary>
        /// Order matters here: SkillID has to be set before SetHP and the other RawData reads
        /// below. The target and attach fields are reset without an RPC.
        /// </summary>
        public virtual void SetData(int _userID, int _skItemID, string _skillID, float _lifeTime, Skillbase _linkSkill, int _weaponIndex, bool _isServerObject)
        {
            // Drops a Despawn still pending from a previous pooled use, so it cannot kill the
            // reused item.
            CancelInvoke();

            if (mIsNeedBloodUI)
            {
                if (mBloodUI == null)
                {
                    mBloodUI = UIManager.Instance.MarksUI.CreateBloodUI();
                }

                mBloodUI.SetFollowTrans(transform);
                mBloodUI.SetDistanceScale(transform, 0.35f, 35f);
                mBloodUI.SetObstacleLayer(LayerManager.DefaultLayer);
                mBloodUI.SetOffset(new Vector3(0f, 0.75f, 0f));
                mBloodUI.SetBloodType(UISimpleBlood.emBloodType.Simple, string.Empty);
                // Green for the local player's teammates, red for everyone else.
                mBloodUI.SetBloodColor(CharacterStatus.Instance.IsTeammate(_userID) ? new Color(0f, 1f, 0.4f) : Color.red);
                mBloodUI.gameObject.SetActive(true);
            }
            else if (mBloodUI != null)
            {
                Destroy(mBloodUI.gameObject);
            }

            UserID = _userID;
            LifeTime = _lifeTime;
            SkillID = _skillID;
            SkillItemRID = _skItemID;
            // A table summon HP of zero or less becomes int.MaxValue, so damage cannot wear the
            // item down; SetHP(0) still kills it.
            SetHP(RawData.招喚物HP <= 0f ? int.MaxValue : RawData.招喚物HP);
            WeaponIndex = _weaponIndex;
            IsServerObject = _isServerObject;

            gameObject.layer = LayerManager.SkillItemLayerValue;
            LinkRoleSkill = _linkSkill;

            if (_linkSkill != null)
            {
                LinkRoleSkill.AddSkillItem(this);
            }

            // Writes the backing fields directly so the reset does not go through SetTarget and
            // send an RPC.
            mAttackTarget = null;
            mAttachObject = null;

            if (GameLogic.IsMaintainByMine(UserID))
            {
                mController = emControlMaster.MePlayer;
            }
            else if (GameLogic.IsAI(UserID))
            {
                mController = emControlMaster.SingleAI;
            }
            else
            {
                mController = emControlMaster.None;
            }
        }

        /// <summary>
        /// An unchanged value returns early. Once HP is zero, repeated SetHP(0f) calls from Update
        /// or the event handlers therefore do nothing. Negative values clamp to 0.
        /// </summary>
        public void SetHP(float _hp)
        {
            if (_hp == HP)
            {
                return;
            }

            HP = Mathf.Max(0f, _hp);

            if (mBloodUI != null)
            {
                // Uses the same HP substitution as SetData, so the bar shows a fraction, e.g. 50
                // of 200 gives 0.25.
                mBloodUI.SetHP(HP / (RawData.招喚物HP <= 0f ? int.MaxValue : RawData.招喚物HP));
            }

            ChangeLook();

            if (HP <= 0f)
            {
                if (mDespawnDelayTime > 0f)
                {
                    // A pending delayed despawn is already running, so it is not scheduled twice.
                    if (IsInvoking())
                    {
                        return;
                    }

                    DelayDespawn();
                }
                else
                {
                    Despawn();
                }
            }
        }

        public virtual void Shot(SkillShotDetail _shotDetail, Ray _shotRay, csRayHitResult[] _result) { }
        public virtual EntityBulletUnit Shot(SkillShotDetail _shotDetail) { return null; }

        public virtual bool BeingHit(Vector3 _firePos, Vector3 _fireDir, Vector3 _hitPos, string _itemID)
        {
            return false;
        }

        /// <summary>
        /// Only a changed target is sent, and only by a controlling client. Other clients get the
        /// target ID and type, or 0 and -1 for null.
        /// </summary>
        protected virtual void SetTarget(ILockableTarget _target)
        {
            if (mAttackTarget != _target)
            {
                if (mController == emControlMaster.None)
                {
                    return;
                }

                int targetRid = (_target == null) ? 0 : _target.TargetID();
                int targetType = (_target == null) ? -1 : (int)_target.GetTargetType();
                GameNetwork.RPC("PRC_SetSkillItemTarget", GSRPCMode.Others, SkillItemRID, targetRid, targetType);
            }
        }

        public override void Respawn()
        {
            base.Respawn();

            // The handler is removed before it is added, so repeated respawns leave one
            // stage-timeout subscription.
            StageTimer.Event_StageTimeUp -= OnStageTimeUp;
            StageTimer.Event_StageTimeUp += OnStageTimeUp;

            GameNetwork.Event_OnPeerDisconnected += OnPlayerDisconnected;
        }

        public virtual void DelayDespawn()
        {
            Invoke("Despawn", mDespawnDelayTime);
        }

        /// <summary>
        /// Unregisters the item from SkillManager and its linked skill. The blood bar is only
        /// hidden, so the next SetData can reuse it.
        /// </summary>
        public override void Despawn()
        {
            if (SkillManager.Instance.SkillItemCollect.ContainsKey(SkillItemRID))
            {
                SkillManager.Instance.SkillItemCollect.Remove(SkillItemRID);
            }

            if (LinkRoleSkill != null)
            {
                LinkRoleSkill.RemoveSkillItem(this);
            }

            if (mBloodUI != null)
            {
                mBloodUI.gameObject.SetActive(false);
            }

            StageTimer.Event_StageTimeUp -= OnStageTimeUp;
            GameNetwork.Event_OnPeerDisconnected -= OnPlayerDisconnected;
            base.Despawn();
        }

        protected override void Update()
        {
            base.Update();

            UpdateLifeTime();

            if (!IsServerObject)
            {
                // A client-side item dies when its owner is missing from the status table or is
                // dead.
                if (!CharacterStatus.Instance.Table.ContainsKey(UserID) || !CharacterStatus.Instance.Table[UserID].IsAlive)
                {
                    SetHP(0f);
                }
            }
        }

        /// <summary>
        /// 依照HP改變模型
        /// </summary>
        protected void ChangeLook()
        {
            if (m_LookList == null || m_LookList.Count == 0) 
            { 
                return; 
            }

            float persent = HP / RawData.招喚物HP;
            // A fraction above 1, such as an item with no table HP that holds int.MaxValue, leaves
            // the looks unchanged.
            if (persent > 1f)
            {
                return;
            }

            csShowPersent show = new csShowPersent() { Persent = float.MaxValue };

            for (int i = 0; i < m_LookList.Count; i++)
            {
                if (m_LookList[i].ShowObj == null)
                {
                    continue;
                }

                if (m_LookList[i].Persent >= persent && m_LookList[i].Persent <= show.Persent)
                {
                    show = m_LookList[i];
                }
            }

            for (int i = 0; i < m_LookList.Count; i++)
            {
                if (m_LookList[i].ShowObj != null)
                {
                    m_LookList[i].ShowObj.SetActive(m_LookList[i] == show);
                }
            }
        }

        /// <summary>
        /// LifeTime always accumulates. A timeout only fires for non-server items that are still
        /// alive and have a positive 效果時間; e.g. 5000 kills the item once LifeTime passes 5 s.
        /// </summary>
        private void UpdateLifeTime()
        {
            LifeTime += Time.deltaTime;

            if (!mCheckLifeTime)
            { 
                return; 
            }

            if (IsServerObject)
            {
                return;
            }

            if (HP <= 0f)
            { 
                return;
            }

            if (RawData.效果時間 <= 0) 
            { 
                return; 
            }

            if (LifeTime > RawData.效果時間 * 0.001f)
            {
                SetHP(0f);
            }
        }

        public virtual void SetPosition(Vector3 _pos)
        {
            transform.position = _pos;
        }

        protected virtual void OnStageTimeUp()
        {
            SetHP(0f);
        }

        protected virtual void OnPlayerDisconnected(int _rid)
        {
            // Only the owner's disconnect matters, and server-owned items ignore it.
            if (!IsServerObject && _rid == UserID)
            {
                SetHP(0f);
            }
        }

        /// <summary>
        /// Unsubscribes even when the object is destroyed without Despawn, so the static events do
        /// not keep calling a destroyed item.
        /// </summary>
        protected override void OnDestroy()
        {
            StageTimer.Event_StageTimeUp -= OnStageTimeUp;
            GameNetwork.Event_OnPeerDisconnected -= OnPlayerDisconnected;
            base.OnDestroy();
        }
    }
}

/*
 * Keeps a buff effect attached to a point on a character each frame and delays its recycling.
 * Begin runs the base commands, looks up the owner's CharacterOperator, decides whether
 * sub-effects show, and caches an Animator. Update moves the main object and any sub-effects to
 * their follow points, or far below the scene while IsVisibled is false. End runs the base End
 * without a callback, fires a FadeOut trigger if one exists, and hides sub-effects. It only hands
 * the unit to the stored callback after a short countdown in Update.
 */
using UnityEngine;


namespace Ixvirex
{
    public class FollowBuff : BuffEffectUnit
    {
        #region Private
        /// <summary>
        /// 跟隨位置枚舉
        /// </summary>
        public enum FollowPt
        {
            Root = 0,
            Chest = 1,
            Head = 2,
            EffectLight01 = 3
        }

        [System.Serializable]
        protected class SubFollwBuff
        {
            public Transform BuffTrans;
            public FollowPt FollowPt;
        }

        /// <summary>
        /// Seconds between End and the recycle callback, giving any FadeOut animation time to play
        /// while the effect keeps following.
        /// </summary>
        private const float WAIT_TIME_FOR_RECYCLE = 0.5f;
        #endregion

        /// <summary>
        /// 跟隨的位置
        /// </summary>
        [SerializeField]
        private FollowPt mFollowPt;

        [SerializeField]
        private SubFollwBuff[] m_SubEffects;
        /// <summary>
        /// 回收冷卻時間
        /// </summary>
        private float mRecycleCD;

        /// <summary>
        /// 回收方法
        /// </summary>
        private RecycleCallBack mRecycleFunc;

        private bool mSubVisible;

        private Animator buffAnim;

        /// <summary>
        /// 作用玩家
        /// </summary>
        protected CharacterOperator mFollowOper;

        protected override void Update()
        {
            SetPositionByFollowPT(this.transform, mFollowPt);//跟隨主物件

            ShowSubEffects(mSubVisible);//子特效顯示處理

            //********************特效回收處理************************
            if (mRecycleFunc != null)
            {
                // Counts down only after End has stored a callback; Begin clears it, so a running
                // buff is not recycled here.
                mRecycleCD -= Time.deltaTime;

                if (mRecycleCD <= 0)
                {
                    mRecycleFunc(this);
                }
            }
        }

        /// <summary>
        /// 設定位置根據跟隨點
        /// </summary>
        private void SetPositionByFollowPT(Transform _trans, FollowPt _followPT)
        {
            if (IsVisibled)
            {
                // Without an operator or its effect points, the object stays where it was.
                if (mFollowOper == null || mFollowOper.EffectPt == null)
                    return;

                var _targetPt = GetRoleEffectTrans(_followPT, mFollowOper);
                _trans.position = _targetPt.position;
                _trans.rotation = _targetPt.rotation;
            }
            else
            {
                _trans.position = new Vector3(0, -200f, 0);                                //效能優化:由於特效角色Prefab被禁用Renderer導致特效重新初始化開銷過大，因此改透過位置關閉可視
            }
        }

        /// <summary>
        /// 顯示子特效
        /// </summary>
        private void ShowSubEffects(bool visible)
        {
            if (m_SubEffects == null)
                return;

            for (int i = 0; i < m_SubEffects.Length; ++i)
            {
                // Runs every frame, so sub-effect activity tracks mSubVisible continuously; hidden
                // sub-effects are not repositioned.
                m_SubEffects[i].BuffTrans.gameObject.SetActive(visible);

                if (visible)
                    SetPositionByFollowPT(m_SubEffects[i].BuffTrans, m_SubEffects[i].FollowPt);
            }
        }

        /// <summary>
        /// 檢查是否需要開啟Buff 子特效
        /// </summary>
        private bool CheckSubEffect()
        {
            // Sub-effects apply only when the local player is the sender and the table flag is 1;
            // missing sub-effect objects are reported and treated as off.
            if (mBuffData != null && mBuffData.子特效開關 == 1 && CharacterStatus.IsMe(Sender) == true)
            {
                Debug.LogError("mBuffData.子特效開關_"+mBuffData.子特效開關);
                if (m_SubEffects == null || m_SubEffects.Length == 0)
                {
                    DebugHelper.LogErrorFormat("Buff {0} 有開啟子特效，但沒有設定子特效物件!", BuffID);
                    return false;
                }

                return true;
            }

            return false;
        }

        #region 佈雷專用
        /// <summary>
        /// 設定pre跟隨pt
        /// </summary>
        public void SetFollowTarget(CharacterOperator _followOp, FollowPt _followPt)
        {
            // Begin reassigns mFollowOper from Owner, so an operator set before Begin is replaced;
            // the follow point is kept.
            mFollowOper = _followOp;
            mFollowPt = _followPt;
        }
        #endregion

        #region 開始
        /// <summary>
        /// 開始
        /// </summary>
        public override void Begin()
        {
            base.Begin();//效果開始

            mRecycleFunc = null;

            // The operator is looked up from Owner on each Begin; if the lookup gives null,
            // SetPositionByFollowPT leaves the effect in place.
            mFollowOper = CharacterStatus.Instance.GetPlayerOperator(Owner);
			
            if(CheckSubEffect())
                mSubVisible = true;

			// The Animator is fetched once and kept; an object without one leaves it null and
			// skips the FadeOut trigger.
			if (buffAnim == null)
			{
				try
				{
					buffAnim = GetComponent<Animator>();
				}
				catch
				{
					buffAnim = null;
				}
			}
		}

        #region 結束
        /// <summary>
        /// 結束
        /// </summary>
        /// <param name="_callback">回收方法</param>
        public override void End(RecycleCallBack _callback)
        {
            // Passing null stops the base from recycling immediately; the callback is instead run
            // from Update after WAIT_TIME_FOR_RECYCLE.
            base.End(null);//效果結束

            mRecycleFunc = _callback;
            mRecycleCD = WAIT_TIME_FOR_RECYCLE;

            if (buffAnim != null)
            {
                // Fires the trigger only when the controller defines a FadeOut trigger, and skips
                // it otherwise.
                if (buffAnim.ContainsParam("FadeOut", AnimatorControllerParameterType.Trigger))
                    buffAnim.SetTrigger("FadeOut");
            }

            if (CheckSubEffect())
            {
                mSubVisible = false;
                ShowSubEffects(mSubVisible);
            }
        }
        #endregion

        /// <summary>
        /// 取得角色特效設定Transform
        /// </summary>
        protected Transform GetRoleEffectTrans(FollowPt _followPT, CharacterOperator _oper)
        {
            if (_oper == null)
                return null;

            Transform _targetPt = null;

            // Any other value returns null.
            switch (_followPT)
            {
                case FollowPt.Chest:
                    _targetPt = _oper.EffectPt.Chest;
                    break;
                case FollowPt.EffectLight01:
                    _targetPt = _oper.EffectPt.EffectLight01;
                    break;
                case FollowPt.Head:
                    _targetPt = _oper.EffectPt.Head;
                    break;
                case FollowPt.Root:
                    _targetPt = _oper.EffectPt.Root;
                    break;
            }
            return _targetPt;
        }
        #endregion
    }
}

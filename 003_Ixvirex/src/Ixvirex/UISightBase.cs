using UnityEngine;

namespace Ixvirex
{
    /// <summary>
    /// 外觀準心元件
    /// </summary>
    public abstract class UISightBase : MonoBehaviour
    {

        /// <summary>
        /// 動畫元件
        /// </summary>
        [SerializeField]
        protected Animator m_Animator;

        /// <summary>
        /// 改色區域
        /// </summary>
        [SerializeField]
        protected System.Collections.Generic.List<UnityEngine.UI.Graphic> m_ColorChange;

        /// <summary>
        /// Both circles are optional in the base, but the subclasses read their rects in Awake
        /// without a null check.
        /// </summary>
        [SerializeField]
        protected UnityEngine.UI.Graphic m_InnerCircle;

        [SerializeField]
        protected UnityEngine.UI.Graphic m_OuterCircle;

        /// <summary>
        /// Ani Parameter 鎖定目標時播放
        /// </summary>
        protected int mAniParam_Lock = Animator.StringToHash("SightLock");

        /// <summary>
        /// Ani Parameter 常態
        /// </summary>
        protected int mAniParam_Normal = Animator.StringToHash("SightNormal");

        /// <summary>
        /// 內圈Rect
        /// </summary>
        protected RectTransform mInnerRect;

        /// <summary>
        /// 外圈Rect
        /// </summary>
        protected RectTransform mOuterRect;

        /// <summary>
        /// 接近目標
        /// </summary>
        private bool mNearTarget;

        /// <summary>
        /// 準心類型
        /// </summary>
        public abstract SightType SightType { get; }

        /// <summary>
        /// 接近目標
        /// </summary>
        protected bool NearTarget
        {
            // Setting the same value again plays nothing, so triggers fire only on a real change.
            get { return mNearTarget; }
            set
            {
                if (mNearTarget != value)
                {
                    if (value)
                    {
                        SetLock();
                    }
                    else
                    {
                        SetNromal();
                    }
                }
                mNearTarget = value;
            }
        }

        /// <summary>
        /// 設定準心顏色
        /// </summary>
        /// <param name="_color">準心顏色</param>
        public virtual void SetColor(Color _color)
        {
            for (int i = 0; i < m_ColorChange.Count; i++)
            {
                m_ColorChange[i].color = _color;
            }
        }

        /// <summary>
        /// 鎖定目標
        /// </summary>
        protected virtual void SetLock()
        {
            if (m_Animator != null)
            {
                m_Animator.SetTrigger(mAniParam_Lock);
            }
        }

        /// <summary>
        /// 常態
        /// </summary>
        protected virtual void SetNromal()
        {
            if (m_Animator != null)
            {
                m_Animator.SetTrigger(mAniParam_Normal);
            }
        }

        /// <summary>
        /// 目標偏移值
        /// </summary>
        /// <param name="_value">偏移值(0.0~1.0)</param>
        public abstract void SetTrajectory(float _value);

        /// <summary>
        /// 目標偏移值
        /// </summary>
        /// <param name="_recoil">偏移值(0~10)</param>
        public abstract void SetRecoil(float _recoil);

        protected virtual void Awake()
        {
            if (m_InnerCircle != null)
            {
                mInnerRect = m_InnerCircle.GetComponent<RectTransform>();
            }
            if (m_OuterCircle != null)
            {
                mOuterRect = m_OuterCircle.GetComponent<RectTransform>();
            }

            // Subscribed here and removed in OnDestroy, so a sight that is destroyed without ever
            // waking would unsubscribe a handler that was never added.
            AttackManager.Event_SomebodyShoot += OnShot;
        }

        protected virtual void Update()
        {
            CameraControlManager camCtrl = CameraControlManager.Instance;
            if (camCtrl != null 
                && camCtrl.LockTarget != null)
            {
                // A dot product above 0.9998 means the camera points within about 1.1 degrees of
                // the lock point.
                Vector3 direct = (camCtrl.LockTarget.LockTrans.position - camCtrl.MainCamTrans.position).normalized;
                Vector3 camDir = camCtrl.MainCamTrans.forward;
                // Once the camera drifts off a lock that still exists, NearTarget goes back to
                // false, as it does when the lock target is lost.
                NearTarget = Vector3.Dot(direct, camDir) > 0.9998f;
            }
            else
            {
                NearTarget = false;
            }
        }

        /// <summary>
        /// Resetting on disable sends the normal trigger, so a re-enabled sight does not start out
        /// in the lock state.
        /// </summary>
        protected virtual void OnDisable()
        {
            NearTarget = false;
        }

        /// <summary>
        /// 誰開槍
        /// </summary>
        /// <param name="_shooterRid"></param>
        protected abstract void OnShot(int _shooterRid);

        protected void OnDestroy()
        {
            AttackManager.Event_SomebodyShoot -= OnShot;
        }
    }
}

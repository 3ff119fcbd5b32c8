/*
 * Holds one skill's settings as a plain sealed class with public fields. Skillbase reads it
 * through its SData property to decide cooldown, self buff, how many items may be on the field,
 * and how the button is triggered. Nine numeric values (cooldown, lifetime, effect interval,
 * damage ratio, detect radius, radius, length, speed and max HP) are kept in private FloatCode
 * wrappers. They are exposed only through float properties that read and write each wrapper's
 * Value, so callers never handle FloatCode directly. String fields start as string.Empty rather
 * than null.
 */
using UnityEngine;

namespace Ixvirex
{
    /// <summary>
    /// An instance does nothing beyond forwarding properties. Skillbase keeps one per skill, so a
    /// change made to a field, such as the mTriggerType setter writing ActionType, is seen by every
    /// reader of that same SData.
    /// </summary>
    public sealed class SkillData
    {
        /// <summary>技能ID</summary>
        public string SkillID = string.Empty;
        /// <summary>技能類型</summary>
        public SkillType SType;
        /// <summary>技能使用等級</summary>
        public int Level;
        /// <summary>起始角度</summary>
        public float StartAngle;
        /// <summary>可放置最大數量</summary>
        public int FieldMax;
        /// <summary>最大目標數量</summary>
        public int TargetMax;
        /// <summary>技能Icon</summary>
        public string IconName = string.Empty;
        /// <summary>角度旋轉速度</summary>
        public float AngleSpeed;
        /// <summary>技能CD</summary>
        private FloatCode mCDTime = new FloatCode(0);
        /// <summary>BUFF1</summary>
        public string BuffId_1 = string.Empty;
        /// <summary>BUFF_1時間</summary>
        public float BuffTime_1;
        /// <summary>技能存在時間</summary>
        private FloatCode mAliveTime = new FloatCode(0);
        /// <summary>技能影響間隔</summary>
        private FloatCode mEffectGap = new FloatCode(0);
        /// <summary>技能攻擊力</summary>
        private FloatCode mDamageRatio = new FloatCode(1);
        /// <summary>影響範圍</summary>
        private FloatCode mDetectRadius = new FloatCode(0);
        /// <summary>影響半徑</summary>
        private FloatCode mRadius = new FloatCode(0);
        /// <summary>影響長度</summary>
        private FloatCode mLength = new FloatCode(0);
        /// <summary>技能物件移動速度</summary>
        private FloatCode mSpeed = new FloatCode(0);
        /// <summary>技能物件最大HP</summary>
        private FloatCode mHPMax = new FloatCode(0);
        /// <summary>選擇對象Buff-自己</summary>
        public string SelectBuff_Self = string.Empty;
        /// <summary>選擇對象Buff-友</summary>
        public string SelectBuff_Ally = string.Empty;
        /// <summary>選擇對象Buff-敵</summary>
        public string SelectBuff_Enemy = string.Empty;
        /// <summary>使用技能類型</summary>
        public TriggerType ActionType;
        /// <summary>技能位置垂直偏移值</summary>
        public float OffsetY;
        /// <summary>擊殺時減少的冷卻秒數</summary>
        public float KillReduceCD;



        #region Public method
        /// <summary>技能CD</summary>
        public float CDTime
        {
            // Skillbase treats this as the full cooldown: a skill is ready only when its running
            // timer equals CDTime, and a CDTime of 0 keeps the UI cooldown fill at 0.
            get { return mCDTime.Value; }
            set { mCDTime.Value = value; }
        }
        /// <summary>技能存在時間</summary>
        public float AliveTime
        {
            get { return mAliveTime.Value; }
            set { mAliveTime.Value = value; }
        }
        /// <summary>技能影響間隔</summary>
        public float EffectGap
        {
            get { return mEffectGap.Value; }
            set { mEffectGap.Value = value; }
        }
        /// <summary>技能攻擊力</summary>
        public float DamageRatio
        {
            // The backing wrapper starts at 1, unlike the other wrapped values, which start at 0.
            get { return mDamageRatio.Value; }
            set { mDamageRatio.Value = value; }
        }
        /// <summary>影響範圍</summary>
        public float DetectRadius
        {
            get { return mDetectRadius.Value; }
            set { mDetectRadius.Value = value; }
        }
        /// <summary>影響半徑</summary>
        public float Radius
        {
            get { return mRadius.Value; }
            set { mRadius.Value = value; }
        }
        /// <summary>影響長度</summary>
        public float Length
        {
            get { return mLength.Value; }
            set { mLength.Value = value; }
        }
        /// <summary>技能物件移動速度</summary>
        public float Speed
        {
            get { return mSpeed.Value; }
            set { mSpeed.Value = value; }
        }
        /// <summary>技能物件最大HP</summary>
        public float HPMax
        {
            get { return mHPMax.Value; }
            set { mHPMax.Value = value; }
        }

        /// <summary>
        /// Describes how the skill button is operated. Skillbase lets IsAttackLink become true only
        /// when the button's UIType is AttackHold, and forces it false for the other two.
        /// </summary>
        public enum TriggerType
        {
            FixedButton,
            DragButton,
            AttackHold
        }
        #endregion Public method
    }
}

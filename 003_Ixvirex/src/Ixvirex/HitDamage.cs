/*
 * Combo-counter HUD that counts hits credited to the local player and shows the count as up to
 * three digit sprites with a draining timer bar. Start subscribes handlers to static hit events,
 * and OnDestroy removes them. Each handler filters its hits and calls Show, which raises the count
 * in SetComboData, picks the digit sprites and refreshes visibility in UpdateInfo before
 * triggering the show animation. FixedUpdate drains the combo timer and, when it runs out, resets
 * the count and hides the panel.
 */
using System;
using Ixvirex;
using UnityEngine;
using UnityEngine.UI;
using CharacterStatus = Ixvirex.CharacterStatus;

namespace Ixvirex
{
    public class HitDamage : MonoBehaviour
    {
        public RectTransform RectTrans { get { return mRectTransform; } }

        /// <summary>
        /// Running combo state: the current count, the time left and its full value for the bar,
        /// and the highest count this component has reached.
        /// </summary>
        [Serializable]
        public class ComboData
        {
            public int HitCount { get; set; }

            public float CountDown { get; set; }

            public float CountDownMax { get; set; }

            public int MaxCombo { get; set; }
        }

        [SerializeField]
        private Animator mAnimator = null;

        [SerializeField]
        private GameObject mRootOB = null;

        [SerializeField]
        private Image mONES = null;

        [SerializeField]
        private Image mTENS = null;

        [SerializeField]
        private Image mHUNDREDS = null;

        [SerializeField]
        private RectTransform mRectTransform = null;

        [SerializeField]
        private Image mTimer = null;

        [SerializeField]
        private Sprite[] mDigits = null;

        [SerializeField]
        private Image[] mLevels = null;

        [SerializeField]
        private Image m_Critical = null;

        ComboData mComboData = new ComboData();

        // Use this for initialization
        void Start()
        {
            mComboData.MaxCombo = 0;

            AttackManager.Event_SomebodyHit += OnSomebodyHit;
            CharacterStatus.Event_RoleDamaged += OnBuffHit;
            AttackManager.Event_HitMonster += OnHitMonster;
            AttackManager.Event_HitSkillItem += OnHitSkillItem;
            TutorialMonsterCore.Event_DebuffDamage += OnMonsterDebuffDamageHit;
            // For minemap mode
            global::ClientData.Instance.Socket_BuffHit += OnSomebodyHit;

        }

        void OnDestroy()
        {
            AttackManager.Event_SomebodyHit -= OnSomebodyHit;
            CharacterStatus.Event_RoleDamaged -= OnBuffHit;
            AttackManager.Event_HitMonster -= OnHitMonster;
            AttackManager.Event_HitSkillItem -= OnHitSkillItem;
            TutorialMonsterCore.Event_DebuffDamage -= OnMonsterDebuffDamageHit;
            // For minemap mode
            global::ClientData.Instance.Socket_BuffHit -= OnSomebodyHit;
        }

        void FixedUpdate()
        {
            if (mComboData == null)
                return;
            // Runs only while a combo is live; with 2.5 s left of 5 the bar fill is 0.5. When the
            // timer expires the count returns to zero, so the next hit starts again at 1.
            if (0f < mComboData.CountDown)
            {
                mComboData.CountDown -= Time.fixedDeltaTime;

                if (mComboData.CountDown <= 0)
                {
                    mComboData.HitCount = 0;

                    if (mRootOB != null)
                        mRootOB.SetActive(false);
                }

                mTimer.fillAmount = mComboData.CountDown / mComboData.CountDownMax;
            }
        }

        void OnMonsterDebuffDamageHit(int _shooter, int _hitTarget, float _damage)
        {
            OnHitMonster(_hitTarget, emHitType.Buff);
        }

        /// <summary>
        /// Counts only Buff-type damage that the local player dealt to someone other than
        /// themselves.
        /// </summary>
        void OnBuffHit(int _shooter, int _hitPlayer, emHitType _hitType, float _damage)
        {
            if (!CharacterStatus.IsExists)
                return;

            if (CharacterStatus.Instance.MinePlayerID != _shooter || _shooter == _hitPlayer)
                return;

            if (_hitType != emHitType.Buff)
                return;

            Show(_hitType);
        }

        /// <summary>
        /// Counts hits the local player landed on another player and skips invincible targets.
        /// </summary>
        void OnSomebodyHit(int _shooter, int _hitPlayer, string _tableID, emHitType _hitType)
        {
            if (CharacterStatus.Instance == null)
                return;

            if (CharacterStatus.Instance.MinePlayerID != _shooter || _shooter == _hitPlayer)
                return;

            if (CharacterStatus.Instance.IsInvincible(_hitPlayer))
                return;

            Show(_hitType);
        }

        /// <summary>
        /// Skill-item hits count only when GameLogic.IsMaintainByMine accepts the shooter.
        /// </summary>
        void OnHitSkillItem(int _shooter, emHitType _hitType)
        {
            if (!GameLogic.IsMaintainByMine(_shooter))
                return;

            Show(_hitType);
        }

        /// <summary>
        /// Monster hits count with no filtering, including tutorial debuff damage routed through
        /// OnMonsterDebuffDamageHit.
        /// </summary>
        void OnHitMonster(int _hitMonster, emHitType _hitType)
        {
            Show(_hitType);
        }

        void Show(emHitType _hitType)
        {
            if (mAnimator == null || mONES == null || mTENS == null || mHUNDREDS == null || mDigits == null || mTimer == null)
                return;

            // The critical marker reflects only the latest hit.
            m_Critical.enabled = _hitType == emHitType.Critical;

            SetComboData();

            int hitCount = mComboData.HitCount;

            // Splits the count into digits: 123 gives ones 3, tens 2 and hundreds 1. The 999 cap
            // in SetComboData keeps the count within three digits.
            int n100 = hitCount % 10;
            hitCount /= 10;
            mONES.sprite = mDigits[n100];

            n100 = hitCount % 10;
            hitCount /= 10;
            mTENS.sprite = mDigits[n100];

            n100 = hitCount % 10;
            mHUNDREDS.sprite = mDigits[n100];

            UpdateInfo();

            mAnimator.SetTrigger("triggerShow");
        }

        void SetComboData()
        {
            if (mComboData == null)
                mComboData = new ComboData();

            // Every level badge is cleared so that exactly one is lit below.
            for (int i = 0; i < mLevels.Length; i++)
                mLevels[i].enabled = false;

            int level = 0;

            ++mComboData.HitCount;
            if (999 < mComboData.HitCount)
                mComboData.HitCount = 999;

            // Tiers: 1–20 hits give 5 s at level 0, 21–40 give 4 s at level 1, and 41–60 give 4 s
            // at level 2. 61–80 give 3 s at level 3, 81–100 give 3 s at level 4, and anything
            // higher gives 2 s at level 5. So mLevels needs six entries, and every hit refills the
            // timer.
            if (mComboData.HitCount < 21)
            {
                mComboData.CountDownMax = mComboData.CountDown = 5f;
                level = 0;
            }
            else
                if (mComboData.HitCount < 41)
                {
                    mComboData.CountDownMax = mComboData.CountDown = 4f;
                    level = 1;
                }
                else
                    if (mComboData.HitCount < 61)
                    {
                        mComboData.CountDownMax = mComboData.CountDown = 4f;
                        level = 2;
                    }
                    else
                        if (mComboData.HitCount < 81)
                        {
                            mComboData.CountDownMax = mComboData.CountDown = 3f;
                            level = 3;
                        }
                        else
                            if (mComboData.HitCount < 101)
                            {
                                mComboData.CountDownMax = mComboData.CountDown = 3f;
                                level = 4;
                            }
                            else
                            {
                                mComboData.CountDownMax = mComboData.CountDown = 2f;
                                level = 5;
                            }

            mLevels[level].enabled = true;

            // A new record is also copied into ClientData's GameStatus.highest_combo.
            if (mComboData.MaxCombo < mComboData.HitCount)
            {
                mComboData.MaxCombo = mComboData.HitCount;
                global::ClientData.Instance.GameStatus.highest_combo = mComboData.MaxCombo;
            }
        }

        void UpdateInfo()
        {
            // The tens digit shows from 10 hits and the hundreds digit from 100, so a count of 7
            // shows only the ones digit.
            if(!mTENS.gameObject.activeSelf && 9 < mComboData.HitCount)
            {
                mTENS.gameObject.SetActive(true);
            }
            else
                if(mTENS.gameObject.activeSelf && mComboData.HitCount < 10)
            {
                mTENS.gameObject.SetActive(false);
            }
     
            if(!mHUNDREDS.gameObject.activeSelf && 99 < mComboData.HitCount)
            {
                mHUNDREDS.gameObject.SetActive(true);
            }
            else
                if(mHUNDREDS.gameObject.activeSelf && mComboData.HitCount < 100)
            {
                mHUNDREDS.gameObject.SetActive(false);
            }

            // The bar starts empty here, and the next FixedUpdate sets it from the refilled timer.
            mTimer.fillAmount = 0;
            if (mRootOB != null && !mRootOB.activeSelf)
            {
                mRootOB.SetActive(true);
            }
        }
    }
}

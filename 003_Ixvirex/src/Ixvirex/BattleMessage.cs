/*
 * Drives one kill-feed entry. Set picks the background colour and localized text for a kill, and
 * SetStartPos places the entry. Play resets its alpha and scale, plays a voice line and fades it
 * in, while the move and scale calls are tweened through BattleMessageUtility. Hide fades the
 * entry out, resets its coroutine state and raises Event_OnDone, which a pooling owner uses to
 * take it back. Set must run before Play so the text and sound match the kill.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex
{
    public class BattleMessage : MonoBehaviour, IBattleMessage
    {
        /// <summary>
        /// Channels are written as 0–255 values divided by 255: teammate kills use the first
        /// colour, enemy kills the second, and streak or special broadcasts the third.
        /// </summary>
        private readonly Color TeamMateColor = new Color(0f / 255, 160f / 255, 230f / 255, 1);
        private readonly Color EnemyColor = new Color(255f / 255, 0f / 255, 0f / 255, 1);
        private readonly Color BroadcastColor = new Color(150f / 255, 0f / 255, 255f / 255, 1);

        [SerializeField]
        private CanvasGroup m_RootGroup;
        [SerializeField]
        private Text m_Content;
        [SerializeField]
        private Image m_Bg;

        private Coroutine mHidingCoroutine;
        /// <summary>
        /// True from the start of Hide_co until Clear, so Hide can hand back the running fade
        /// instead of starting a second one.
        /// </summary>
        private bool mIsHiding;
        private DG.Tweening.Tweener mMovingTweener;
        private DG.Tweening.Tweener mScaleTweener;
        private RectTransform mMsgTrans;
        private KillType thisKillType; // for play sound


        void Awake()
        {
            mMsgTrans = GetComponent<RectTransform>();
        }

        public BattleMessage CloneTo(GameObject _targetRoot)
        {
            // The clone is activated because Play and Hide do nothing on an inactive object.
            var msg = this.gameObject.InstantiateTo(_targetRoot);
            msg.SetActive(true);
            return msg.GetComponent<BattleMessage>();
        }
        public void Set(int _murderer, int _victim, KillType _killType)
        {
            // Enemy red is the default, and a teammate murderer switches it to the teammate
            // colour. Every kill type except head_shot and the default case then overrides both
            // with the broadcast colour.
            Color color = EnemyColor;
            if (MonoSingletonBase<CharacterStatus>.Instance.IsTeammate(_murderer))
            {
                color = TeamMateColor;
            }

            string murdererName = ClientData.Instance.GameRoom.GetPlayerName(_murderer);
            string victimName = ClientData.Instance.GameRoom.GetPlayerName(_victim);

            thisKillType = _killType; // for play sound
            string contentKey = string.Empty;
            switch (thisKillType)
            {
                case KillType.head_shot:
                    contentKey = "介面文字/爆頭";
                    break;
                case KillType.first_blood:
                    color = BroadcastColor;
                    contentKey = "介面文字/首殺";
                    break;
                case KillType.killing_spree:
                    color = BroadcastColor;
                    contentKey = "介面文字/連殺1";
                    break;
                case KillType.rampage:
                    color = BroadcastColor;
                    contentKey = "介面文字/連殺2";
                    break;
                case KillType.unstoppable:
                    color = BroadcastColor;
                    contentKey = "介面文字/連殺3";
                    break;
                case KillType.dominating:
                    color = BroadcastColor;
                    contentKey = "介面文字/連殺4";
                    break;
                case KillType.god_like:
                    color = BroadcastColor;
                    contentKey = "介面文字/連殺5";
                    break;
                case KillType.legendary:
                    color = BroadcastColor;
                    contentKey = "介面文字/連殺6";
                    break;
                case KillType.shot_down:
                    color = BroadcastColor;
                    contentKey = "介面文字/阻止";
                    break;
                default:
                    contentKey = "介面文字/擊殺";
                    break;
            }

            m_Bg.color = color;
            // The key selects a localized pattern, and both player names are passed to
            // GetMappingFormat as its arguments.
            m_Content.text = Localization.GetMappingFormat(contentKey, murdererName, victimName);
        }
        public void SetStartPos(float _startPos)
        {
            var targetPos = mMsgTrans.anchoredPosition;
            targetPos.y = _startPos;
            mMsgTrans.anchoredPosition = targetPos;
        }

        public YieldInstruction Play()
        {
            // Returning null still lets a caller yield on the result, since a null yield in a
            // Unity coroutine only waits one frame.
            if (this.gameObject.activeSelf == false)
            {
                return null;
            }
            return base.StartCoroutine(Play_co());
        }
        private IEnumerator Play_co()
        {
            // Init must come before the fade: alpha is forced to 0 and scale to 1.35, so the entry
            // fades in enlarged and PlayScaleAnim later shrinks it to 1.
            Init();
            PlayKillSound(thisKillType);
            yield return BattleMessageUtility.RootFadeIn(m_RootGroup);
        }
        public YieldInstruction Hide()
        {
            if (this.gameObject.activeSelf == false)
            {
                return null;
            }
            if (mIsHiding)
            {
                return mHidingCoroutine;
            }
            // Unity cannot start a coroutine on an object that is inactive in the hierarchy, so
            // this case returns null instead of starting Hide_co.
            if (this.gameObject.activeInHierarchy)
            {
                return mHidingCoroutine = base.StartCoroutine(Hide_co());
            }
            return null;
        }
        private IEnumerator Hide_co()
        {
            mIsHiding = true;
            yield return BattleMessageUtility.RootFadeout(m_RootGroup);
            // Clear runs before Done so the hiding flags are reset before the owner's OnDone
            // handler can recycle and reuse this entry.
            Clear();
            Done();
        }
        private void Done()
        {
            Event_OnDone(this);
        }

        private void Init()
        {
            m_RootGroup.alpha = 0;
            mMsgTrans.localScale = new Vector3(1.35f, 1.35f, 1);
        }

        public void Clear()
        {
            StopAllCoroutines();
            mHidingCoroutine = null;
            mIsHiding = false;
        }
        public YieldInstruction PlayMoveUpAnim(float _destPosY)
        {
            return BattleMessageUtility.PlayMovingUp(mMsgTrans, _destPosY, ref mMovingTweener);
        }
        public YieldInstruction PlayScaleAnim()
        {
            return BattleMessageUtility.PlayScaling(mMsgTrans, ref mScaleTweener);
        }

        private void PlayKillSound(KillType _killType)
        {

            // Without an audio manager the sound is skipped, but the rest of Play continues.
            if (AudioMixerManager.Instance == null)
                return;

            switch (_killType)
            {
                case KillType.normal_kill:
                case KillType.head_shot:
                    break;
                default:
                    // The enum member name doubles as the sound asset name, so first_blood plays
                    // the sound named first_blood.
                    var soundName = _killType.ToString();
                    AudioMixerManager.Instance.PlaySound(Vector3.zero, null, soundName, "sound/game_sound", "voice", false, false);
                    break;
            }
            
        }

        #region IBattleMessage
        GameObject IBattleMessage.gameObject
        {
            get { return this.gameObject; }
        }
        /// <summary>
        /// Starts with an empty handler so Done can raise the event without a null check.
        /// </summary>
        public event Action<IBattleMessage> Event_OnDone = _ => { };
        #endregion
    }

}

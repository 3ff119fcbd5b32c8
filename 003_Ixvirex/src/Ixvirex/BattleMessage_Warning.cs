/*
 * Shows one warning banner in a battle message UI. Set fills in the text on a black background,
 * SetStartPos places it vertically, and Play resets it to transparent at 1.35 scale before fading
 * the root group in. Hide fades out only once, then Clear resets the hiding state before
 * Event_OnDone reports the message finished.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex
{
    public class BattleMessage_Warning : MonoBehaviour, IBattleMessage
    {
        #region event
        /// <summary>
        /// Starts with an empty handler, so Done can raise the event without a null check when no
        /// one has subscribed.
        /// </summary>
        public event Action<IBattleMessage> Event_OnDone = (IBattleMessage a) => { };
        #endregion

        #region Serialized field
        [SerializeField] private CanvasGroup m_RootGroup;
        [SerializeField] private Text m_Content;
        [SerializeField] private Image m_Bg;
        #endregion

        #region readonly field
        private readonly Color WarningBgColor = new Color(0f, 0f, 0f);
        #endregion

        #region field
        private Coroutine mHidingCoroutine;
        /// <summary>
        /// Set while fading out, so repeated Hide calls return the coroutine already running
        /// instead of starting a second fade.
        /// </summary>
        private bool mIsHiding;

        private Tweener mMovingTweener;
        private Tweener mScaleTweener;
        #endregion

        #region variable
        private RectTransform mMsgTrans;
        #endregion


        void Awake()
        {
            // SetStartPos, Init and both animations use this cached RectTransform, so they must
            // not be called before Awake has run.
            mMsgTrans = GetComponent<RectTransform>();
        }

        #region methods
        public BattleMessage_Warning CloneTo(GameObject _targetRoot)
        {
            var newMsgObj = gameObject.InstantiateTo(_targetRoot);
            newMsgObj.SetActive(true);
            return newMsgObj.GetComponent<BattleMessage_Warning>();
        }

        public void Set(string _msg)
        {
            m_Bg.color = WarningBgColor;
            m_Content.text = _msg;
        }

        public void SetStartPos(float _startPos)
        {
            // anchoredPosition is a struct, so a copy is edited and assigned back. Only y changes
            // and x keeps its value.
            var newAnchoredPos = mMsgTrans.anchoredPosition;
            newAnchoredPos.y = _startPos;
            mMsgTrans.anchoredPosition = newAnchoredPos;
        }

        public YieldInstruction Play()
        {
            return StartCoroutine(Play_co());
        }
        
        private IEnumerator Play_co()
        {
            Init();
            yield return BattleMessageUtility.RootFadeIn(m_RootGroup);
        }

        public YieldInstruction Hide()
        {
            if (mIsHiding) {
                return mHidingCoroutine;
            } else {
                // The coroutine is stored so that later Hide calls made during the fade can yield
                // on the same one.
                return mHidingCoroutine = StartCoroutine(Hide_co());
            }
        }

        private IEnumerator Hide_co()
        {
            mIsHiding = true;
            yield return BattleMessageUtility.RootFadeout(m_RootGroup);
            // Clear runs before Done, so mIsHiding is already false when listeners are notified.
            Clear();
            Done();
        }

        private void Done()
        {
            Event_OnDone(this);
        }

        private void Init()
        {
            m_RootGroup.alpha = 0f;
            mMsgTrans.localScale = new Vector3(1.35f, 1.35f, 1.0f);
        }

        public void Clear()
        {
            StopAllCoroutines();
            mHidingCoroutine = null;
            mIsHiding = false;
        }

        public YieldInstruction PlayMoveUpAnim(float _destPosY)
        {
            // Passing by ref lets the utility read and replace the tweener stored in this field
            // across calls.
            return BattleMessageUtility.PlayMovingUp(mMsgTrans, _destPosY, ref mMovingTweener);
        }

        public YieldInstruction PlayScaleAnim()
        {
            return BattleMessageUtility.PlayScaling(mMsgTrans, ref mScaleTweener);
        }
        #endregion

        #region Wrapper
        /// <summary>
        /// The explicit interface member gives IBattleMessage callers the component's GameObject.
        /// </summary>
        GameObject IBattleMessage.gameObject { get { return gameObject; } }
        #endregion
    }
}

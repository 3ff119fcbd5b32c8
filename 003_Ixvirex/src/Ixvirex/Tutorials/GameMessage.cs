/*
 * A queued tutorial banner that shows one localized tip per tutorial step, with animator fade-in
 * and fade-out. Open queues a step's tip and shows it at once if no fade is running. Close fades
 * the banner out or, during a fade, queues the close. Each fade waits until its public callback
 * clears its flag or TIME_OUT seconds pass. After that, a finished fade-in serves one pending
 * close and a finished fade-out shows the next queued tip. Shutdown hides the banner and makes
 * later Open calls do nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tutorials
{
    public class GameMessage : MonoBehaviour
    {
        [SerializeField]
        GameObject m_Root;
        [SerializeField]
        Animator m_Animator;
        [SerializeField]
        Text m_Title;

        const string FADE_IN = "FadeIn";
        const string FADE_OUT = "FadeOut";

        /// <summary>
        /// This is how many seconds a fade waits for its callback. For example, with no callback, a
        /// fade started at time 5.0 ends on the first frame at or after 8.0.
        /// </summary>
        const float TIME_OUT = 3f;

        bool mIsShutdown;
        bool mIsFadeIn;
        bool mIsFadeOut;
        Coroutine mFadeIn;
        Coroutine mFadeOut;
        /// <summary>
        /// Localization keys waiting to be shown, oldest first.
        /// </summary>
        List<string> mQueueData = new List<string>();
        /// <summary>
        /// Only the count of this list is used: each entry makes one fade-out start after a fade-in
        /// finishes.
        /// </summary>
        List<TutorialStep> mClosingQueue = new List<TutorialStep>();

        public void Open(TutorialStep _step)
        {
            // Only Open checks this flag; Close and the callbacks keep working after Shutdown.
            if (mIsShutdown)
            {
                return;
            }

            // Steps without a tip map to an empty key and are ignored, both here and in Close.
            string openData = GetTip(_step);

            if (openData == string.Empty)
            {
                return;
            }

            mQueueData.Add(openData);

            // While a fade runs, the tip waits until a fade-out finishes. While a shown tip is
            // idle, a new Open replaces its text and fades in again without fading out first.
            if (!mIsFadeIn && !mIsFadeOut)
            {
                OpenNext();
            }
        }

        public void Close(TutorialStep _step)
        {
            if (GetTip(_step) == string.Empty)
            {
                return;
            }

            // A close that arrives during a fade-out is queued too, but the queue is drained only
            // at the end of a fade-in.
            if (!mIsFadeIn && !mIsFadeOut)
            {
                mFadeOut = StartCoroutine(FadeOut());
            }
            else
            {
                mClosingQueue.Add(_step);
            }
        }

        public void Shutdown()
        {
            mIsShutdown = true;
            // Nothing resets mIsShutdown, so the banner stays off for the life of this component.
            m_Root.SetActive(false);
            if (mFadeIn != null)
            {
                StopCoroutine(mFadeIn);
            }
            if (mFadeOut != null)
            {
                StopCoroutine(mFadeOut);
            }
        }

        /// <summary>
        /// Ends FadeIn's wait before the timeout.
        /// </summary>
        public void FadeInCallback()
        {
            mIsFadeIn = false;
        }

        public void FadeOutCallback()
        {
            mIsFadeOut = false;
        }

        void OpenNext()
        {
            // Needs a non-empty queue; both callers either check the count or have just added an
            // entry.
            string openData = mQueueData[0];
            mQueueData.RemoveAt(0);
            m_Title.text = Localization.Get(openData);
            mFadeIn = StartCoroutine(FadeIn());
        }

        IEnumerator FadeIn()
        {
            mIsFadeIn = true;
            m_Animator.SetTrigger(FADE_IN);
            float startTime = Time.time;
            while (mIsFadeIn)
            {
                if (Time.time - startTime >= TIME_OUT)
                {
                    mIsFadeIn = false;
                }
                yield return null;
            }
            mIsFadeIn = false;

            // Each finished fade-in serves exactly one pending close.
            if (mClosingQueue.Count > 0)
            {
                mClosingQueue.RemoveAt(0);
                mFadeOut = StartCoroutine(FadeOut());
            }
        }

        IEnumerator FadeOut()
        {
            mIsFadeOut = true;
            m_Animator.SetTrigger(FADE_OUT);
            float startTime = Time.time;
            while (mIsFadeOut)
            {
                if (Time.time - startTime >= TIME_OUT)
                {
                    mIsFadeOut = false;
                }
                yield return null;
            }
            mIsFadeOut = false;
            // The text is cleared only after the fade-out, so it stays visible while fading.
            m_Title.text = string.Empty;

            // This is the only place tips queued during a fade get shown.
            if (mQueueData.Count > 0)
            {
                OpenNext();
            }
        }

        string GetTip(TutorialStep _step)
        {
            switch (_step)
            {
                case TutorialStep.Game_Move_Tip:
                    return "教學/搖桿提示";

                case TutorialStep.Game_MoveToLocation_1:
                case TutorialStep.Game_MoveToLocation_4:
                    return "教學/移動提示";

                case TutorialStep.Game_Crouch_Tip:
                    return "教學/蹲下提示";

                case TutorialStep.Game_Shoot_Tip_1:
                    return "教學/開火提示";

                case TutorialStep.Game_Cross_Tip:
                    return "教學/翻滾提示";

                case TutorialStep.Game_Skill_Radar_Tip:
                    return "教學/使用雷達";

                case TutorialStep.Game_MoveToLocation_3:
                    return "教學/前進提示";

                case TutorialStep.Game_Skill_GroundHit_Tip:
                    return "教學/使用震地波";

                case TutorialStep.Game_Skill_PoisonGrenade_Tip:
                    return "教學/使用毒氣彈";

                case TutorialStep.Game_Shoot_Tip_2:
                case TutorialStep.Game_Shoot_Tip_3:
                case TutorialStep.Game_Shoot_Tip_4:
                    return "教學/殲滅敵人";

                case TutorialStep.Game_AgainstWall_Tip:
                    return "教學/靠牆提示";

                default:
                    return string.Empty;
            }
        }
    }
}

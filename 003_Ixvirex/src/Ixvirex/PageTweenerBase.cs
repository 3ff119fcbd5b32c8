/*
 * Holds the state every page tweener shares: the show sequence, its part tweens, canvas references
 * and the duration. A static registry keeps each constructed tweener so KillAll can tear them all
 * down at once. Show and Hide restart the sequence from the opposite end each time.
 */
namespace Ixvirex
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using DG.Tweening;

    public class PageTweenerBase
    {
        /// <summary>
        /// Both events start as empty delegates, so they can be raised without a null check.
        /// </summary>
        public Action Event_OnTweenStart = () => { };
        public Action Event_OnTweenEnd = () => { };

        protected Sequence mShowTween;
        protected Tween mFadeTween;
        protected List<Tween> mTweenList = new List<Tween>();

        protected Canvas mCanvas;
        protected CanvasGroup mCanvasGroup;

        protected float mTweenDuration = 0.4f;

        public PageTweenerBase(float _tweenTime = 0.4f)
        {
            this.mTweenDuration = _tweenTime;
        }

        protected static List<PageTweenerBase> TweenerLists = new List<PageTweenerBase>();

        public static void KillAll()
        {
            for (var i = 0; i < TweenerLists.Count; i++)
            {
                TweenerLists[i].Kill();
            }
            // The count is logged before Clear empties the registry.
            DebugHelper.LogFormat("Kill {0} page tweener", TweenerLists.Count);
            TweenerLists.Clear();
        }

        public void Kill()
        {
            for (var i = 0; i < mTweenList.Count; i++)
            {
                mTweenList[i].Kill();
            }
            mTweenList.Clear();

            if(mFadeTween != null)
            {
                mFadeTween.Kill();
            }
            // Passing true makes DOTween complete the sequence before killing it; the part tweens
            // are killed first.
            mShowTween.Kill(true);
        }

        public virtual void Show()
        {
            // Jumping to an end first means Show and Hide always replay the full animation, even
            // if the sequence was stopped midway.
            mShowTween.Goto(0f);
            mShowTween.PlayForward();
        }

        public virtual void Hide()
        {
            mShowTween.Goto(mShowTween.Duration());
            mShowTween.PlayBackwards();
        }
    }
}

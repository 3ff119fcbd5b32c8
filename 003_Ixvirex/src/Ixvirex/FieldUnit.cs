/*
 * Timed visibility state machine for a field effect, driven by Show and FixedUpdate. Each Show
 * call resets a 0.5 s timer and puts the unit in Run, or in Hide when HideTimingFunc returns true.
 * The Animator's View flag changes only when the state changes. FixedUpdate counts the timer down:
 * Run fades out and waits a further 0.5 s, while Hide ends directly. Both end in Recycle, which
 * returns to Storage and calls RecycleTimingFunc, so the effect stays up only while Show keeps
 * being called.
 */
using UnityEngine;

namespace Ixvirex
{
    public class FieldUnit : MonoBehaviour 
    {
        public delegate bool HideTiming();
        public delegate void RecycleTiming();

        protected const string SHOW_FIELD_UNIT = "View";
        protected const float SHOW_FIELD_UNIT_TIME = 0.5f;
        protected const float RECYCLE_FIELD_UNIT_TIME = 0.5f;

        private enum FieldState
        {
            Storage = 0,
            Run = 1,
            FadeOut = 2,
            Hide = 3
        }

        /// <summary>
        /// Storage is idle, and FixedUpdate does nothing until Show is called.
        /// </summary>
        private FieldState mState = FieldState.Storage;

        public RecycleTiming RecycleTimingFunc;
        public HideTiming HideTimingFunc;

        public string FieldID { get; set; }

        public float Duration { get; set; }

        void Start () 
        {
    	}

        void FixedUpdate()
        {
            switch(mState)
            {
                case FieldState.Run:
                    Duration-= Time.fixedDeltaTime;

                    // For example, a single Show runs for 0.5 s, fades out for 0.5 s more, and
                    // then recycles about 1 s after the call.
                    if(Duration<=0)
                    {
                        OnFadeOut();
                        mState = FieldState.FadeOut;
                        Duration = RECYCLE_FIELD_UNIT_TIME;
                    }
                    break;
                case FieldState.FadeOut:
                    Duration-= Time.fixedDeltaTime;

                    if(Duration<=0)
                    {
                        Recycle();
                    }
                    break;
                case FieldState.Hide:
                    Duration-= Time.fixedDeltaTime;
                    
                    if(Duration<=0)
                    {
                        Recycle();
                    }
                    break;
            }
        }
        
        protected void OnFadeIn()
        {
            Animator anm = GetComponent<Animator>();
            if(anm != null)
            {
                anm.SetBool(SHOW_FIELD_UNIT, true);
            }
        }

        protected void OnFadeOut()
        {
            Animator anm = GetComponent<Animator>();
            if(anm != null)
            {
                anm.SetBool(SHOW_FIELD_UNIT, false);
            }
        }

        public void Show()
        {
            Duration = SHOW_FIELD_UNIT_TIME;
            if(HideTimingFunc != null)
            {
                if(HideTimingFunc())
                {
                    // The fade-out fires only on entry to Hide, so repeated hidden Show calls just
                    // extend the timer.
                    if(mState != FieldState.Hide)
                    {
                        OnFadeOut();
                    }
                    mState = FieldState.Hide;
                }
                else
                {
                    if(mState != FieldState.Run)
                    {
                        OnFadeIn();
                    }
                    mState = FieldState.Run;
                }
            }
            else
            {
                if(mState != FieldState.Run)
                {
                    OnFadeIn();
                }
                mState = FieldState.Run;
            }
        }

        protected void Recycle()
        {
            mState = FieldState.Storage;
            if(RecycleTimingFunc != null)
            {
                RecycleTimingFunc();
            }
        }
    }
}

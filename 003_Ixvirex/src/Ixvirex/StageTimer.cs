/*
 * Runs a countdown timer for the stage. The private Model holds the remaining time and the maximum
 * time in FloatCode wrappers. FixedUpdate takes fixedDeltaTime off the remaining time while
 * IsTiming is true. Each change raises OnTimeChanged, which this component sends to the View text
 * and to the static Event_OnTimeChanged. Reaching zero raises OnTimeUp, which becomes
 * Event_StageTimeUp, and then pauses the model. A new model starts paused, so callers set the time
 * with Reset and then call Resume. The timer button's click is wired only once GameLogic has
 * reached GameBegin.
 */
using Ixvirex;
using System;
using UnityEngine;
using UnityEngine.UI;
namespace Ixvirex
{
    /// <summary>
    /// 遊戲內計時器
    /// </summary>
    public class StageTimer : MonoBehaviour
    {
        #region  【提供外部使用】案件內容相關
        [Serializable]
        private class View
        {
            public Text DisplayText;
            public Button TimerButton;

			/// <summary>
			/// Starting at -1 means the first SetTime call always writes the text.
			/// </summary>
			private int mLastM = -1;
			private int mLastS = -1;

            public void SetTime(float _timeInSec)
            {
				// Example: 125.7 s gives m = 2 and s = 5, shown as "02:05". The text is rebuilt
				// only when the shown minute or second changes.
				int _m = (int)(_timeInSec/60);
				int _s = (int)(_timeInSec%60);

				bool _showChanged = (_m != mLastM || _s != mLastS);

				if (_showChanged)
				{
					mLastM = _m;
					mLastS = _s;
					DisplayText.text = string.Format("{0:D2}:{1:D2}", _m, _s);
				}
            }
        }

        private class Model : IModel
        {
            /// <summary>
            /// Each event starts with an empty handler, so it can be invoked without a null check.
            /// </summary>
            public event Action<IModel> OnTimeChanged = new Action<IModel>((IModel a) => { });
            public event Action<IModel> OnTimeUp = new Action<IModel>((IModel a) => { });
            public event Action<IModel> PeriodReport = new Action<IModel>((IModel a) => { });
            public Model()
            {
                // A new model does not count until Resume is called.
                Pause();
            }

            public bool IsTiming { get; set; }

            private FloatCode mTimeData = new FloatCode(0);
            private float mTime
            {
                get { return mTimeData.Value; }
                set { mTimeData.Value = value; }
            }
            public float Time
            {
                get { return mTime; }
                set
                {
                    // Setting the current value again returns early, so no events are raised.
                    if (mTime == value)
                        return;

                    // Values are clamped at 0. Reaching 0 raises OnTimeUp and then pauses the
                    // model, so Update stops counting down.
                    mTime = Mathf.Max(0, value);
                    OnTimeChanged(this);

                    if (Time <= 0f)
                    {
                        OnTimeUp(this);
                        Pause();
                    }
                    // 時間回報
                    else if (mPeriodTime > 0 && mLastRecordTime - mTime > mPeriodTime)
                    {
                        mLastRecordTime = mTime;
                        PeriodReport(this);
                    }
                }
            }

            private float mLastRecordTime;
            private float mPeriodTime;
            public float PeriodTime
            {
                get
                {
                    return mPeriodTime;
                }
                set
                {
                    // Zero or negative values turn period reporting off.
                    if (value > 0f)
                    {
                        mPeriodTime = value;
                        mLastRecordTime = float.MaxValue;
                    }
                    else
                    {
                        mPeriodTime = 0f;
                    }
                }
            }

            private FloatCode mTimeMaxData = new FloatCode(0);
            private float mTimeMax
            {
                get { return mTimeMaxData.Value; }
                set { mTimeMaxData.Value = value; }
            }

            public void Update(float _deltaTime)
            {
                if (!IsTiming)
                    return;

                Time -= _deltaTime;
            }

            public void Resume()
            {
                IsTiming = true;
            }

            public void Pause()
            {
                IsTiming = false;
            }

            public void Reset(float _timeMax = -1)
            {
                // The default -1 keeps the previous maximum.
                if (_timeMax != -1)
                {
                    mTimeMax = _timeMax;
                }
                // This writes the backing field and skips the Time setter, so OnTimeUp and
                // PeriodReport are not raised. OnTimeChanged is raised by hand so the display
                // updates. Reset does not resume the timer.
                mTime = mTimeMax;
                OnTimeChanged(this);
            }
        }

        public interface IModel
        {
            event Action<IModel> OnTimeChanged;
            event Action<IModel> OnTimeUp;
            event Action<IModel> PeriodReport;
            void Resume();
            void Pause();
            void Reset(float _timeMax = -1);
            float Time { get; set; }
            float PeriodTime { get; set; }
        }
        #endregion

        [SerializeField]
        private View m_View;

        private Model mModel;
        public IModel IStageTimer { get { return mModel; } }
        public static event Action Event_StageTimeUp = () => { };
        public static event Action<IModel> Event_OnTimeChanged = (IModel a) => { };
        public static event Action Event_OnClick = () => { };

        /// <summary>
        /// Set in Awake and cleared in OnDestroy, so it points at the most recently awoken timer.
        /// </summary>
        public static IModel TimeModel { get; private set; }

        private void Awake()
        {
            mModel = new Model();
            mModel.OnTimeChanged += mModel_OnTimeChanged;
            mModel.OnTimeUp += mModel_OnTimeUp;
            TimeModel = mModel;

            // PickITem之後才能使用
            if (GameLogic.Instance.CurrentStep >= GameLogic.Step.GameBegin)
            {
                m_View.TimerButton.onClick.AddListener(OnTimerButtonClick);
            }
            else
            {
                // Before GameBegin, wiring the button waits for the step event.
                GameLogic.Instance.Event_OnStep += GameLogic_Event_OnStep;
            }
        }

        private void GameLogic_Event_OnStep(GameLogic _g)
        {
            if (_g.CurrentStep >= GameLogic.Step.GameBegin)
            {
                m_View.TimerButton.onClick.AddListener(OnTimerButtonClick);
                // Unsubscribing after wiring keeps later step changes from adding the listener
                // again.
                GameLogic.Instance.Event_OnStep -= GameLogic_Event_OnStep;
            }
        }

        private void mModel_OnTimeChanged(IModel _m)
        {
            m_View.SetTime(_m.Time);
            Event_OnTimeChanged(_m);
        }
        private void mModel_OnTimeUp(IModel _m)
        {
            Event_StageTimeUp();
        }

        private void OnTimerButtonClick()
        {
            Event_OnClick();
        }

        private void OnDestroy()
        {
            // GameLogic may already be gone when this component is destroyed.
            if (GameLogic.Instance != null)
            {
                GameLogic.Instance.Event_OnStep -= GameLogic_Event_OnStep;
            }

            mModel.OnTimeChanged -= mModel_OnTimeChanged;
            mModel.OnTimeUp -= mModel_OnTimeUp;

            TimeModel = null;

            m_View.TimerButton.onClick.RemoveListener(OnTimerButtonClick);
        }

        private void FixedUpdate()
        {
            // The countdown moves on the physics step, not the render frame.
            mModel.Update(Time.fixedDeltaTime);
        }
    }
}

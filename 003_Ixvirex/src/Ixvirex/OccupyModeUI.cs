/*
 * Drives the occupy-point HUD: progress bar, head-count slots, guide arrow, messages and
 * score-freeze effects. UpdateOccupyState receives the point's state, sets the dominating and
 * advancing teams, and snaps the bar to the given progress. JudgeOccupy then turns team head
 * counts into a fill speed, which Update applies every frame until the next state arrives. Awake
 * builds a reusable message fade sequence and subscribes InitData to the own-role-ready event,
 * which caches the transforms the guide arrow needs. OnDestroy unsubscribes and kills the tweens.
 * Freeze countdowns are started and ended by callers and ticked down in Update.
 */
using Ixvirex.Game;

using Ixvirex.UI;

using System;


using System.Collections.Generic;

using UnityEngine;

using UnityEngine.UI;

using DG.Tweening;

using static Ixvirex.OccupyMode;



namespace Ixvirex

{
	public class OccupyModeUI : MonoSingletonBase<OccupyModeUI>

	{

		private const float mMsgStayTime = 3f;



		[SerializeField]

		private Text m_Message;

		[SerializeField]

		private RectTransform m_GuideDir;

		[SerializeField]

		private Text m_PointDistance;

		[SerializeField]

		private Image m_ProgressBar;

		[SerializeField]

		private Image m_ProgressEffect;

		[SerializeField]

		private Image[] m_TeamAllyOccupyCount;

		[SerializeField]

		private Image[] m_TeamEnemyOccupyCount;



		[SerializeField]

		private GameObject m_TargetScoreAllyGameObject;



		[SerializeField]

		private GameObject m_TargetScoreEnemyGameObject;



		[SerializeField]

		private List<Image> m_TargetScoreAlly;



		[SerializeField]

		private List<Image> m_TargetScoreEnemy;



		[SerializeField]

		private Image m_MessageBg;



		[SerializeField]

		private List<Image> m_TargetScore;



		[SerializeField]

		private OccupyFreezeEffectUI m_Team1FreezeUI;



		[SerializeField]

		private OccupyFreezeEffectUI m_Team2FreezeUI;



		/// <summary>
		/// Holds the two message fade tweens so OnDestroy can kill them one by one.
		/// </summary>
		private List<Tween> m_TweenLists = new List<Tween>();



		/// <summary>
		/// Built once in Awake and replayed for every message, never rebuilt.
		/// </summary>
		private Sequence m_MsgShowTween;



		/// <summary>
		/// Last message shown; ShowMessage ignores a request that repeats it.
		/// </summary>
		private string mMessage = string.Empty;

		private PointState mState;

		/// <summary>
		/// Change of bar fill per second, negative while the bar drains; set only by
		/// UpdateOccupySpeed.
		/// </summary>
		private float mOccupySpeed;

		/// <summary>
		/// Team number from the state's dominator field; 0 means no team.
		/// </summary>
		private int mNowOccupyTeamNo;

        /// <summary>
        /// Team number from the state's toward field, the team the bar is moving toward; 0 means
        /// none.
        /// </summary>
        private int mReadyOccupyTeamNo;

		/// <summary>
		/// Seconds one player needs to fill the bar from 0 to 1; replaced by SetOccupySetting only
		/// when a positive value is given.
		/// </summary>
		private float mOccupyTime = 120f;

		/// <summary>
		/// Speed bonus per player beyond the first, as a fraction of the one-player speed.
		/// </summary>
		private float mOccupyAddition = 0.33f;

		/// <summary>
		/// Progress from the previous state update, used to detect the step to 1 and the start of
		/// occupying at 0.
		/// </summary>
		private float mLastProgress;

		/// <summary>
		/// Default used until InitData reads the current point's radius.
		/// </summary>
		private float mPointRadius = 5f;



		private Transform mMyRoleTrans;

		private Transform mPointTrans;

		private Transform mMainCamTrans;



        /// <summary>
        /// Team1_UI_Color marks the local player's side and Team2_UI_Color the other side, not
        /// teams 1 and 2 literally.
        /// </summary>
        private Color32 Team1_UI_Color;

        private Color32 Team2_UI_Color;

        private Color32 PeopleSlot_DefaultColor;



        /// <summary>
        /// Example: dominator 1 and toward 2 gives true; toward 0, or toward equal to the
        /// dominator, gives false.
        /// </summary>
        private bool IsSomeTeamOccupying { get { return mReadyOccupyTeamNo != mNowOccupyTeamNo && mReadyOccupyTeamNo != 0; } }



        /// <summary>
        /// Both arrays are indexed by team number minus one, so index 0 is team 1 and index 1 is
        /// team 2.
        /// </summary>
        private float[] fullFreezeTimes;
        private float[] freezeCDTimes;

        private ScoreFreezeState[] freezeStates;



        private void Awake()

		{

			mInstance = this;



			// Both tweens join the sequence at time 0; the 3 s delay makes the fade-out start
			// after the fade-in, so one message runs about 3.2 s.
			Tween tweenFadeIn = DOTween.To( MsgFadeTween , 0f , 1f , 0.2f );

			Tween tweenFadeOut = DOTween.To( MsgFadeTween , 1f , 0f , 0.2f ).SetDelay(3f);



			m_TweenLists.Add( tweenFadeIn );

			m_TweenLists.Add( tweenFadeOut );



			m_MsgShowTween = DOTween.Sequence();

			m_MsgShowTween.Join( tweenFadeIn );

			m_MsgShowTween.Join( tweenFadeOut );

			// Runs when the sequence starts or resumes, so the text is swapped in at the moment
			// the fade begins.
			m_MsgShowTween.OnPlay( MsgTween_OnStart );

			// Auto-kill is off so that ShowMessage can rewind and replay the same sequence;
			// pausing stops it from running at creation.
			m_MsgShowTween.SetAutoKill(false);

			m_MsgShowTween.Pause();



			m_PointDistance.text = string.Empty;

			m_Message.text = string.Empty;



            Team1_UI_Color      = new Color32( 0 , 160 , 255 , 255 );

            Team2_UI_Color      = new Color32( 255 , 0 , 0 , 255 );

            PeopleSlot_DefaultColor = new Color32( 80 , 80 , 80 , 255 );



            m_ProgressBar.fillAmount = 0f;

			m_ProgressBar.color = Color.white;

			m_MessageBg.color = Color.clear;



			// InitData runs once the local role's data exists; until then the guide arrow stays
			// idle because its transforms are null.
			RoleController.Event_MyRoleDataReady += InitData;



			fullFreezeTimes = new float[2];
			freezeCDTimes = new float[2];
			// Two slots, one per team.
			freezeStates = new ScoreFreezeState[2];
		}



		private void Start()

        {

			//initial target point = 500

	        SetOccupyTargetScore(500);



            // The stage info coordinator is optional; without it the stage HUD keeps its default
            // layout.
            if (MonoSingletonBase<UIManager>.IsExists && null!= MonoSingletonBase<UIManager>.Instance.StageInfoUICOORD)

            {

                MonoSingletonBase<UIManager>.Instance.StageInfoUICOORD.OccupyStyle();

            }

        }



        private void OnDestroy()

		{

			RoleController.Event_MyRoleDataReady -= InitData;



			for( int i = 0 ; i < m_TweenLists.Count ; i++ )

			{

				m_TweenLists[i].Kill(false);

				m_TweenLists[i] = null;

			}

			m_TweenLists.Clear();



			m_MsgShowTween.Kill(false);

			m_MsgShowTween = null;



            mInstance = null;

		}



		/// <summary>
		/// The bar is extrapolated first, then the arrow is aimed, then the freeze countdowns tick.
		/// </summary>
		private void Update()

		{

			UpdateProgress();

			UpdateGuideDirAndDistance();

			UpdateFreezeUI();

		}



		private void InitData()

		{

			// The local player is looked up in the character table by its own player ID.
			mMyRoleTrans = CharacterStatus.Instance.Table[CharacterStatus.Instance.MinePlayerID].Owner.transform;

			// Without a manager or a current point, mPointTrans stays null and
			// UpdateGuideDirAndDistance returns early each frame.
			if( OccupyPointManager.IsExists )

			{

				OccupyPoint nowPoint = OccupyPointManager.Instance.GetNowPoint();

				if( nowPoint != null )

				{

					mPointTrans = nowPoint.transform;

					mPointRadius = nowPoint.Radius;

				}

			}



			mMainCamTrans = CameraControlManager.Instance.MainCamTrans;

		}



		/// <summary>
		/// Null data, or a zero or negative field, leaves the previous value in place.
		/// </summary>
		public void SetOccupySetting( OccupyPointData.ExtraData _data )

		{

			if( _data == null )

			{

				return;

			}



			if( _data.timeLength > 0f )

			{

				mOccupyTime = _data.timeLength;

			}

			if( _data.speedupFactor > 0f )

			{

				mOccupyAddition = _data.speedupFactor;

			}

			LoggerBase<Willy>.LogFormat( "設定佔領點時間{0} , 人數加成{1}" , mOccupyTime , mOccupyAddition );

		}

		public void SetOccupyTargetScore( int _point )

		{

			MonoSingletonBase<UIManager>.Instance.SetSpriteInt(_point, m_TargetScore, true);

		}



		public void UpdateOccupyState( OccupyStateData _stateData )

		{

			// Players are indexed by team number, so the list must have entries at 1 and 2.
			int team1RoleNum = _stateData.players[1].Count;

			int team2RoleNum = _stateData.players[2].Count;



			mNowOccupyTeamNo	= _stateData.dominator;

			float progress = Mathf.Clamp01( _stateData.progress );

            mReadyOccupyTeamNo  = _stateData.toward;



			// The received progress overwrites the locally extrapolated fill, so drift from
			// UpdateProgress is corrected on each state.
			m_ProgressBar.fillAmount = progress;

			// Fires only on the update where progress first reaches 1, not on later updates that
			// stay at 1.
			if( mLastProgress != progress && progress == 1f )

			{

				OnOccupyComplete();

			}



			// Stored before CheckTeamStartOccupy, so its progress-0 test sees this update's value.
			mLastProgress = progress;



            CheckTeamStartOccupy();



			JudgeOccupy( team1RoleNum , team2RoleNum );

		}



        #region 佔領定點狀態

        /// <summary>
        /// Stops the bar and colors the full-bar effect by whether the finishing team is the local
        /// player's. The effect then grows from half to full scale in 0.3 s.
        /// </summary>
        private void OnOccupyComplete()

		{

			mState = PointState.Complete;



            UpdateOccupySpeed( 0 );



			if( CharacterStatus.MyTeam == mReadyOccupyTeamNo )

            {

				m_ProgressEffect.color = Team1_UI_Color;

                ShowMessage( Localization.Get("佔領模式/提示6" , "我方隊伍佔領完成!") );

            }

            else

            {

                m_ProgressEffect.color = Team2_UI_Color;

            	ShowMessage( Localization.Get("佔領模式/提示7" , "敵方隊伍佔領完成!") );

            }



			DOTween.To( ProcessFullEffect , 0.5f , 1f , 0.3f ).PlayForward();

		}



        /// <summary>
        /// The point is activated for the team still contesting it, otherwise for the dominator.
        /// The start message is shown when a team is advancing from empty progress. ShowMessage's
        /// repeat check keeps it from restarting on every update.
        /// </summary>
        private void CheckTeamStartOccupy()

		{

			if( OccupyPointManager.IsExists )

			{

				if( IsSomeTeamOccupying )

				{

					OccupyPointManager.Instance.ActivePoint( mReadyOccupyTeamNo );

				}

				else

				{

					OccupyPointManager.Instance.ActivePoint( mNowOccupyTeamNo );

				}

			}





            if ( mReadyOccupyTeamNo != 0 && mLastProgress == 0f )

			{

                if (mReadyOccupyTeamNo == CharacterStatus.MyTeam)

                {

                    ShowMessage(Localization.Get("佔領模式/提示3", "我方隊伍開始進行佔領動作!"));

                }

                else

                {

                    ShowMessage(Localization.Get("佔領模式/提示4", "敵方隊伍開始進行佔領動作!"));

                }

			}

		}



		/// <summary>
		/// Only one team on the point moves the bar for that team. Both teams present freeze the
		/// bar and show the contest message. Nobody present holds a full bar; otherwise the bar
		/// drains at -1 / mOccupyTime per second, for example empty in 120 s from full.
		/// </summary>
		private void JudgeOccupy( int _team1Num , int _team2Num )

		{

			if( _team1Num > 0 && _team2Num == 0 )

			{

				UpdateTeamOccupyState( 1 , _team1Num );

			}

			else if( _team2Num > 0 && _team1Num == 0 )

			{

				UpdateTeamOccupyState( 2 , _team2Num );

			}

			else if( _team1Num > 0 && _team2Num > 0 )

			{

				SetOccupyCount(1, _team1Num);

				SetOccupyCount(2, _team2Num);



				mState = PointState.Fighting;

				ShowMessage( Localization.Get("佔領模式/提示5" , "藍礦爭奪中!") );



                UpdateOccupySpeed( 0 );

			}

            else

			{

                SetOccupyCount(1, _team1Num);

                SetOccupyCount(2, _team2Num);

				if ( mLastProgress == 1f )

				{

                    UpdateOccupySpeed( 0 );

				}

				else

				{

					mState = PointState.Lost;

	                UpdateOccupySpeed( -1 );

                }

			}

		}

        #endregion



        #region 佔領/爭奪定點過場顯示設定

        /// <summary>
        /// With no advancing team the bar keeps whatever color it had.
        /// </summary>
        private void SetProgressBG()

		{

            if (mReadyOccupyTeamNo == 0)

            {

                return;

            }



			if( CharacterStatus.MyTeam == mReadyOccupyTeamNo )

			{

				m_ProgressBar.color = Team1_UI_Color;

			}

			else

			{

				m_ProgressBar.color = Team2_UI_Color;

			}

		}

        #endregion



		/// <summary>
		/// Team 0 is ignored. Only this team's slot row is lit after both rows are reset. The bar
		/// fills when this team is the advancing one and drains when another team is advancing.
		/// With toward 0 the current speed is left unchanged.
		/// </summary>
		private void UpdateTeamOccupyState( int _teamNo, int _occupyCount )

		{

			if( _teamNo == 0 )

			{

				return;

			}



            if (IsSomeTeamOccupying) mState = PointState.Occupying;



			SetProgressBG();



            ResetAllOccupyCount();

			SetOccupyCount( _teamNo , _occupyCount );



            if ( mReadyOccupyTeamNo == _teamNo )

            {

                UpdateOccupySpeed( _occupyCount );

            }

            else if (mReadyOccupyTeamNo != 0)

            {

                UpdateOccupySpeed( -1 );

            }

		}



		#region 定點資訊訊息顯示/佔領進度UI

		/// <summary>
		/// Drives scale and alpha together, from 0 (hidden, zero size) to 1 (full size, opaque
		/// white).
		/// </summary>
		private void MsgFadeTween( float _value )

		{

			m_MessageBg.rectTransform.localScale = new Vector3(_value,_value,1f);

			m_Message.color = m_MessageBg.color = new Color( 1f , 1f , 1f , _value );

		}



		private void MsgTween_OnStart()

		{

			m_Message.text = mMessage;

			// Starts transparent so the new text does not flash before the fade-in reaches it.
			m_Message.color = new Color( 1f , 1f , 1f , 0f );

		}



        private void ProcessFullEffect(float _value)

        {

            if( null != m_ProgressEffect )

            {

                m_ProgressEffect.rectTransform.localScale = new Vector3(_value, _value, 1f);

            }

        }



        #endregion



        #region 爭奪佔領目標分數顯示

        /// <summary>
        /// Index 0 targets the ally score and 1 the enemy score; the shown value is _number times
        /// 100, so 5 shows 500. The root is reset to unit scale and activated, then it grows to 3x
        /// while its digits fade from opaque to clear over 0.5 s. The sequence is auto-killed when
        /// done.
        /// </summary>
        public void ScoreEffect(int _index, int _number)

        {

        	Transform trans = null;

        	Tween tweenTextEffect = null;

        	Sequence sequence = DOTween.Sequence();



        	switch (_index)

        	{

        		case 0:

        			trans = m_TargetScoreAllyGameObject.transform;

        			MonoSingletonBase<UIManager>.Instance.SetSpriteInt(_number * 100, m_TargetScoreAlly, true);

        			tweenTextEffect = DOTween.To(ScoreAllyFadeOut, 1f, 0f, 0.5f);

        			break;



        		case 1:

        			trans = m_TargetScoreEnemyGameObject.transform;

        			MonoSingletonBase<UIManager>.Instance.SetSpriteInt(_number * 100, m_TargetScoreEnemy, true);

        			tweenTextEffect = DOTween.To(ScoreEnemyFadeOut, 1f, 0f, 0.5f);

        			break;

        	}



        	if (!trans.gameObject.activeSelf)

        	{

        		trans.gameObject.SetActive(true);

        	}

        	trans.transform.localScale = Vector3.one;



        	sequence.Join(trans.DOScale(new Vector3(3f, 3f, 1f), 0.5f))

        		.Join(tweenTextEffect)

        		.SetAutoKill(true)

        		.PlayForward();

        }



        /// <summary>
        /// Only alpha changes; the tint stays fixed at full red and green with blue at 100/255.
        /// </summary>
        private void ScoreAllyFadeOut(float _alpha)

		{
			for (int i = 0; i < m_TargetScoreAlly.Count; ++i)

			{
				m_TargetScoreAlly[i].color = new Color(1f , 1f , 100f / 255f, _alpha);
			}

        }



		private void ScoreEnemyFadeOut(float _alpha)

		{
			for (int i = 0; i < m_TargetScoreEnemy.Count; ++i)

			{
				m_TargetScoreEnemy[i].color = new Color(1f , 1f , 100f / 255f, _alpha);
			}

		}

		#endregion



		/// <summary>
		/// Fills or drains the bar between state updates. Example: speed 1/120 and a 0.016 s frame
		/// add about 0.00013. The fill is clamped to 0..1, and nothing moves while the state is
		/// None.
		/// </summary>
		private void UpdateProgress()

		{

			if( mState == PointState.None )

			{

				return;

			}



			m_ProgressBar.fillAmount += Time.deltaTime * mOccupySpeed;

			m_ProgressBar.fillAmount = Mathf.Clamp01( m_ProgressBar.fillAmount );

		}



		public void ShowMessage( string _msg )

		{

			// Repeating the current text does not restart its fade.
			if( string.Equals( mMessage , _msg ) )

			{

				return;

			}



			mMessage = _msg;

			// Rewinds to the start without firing callbacks; Play then triggers OnPlay, which
			// writes mMessage into the label.
			m_MsgShowTween.Goto(0f , false);

			m_MsgShowTween.Play();

		}



		/// <summary>
		/// Clears the point state and dominator and shows a fixed reset message.
		/// </summary>
		private void ResetOccupyState()

		{

			mState				= PointState.None;

			mNowOccupyTeamNo	= 0;



			ShowMessage( "重置佔領點狀態" );

		}



		/// <summary>
		/// Team 1 goes into the ally row and any other positive team into the enemy row. Each row
		/// is colored by whether it is the local player's team, so the local side is always shown
		/// in the first color.
		/// </summary>
		private void SetOccupyCount( int _teamNo , int _count )

		{

			if( _teamNo <= 0 )

			{

				return;

			}



			if( _teamNo == 1 )

			{

                ChangeSlotColor(m_TeamAllyOccupyCount, _count, CharacterStatus.MyTeam == 1 ? Team1_UI_Color : Team2_UI_Color);

			}

			else

			{

                ChangeSlotColor(m_TeamEnemyOccupyCount, _count, CharacterStatus.MyTeam == 1 ? Team2_UI_Color : Team1_UI_Color);

			}

		}



        /// <summary>
        /// Lights the first _total slots and greys the rest. Example: 4 slots and _total 2 light
        /// slots 0 and 1. A _total of 0 greys all slots, and one larger than the array lights all
        /// of them.
        /// </summary>
        private void ChangeSlotColor(Image[] _target, int _total, Color32 _color)

        {

            for ( int i = 0 ; i < _target.Length ; i++ )

			{

				if( i < _total )

				{

                    _target[i].color = _color;

				}

				else

				{

                    _target[i].color = PeopleSlot_DefaultColor;

				}

			}

        }



		/// <summary>
		/// Every slot ends grey whatever the count, because both colors passed are the default one.
		/// </summary>
		private void ResetAllOccupyCount()

		{

            ChangeSlotColor(m_TeamAllyOccupyCount, 4, PeopleSlot_DefaultColor);

            ChangeSlotColor(m_TeamEnemyOccupyCount, 4 , PeopleSlot_DefaultColor);

        }



		/// <summary>
		/// -1 drains the full bar in mOccupyTime seconds and 0 holds it. A count n fills at (1 +
		/// addition * (n - 1)) / mOccupyTime. Example: 120 s, 0.33 and 3 players give 1.66 / 120,
		/// about 0.0138 per second, full in about 72 s.
		/// </summary>
		private void UpdateOccupySpeed( int _count )

		{

			switch( _count )

			{

				case -1:

					mOccupySpeed = -1f / mOccupyTime;

					break;



				case 0:

					mOccupySpeed = 0f;

					break;



				default:

					mOccupySpeed = 1f / mOccupyTime * ( 1 + mOccupyAddition * ( _count - 1 ) );

					break;

			}

		}



		private void UpdateGuideDirAndDistance()

		{

			// All three transforms come from InitData; until it has run with a point present, the
			// arrow and distance are not updated.
			if( mMyRoleTrans == null || mPointTrans == null || mMainCamTrans == null )

			{

				return;

			}



			float distance = Vector3.Distance( mMyRoleTrans.position , mPointTrans.position );



			// Distance is measured from the local role, while the arrow angle below is measured
			// from the camera.
			m_PointDistance.text = Mathf.RoundToInt( distance ).ToString();



			//到達佔領點隱藏資訊文字及指標

			if( distance <= mPointRadius )

			{

				// Inside the point radius both the arrow and the number are hidden; the activeSelf
				// checks avoid calling SetActive on every frame.
				if( m_GuideDir.gameObject.activeSelf )

				{

					m_GuideDir.gameObject.SetActive( false );

				}



				if( m_PointDistance.gameObject.activeSelf )

				{

					m_PointDistance.gameObject.SetActive( false );

				}



				return;

			}

			else

			{

				if( !m_GuideDir.gameObject.activeSelf )

				{

					m_GuideDir.gameObject.SetActive( true );

				}



				if( !m_PointDistance.gameObject.activeSelf )

				{

					m_PointDistance.gameObject.SetActive( true );

				}

			}



			Vector3 camForward = mMainCamTrans.forward.normalized;

			Vector3 dir = ( mPointTrans.position - mMainCamTrans.position ).normalized;



			//只看Vector3 forward 與 points方向向量的夾角

			float angle = Vector3.Angle( camForward , dir );



			//判斷兩向量Cross後的y方向，可得出指向左或右之方向   /    注意Vector3.Cross順序性

			float direction = Mathf.Sign( Vector3.Cross( camForward , dir ).y );



			//指標角度方向

			float resultAngle = angle * direction;



			// Vector3.Angle gives 0..180 degrees, and the sign of the cross product's y makes it
			// positive when the point lies to the camera's right. Negating it turns the arrow
			// clockwise on screen for a point on the right.
			m_GuideDir.rotation = Quaternion.Euler( new Vector3( 0f , 0f , - resultAngle ) );

		}



        /// <summary>
        /// Team IDs of 0 or less are ignored, and the length checks skip the array writes for IDs
        /// above 2. The countdown is zeroed, so UpdateFreezeUI does not tick for this team until
        /// EndOccupyFreezeUI supplies a time. The message depends on whether the frozen team is the
        /// local player's.
        /// </summary>
        public void StartOccupyFreezeUI(int _teamID)
        {
			if (_teamID <= 0)
			{
				return;
			}

			if (freezeStates != null && freezeStates.Length >= _teamID)
			{
				freezeStates[_teamID - 1] = ScoreFreezeState.Full;
			}

			PlayFreezeAnimation(_teamID, ScoreFreezeState.Full);

			if (freezeCDTimes != null && freezeCDTimes.Length >= _teamID)
			{
				freezeCDTimes[_teamID - 1] = 0.0f;
			}

			if( CharacterStatus.MyTeam == _teamID )
			{
				ShowMessage( Localization.Get("佔領模式/提示9" , "藍礦運送進入最後階段，小心防守！") );
			}
			else
			{
				ShowMessage( Localization.Get("佔領模式/提示8" , "敵方將奪走藍礦資源，趕緊佔地！") );
			}

		}



		/// <summary>
		/// The given time becomes both the full length and the remaining time, so the 2/3 and 1/3
		/// thresholds are measured from it. A time of 0 resets the team's freeze effect at once.
		/// </summary>
		public void EndOccupyFreezeUI(int _teamID, float _time)
		{
			UnityEngine.Debug.LogWarning(_teamID + " / " + _time);

			if (fullFreezeTimes != null && freezeCDTimes != null && fullFreezeTimes.Length >= _teamID && freezeCDTimes.Length >= _teamID)
			{
				freezeCDTimes[_teamID - 1] = _time;
				fullFreezeTimes[_teamID - 1] = _time;
			}

			//歸0代表這個隊伍停止計分了, 先假設做中斷停止
			if (_time == 0.0f)
			{
				PlayFreezeAnimation(_teamID, ScoreFreezeState.Reset);
			}


		}



		/// <summary>
		/// Counts down each team and steps the effect Full, then TwoThirds, then OneThird, then
		/// None. Example: a 9 s freeze changes below 6 s, below 3 s and at 0. The state checks
		/// allow each step only after the previous one, and at most one step per team per frame.
		/// </summary>
		private void UpdateFreezeUI()
		{
			if( fullFreezeTimes != null && freezeStates != null )
			{

				for (int i = 0; i < fullFreezeTimes.Length; i++)
				{
					if (freezeCDTimes[i] > 0f)
					{
						freezeCDTimes[i] -= Time.deltaTime;



						if (freezeCDTimes[i] < ((fullFreezeTimes[i] * 2f) / 3f) && freezeStates[i] == ScoreFreezeState.Full)
						{
							PlayFreezeAnimation(i + 1 , ScoreFreezeState.TwoThirds);
							freezeStates[i] = ScoreFreezeState.TwoThirds;
						}
						else if (freezeCDTimes[i] < (fullFreezeTimes[i] ) / 3f && freezeStates[i] == ScoreFreezeState.TwoThirds)
						{
							PlayFreezeAnimation(i + 1 , ScoreFreezeState.OneThird);
							freezeStates[i] = ScoreFreezeState.OneThird;
						}
						else if (freezeCDTimes[i] <= 0f && freezeStates[i] == ScoreFreezeState.OneThird)
						{
							PlayFreezeAnimation(i + 1 , ScoreFreezeState.None);
							freezeStates[i] = ScoreFreezeState.None;

						}

					}
				}

			}


		}

		/// <summary>
		/// Only teams 1 and 2 map to an effect; any other ID plays nothing.
		/// </summary>
		private void PlayFreezeAnimation( int _teamID , ScoreFreezeState _scoreFreezeState )

		{
			UnityEngine.Debug.Log("Goto : " + _scoreFreezeState.ToString());

			OccupyFreezeEffectUI teamFreezeUI = null;

			if (_teamID == 1)

			{

				teamFreezeUI = m_Team1FreezeUI;

			}

			else if (_teamID == 2)

			{

				teamFreezeUI = m_Team2FreezeUI;

			}



			if( null != teamFreezeUI )

			{

				switch (_scoreFreezeState)

				{

					case ScoreFreezeState.Reset:
						teamFreezeUI.Reset();
						break;


					case ScoreFreezeState.Full:

						teamFreezeUI.PlayAnimationFullFreeze();

						break;



					case ScoreFreezeState.TwoThirds:

						teamFreezeUI.PlayAnimationTwoThirdsFreeze();

						break;



					case ScoreFreezeState.OneThird:

						teamFreezeUI.PlayAnimationOneThirdFreeze();

						break;



					case ScoreFreezeState.None:

						teamFreezeUI.PlayAnimationEndFreeze();

						break;

				}

			}

		}



    }

}

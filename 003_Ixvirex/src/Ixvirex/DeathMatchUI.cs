/*
 * Drives the death-match HUD: alive-count icon rows for both sides, the two base HP widgets, a
 * timed message banner, a round-change tip animation and a slide-in list of teammates to spectate.
 * Awake registers the singleton and builds every animation once as a paused, reusable DOTween
 * tween or sequence. Start reads the local team and lays out both sides so the local one is on the
 * left. Public methods replay those animations or read CharacterStatus's team tables according to
 * mMyTeam. OnDestroy kills the tweens and clears the singleton.
 */
using System;
using System.Collections.Generic;
using Ixvirex.UI.Game;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Ixvirex
{
    public class DeathMatchUI : MonoSingletonBase<DeathMatchUI>
    {

        #region Serialize

        /// <summary>
        /// Alive-count icon row for one side, serialized so its root, layout and icons are assigned
        /// in the inspector.
        /// </summary>
        [Serializable]
        class PlayerCountUI
        {
            public RectTransform CountRoot;
            public GridLayoutGroup CountLayout;
            public Image[] CountImages;

            /// <summary>
            /// Team 1 puts the row at (-200, -120) and fills the grid from the upper right. Any
            /// other team mirrors this at x = 200, fills from the upper left and turns each icon
            /// -180 degrees around Y to flip it.
            /// </summary>
            public void SetPosByTeam( int _team ) // Set left is team01 / right is team02.
            {
                CountRoot.anchoredPosition = ((_team == 1) ? new Vector2(-200, -120) : new Vector2(200, -120));
                CountLayout.startCorner    = ((_team == 1) ? GridLayoutGroup.Corner.UpperRight : GridLayoutGroup.Corner.UpperLeft);
                CountLayout.childAlignment = ((_team == 1) ? TextAnchor.UpperRight : TextAnchor.UpperLeft);

                Vector3 _rotation = _team == 1 ? Vector3.zero : new Vector3(0, -180, 0); 
                for( int i=0; i<CountImages.Length; ++i )
                {
                    CountImages[i].rectTransform.localRotation = Quaternion.Euler(_rotation);
                }
            }
        }

        #endregion
        //---------------------------------------

        #region Serialize 

        [SerializeField]
        GameObject m_ObserverListRoot;
        [SerializeField]
        GameObject m_ObserverUnit;
       

        
        [SerializeField]
        Text  m_Message;
        [SerializeField]
        Image m_MessageBg;

        [SerializeField]
        GameObject m_ChangeRoundRoot;
        [SerializeField]
        Image      m_LeftImage;
        [SerializeField]
        Image      m_RightImage;
        [SerializeField]
        Text       m_ChangeText;

        [SerializeField]
        PlayerCountUI m_AlleyCount;
        [SerializeField]
        PlayerCountUI m_EnemyCount;

        [SerializeField]
        BasePointUI m_Team1BasePoint;
        [SerializeField]
        BasePointUI m_Team2BasePoint;
        

        #endregion
        //---------------------------------

        #region const parameter

        private const float mMsgStayTime = 3f;
        #endregion

        /// <summary>
        /// Message banner: a 0.2 s fade-and-scale in, then after mMsgStayTime a 0.2 s fade out, 3.2
        /// s in all.
        /// </summary>
        private Sequence mMsgShowTween;
        private Sequence mTipTween;
        /// <summary>
        /// Slides the observer list's root to x = 0 when played forward, and back again when played
        /// backwards.
        /// </summary>
        private Tween mObserverTween;
        private RectTransform m_ObserverRootTrans;

        /// <summary>
        /// Text for the next banner. MsgTween_OnStart copies it into m_Message when the banner
        /// starts playing.
        /// </summary>
        private string mMessage = string.Empty;

        private List<ObserverTarget> mObserverTargetBtn = new List<ObserverTarget>();

        /// <summary>
        /// Alive-count colours: one for the local side, one for the other side, and grey for dead
        /// or empty slots.
        /// </summary>
        private Color mAlleyCountColor   = new Color32(0, 160, 255, 255); 
        private Color mEnemyCountColor   = new Color32(255, 0, 0, 255);
        private Color mCountDefaultColor = new Color32(80, 80, 80, 255);

        private List<Tween> mTweenLists = new List<Tween>();
        /// <summary>
        /// Local team number. It stays 1 until Start reads the room, and it decides which
        /// CharacterStatus table counts as allied.
        /// </summary>
        private int mMyTeam = 1;

        #region Private unity function

        private void Awake()
        {
            MonoSingletonBase<DeathMatchUI>.mInstance = this;
            m_Message.text = string.Empty;

            // Taken before SetupTween, which builds the observer slide from this transform.
            m_ObserverRootTrans = m_ObserverListRoot.GetComponent<RectTransform>();
            mObserverTargetBtn.Clear();

            SetupTween();
        }

        private void Start()
        {
            // Both count rows and both base widgets are laid out from the local team, so the local
            // side is always on the left. With mMyTeam 2, the allied row gets team 1's left
            // placement and the team 1 base widget moves right.
            mMyTeam = ClientData.Instance.GameRoom.GetMineTeam();
            if( mMyTeam == 1 )
            {
                // position.
                m_AlleyCount.SetPosByTeam(1);
                m_EnemyCount.SetPosByTeam(2);

                m_Team1BasePoint.SetTeamPos(1);
                m_Team2BasePoint.SetTeamPos(2);
            }
            else
            {
                m_AlleyCount.SetPosByTeam(2);
                m_EnemyCount.SetPosByTeam(1);

                m_Team1BasePoint.SetTeamPos(2);
                m_Team2BasePoint.SetTeamPos(1);
            }
        }

        private void OnDestroy()
        {
            // Kills the paused, non-auto-killed tweens so they do not outlive this UI, then drops
            // the singleton reference.
            for( int i=0; i<mTweenLists.Count; ++i )
            {
                mTweenLists[i].Kill(false);
                mTweenLists[i] = null;
            }
            mTweenLists.Clear();
            MonoSingletonBase<DeathMatchUI>.mInstance = null;
        }

        private void SetupTween()
        {
            Tween Show = DOTween.To(MsgFadeTween, 0f, 1f, 0.2f);
            // Both are joined at the sequence start, but the delay makes Hide begin at 3 s, after
            // Show ends at 0.2 s.
            Tween Hide = DOTween.To(MsgFadeTween, 1f, 0f, 0.2f).SetDelay( mMsgStayTime );

            mTweenLists.Add( Show );
            mTweenLists.Add( Hide );

            mMsgShowTween = DOTween.Sequence();
            mMsgShowTween.Join(Show);
            mMsgShowTween.Join(Hide);
            // On each play, this sets the text and clears its alpha.
            mMsgShowTween.OnPlay(MsgTween_OnStart);
            mMsgShowTween.SetAutoKill( false );
            mMsgShowTween.Pause();

            mTweenLists.Add(mMsgShowTween);

            // observer tween.
            this.mObserverTween = m_ObserverRootTrans.DOAnchorPosX(0f, 0.5f, false);
            this.mObserverTween.isBackwards = false;
            this.mObserverTween.SetAutoKill(false);
            this.mObserverTween.Pause();

            mTweenLists.Add( this.mObserverTween );

            Tween  show = DOTween.To(this.BackgroundShowTween_Execute, 280f, 0f, 0.2f);
            Tween textShow = DOTween.To(this.TextShowTween_Execute, 0f, 1f, 0.3f).SetEase(Ease.OutBack);
            Tween  textHide = DOTween.To(this.TextHideTween_Execute, 0f, 1f, 0.3f).SetDelay(mMsgStayTime);

            mTweenLists.Add(show);
            mTweenLists.Add(textShow);
            mTweenLists.Add(textHide);

            // Round-change tip: Join places textShow and textHide at time 0 alongside the appended
            // background slide. The halves close over 0.2 s, the text pops in over 0.3 s, and
            // after the 3 s delay it fades over 0.3 s. At 3.3 s the completion callback switches
            // the root off.
            this.mTipTween  = DOTween.Sequence();
            this.mTipTween.Append(show);
            this.mTipTween.Join(textShow);
            this.mTipTween.Join(textHide);
            // ShowTween_Started resets colours, scale and position because the previous run ended
            // faded.
            this.mTipTween.OnPlay(this.ShowTween_Started);
            this.mTipTween.OnComplete(delegate
            {
                m_ChangeRoundRoot.SetActive(false);
            });
            this.mTipTween.SetAutoKill(false);
            this.mTipTween.Pause();

            mTweenLists.Add(mTipTween);
        }

        private void MsgFadeTween( float _value)
        {
            // A value from 0 to 1 drives both the background's scale and the alpha of text and
            // background, so the banner grows as it fades in and shrinks as it fades out.
            m_MessageBg.rectTransform.localScale = new Vector3(_value, _value, 1);
            Color c = new Color( 1, 1, 1, _value );
            m_Message.color = c;
            m_MessageBg.color = c;
        }

        private void MsgTween_OnStart()
        {
            m_Message.text = mMessage;
            m_Message.color = new Color(1, 1, 1, 0);
        }

        private void ShowTween_Started()
        {
            m_LeftImage.enabled = true;
            m_LeftImage.color = Color.white;
            m_RightImage.enabled = true;
            m_RightImage.color = Color.white;
            m_ChangeText.enabled = true;
            m_ChangeText.color = Color.white;
            m_ChangeText.rectTransform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
            m_ChangeText.rectTransform.anchoredPosition = Vector2.zero;
        }

        private void BackgroundShowTween_Execute( float value)
        {
            // The images move in mirror: value 280 puts them at x = -280 and x = 280, and value 0
            // brings both to the centre.
            m_LeftImage.rectTransform.anchoredPosition = new Vector2(-value, 0f);
            m_RightImage.rectTransform.anchoredPosition = new Vector2(value, 0f);
        }

        private void TextShowTween_Execute( float value)
        {
            // Scale goes from 1.5 at value 0 down to 1.0 at value 1. OutBack briefly pushes value
            // above 1, so the text dips under 1.0 before settling.
            float num = 1.5f - 0.5f * value;
            Color color = m_ChangeText.color;
            color.a = value;
            m_ChangeText.rectTransform.localScale = new Vector3(num, num, num);
            m_ChangeText.color = color;
        }

        private void TextHideTween_Execute( float value)
        {
            // Alpha runs from 0.5 at value 0 down to 0 at value 1. The same colour, including the
            // text's RGB, is applied to both background images.
            float num = 1f - value;
            Color color = m_ChangeText.color;
            color.a = num * 0.5f;
            m_ChangeText.color = color;
            m_LeftImage.color = color;
            m_RightImage.color = color;
        }

        #endregion


        #region Observer 

        public void InitObserveList( int _rid )
        {
            // Only teammates other than the local player get a button. Calling this twice for the
            // same id adds two buttons.
            if( CharacterStatus.IsMe(_rid) )
                return;

            if( !CharacterStatus.Instance.IsTeammate(_rid) )
                return;

            GameObject target  = Tools._GameObject.InstantiateTo(m_ObserverUnit, m_ObserverListRoot);
            ObserverTarget btn = target.GetComponent<ObserverTarget>();

            SetObserveData( btn, _rid );
            mObserverTargetBtn.Add(btn);
        }

        private void SetObserveData( ObserverTarget _target, int _rid )
        {
            ObserverTarget.ObserverData data = new ObserverTarget.ObserverData();
            string modelName   = CharacterStatus.Instance.GetPlayerModelName(_rid);
            string modelSkin   = CharacterStatus.Instance.GetPlayerModelSkin(_rid);
            string IconPath    = AssetManUtility.GetRoleHeadIconSmallPath( modelName , modelSkin );

            data.IconPath = IconPath;
            data.Name = ClientData.Instance.GameRoom.GetPlayerName(_rid);
            data.RID = _rid;

            _target.SetData( data );
        }

        public void ShowObserverUI()
        {
            // Each button re-reads its alive state before the list slides in, so dead teammates
            // show as disabled.
            for (int i = 0; i < mObserverTargetBtn.Count; i++)
            {
                mObserverTargetBtn[i].UpdateActiveState();
            }

            mObserverTween.PlayForward();

            // The gameplay HUD is hidden only when a UIManager exists. ShowAllUserUI brings back
            // the skill UI, buttons, emote UI and skill hints.
            if( UIManager.IsExists )
            {
                UIManager.Instance.SkillUI.HideAll();
                UIManager.Instance.HideButton(UIManager.ButtonType.All );
                UIManager.Instance.EmoUI.SetActive(false);
                UIManager.Instance.UI_3DObjects.Hide();
                UIManager.Instance.SkillHintUI.gameObject.SetActive(false);
            }
        }

        public void HideObserverUI()
        {
            for( int i=0; i<mObserverTargetBtn.Count; ++i )
            {
                // ObserverTarget.SetActive only clears the button's interactable flag, so the
                // buttons stay visible while the list slides out.
                mObserverTargetBtn[i].SetActive(false);
            }
            mObserverTween.PlayBackwards();
        }

        public void ShowAllUserUI()
        {
            if( UIManager.IsExists )
            {
                UIManager.Instance.SkillUI.ShowAll();
                UIManager.Instance.ShowButton(UIManager.ButtonType.All );
                UIManager.Instance.EmoUI.SetActive(true);
                UIManager.Instance.SkillHintUI.gameObject.SetActive(true);
            }
        }
        #endregion

        //----------------------

        #region Public function

        public void UpdateAllUI()
        {
            List<CharacterStatus.PlayerStatus> AlleyList = null;
            List<CharacterStatus.PlayerStatus> EnemyList = null;

            if( mMyTeam == 1 )
            {
                AlleyList = CharacterStatus.Instance.Team1Tables;
                EnemyList = CharacterStatus.Instance.Team2Tables;
            }
            else
            {
                AlleyList = CharacterStatus.Instance.Team2Tables;
                EnemyList = CharacterStatus.Instance.Team1Tables;
            }

            // Icons beyond the team size are hidden and never re-shown here: with 3 players and 5
            // icons, icons 3 and 4 are deactivated.
            int c = AlleyList.Count;
            for (int i = 0; i < m_AlleyCount.CountImages.Length; i++)
            {
                if (i >= c)
                {
                    m_AlleyCount.CountImages[i].gameObject.SetActive(false);
                }
            }
            int c2 = EnemyList.Count;
            for (int j = 0; j < m_EnemyCount.CountImages.Length; j++)
            {
                if (j >= c2)
                {
                    m_EnemyCount.CountImages[j].gameObject.SetActive(false);
                }
            }
            for (int k = 0; k < mObserverTargetBtn.Count; k++)
            {
                mObserverTargetBtn[k].UpdateActiveState();
            }
        }

        public void RefreshCountStatus()
        {
            List<CharacterStatus.PlayerStatus> AlleyList = null;
            List<CharacterStatus.PlayerStatus> EnemyList = null;

            if( mMyTeam == 1 )
            {
                AlleyList = CharacterStatus.Instance.Team1Tables;
                EnemyList = CharacterStatus.Instance.Team2Tables;
            }
            else
            {
                AlleyList = CharacterStatus.Instance.Team2Tables;
                EnemyList = CharacterStatus.Instance.Team1Tables;
            }

            // Counts the living players, then colours that many icons from the start of the row
            // and greys the rest. With 2 alive and 5 icons, icons 0 and 1 are coloured and icons 2
            // to 4 are grey.
            int num = 0;
            for (int i = 0; i < AlleyList.Count; i++)
            {
                if (AlleyList[i].IsAlive)
                {
                    num++;
                }
            }
            for (int j = 0; j < m_AlleyCount.CountImages.Length; j++)
            {
                if (j < num)
                {
                    m_AlleyCount.CountImages[j].color = this.mAlleyCountColor;
                }
                else
                {
                    m_AlleyCount.CountImages[j].color = this.mCountDefaultColor;
                }
            }

            num = 0;
            for (int k = 0; k < EnemyList.Count; k++)
            {
                if (EnemyList[k].IsAlive)
                {
                    num++;
                }
            }
            for (int l = 0; l < m_EnemyCount.CountImages.Length; l++)
            {
                if (l < num)
                {
                    m_EnemyCount.CountImages[l].color = this.mEnemyCountColor;
                }
                else
                {
                    m_EnemyCount.CountImages[l].color = this.mCountDefaultColor;
                }
            }
        }

        public void ShowMessage( string _msg )
        {
            // A message that arrives while another is showing is dropped, not queued.
            if( mMsgShowTween.IsPlaying() )
                return;

            // mMessage must be set before Play, because the OnPlay callback copies it into the
            // text. Goto(0) rewinds the paused banner to its start.
            mMessage = _msg;
            mMsgShowTween.Goto(0);
            mMsgShowTween.Play();
        }

        public void PlayTipUI( string _tipText )
        {
            // The root is switched on first because the previous tip's completion switched it off.
            // Restart replays from the start even mid-run, so a new tip interrupts the old one.
            m_ChangeRoundRoot.SetActive(true);
            m_ChangeText.text = _tipText;
            mTipTween.Restart(true);
        }

        public void SetBasepointHP( int _teamID, float _hp )
        {

            // Each team's base uses its own widget; Start placed the own team's widget on the left.
            if( _teamID == 1 )
            {
                // ID 1 goes to the team 1 widget, and any other value goes to the team 2 widget.
                m_Team1BasePoint.SetHP(_hp);
            }
            else
            {
                m_Team2BasePoint.SetHP(_hp);
            }
        }

        #endregion
    }
}

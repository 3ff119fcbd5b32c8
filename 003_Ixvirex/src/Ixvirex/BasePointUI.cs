/*
 * Shows one team's base HP as a bar, with a looping low-HP blink, a damage flash and a broken
 * animation. Awake builds both sequences once, paused and not auto-killed, and records every tween
 * in mTweenLists so OnDestroy can kill them. SetHP compares the new value with the bar's current
 * fill to decide on the flash and plays the broken section at zero or below. It then passes the
 * value to mHPLerp, which also receives the low-HP sequence.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Ixvirex.UI.Game;
using DG.Tweening;

namespace Ixvirex
{
    public class BasePointUI : MonoBehaviour
    {
        #region Serialize Field

        [SerializeField]
        Image m_Hp;//HP. UI要抓的圖. 

        [SerializeField]
        DamageObj m_DamageObj;

        [SerializeField]
        UltraAnim m_BrokenAnim;

        #endregion

        //----------------------------------------------
        #region Parameter

        UI_HPLerp mHPLerp;
        /// <summary>
        /// Reusable damage-flash sequence. It is restarted rather than rebuilt, and its pause
        /// callback hides the flash icon again.
        /// </summary>
        Sequence mDamageTween;

        RectTransform mRectTrans;

        /// <summary>
        /// Every tween and sequence built in SetTweenSetting is kept here so OnDestroy can kill
        /// them. The sequences have auto-kill off, so they would otherwise outlive this component.
        /// </summary>
        List<Tween> mTweenLists = new List<Tween>();

        #endregion

        #region Private unity function

        void Awake()
        {
            // mHPLerp must exist before SetTweenSetting runs, because that method hands the low-HP
            // sequence to it.
            mHPLerp = new UI_HPLerp( m_Hp, this );
            SetTweenSetting();
            mRectTrans = GetComponent<RectTransform>();

        }

        void Update()
        {
            
        }

        void OnDestroy()
        {
            // Kill(false) stops each tween without first jumping it to its end.
            for( int i=0; i<mTweenLists.Count; ++i )
            {
                mTweenLists[i].Kill(false);
                mTweenLists[i] = null;
            }
            mTweenLists.Clear();
        }

        #endregion
    
        #region Public function

        /// <summary>
        /// Team 1 sits at x = -395 and every other value at x = 395, both at y = -60.
        /// </summary>
        public void SetTeamPos( int _team )// Set left is team01 / right is team02.
        {
            if( _team == 1 )
                mRectTrans.anchoredPosition = new Vector2( -395, -60 );
            else
                mRectTrans.anchoredPosition = new Vector2( 395, -60 );
        }

        public void SetHP(float _hp)
        {
            // A value below the bar's current fill counts as a hit: with fill 0.8, _hp 0.5 starts
            // the flash, while an equal or higher value does not. The comparison happens before
            // mHPLerp.SetHP is called.
            if( _hp < mHPLerp.HP.fillAmount )
                ShowDamageAnim();

            if( _hp <= 0 )
                m_BrokenAnim.PlaySection("play");
            
            mHPLerp.SetHP(_hp);
        }

        #endregion

        #region Private function
        private void ShowDamageAnim()
        {
            // A hit that arrives while the flash is still running is dropped rather than
            // restarting it.
            if ( mDamageTween.IsPlaying() )
            {
                return;
            }

            
            m_DamageObj.FlashIcon.enabled = true;
            m_DamageObj.FlashIcon.color = new Color( 1, 1, 1, 0 );
            mDamageTween.Restart(true);
        }

        private void SetTweenSetting()
        {
            // low hp warning alpha
            Tween Show   = DOTween.To(HPTwinkleTween, 0f, 1f, 0.5f );
            Tween Hidden = DOTween.To(HPTwinkleTween, 1f, 0f, 0.5f );
            Sequence seq = DOTween.Sequence();
            seq.Join( Show );
            seq.Join( Hidden );
            seq.SetAutoKill( false );
            seq.SetLoops(-1);
            seq.Pause();

            mTweenLists.Add( Show );
            mTweenLists.Add( Hidden );
            mTweenLists.Add( seq );

            mHPLerp.SetLowHPAnim( seq );


            //-----------------------
            Tween DmgShow   = DOTween.To(DamageTwinkleTween, 0f, 1f, 0.5f );
            Tween DmgHidden = DOTween.To(DamageTwinkleTween, 1f, 0f, 0.5f );
            mDamageTween = DOTween.Sequence();
            mDamageTween.Join( DmgShow );
            mDamageTween.Join( DmgHidden );
            // With auto-kill off, reaching the end pauses the sequence, which fires this callback
            // and disables the flash icon.
            mDamageTween.OnPause( OnDamageTweenComplete );
            mDamageTween.SetAutoKill( false );
            mDamageTween.Pause();

            mTweenLists.Add( DmgShow );
            mTweenLists.Add( DmgHidden );
            mTweenLists.Add( mDamageTween );
        }

        private void HPTwinkleTween( float _value )
        {
            Color c = mHPLerp.HP.color;
            c.a = _value;
            mHPLerp.HP.color = c;
        }

        private void DamageTwinkleTween( float _value )
        {
            if( m_DamageObj.FlashIcon == null )
                return;

            Color c = m_DamageObj.FlashIcon.color;
            c.a = _value;
            m_DamageObj.FlashIcon.color = c;
        }

        private void OnDamageTweenComplete()
        {
            if( m_DamageObj.FlashIcon == null )
                return;

            m_DamageObj.FlashIcon.enabled = false;
        }

        #endregion

        //------------------------------------------

        [System.Serializable]
        class DamageObj
        {
            public UnityEngine.UI.Image FlashIcon;
        }
    }

}

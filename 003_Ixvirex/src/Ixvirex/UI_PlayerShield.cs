/*
 * Shows a player's shield as a fill bar and as a row of up to ten block segments in one colour.
 * Start runs as a coroutine that creates the ten hidden segments one per frame and then applies
 * the colour, so calls made earlier see fewer segments. SetShieldPointEnable and
 * SetShieldBlockEnable show each part and set its starting value. SetPlayerSEP and SetPlayerSBP
 * update those parts later and hide them at zero or below.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Ixvirex.UI.Game;

namespace Ixvirex
{
    public class UI_PlayerShield : MonoBehaviour
    {
        #region Serialize Field

        [SerializeField]
        GameObject m_ShieldPointRoot;
        [SerializeField]
        Image      m_ShieldPointFill;

        [SerializeField]
        GameObject m_ShieldBlockRoot;
        [SerializeField]
        GameObject m_ShieldBlockUnit;


        #endregion

        RectTransform              mSBTrans;
        HorizontalLayoutGroup      mSBLayout;
        List<ShieldBlockUnit>      mSBUnitList = new List<ShieldBlockUnit>();

        Color mShieldColor = new Color( 0, 0.62f, 1 );

        private IEnumerator Start()
        {
            mSBTrans  = m_ShieldBlockRoot.GetComponent<RectTransform>();
            mSBLayout = m_ShieldBlockRoot.GetComponent<HorizontalLayoutGroup>();

            for( int i=0; i<10; ++i )
            {
                GameObject unit = Instantiate( m_ShieldBlockUnit );
                unit.transform.SetParent(m_ShieldBlockRoot.transform);
                unit.ResetTransform();
                unit.SetActive( false );
                mSBUnitList.Add( unit.GetComponent<ShieldBlockUnit>() );
                yield return null;
            }

            // Runs after every segment exists, so a colour set through SetColor during creation
            // also reaches the later segments.
            ApplyColor();
        }

        public void SetColor( Color _color )
        {
            mShieldColor = _color;
            ApplyColor();

        }

        private void ApplyColor()
        {
            m_ShieldPointFill.color = mShieldColor;
            for( int i=0; i<mSBUnitList.Count; ++i )
            {
                mSBUnitList[i].SetColor(mShieldColor);
            }
        }

        public void SetShieldPointEnable( float _initPoint )
        {
            m_ShieldPointRoot.SetActive( true );
            m_ShieldPointFill.fillAmount = _initPoint;
        }

        public void SetShieldBlockEnable( float _initBlock )
        {
            // Capped at the number of segments created so far.
            if( _initBlock > mSBUnitList.Count )
                _initBlock = mSBUnitList.Count;

            m_ShieldBlockRoot.SetActive(true);
            float trans_w = mSBTrans.GetWidth();
            // Segments share the root's width equally: 300 wide with 3 blocks gives 100 each. With
            // 0 blocks the width is infinite, but no segment is shown.
            float width = trans_w/_initBlock;
            for( int i=0 ; i<mSBUnitList.Count; ++i)
            {
                if( i < _initBlock )
                {
                    mSBUnitList[i].gameObject.SetActive(true);
                    mSBUnitList[i].SetSize( width, mSBTrans.GetHeight() );
                }
                else
                    mSBUnitList[i].gameObject.SetActive(false);
            }
            // Recomputes the horizontal layout right away so the resized segments are positioned
            // now.
            mSBLayout.CalculateLayoutInputHorizontal();
            mSBLayout.SetLayoutHorizontal();
        }

        public void SetPlayerSEP( float _sep )
        {
            // Hiding deactivates the root, and this update does not re-activate it; that takes
            // SetShieldPointEnable.
            if( _sep <= 0 )
            {
                m_ShieldPointRoot.SetActive(false);
                return;
            }

            m_ShieldPointFill.fillAmount = _sep;

            
        }
        public void SetPlayerSBP( float _sbp )
        {
            if( _sbp <= 0 )
            {
                m_ShieldBlockRoot.SetActive(false);
                return;
            }

            // A fractional count rounds up: 2.5 shows segments 0, 1 and 2. Widths are not
            // recalculated here, and a root hidden earlier stays hidden.
            for( int i=0; i<mSBUnitList.Count; ++i )
            {
                if( i < _sbp )
                    mSBUnitList[i].gameObject.SetActive(true);
                else
                    mSBUnitList[i].gameObject.SetActive(false);
            }
        }
    }
}

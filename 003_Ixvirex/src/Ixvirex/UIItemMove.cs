/*
 * Pickup notice built on UIFlash: it sets an item icon and a "+N" count, and Update slides the
 * element toward a target point at 50 canvas units per second until it is within 0.05 units. Start
 * caches its own RectTransform and the main canvas's, and MovePosition does nothing before that.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Ixvirex
{
    public class UIItemMove : UIFlash
    {
        [SerializeField]
        private RawImage m_ItemIcon;

        [SerializeField]
        private Text m_Number;


        #region Properties

        private RectTransform mRectTrans;
        private RectTransform mCanvasTrans;

        private bool mIsMoving;

        private Vector2 mOriPos = Vector2.zero;

        #endregion

        #region Fuctions

        protected void Start()
        {
            mRectTrans = gameObject.GetComponent<RectTransform>();
            mCanvasTrans = MonoSingletonBase<UIManager>.Instance.Canvas1.GetComponent<RectTransform>();
        }

        protected override void Update()
        {
            base.Update();

            if (mRectTrans != null)
            {
                // The element counts as moving while it is more than 0.05 units from the target.
                // Inside that range it is left in place.
                mIsMoving = Vector2.Distance(mOriPos, mRectTrans.anchoredPosition) > 0.05f;
                if (mIsMoving)
                {
                    mRectTrans.anchoredPosition = Vector2.MoveTowards(mRectTrans.anchoredPosition, mOriPos, 50f * Time.deltaTime);
                }
            }
        }
        
        public void SetNumber(int _num)
        {
            if (m_Number != null)
            {
                 m_Number.text = string.Format("+{0}", _num);
            }
        }
        
        public void SetImage(string _imageName)
        {
            if (m_ItemIcon != null)
            {
                AssetManUtility.SetIconFromBundle(m_ItemIcon, string.Format("pic/item/{0}", _imageName));   
            }
        }
        
        public void MovePosition(Vector2 _movePosition)
        {
            if (mRectTrans != null)
            {
                // The element starts at the look point's canvas position and moves toward that
                // point minus the offset. With an offset of (0, -100) it rises 100 units, which
                // takes 2 seconds at 50 units per second.
                mOriPos = Tools.WorldToCanvasPos(mCanvasTrans, MonoSingletonBase<CharacterStatus>.Instance.GetLocalPlayerLookPoint(), null) - _movePosition;
                mRectTrans.anchoredPosition = mOriPos + _movePosition;
            }
        }

        #endregion
    }
}

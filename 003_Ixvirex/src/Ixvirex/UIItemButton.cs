/*
 * Wraps one supply button whose click handling is switched at run time between a Unity Button and
 * a BlockRaycastButton on the same object. Init must run first to cache the number text's
 * RectTransform and any button component already attached. SetButtonType then adds the component
 * it needs and destroys the other one. The trigger setters add listeners only when the matching
 * component exists. Each count update stretches the number text, and Update eases it back to
 * normal scale, giving a short bump.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


namespace Ixvirex
{
    public class UIItemButton : MonoBehaviour
    {
        [UnityEngine.SerializeField]
        private Text m_NumberText;

        [UnityEngine.SerializeField]
        private UnityEngine.UI.RawImage m_ItemImage;

        [UnityEngine.SerializeField]
        private UnityEngine.UI.Image m_CDTimer;


        private BlockRaycastButton mDragButton;
        private Button mNormalButton;

        private RectTransform mTextRectTrans;

        /// <summary>
        /// Last item ID shown, used to skip reloading the icon for the same item.
        /// </summary>
        private string mCurrentItemID = string.Empty;


        /// <summary>
        /// Type 0 adds a plain Button that targets the item image, and type 1 adds a drag button
        /// that locks camera input and blocks firing. Each adds its component only once. Other
        /// values change nothing.
        /// </summary>
        public void SetButtonType(int _type)
        {
            switch (_type)
            {
                case 0:
                    if (mNormalButton == null)
                    {
                        mNormalButton = gameObject.AddComponent<Button>();
                        mNormalButton.targetGraphic = m_ItemImage;
                    }
                    if (mDragButton != null)
                    {
                        Destroy(mDragButton);
                    }
                    break;
                case 1:
                    if (mDragButton == null)
                    {
                        mDragButton = gameObject.AddComponent<BlockRaycastButton>();
                        mDragButton.SetLockType (BlockRaycastButton.LockInputType.CameraCtrl);
						mDragButton.SetBlockFire (true);
                    }
                    if (mNormalButton != null)
                    {
                        Destroy(mNormalButton);
                    }
                    break;
            }
        }

        public void SetItemImage(string _itemID)
        {
            // The icon is loaded from the bundle only when the ID changes.
            if (mCurrentItemID != _itemID)
            {
                string tmp_IconName = Data.Item[_itemID].ICON圖號;
                AssetManUtility.SetIconFromBundle(m_ItemImage, string.Format("pic/item/{0}", tmp_IconName));
            }

            mCurrentItemID = _itemID;
        }

        public void SetCDFill(float _persent)
        {
            if (m_CDTimer != null)
            {
                m_CDTimer.fillAmount = _persent;
            }
        }

        public void SetItemNumber(int _total, int _buyLeft)
        {
            // A total of zero or less shows "+". Otherwise, for total 5 and buyLeft 2, it shows a
            // large white "2" followed by a smaller cyan "(+3)". A part equal to zero is left
            // blank.
            if (_total <= 0)
            {
                m_NumberText.text = "+";
            }
            else
            {
                int itemLeft = _total - _buyLeft;

                string leftString = _buyLeft > 0 ? _buyLeft.ToString() : string.Empty;
                string totalString = itemLeft > 0 ? string.Format("(+{0})", itemLeft) : string.Empty;

                m_NumberText.text = string.Format("<color=#ffffffff><size=55>{0}</size></color><color=#00FFFF><size=40>{1}</size></color>", leftString, totalString);
            }

            if (mTextRectTrans != null)
            {
                // Stretches the text to 1.5 in y. Update shrinks it back at 3 units per second,
                // which takes about 0.17 seconds.
                mTextRectTrans.localScale = new Vector3(1f, 1.5f, 1f);
            }
        }
        

        public void SetDraggable(bool _canDrag)
        {
            if (mDragButton != null)
            {
                mDragButton.SetDraggable(_canDrag);
            }
        }

        public void SetNormalTrigger(UnityAction _action)
        {
            if (mNormalButton != null)
            {
                mNormalButton.onClick.AddListener(_action);
            }
        }
      
        public void SetDragTrigger(UnityAction _action)
        {
            if (mDragButton != null)
            {
                mDragButton.onPointerUp.AddListener(_action);
            }
        }

        public void SetButtonPress(UnityAction _action)
        {
            if (mDragButton != null)
            {
                mDragButton.onPointerDown.AddListener(_action);
            }
        }


        public void RemoveActions()
        {
            if (mDragButton != null)
            {
                mDragButton.onPointerDown.RemoveAllListeners();
                mDragButton.onPointerUp.RemoveAllListeners();
            }
            
            if (mNormalButton != null)
            {
                mNormalButton.onClick.RemoveAllListeners();
            }
        }

        public void Init()
        {
            // Throws if m_NumberText is unassigned. The button fields stay null when no such
            // component is attached yet.
            mTextRectTrans = m_NumberText.GetComponent<RectTransform>();
            mNormalButton = gameObject.GetComponent<Button>();
            mDragButton = gameObject.GetComponent<BlockRaycastButton>();
        }

        private void Update()
        {
            if (mTextRectTrans != null)
            {
                mTextRectTrans.localScale = Vector3.MoveTowards(mTextRectTrans.localScale, Vector3.one, 3f * Time.deltaTime);
            }
        }
    }
}

/*
 * Shows the user's level and stamina changes and plays the user animation. When a mode was
 * unlocked, it chains an unlock animation and types the unlock message into a label. Show_co
 * clears the text, fills the rows, and yields until the close button calls Hide. When the text
 * animation ends it is paused and, if the unlock mode is not zero, the unlock animation starts.
 * The end of that animation builds the message from the current room's region and the mode number.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

namespace Ixvirex.UI.LevelUp
{
    class LevelUp_User : MonoBehaviour
    {
        [System.Serializable]
        class Items
        {
            public ItemSetUnitUI Lv;
            public ItemSetUnitUI Energy;
        }

        [SerializeField]
        private GameObject m_Root = null;
        [SerializeField]
        private Button m_CloseBtn;

        [SerializeField]
        private UnityEngine.UI.FrameAnim m_Ani_User;
        [SerializeField]
        private UnityEngine.UI.FrameAnim m_Ani_Unlock;
        [SerializeField]
        private Items m_Items;
        [SerializeField]
        private Text m_UnlockTxt;

        private bool mIsDone;
        private SLevelUP mData;

        void Awake()
        {
            m_CloseBtn.onClick.AddListener(OnCloseClick);
        }

        void OnDestroy()
        {
            m_CloseBtn.onClick.RemoveListener(OnCloseClick);
        }

        void OnCloseClick()
        {
            Hide();
        }

        public IEnumerator Show_co(SLevelUP _data)
        {
            m_Root.SetActive(true);
            mIsDone = false;
            mData = _data;
            m_Ani_User.Stop();
            m_Ani_Unlock.Stop();
            // Cleared so text from an earlier show does not stay visible before the unlock
            // animation ends.
            m_UnlockTxt.text = string.Empty;

            SetItem(mData.user.level, m_Items.Lv, "升級/介面訊息01");
            // An empty key leaves the stamina row without a title.
            SetItem(mData.user.stamina, m_Items.Energy, string.Empty);

            m_Ani_User.OnEnd.AddListener(OnAniTextEnd);
            m_Ani_User.PlaySection("play");

            while (mIsDone == false)
            {
                yield return null;
            }
        }

        void Hide()
        {
            m_Ani_User.OnEnd.RemoveListener(OnAniTextEnd);
            m_Ani_Unlock.OnEnd.RemoveListener(OnAniUnlockEnd);

            mData = null;
            mIsDone = true;
            m_Root.SetActive(false);
        }

        void SetItem(int[] _data, ItemSetUnitUI _unit, string _titleKey)
        {
            string title = string.IsNullOrEmpty(_titleKey) ? string.Empty : Localization.Get(_titleKey);
            string value = "-";
            // Uses the {from, to} format of the role panel's level row: 1 to 2 shows "01 >> 02",
            // with 02 green and larger.
            if (_data != null && _data.Length >= 2)
            {
                int from = _data[0];
                int to = _data[1];

                if (from.Equals(to))
                {
                    value = from.ToString("D2");
                }
                else
                {
                    value = string.Format("{0:D2} >> <color=#64FF00><size=100>{1:D2}</size></color>", from, to);
                }
            }
            _unit.Set(title, value);
        }

        void OnAniTextEnd(UnityEngine.UI.UltraAnim _ani, string _section)
        {
            _ani.Pause();

            // Zero means nothing was unlocked, so the panel stops after the text animation.
            if (mData.user.unlock_mode != 0)
            {
                m_Ani_Unlock.PlaySection("play");
                // Hide removes this listener again, so a later show starts without it.
                m_Ani_Unlock.OnEnd.AddListener(OnAniUnlockEnd);
            }
        }

        void OnAniUnlockEnd(UnityEngine.UI.UltraAnim _ani, string _section)
        {
            _ani.Pause();

            int regionMode = ClientData.Instance.GameRoom.Region;
            // Region 0 picks the first key format and any other region the second; the unlock mode
            // number fills {0} to form the key.
            string format = regionMode == 0 ? "練習模式/{0}" : "戰鬥模式/{0}";
            string unlock_mode = Localization.GetFormat(format, mData.user.unlock_mode);
            string txt = Localization.GetMappingFormat("升級/升級訊息02", unlock_mode);

            // DOTween's DOText types the message into the label over half a second.
            m_UnlockTxt.DOText(txt, 0.5f);
        }
    }
}

/*
 * Shows the role's level, arm and HP changes as rows, then plays the role animation and waits for
 * the close button. Show_co stores the data and yields every frame until Hide sets the done flag.
 * LevelUpMain yields on that coroutine, so pressing close is what moves the sequence on. When the
 * animation section ends, it is paused.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

namespace Ixvirex.UI.LevelUp
{
    class LevelUp_Role : MonoBehaviour
    {
        [System.Serializable]
        class Items
        {
            public ItemSetUnitUI Lv;
            public ItemSetUnitUI Arm;
            public ItemSetUnitUI HP;
            public ItemSetUnitUI Atk;
        }

        [SerializeField]
        private GameObject m_Root = null;
        [SerializeField]
        private Button m_CloseBtn;

        [SerializeField]
        private UnityEngine.UI.FrameAnim m_Ani_Role;
        [SerializeField]
        private Items m_Items;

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

            // Stops any running animation before the section is played again.
            m_Ani_Role.Stop();

            {
                SetLv(mData.role.level, m_Items.Lv);
                SetItem(mData.role.arm, m_Items.Arm, "lobby/共用武器/介面訊息02");
                SetItem(mData.role.hp, m_Items.HP, "升級/介面訊息04");
            }

            m_Ani_Role.OnEnd.AddListener(OnAniTextEnd);
            m_Ani_Role.PlaySection("play");

            while (mIsDone == false)
            {
                yield return null;
            }
        }

        void Hide()
        {
            // Removing the listener here stops listeners from piling up when the panel is shown
            // again.
            m_Ani_Role.OnEnd.RemoveListener(OnAniTextEnd);

            mData = null;
            mIsDone = true;
            m_Root.SetActive(false);
        }

        void SetLv(int[] _data, ItemSetUnitUI _unit)
        {
            const string TITLE_KEY = "升級/介面訊息01";
            string title = Localization.Get(TITLE_KEY);
            string value = "-";
            // Each array holds {from, to}; a null or shorter array shows "-". From 3 to 5 shows
            // "03 >> 05", with 05 green and larger, while equal values show just "03".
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

        void SetItem(int[] _data, ItemSetUnitUI _unit, string _titleKey)
        {
            string title = Localization.Get(_titleKey);
            string value = "-";
            if (_data != null && _data.Length >= 2)
            {
                int from = _data[0];
                int to = _data[1];

                if (from.Equals(to))
                {
                    // Equal values pass the padded number through a localization format. Changed
                    // values show the new value and the gain: from 10 to 15 gives "15 (+05)", with
                    // the gain in green.
                    value = Localization.GetMappingFormat("升級/介面訊息01", from.ToString("D2"));
                }
                else
                {
                    value = string.Format("{0:D2} <color=#64FF00>(+{1:D2})</color>", to, (to - from));
                }
            }
            _unit.Set(title, value);
        }

        void OnAniTextEnd(UnityEngine.UI.UltraAnim _ani, string _section)
        {
            _ani.Pause();
        }
    }
}

/*
 * One row of the log viewer. Set stores an entry and its page index, then shows the formatted
 * text, cut to 300 characters with a marker. The marker is coloured when LogBuilder's colour
 * setting is on. A long press raises Event_OnLongPress with this row and copies the entry, in
 * output style, to the clipboard. It also flashes the text black and then back to white over about
 * 0.2 seconds.
 */
#define ENABLE_DEBUG_LOG

using System;

using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Ixvirex
{
    class LogUnitUI : MonoBehaviour
    {
        [SerializeField]
        Text m_Text;

        [SerializeField]
        LongPressEventTrigger m_LongPressTrigger;

        /// <summary>
        /// Initialised with an empty delegate, so raising it needs no null check.
        /// </summary>
        public event System.Action<LogUnitUI> Event_OnLongPress = delegate { };
        
        /// <summary>
        /// Stays -1 until Set is first called.
        /// </summary>
        int mIndex = -1;
        public int Index { get { return mIndex; } }
        LogData mData;
        public LogData Data { get { return mData; } }

        public bool Visible
        {
            set
            {
                gameObject.SetActive(value);
            }
        }

        private void Awake()
        {
            m_LongPressTrigger.onLongPress.AddListener(OnLongPress);
        }
        private void OnDestroy()
        {
            m_LongPressTrigger.onLongPress.RemoveListener(OnLongPress);
        }
        void OnLongPress()
        {
            Event_OnLongPress(this);

            Tools.Clipboard = LogBuilder.Log(mData, LogBuilder.StyleSetting.OutputStyle);
            Tweener t = m_Text.DOColor(Color.black, 0.1f);
            t.OnComplete(delegate
            {
                m_Text.DOColor(Color.white, 0.1f);
            });
        }

        public void Set(int _index, LogData _data)
        {
            mIndex = _index;
            mData = _data;
            string msg = LogBuilder.Log(_data);
            // A 500-character message is cut to its first 300 characters and then gets the
            // truncation marker appended.
            if (msg.Length > 300)
            {
                msg = msg.Substring(0, 300);
                if (LogBuilder.Setting.Colored)
                    msg = string.Format("{0} <color=#CC6666><message truncated></color>...",msg);
                else
                    msg = string.Format("{0} <message truncated>...", msg);
            }
            m_Text.text = msg;
        }
    }
}

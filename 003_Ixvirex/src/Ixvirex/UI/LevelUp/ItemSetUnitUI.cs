/*
 * A title and value label pair that the level-up panels fill with one Set call per row.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.LevelUp
{
    class ItemSetUnitUI : MonoBehaviour
    {
        [SerializeField]
        private Text m_Title;
        [SerializeField]
        private Text m_Value;

        public void Set(string _title, string _value)
        {
            m_Title.text = _title;
            m_Value.text = _value;
        }
    }
}

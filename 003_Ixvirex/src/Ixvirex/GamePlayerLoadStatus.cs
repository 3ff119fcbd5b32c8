/*
 * Shows one player's loading row: a name and a fill bar under a shared root. Initiate must run
 * first because it caches the RectTransform that SetPositionLocalY moves. A bar that reaches a
 * value of 1 hides itself after one second and then ignores further updates.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex
{
    public class GamePlayerLoadStatus : MonoBehaviour
    {
        /// <summary>
        /// Reads back the displayed text, which the HUD uses to match loading data to rows.
        /// </summary>
        public string PlayerName { get { return m_PlayerName.text; } }

        [SerializeField]
        private Image               m_LoadingBar;

        [SerializeField]
        private Text                m_PlayerName;

        private RectTransform       mRect;

        public void Initiate(Transform _parent, float _deltaY = 0f)
        {
            mRect = GetComponent<RectTransform>();
            // Parented without keeping world position, then stretched across the root's width at
            // its vertical middle, with _deltaY as the row offset.
            mRect.SetParent(_parent, false);
            mRect.anchorMin = new Vector2(0f, 0.5f);
            mRect.anchorMax = new Vector2(1f, 0.5f);
            mRect.pivot = new Vector2(0.5f, 0.5f);
            mRect.anchoredPosition = new Vector2(mRect.anchoredPosition.x, _deltaY);
        }

        public void SetName(string _name)
        {
            m_PlayerName.text = _name;
        }

        public void SetLoadProcess(float _value)
        {
            // Inactive rows ignore updates.
            if (!gameObject.activeSelf) return;
            if (Mathf.Abs(m_LoadingBar.fillAmount - _value) < 0.1f)
            {
                m_LoadingBar.fillAmount = _value;
            }
            else
            {
                m_LoadingBar.fillAmount = Mathf.Lerp(m_LoadingBar.fillAmount, _value, 0.2f);
            }

            m_LoadingBar.fillAmount = _value;

            // A value of exactly 1 starts the delayed hide.
            if (_value == 1f) Hide();
        }

        public void Hide()
        {
            // A row that is already inactive is left as is.
            if (gameObject.activeSelf) StartCoroutine("ToHide");
        }

        IEnumerator ToHide()
        {
            yield return new WaitForSeconds(1f);
            gameObject.SetActive(false);
        }

        public void SetPositionLocalY(float _deltaY)
        {
            if( mRect )
                mRect.anchoredPosition = new Vector2(mRect.anchoredPosition.x, _deltaY);
        }
    }
}

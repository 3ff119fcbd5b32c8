/*
 * Sizes a shield block's rect, fill and frame to one width and height, and sets the fill's color.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Game
{
	public class ShieldBlockUnit : MonoBehaviour
	{
		[SerializeField] private RectTransform m_myTrans;
		[SerializeField] private LayoutElement m_Layout;
		[SerializeField] private Image m_Fill;
		[SerializeField] private Image m_Frame;

		public void SetSize(float _width, float _height)
		{
			m_myTrans.SetWidth(_width);
			m_myTrans.SetHeight(_height);
			// Matching LayoutElement minimums keep a parent layout group from sizing the block
			// below these values.
			m_Layout.minWidth = _width;
			m_Layout.minHeight = _height;

			m_Fill.rectTransform.SetWidth(_width);
			m_Fill.rectTransform.SetHeight(_height);
			m_Frame.rectTransform.SetWidth(_width);
			m_Frame.rectTransform.SetHeight(_height);
		}

		public void SetColor(Color _color)
		{
			m_Fill.color = _color;
		}
	}
}

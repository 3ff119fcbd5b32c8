/*
 * Fills one row of character info: the name, an HP bar tinted with the ally color for team 1 or
 * the foe color for any other team, and the HP text.
 */
using Ixvirex;
using UnityEngine;
using UnityEngine.UI;

namespace LocalDebug
{
	/// <summary>
	/// 顯示個別角色資訊
	/// </summary>
	public class PlayerMontiorContent : MonoBehaviour
	{
		[SerializeField] private Text m_Title = null;
		[SerializeField] private Text m_Hp = null;
		[SerializeField] private Slider m_Bar = null;
		[SerializeField] private Image m_HPImage = null;

		[SerializeField] private Color m_AlliesColor = new Color(0f, 1f, 0f, 0.78f);
		[SerializeField] private Color m_FoesColor = new Color(1f, 0f, 0f, 0.78f);

		public void Initial(string _name, int _team)
		{
			m_Title.text = _name;
			m_HPImage.color = (_team == 1) ? m_AlliesColor : m_FoesColor;
			m_Bar.value = 1;
		}

		public void UpdateInfo(float _currentHP, float _maxHP)
		{
			// Example: 45 of 60 sets the bar to 0.75 and the text to "45/60", rounded to whole
			// numbers.
			m_Bar.value = _currentHP / _maxHP;
			m_Hp.text = string.Format("{0:F0}/{1:F0}", _currentHP, _maxHP);
		}
	}
}

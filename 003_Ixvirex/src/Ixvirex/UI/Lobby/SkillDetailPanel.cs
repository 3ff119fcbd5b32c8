/*
 * Serializable holder grouping a canvas, icon image, title text and description text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby
{
	[System.Serializable]
	public class SkillDetailPanel
	{
		public Canvas canvas;

		public RawImage iconImage;

		public Text titleText;

		public Text descriptionText;
	}
}

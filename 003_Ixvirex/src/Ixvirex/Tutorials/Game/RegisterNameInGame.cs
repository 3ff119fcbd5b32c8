/*
 * Shows the naming panel inside this object when it starts and ends the tutorial step when the
 * panel reports completion, logging an analytics screen at each point.
 */
using Ixvirex.UI.Lobby.Rename;
using UnityEngine;

namespace Ixvirex.Tutorials.Game
{
	public class RegisterNameInGame : MonoBehaviour
	{
		[SerializeField]
		GameTutorialMain m_Main;

		NamedPanel mTarget;

		void Start()
		{
			GoogleAnalyticsHelper.LogScreen("[新手]遊戲內取名畫面", string.Empty);

			GameObject obj = Res.InstantiatePrefab("Prefabs/NamedPanel", this.transform);
			RectTransform rect = obj.GetComponent<RectTransform>();
			// Zero offsets make the panel's edges match its anchors.
			rect.offsetMax = Vector2.zero;
			rect.offsetMin = Vector3.zero;

			mTarget = obj.GetComponent<NamedPanel>();
			mTarget.OnCompletedCallback = Callback;
			mTarget.Init(false);
		}

		void Callback()
		{
			GoogleAnalyticsHelper.LogScreen("[新手]遊戲內取名完成", string.Empty);
			m_Main.StepEnd();
		}
	}
}

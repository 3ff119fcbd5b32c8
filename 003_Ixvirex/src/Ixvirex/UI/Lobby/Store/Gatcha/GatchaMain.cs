/*
 * Lists every gacha group from ClientData in an EnhancedScroller and acts as its delegate. Each
 * cell receives its group, a vertical offset of data index times -480, and the shared result
 * player. The scroller reloads on Start, on Show and after every draw event, so the cells track
 * the latest group data. Hide disables the scroller and closes the result dialogs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;

namespace Ixvirex.UI.Lobby.Store.Gatcha
{
	public class GatchaMain : PanelEx, IEnhancedScrollerDelegate
	{
		[SerializeField] private EnhancedScroller m_GachaScrollRect = null;
		[SerializeField] private GatchaGroupCell m_CellPrefab = null;
		[SerializeField] private GatchaResultPlayer m_Player = null;
		private readonly float mGachaOffset = -480f;

		protected override void Awake()
		{
			base.Awake();
			// The panel starts hidden; Hide also closes any open result dialogs through m_Player.
			Hide();
			m_GachaScrollRect.Delegate = this;
			if (ClientData.Instance != null)
			{
				// Reloading after each draw re-runs SetParam on the visible cells, so free-draw
				// state and slot data are refreshed.
				ClientData.Instance.Event_DrawGasha += RefreshPage;
			}
		}

		protected override void Start()
		{
			base.Start();
			m_GachaScrollRect.ReloadData();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			if (ClientData.Instance != null)
			{
				ClientData.Instance.Event_DrawGasha -= RefreshPage;
			}
		}

		/// <summary>
		/// 轉蛋後要更新界面
		/// </summary>
		/// <param name="_isSucceed">轉蛋是否成功</param>
		/// <param name="_result">轉蛋結果</param>
		private void RefreshPage(bool _isSucceed, List<string> _result)
		{
			m_GachaScrollRect.ReloadData();
		}

		public override void Show(params object[] args)
		{
			try
			{
				m_GachaScrollRect.enabled = true;
                // A value of 1 scrolls to the top before the reload.
                m_GachaScrollRect.ScrollRect.verticalNormalizedPosition = 1f;
				m_GachaScrollRect.ReloadData();
				m_GachaScrollRect.RefreshActiveCellViews();
			}
			catch (System.Exception _ex)
			{
				DebugHelper.LogException(_ex);
			}
		}

		public override void Hide()
		{
			m_GachaScrollRect.enabled = false;
			m_Player.Hide();
		}

		public int GetNumberOfCells(EnhancedScroller scroller)
		{
			// Unlike Awake, this does not check ClientData.Instance for null.
			return ClientData.Instance.GatchaInfo.AllGachaGroups.Count;
		}

		public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
		{
            // Every cell has the same fixed height of 460.
            return 460f;
		}

		public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
		{
            var _cell = scroller.GetCellView(m_CellPrefab).GetComponent<GatchaGroupCell>();
            // The offset grows downward with the index; for example, index 3 gives 3 × -480 =
            // -1440.
            _cell.SetParam(ClientData.Instance.GatchaInfo.AllGachaGroups[dataIndex], dataIndex * mGachaOffset, m_Player);
            return _cell;
		}

		public EnhancedScrollerCellView InstantiateCellView(EnhancedScroller scroller, EnhancedScrollerCellView prefab)
		{
            // Always instantiates m_CellPrefab, whatever prefab the scroller passes.
            var _cell = Instantiate(m_CellPrefab).GetComponent<GatchaGroupCell>();
            return _cell;
		}
	}
}

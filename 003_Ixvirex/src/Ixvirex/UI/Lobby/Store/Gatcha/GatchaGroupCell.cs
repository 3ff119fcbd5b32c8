/*
 * Shows one gacha group as a recycled scroller cell. GatchaMain calls SetParam with the group, a
 * vertical offset and the shared result player, then RefreshCellView slides the cell in from a
 * fixed start height. The two buttons send a single-draw or ten-draw request over the socket and
 * set a flag that blocks further requests until the draw event arrives. The event handler is
 * subscribed in Start and removed in OnDestroy. It clears the flag and passes the item list to the
 * result player with the matching draw method, so the result dialog's buy-more button repeats the
 * same kind of draw.
 */
using System;
using System.Collections.Generic;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Ixvirex.Networking;

namespace Ixvirex.UI.Lobby.Store.Gatcha
{
	public class GatchaGroupCell : EnhancedScrollerCellView, IGatcha
	{
		/// <summary>
		/// Index 0 is the single draw and index 1 the ten draw; Awake and the draw methods rely on
		/// both arrays holding at least two entries.
		/// </summary>
		[SerializeField] private Button[] m_DrawButton = null;
        [SerializeField] private GatchaButton[] mGachaButton = null;
        [SerializeField] private RawImageEx m_Banner = null;
        [SerializeField] private Text m_TitleText;
        [SerializeField] private Text m_DescriptionText;
        /// <summary>
        /// Replaced on every RefreshCellView, so only the most recent entry tween is referenced.
        /// </summary>
        private Tween EntryTween;
		private RectTransform mGachaTransform;
        private GachaData.GatchGroup mGroupData;
        private GachaData.GatchaSlot mFreeSlot;
		private GatchaResultPlayer mResultPlayer;
        /// <summary>
        /// Target y of the entry tween. GatchaMain passes data index times -480, so the cell at
        /// index 2 ends at -960.
        /// </summary>
        private float mOffset;
        /// <summary>
        /// Set from sending a draw request until the draw event returns; while set, both draw
        /// buttons do nothing, and while clear, incoming draw events are ignored.
        /// </summary>
        private bool mIsDrawing = false;
        private IconLoader mBannerLoader;
        private string mBannerPath;

        /// <summary>
        /// Start height of the entry slide, well below any end offset, so each cell rises into
        /// place.
        /// </summary>
        private const float START_POS = -1800;
		private const float TWEEN_DURATION = 0.4f;


		void Awake()
		{
            m_DrawButton[0].onClick.AddListener(DrawOneGacha);
            m_DrawButton[1].onClick.AddListener(DrawTenGacha);
            mGachaTransform = GetComponent<RectTransform>();
            mGachaButton[0].SetTitleText(Localization.Get("轉蛋/單抽"));
            mGachaButton[1].SetTitleText(Localization.Get("轉蛋/十連抽"));
            mBannerLoader = new IconLoader(m_Banner, this, IconLoadPreAction.Default);
		}

		void Start()
		{
			if (ClientData.Instance != null)
			{
				// Every visible cell subscribes, but only the cell whose mIsDrawing is set reacts,
				// so the result plays for the cell that sent the request.
				ClientData.Instance.Event_DrawGasha += OnReceiveGashResult;
			}
		}

		void OnDestroy()
		{
			if (ClientData.Instance != null)
			{
				ClientData.Instance.Event_DrawGasha -= OnReceiveGashResult;
			}
		}

        public void SetParam(GachaData.GatchGroup _groupData, float _offset, GatchaResultPlayer _player)
        {
            mGroupData = _groupData;
            mOffset = _offset;
            mResultPlayer = _player;
            // Title and description keys are built from the group's Name and TypeTxt.
            m_TitleText.text = Localization.Get(string.Format("轉蛋/{0}名稱_{1}", mGroupData.Name, mGroupData.TypeTxt));
            m_DescriptionText.text = Localization.Get(string.Format("轉蛋/{0}說明_{1}", mGroupData.Name, mGroupData.TypeTxt));
            SetupGachaButton();
            // The banner is loaded while the texture is empty or the group's banner path changes,
            // so a recycled cell showing the same group keeps the banner it already loaded.
            var path = "pic/gacha/" + mGroupData.Icon;
            if (m_Banner.texture == null || path != mBannerPath)
            {
                mBannerPath = path;

                mBannerLoader.Load(path, string.Empty);
            }
        }

		public override void RefreshCellView()
		{
			transform.localScale = Vector3.one;

			// Width delta is zeroed so the cell spans its anchors, and the position is reset
			// before the tween drives y.
			mGachaTransform.sizeDelta = new Vector2(0, mGachaTransform.sizeDelta.y);
			mGachaTransform.anchoredPosition = Vector2.zero;

			// DOTween feeds EntryTween_Execute values from -1800 toward mOffset over 0.4 seconds;
			// for data index 1 the cell ends at y = -480.
			EntryTween = DOTween.To(EntryTween_Execute, START_POS, mOffset, TWEEN_DURATION);
			EntryTween.PlayForward();
		}

        /// <summary>
        /// 設定轉蛋按鈕資訊
        /// </summary>
        private void SetupGachaButton()
        {
            try
            {
                // Sorts the group's slot list in place by ascending cost, so index 0 (the cheapest
                // slot) backs the single draw and index 1 the ten draw.
                mGroupData.GachaSlotList.Sort((GachaData.GatchaSlot a, GachaData.GatchaSlot b) => { return a.Cost.CompareTo(b.Cost); });
                mFreeSlot = mGroupData.FreeSlot;
                // Only the single-draw button receives the free slot; with fewer than two slots
                // the indexing throws, and the catch logs it, leaving later buttons unset.
                mGachaButton[0].SetParam(mGroupData.GachaSlotList[0], mFreeSlot);
                mGachaButton[1].SetParam(mGroupData.GachaSlotList[1], null);
            }
            catch(Exception _ex)
            {
                LoggerBase<Willy>.ErrorFormat("設定轉蛋按鈕資訊有問題: {0} {1}", _ex.Message, _ex.StackTrace);
            }
        }

		private void EntryTween_Execute(float value)
		{
			// Only y changes, so x keeps the zero set in RefreshCellView.
			var anchorPos = mGachaTransform.anchoredPosition;
			anchorPos.y = value;
			mGachaTransform.anchoredPosition = anchorPos;
		}

        public void DrawOneGacha()
        {
            if (mIsDrawing) return;
            GachaDrawData _drawInfo = new GachaDrawData();
            _drawInfo.times = 1;
            _drawInfo.money_type = (int)mGroupData.GachaSlotList[0].Currency;
            _drawInfo.slot = mGroupData.GachaSlotList[0].GroupName;
            // Sets the request as free only when a free slot exists, has free draws left, and its
            // cooldown has reached zero; currency and slot are still sent.
            if (mGroupData.FreeSlot != null && mGroupData.FreeSlot.NowFreeDraw > 0 && mGroupData.FreeSlot.NowFreeDrawCD <= 0) _drawInfo.free = 1;
            NetworkManager.Instance.WriteSocket("play_gasha " + JsonTools.ToJson(_drawInfo));
            // Set after the write, so further clicks before the reply are ignored.
            mIsDrawing = true;
        }

        public void DrawTenGacha()
        {
            if (mIsDrawing) return;
            GachaDrawData _drawInfo = new GachaDrawData();
            _drawInfo.times = 10;
            _drawInfo.money_type = (int)mGroupData.GachaSlotList[1].Currency;
            _drawInfo.slot = mGroupData.GachaSlotList[1].GroupName;
            NetworkManager.Instance.WriteSocket("play_gasha " + JsonTools.ToJson(_drawInfo));
            mIsDrawing = true;
        }

		private void OnReceiveGashResult(bool _isSucceed, List<string> _result)
		{
            // Drops draw events this cell did not request.
            if (!mIsDrawing) return;
            // An empty result clears the flag and shows nothing.
            if (_result.Count == 0)
            {
                DebugHelper.Log("無轉蛋獎勵!!");
                mIsDrawing = false;
                return;
            }
            mIsDrawing = false;
            // Exactly one item goes to the single-draw presentation with slot 0; any other count
            // uses the ten-draw presentation with slot 1.
            if (_result.Count == 1)
            {
                mResultPlayer.PlayOneResult(_result, mGroupData.GachaSlotList[0], DrawOneGacha);
            }
            else mResultPlayer.PlayTenResult(_result, mGroupData.GachaSlotList[1], DrawTenGacha);
		}
	}

    /// <summary>
    /// 轉蛋傳送參數
    /// </summary>
    [Serializable]
    public class GachaDrawData
    {
        /// <summary>
        /// 1單抽 10十連抽
        /// </summary>
        public int times = 0;
        /// <summary>
        /// 貨幣類別
        /// </summary>
        public int money_type = 0;
        /// <summary>
        /// 轉蛋槽名稱
        /// </summary>
        public string slot;
        /// <summary>
        /// 1:免費
        /// </summary>
        public int free = 0;
    }
}

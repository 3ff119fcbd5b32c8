/*
 * Runs the data-update stage of the login chain and shows a progress bar while it works. StartFlow
 * shows the frame and runs a fixed sequence of loads, each with its own progress target:
 * parameters at 10, asset mapping at 20, then the background and lobby music, localization at 40,
 * data at 60, and optional preloading from 60 to 100. After each load the coroutine checks that
 * subsystem's failure flag. On a failure it reports through the shared failure handler and stops.
 * Update eases the displayed bar toward the target each frame and rotates loading tips. When every
 * step finishes, the next flow in the chain is started.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Ixvirex
{
    public class DataUpdateMain : MonoBehaviour, ILoginFlow
    {
        [Serializable]
        public class DataUpdateFrame
        {
            public Text Percent;
            public Image Progress;
            public GameObject Root;
            public TipUnit Tip;
        }

        [Serializable]
        public class TipUnit
        {
            public Text TipText;
            public GameObject TipRoot;
        }

        /// <summary>
        /// The number of seconds between loading-tip changes.
        /// </summary>
        private const float TIP_FRESH_TIME = 3f;

        [SerializeField]
        private DataUpdateFrame m_Frame;

        [SerializeField]
        private RawImage m_Background;

        [SerializeField]
        private Text m_LoadingText;

        /// <summary>
        /// The displayed progress, which chases mWantedProgress. Both are on a 0–100 scale.
        /// </summary>
        private float mCurProgress;
        private float mWantedProgress;
        private bool mShowTip;
        private float mTipFreshTime;
        public SetIconFromBoundleUnit BgLoadUnit;
        private ILoginFlow mNextFlow;
        private delegateFailure mOnFailure;
        private Tweener mTweener;
        /// <summary>
        /// Starting at -1 makes the first Update always write the percent text, even for "0%".
        /// </summary>
        private int mLastProgress = -1;

        public ILoginFlow NextFlow
        {
            set { mNextFlow = value; }
        }

        public delegateFailure OnFailure
        {
            set { mOnFailure = value; }
        }

        private void Start()
        {
            mCurProgress = 0;
            mWantedProgress = 0;
            mShowTip = false;

            m_Frame.Root.SetActive(false);

            m_LoadingText.color = Color.white;
            // The loading text fades between white and half-transparent grey, taking 1 s each way
            // and looping forever until OnDestroy kills the tween.
            mTweener = m_LoadingText.DOColor(new Color(0.5f, 0.5f, 0.5f, 0.5f), 1).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
        }

        private void Update()
        {
            // Lerp by deltaTime closes that fraction of the remaining gap each frame, so the bar
            // eases out. At 60 fps, starting at 0 with a target of 10, the first frame moves about
            // 0.17.
            mCurProgress = Mathf.Lerp(mCurProgress, mWantedProgress, Time.deltaTime);
            // fillAmount uses 0–1, so a progress of 100 fills the bar completely.
            m_Frame.Progress.fillAmount = mCurProgress * 0.01f;

            int _curProgress = (int)mCurProgress;
            // The percent string is rebuilt only when the whole-number part changes, not every
            // frame.
            if (mLastProgress != _curProgress)
            {
                mLastProgress = _curProgress;
                m_Frame.Percent.text = string.Format("{0}%", (int)mCurProgress);
            }

            if (mShowTip == true)
            {
                mTipFreshTime -= Time.deltaTime;

                // mTipFreshTime starts at 0, so the first tip appears on the first frame after
                // mShowTip is set, and a new one follows every 3 s.
                if (mTipFreshTime <= 0)
                {
                    mTipFreshTime = TIP_FRESH_TIME;
                    m_Frame.Tip.TipText.text = Localization.Utility.GetLoadingTip(1, 15);
                }
            }
        }

        private void OnDestroy()
        {
            mTweener.Kill(true);
        }

        /// <summary>
        /// Every step sets a progress target and waits for its load. A failed step calls mOnFailure
        /// (if set) and ends the coroutine, so OnUpdateComplete never runs.
        /// </summary>
        private IEnumerator WaitForClientHandler_co()
        {
            mCurProgress = 0;

            Solrenia.Log("update-param");
            yield return StartCoroutine(RefreshUI_co(Param.GetParam, 10));

            if (Param.Inited == false)
            {
                if (mOnFailure != null)
                {
                    mOnFailure("update error", "param\n參數更新失敗");
                }
                yield break;
            }

            Solrenia.Log("update-mp");
            yield return StartCoroutine(RefreshUI_co(AssetMapping.Init, 20));

            if (AssetMapping.HasFailures == true)
            {
                if (mOnFailure != null)
                {
                    mOnFailure("update error", "mp\n同步更新失敗");
                }
                yield break;
            }

            BgLoadUnit = AssetManUtility.SetIconFromBundle(m_Background, "pic/login/bg_login");

            AssetMan.csBundleUnit _musicAsset = AssetMan.Load("music/lobby_music", true);
            // The loaded music unit is not used again here; the yield only waits on the load
            // request.
            yield return _musicAsset;

            Solrenia.Log("update-localization");
            yield return StartCoroutine(RefreshUI_co(() => Localization.Set(PlayerPrefsManager.Localization.Value), 40));

            if (Localization.HasFailures == true)
            {
                if (mOnFailure != null)
                {
                    mOnFailure("update error", "localization\n在地化更新失敗");
                }
                yield break;
            }

            // Tips are switched on only after the localization step has succeeded.
            mShowTip = true;

            Solrenia.Log("update-data");
            yield return StartCoroutine(RefreshUI_co(() => Data.Load(), 60));

            if (Data.HasFailures == true)
            {
                if (mOnFailure != null)
                {
                    mOnFailure("update error", "data\n資料更新失敗");
                }
                yield break;
            }

            // When preloading is skipped, the progress target stays at 60 until completion.
            if (PlayerPrefsManager.SkipPreloadingOnStart.Value == true)
            {
                Solrenia.Log("update-preloading : skip");
            }
            else
            {
                Solrenia.Log("update-preloading");
                yield return StartCoroutine(RefreshUI_co(Preloading, 61));
            }

            DebuggerUI.Init();
            HintPanel.Init();

            yield return null;
            OnUpdateComplete();
        }

        private IEnumerator RefreshUI_co(DataLoadFunc _loadDelegate, float _wantedProgress)
        {
            // The target is set before the load starts, so the bar keeps moving while the load
            // runs. A null delegate only moves the target.
            mWantedProgress = _wantedProgress;

            if (_loadDelegate != null)
            {
                // Yielding the returned YieldInstruction makes the calling coroutine wait until
                // the load ends.
                yield return _loadDelegate();
            }
        }

        private void OnUpdateComplete()
        {
            // The displayed value jumps to 100 even though mWantedProgress is unchanged, and the
            // frame is hidden right after.
            mCurProgress = 100;
            m_Frame.Root.SetActive(false);

            if (mNextFlow != null)
            {
                mNextFlow.StartFlow();
            }
        }

        private YieldInstruction Preloading()
        {
            // Runs the preload on Undead's coroutine host and returns its Coroutine, so it fits
            // the DataLoadFunc signature.
            return Undead.StartCo(Preloading_co());
        }

        private IEnumerator Preloading_co()
        {
            AssetMan.csBundleList _loadList = new AssetMan.csBundleList("preloading");

            _loadList.Add("pic/role/pic_drama_ace");
            _loadList.Add("pic/role/pic_drama_gd");

            _loadList.Add("chest/ef_gift01");

            MapHelper.RefResLoader _mapRefLoader = new MapHelper.RefResLoader();
            // The map's reference list must finish loading before its asset paths can be queued.
            yield return StartCoroutine(_mapRefLoader.Load_co("mp_1002"));

            List<String> _mapRefResList = _mapRefLoader.AssetList;

            if (_mapRefResList != null && _mapRefResList.Count > 0)
            {
                for (int index = 0; index < _mapRefResList.Count; ++index)
                {
                    String _path = _mapRefResList[index];

                    // Null or empty paths are skipped.
                    if (string.IsNullOrEmpty(_path) == false)
                    {
                        _loadList.Add(_path);
                    }
                }
            }

            _loadList.Add(MapHelper.GetMapPath("mp_1002"));

            _loadList.StartLoad();
            while (_loadList.IsDone == false)
            {
                // Maps the list's progress onto the 60–100 band, overriding the 61 target set by
                // RefreshUI_co. For example, a Progress of 0.5 gives a target of 80.
                mWantedProgress = 60 + (40 * _loadList.Progress);
                yield return null;
            }
            yield return null;
        }

        public void StartFlow()
        {
            // Start hides the frame; it becomes visible only once this stage begins.
            m_Frame.Root.SetActive(true);

            // google analytics
            GoogleAnalyticsHelper.LogScreenThread("LOAD 畫面", string.Empty);

            StartCoroutine(WaitForClientHandler_co());
        }

        /// <summary>
        /// Returning YieldInstruction lets both Coroutine-returning loaders and lambdas plug into
        /// RefreshUI_co.
        /// </summary>
        public delegate YieldInstruction DataLoadFunc();
    }
}

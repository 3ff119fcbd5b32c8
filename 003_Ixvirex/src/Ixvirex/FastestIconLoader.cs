/*
 * Loads an icon into a RawImage in two stages. It first shows a low-resolution variant, whose path
 * is the icon path plus "_low", and then loads the full-resolution icon, falling back to a default
 * icon when one is given. A full-resolution cache hit ends the load at once. LoadIconPipeline
 * handles the low-resolution stage and then starts LoadIcon; when LoadIcon finishes, it calls a
 * cleaner closure that stops any leftover low-resolution work and unloads that texture. Every Load
 * first cancels the coroutines and load units left by the previous call, which share fields with
 * the base class.
 */
using EnhancedUI.EnhancedScroller;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex
{
    public class FastestIconLoader : IconLoaderBase
    {
        /// <summary>
        /// Coroutine running LoadIconPipeline; it is cleared when the pipeline moves on to the
        /// high-resolution stage.
        /// </summary>
        private Coroutine mPreLoadCoroutine;
        private SetIconFromBoundleUnit mPreLoadUnit;
        /// <summary>
        /// Closure built for the low-resolution path in use; LoadIcon invokes it after the full
        /// load to release the low texture.
        /// </summary>
        private System.Action mLowResolutionCleaner;

        public FastestIconLoader(RawImage _image, MonoBehaviour _mono, IconLoadPreAction _loadingAction)
        {
            mLoadImage = _image;
            mProcessMono = _mono;
            mLoadingAction = _loadingAction;
        }

        public override void Load(string _iconPath, string _defaultIconPath = "")
        {
            // Work for the previous path is stopped before any field or image is reassigned for
            // the new one.
            CancelPreviousLoad();

            if (string.IsNullOrEmpty(_iconPath))
            {
                // An empty path is logged and reported as loaded, leaving the image unchanged.
                DebugHelper.LogError("不存在的icon path");
                OnLoadOver();
                return;
            }

            // On a hit, LoadFromCache has already set the texture and raised Event_Loaded, so
            // nothing more is needed.
            if (LoadFromCache(_iconPath))
            {
                mIconPath = _iconPath;
                return;
            }

            mIconPath = _iconPath;

            // For example, "hero_01" gives the low-resolution path "hero_01_low".
            string lowResolutionPath = string.Format("{0}_low", mIconPath);

            // check failed handle
            if (!string.IsNullOrEmpty(_defaultIconPath))
            {
                mDefaultIconPath = _defaultIconPath;
                mFailHandle = IconLoadFailHandle.LoadDefaultIcon;
            }
            else
                mFailHandle = IconLoadFailHandle.None;


            // check low resolution cache
            if (LoadFromCache(lowResolutionPath))
            {
                // The low-resolution cache hit has already shown the texture and raised
                // Event_Loaded, so only the full load remains.
                mLowResolutionCleaner = GetLowResolutionCleaner(lowResolutionPath);
                mMainTextureCoroutine = mProcessMono.StartCoroutine(LoadIcon(mIconPath));
                return;
            }

            // The loading placeholder appears only when neither the full texture nor the low
            // texture is cached.
            SetLoading();

            string lowResolutionDefalt = string.Format("{0}_low", _defaultIconPath);
            mPreLoadCoroutine = mProcessMono.StartCoroutine(LoadIconPipeline(_iconPath, lowResolutionPath, lowResolutionDefalt));
        }

        protected override void CancelPreviousLoad()
        {
            // Extends the base cancel to cover the low-resolution coroutine and its load unit.
            base.CancelPreviousLoad();

            if (mPreLoadCoroutine != null)
            {
                mProcessMono.StopCoroutine(mPreLoadCoroutine);
                mPreLoadCoroutine = null;
            }

            if (mPreLoadUnit != null)
            {
                mPreLoadUnit.Cancel();
                mPreLoadUnit = null;
            }
        }

        /// <summary>
        /// 載入中狀態設定
        /// </summary>
        private void SetLoading()
        {
            // ToBlack shows a solid black image by tinting the white texture black. Default hides
            // the image. Any other value leaves it unchanged.
            switch (mLoadingAction)
            {
                case IconLoadPreAction.ToBlack:
                    mLoadImage.texture = Texture2D.whiteTexture;
                    mLoadImage.color = Color.black;
                    break;
                case IconLoadPreAction.Default:
                    mLoadImage.enabled = false;
                    break;
            }
        }

        /// <summary>
        /// 判斷載入
        /// </summary>
        /// <param name="_iconPath">原始path</param>
        /// <param name="_lowResolutionPath">低解析path</param>
        /// <param name="_lowResolutionDefault">低解析預設path</param>
        private IEnumerator LoadIconPipeline(string _iconPath, string _lowResolutionPath, string _lowResolutionDefault)
        {
            // load low resolution image
            mPreLoadUnit = AssetManUtility.SetIconFromBundle(mLoadImage, _lowResolutionPath);
            // The unit's wait runs as its own coroutine so that CancelPreviousLoad can stop it
            // through mLoadCo.
            mLoadCo = mProcessMono.StartCoroutine(mPreLoadUnit.Wait_co());
            yield return mLoadCo;

            // Success is judged only by whether the image holds a texture after the wait.
            bool isSucceed = mLoadImage.texture != null;
            IconLoadOverHandle(isSucceed);

            // Event_Loaded is raised here only when a low-resolution image appears; LoadIcon does
            // not raise it.
            if (isSucceed)
                OnLoadOver();

            // low resolution default icon load
            else
            {
                mPreLoadUnit = AssetManUtility.SetIconFromBundle(mLoadImage, _lowResolutionDefault);
                mLoadCo = mProcessMono.StartCoroutine(mPreLoadUnit.Wait_co());
                yield return mLoadCo;

                isSucceed = mLoadImage.texture != null;
                IconLoadOverHandle(isSucceed);

                if (isSucceed)
                    OnLoadOver();
            }

            // The pipeline's handles are cleared before the full stage starts, so a later cancel
            // targets only the full-resolution work.
            mPreLoadUnit = null;
            mLoadCo = null;
            mPreLoadCoroutine = null;

            // The cleaner is created even when both low-resolution attempts failed, so the low
            // path is still unloaded after the full stage.
            mLowResolutionCleaner = GetLowResolutionCleaner(_lowResolutionPath);

            // load high resolution image
            mMainTextureCoroutine = mProcessMono.StartCoroutine(LoadIcon(_iconPath));
        }

        /// <summary>
        /// 取得low cleaner
        /// </summary>
        private System.Action GetLowResolutionCleaner(string _path)
        {
            return new System.Action(() =>
            {
                // The pipeline coroutine is stopped only while the host object is active in the
                // hierarchy.
                if (mProcessMono.gameObject.activeInHierarchy && mPreLoadCoroutine != null)
                {
                    mProcessMono.StopCoroutine(mPreLoadCoroutine);
                    mPreLoadCoroutine = null;
                }

                if (mPreLoadUnit != null)
                {
                    mPreLoadUnit.Cancel();
                    mPreLoadUnit = null;
                }

                // Unloads the low-resolution texture by path once the full-resolution stage has
                // finished.
                AssetManUtility.UnloadTexture(_path);
            });
        }

        /// <summary>
        /// 載入icon資源
        /// </summary>
        private IEnumerator LoadIcon(string _iconPath)
        {
            mLoadUnit = AssetManUtility.SetIconFromBundle(mLoadImage, _iconPath);
            mLoadCo = mProcessMono.StartCoroutine(mLoadUnit.Wait_co());
            yield return mLoadCo;

            bool isSucceed = mLoadImage.texture != null;
            if (!isSucceed)
            {
                if (mFailHandle == IconLoadFailHandle.LoadDefaultIcon)
                {
                    mLoadUnit = AssetManUtility.SetIconFromBundle(mLoadImage, mDefaultIconPath);
                    mLoadCo = mProcessMono.StartCoroutine(mLoadUnit.Wait_co());
                    yield return mLoadCo;

                    isSucceed = mLoadImage.texture != null;
                }
            }

            // The cleaner runs whether the full or default icon loaded or not, so the low texture
            // is released in every case.
            if (mLowResolutionCleaner != null)
                mLowResolutionCleaner();

            // On failure this clears the texture, which also removes the low-resolution image that
            // was showing.
            IconLoadOverHandle(isSucceed);

            mMainTextureCoroutine = null;
            mLoadUnit = null;
            mLoadCo = null;
        }
    }
}

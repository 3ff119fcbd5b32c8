/*
 * Loads an icon into a RawImage in one step. It skips the load when the same path is already
 * showing, uses the asset cache when it can, and otherwise runs a coroutine on the host
 * MonoBehaviour that falls back to a default icon on failure. Each Load first cancels the
 * coroutine and load unit held in the base fields. Event_Loaded is raised when the coroutine ends,
 * whether or not it succeeded, and also at once when no load is needed.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex
{
    public class IconLoader : IconLoaderBase
    {
        public IconLoader(RawImage _image, MonoBehaviour _mono, IconLoadPreAction _loadingAction = IconLoadPreAction.Default)
        {
            mLoadImage = _image;
            mProcessMono = _mono;
            mLoadingAction = _loadingAction;
        }

        public override void Load(string _iconPath, string _defaultIconPath = "")
        {
            CancelPreviousLoad();

            // 不需重複載入
            if (!IsNeedReload(_iconPath) || string.IsNullOrEmpty(_iconPath))
            {
                // Reached when the path equals the current one and the image still has a texture,
                // or when the path is empty; both cases report the load as over.
                OnLoadOver();
                return;
            }

            if (LoadFromCache(_iconPath))
            {
                mIconPath = _iconPath;
                return;
            }

            mIconPath = _iconPath;

            // check failed handle
            if (!string.IsNullOrEmpty(_defaultIconPath))
            {
                mDefaultIconPath = _defaultIconPath;
                mFailHandle = IconLoadFailHandle.LoadDefaultIcon;
            }
            else
                mFailHandle = IconLoadFailHandle.None;

            // The placeholder is applied before the coroutine starts, so it shows while the bundle
            // loads.
            DoLoadPreaction();

            if (mProcessMono != null)
            {
                // Unity cannot start a coroutine on an inactive object, so the path is reset to
                // empty and the next Load of the same path sees a mismatch and reloads.
                if (!mProcessMono.gameObject.activeInHierarchy)
                {
                    DebugHelper.LogWarningFormat("IconLoader MonoBehaviour not active in hierarchy, Image: {0}", mLoadImage.name);
                    mIconPath = string.Empty;
                }
                else
                    mMainTextureCoroutine = mProcessMono.StartCoroutine(LoadIcon(mIconPath));
            }
            else
                DebugHelper.LogWarningFormat("IconLoader no process MonoBehaviour, Image: {0}", mLoadImage.name);
        }

        protected override void CancelPreviousLoad()
        {
            // Adds nothing to the base cancel.
            base.CancelPreviousLoad();
        }

        private void DoLoadPreaction()
        {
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

        private bool IsNeedReload(string _iconPath)
        {
            // True when the path differs or the image has lost its texture. Because mIconPath
            // starts empty, the first non-empty path always reloads.
            return !mIconPath.Equals(_iconPath) || (mLoadImage.texture == null);
        }

        private IEnumerator LoadIcon(string _iconPath)
        {
            // Loads mIconPath, which Load sets to the same path it passes in as _iconPath.
            mLoadUnit = AssetManUtility.SetIconFromBundle(mLoadImage, mIconPath);
            mLoadCo = mProcessMono.StartCoroutine(mLoadUnit.Wait_co());
            yield return mLoadCo;

            bool isSucceed = mLoadImage.texture != null;
            if (!isSucceed)
            {
                switch (mFailHandle)
                {
                    case IconLoadFailHandle.None:
                        break;
                    case IconLoadFailHandle.LoadDefaultIcon:
                        mLoadUnit = AssetManUtility.SetIconFromBundle(mLoadImage, mDefaultIconPath);
                        mLoadCo = mProcessMono.StartCoroutine(mLoadUnit.Wait_co());
                        yield return mLoadCo;
                        break;
                }

                // With no fallback configured, this recheck sees the same missing texture and
                // stays false.
                isSucceed = mLoadImage.texture != null;
            }

            IconLoadOverHandle(isSucceed);

            // Raised after success and after failure alike, unlike FastestIconLoader's
            // full-resolution stage.
            OnLoadOver();

            mMainTextureCoroutine = null;
            mLoadUnit = null;
            mLoadCo = null;
        }
    }
}

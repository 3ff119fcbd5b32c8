/*
 * Loads an icon into a RawImage through coroutines on a host MonoBehaviour, showing a
 * low-resolution "_low" variant before the full icon. Load cancels all earlier work, then tries
 * the cache in order: the full icon first, then the low-res icon, which also starts the full load.
 * Otherwise it shows a loading state and runs a pipeline: low-res, then the low-res default on
 * failure, then the full icon with a default fallback. Event_Loaded fires as soon as something can
 * be shown. IconLoadOverHandle restores visibility and tint after each stage.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby {
    public class FastestIconLoader : IIconLoader {
        /// <summary>
        /// Decided on each Load. The default icon is tried only when a default path was given.
        /// </summary>
        private IconLoadFailHandle mFailHandle;
        /// <summary>
        /// Chooses the placeholder SetLoading applies, which IconLoadOverHandle undoes on success.
        /// </summary>
        private IconLoadPreAction mLoadingAction = IconLoadPreAction.Default;

        private RawImage mLoadImage;
        private string mIconPath = string.Empty;
        private string mDefaultIconPath = string.Empty;

        private Coroutine mCoroutine;
        private Coroutine mPreLoadCoroutine;
        private SetIconFromBoundleUnit mLoadUnit;
        private SetIconFromBoundleUnit mPreLoadUnit;

        /// <summary>
        /// Host for every coroutine. Deactivating its GameObject stops them all.
        /// </summary>
        private readonly MonoBehaviour mProcessMono;

        public FastestIconLoader(RawImage _image, MonoBehaviour _mono, IconLoadPreAction _loadingAction) {
            mLoadImage = _image;
            mProcessMono = _mono;
            mLoadingAction = _loadingAction;
        }

        public Action Event_Loaded { get; set; }

        public void Load(string _iconPath, string _defaultIconPath = "") {
            // Everything from the previous request is stopped and cancelled first, so an older
            // load cannot overwrite the new texture.
            if (mPreLoadCoroutine != null) {
                mProcessMono.StopCoroutine(mPreLoadCoroutine);
                mPreLoadCoroutine = null;
            }
            if (mCoroutine != null) {
                mProcessMono.StopCoroutine(mCoroutine);
                mCoroutine = null;
            }
            if (mLoadUnit != null) {
                mLoadUnit.Cancel();
                mLoadUnit = null;
            }
            if (mPreLoadUnit != null) {
                mPreLoadUnit.Cancel();
                mPreLoadUnit = null;
            }

            // An empty path logs an error and still fires Event_Loaded, leaving the image
            // untouched.
            if (string.IsNullOrEmpty(_iconPath)) {
                DebugHelper.LogError("不存在的icon path");
                OnLoaded();
                return;
            }
            Texture2D icon = null;
            if (AssetMan.TryGetIcon(_iconPath, out icon)) {
                if (mLoadImage.texture != icon) {
                    mLoadImage.texture = icon;
                }
                OnLoaded();
                return;
            }
            mIconPath = _iconPath;
            // For example, "icons/a" becomes "icons/a_low".
            string iconPath = string.Format("{0}_low", mIconPath);
            if (!string.IsNullOrEmpty(_defaultIconPath)) {
                mDefaultIconPath = _defaultIconPath;
                mFailHandle = IconLoadFailHandle.LoadDefaultIcon;
            }
            else {
                mFailHandle = IconLoadFailHandle.None;
            }

            if (AssetMan.TryGetIcon(iconPath, out icon)) {
                if (mLoadImage.texture != icon) {
                     mLoadImage.texture = icon;
                }
                // The cached low-res icon counts as loaded, while the full icon keeps loading in
                // the background.
                OnLoaded();
                mCoroutine = mProcessMono.StartCoroutine(LoadIcon(mIconPath));
            }
            else {
                SetLoading();
                // With no default given, this is just "_low". The pipeline still tries it when the
                // low-res icon fails.
                string iconDefault = string.Format("{0}_low", _defaultIconPath);
                mPreLoadCoroutine = mProcessMono.StartCoroutine(
                    LoadIconPipeline(_iconPath, iconPath, iconDefault));
            }
        }

        private void SetLoading() {
            switch (mLoadingAction) {
                case IconLoadPreAction.ToBlack:
                    // The white texture tinted black gives a solid black placeholder.
                    mLoadImage.texture = Texture2D.whiteTexture;
                    mLoadImage.color = Color.black;
                    break;
                case IconLoadPreAction.Default:
                    // The Default placeholder simply hides the image until a stage succeeds.
                    mLoadImage.enabled = false;
                    break;
            }
        }

        private IEnumerator LoadIconPipeline(string _iconPath, string _lowResolutionPath, string _lowResolutionDefault) {
            if (mPreLoadUnit != null) {
                mPreLoadUnit.Cancel();
            }
            mPreLoadUnit = AssetManUtility.SetIconFromBundle(mLoadImage, _lowResolutionPath);
            yield return mProcessMono.StartCoroutine(mPreLoadUnit.Wait_co());
            // Success is judged by whether the unit left a texture on the image.
            bool isSucceed = mLoadImage.texture != null;
            IconLoadOverHandle(isSucceed);
            if (isSucceed) {
                OnLoaded();
            }
            else {
                SetIconFromBoundleUnit defUnit = AssetManUtility.SetIconFromBundle(mLoadImage,
                    _lowResolutionDefault);
                mPreLoadUnit = defUnit;
                yield return mProcessMono.StartCoroutine(defUnit.Wait_co());
                isSucceed = mLoadImage.texture != null;
                IconLoadOverHandle(isSucceed);
                if (isSucceed) {
                    OnLoaded();
                }
            }

            // The full icon is loaded after the low-res stage whatever its result, and the
            // pipeline waits on it.
            mCoroutine = mProcessMono.StartCoroutine(LoadIcon(_iconPath));
            yield return mCoroutine;
            AssetMan.Unload(_lowResolutionPath);
            mPreLoadCoroutine = null;
            mPreLoadUnit = null;
        }
        
        private IEnumerator LoadIcon(string _iconPath) {
            if (mLoadUnit != null) {
                mLoadUnit.Cancel();
            }
            mLoadUnit = AssetManUtility.SetIconFromBundle(mLoadImage, _iconPath);
            yield return mProcessMono.StartCoroutine(mLoadUnit.Wait_co());

            bool isSucceed = mLoadImage.texture != null;
            // The default icon is tried only when Load set LoadDefaultIcon.
            if (!isSucceed && mFailHandle == IconLoadFailHandle.LoadDefaultIcon) {
                SetIconFromBoundleUnit defUnit = AssetManUtility.SetIconFromBundle(mLoadImage,
                    mDefaultIconPath);
                mLoadUnit = defUnit;
                yield return mProcessMono.StartCoroutine(defUnit.Wait_co());
                isSucceed = mLoadImage.texture != null;
            }
            if (mPreLoadCoroutine != null) {
                mProcessMono.StopCoroutine(mPreLoadCoroutine);
                mPreLoadCoroutine = null;
            }
            IconLoadOverHandle(isSucceed);

            // Cleared so the next Load has nothing left to cancel.
            mCoroutine = null;
            mLoadUnit = null;
        }

        private void OnLoaded() {
            if (Event_Loaded != null) {
                Event_Loaded();
            }
        }

        private void IconLoadOverHandle(bool _isSucceed) {
            // The image may already have been destroyed, and Unity's null check catches that.
            if (mLoadImage == null) {
                return;
            }
            if (_isSucceed) {
                mLoadImage.enabled = true;
                switch (mLoadingAction) {
                    case IconLoadPreAction.Default:
                    case IconLoadPreAction.ToBlack:
                        // A white tint undoes the black placeholder.
                        mLoadImage.color = Color.white;
                        break;
                }
            }
            else {
                mLoadImage.texture = null;
                // On failure the texture is cleared. The image stays enabled only when it is a
                // raycast target, so it can still take clicks.
                mLoadImage.enabled = mLoadImage.raycastTarget;
            }
        }
    }
}

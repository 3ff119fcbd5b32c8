/*
 * Holds the state the icon loaders share: the target RawImage, the host MonoBehaviour, the running
 * coroutines and load unit, and the current and default icon paths. Subclasses override Load and
 * call the helpers here. CancelPreviousLoad stops work from an earlier call, LoadFromCache shows a
 * cached texture, IconLoadOverHandle sets the image's visibility from the outcome, and OnLoadOver
 * raises Event_Loaded.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex
{
    public class IconLoaderBase : IIconLoader
    {
        protected IconLoadFailHandle mFailHandle;
        protected RawImage mLoadImage;

        /// <summary>
        /// Outer coroutine running a subclass's load routine; mLoadCo holds the inner wait
        /// coroutine it yields on.
        /// </summary>
        protected Coroutine mMainTextureCoroutine;
        protected Coroutine mLoadCo;

        protected SetIconFromBoundleUnit mLoadUnit;
        protected MonoBehaviour mProcessMono;

        protected IconLoadPreAction mLoadingAction = IconLoadPreAction.Default;
        /// <summary>
        /// Starts as empty rather than null, so mIconPath.Equals can be called before any load.
        /// </summary>
        protected string mIconPath = string.Empty;
        protected string mDefaultIconPath = string.Empty;

        public System.Action Event_Loaded
        { get; set; }

        /// <summary>
        /// Does nothing here; each subclass supplies its own load.
        /// </summary>
        public virtual void Load(string _iconPath, string _defaultIconPath = "")
        {
        }

        protected void IconLoadOverHandle(bool _isSucceed)
        {
            if (mLoadImage == null)
                return;

            if (_isSucceed)
            {
                // On success the image is shown, and for ToBlack its black loading tint is reset
                // to white.
                mLoadImage.enabled = true;
                switch (mLoadingAction)
                {
                    case IconLoadPreAction.ToBlack:
                        mLoadImage.color = Color.white;
                        break;

                    case IconLoadPreAction.Default:
                        break;
                }
            }
            else
            {
                mLoadImage.texture = null;
                // On failure the texture is cleared, and the image stays enabled only when it is a
                // raycast target.
                mLoadImage.enabled = mLoadImage.raycastTarget;
            }
        }

        protected void OnLoadOver()
        {
            if (Event_Loaded != null)
                Event_Loaded();
        }

        protected virtual void CancelPreviousLoad()
        {
            // Stops the outer coroutine first, then cancels the load unit, then stops the inner
            // wait coroutine.
            if (mMainTextureCoroutine != null)
            {
                mProcessMono.StopCoroutine(mMainTextureCoroutine);
                mMainTextureCoroutine = null;
            }

            if (mLoadUnit != null)
            {
                mLoadUnit.Cancel();
                mLoadUnit = null;
            }

            if (mLoadCo != null)
            {
                mProcessMono.StopCoroutine(mLoadCo);
                mLoadCo = null;
            }
        }

        protected bool LoadFromCache(string _iconPath)
        { 
            Texture2D _texture = null;

            // On a hit, the texture is assigned only if it differs, marked as a success and
            // Event_Loaded is raised; callers return at once when this is true.
            if (AssetManUtility.TryGetIcon(_iconPath, out _texture))
            {
                if (mLoadImage.texture != _texture)
                    mLoadImage.texture = _texture;

                IconLoadOverHandle(true);
                OnLoadOver();
                return true;
            }
            return false;
        }
    }
}

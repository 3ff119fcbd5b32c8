/*
 * Loads icon textures and assigns them to RawImage targets through units that run on the Undead
 * coroutine runner and can be waited on or cancelled. SetIconUnit subclasses fetch a PNG or JPG
 * through AssetMan. SetIconFromBoundleUnit loads a texture from an asset bundle and caches it by
 * path in AssetManUtility.BundleTextureDict. LoadBundleIconUnit runs that same bundle path with no
 * image and then reads the cached texture. AssetManUtility builds role icon paths, starts the
 * units and drops cache entries.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine.UI;

namespace Ixvirex
{
	public class SetIconUnit : MyCustomYieldInstruction
	{
		private bool mCancel = false;
        public void Cancel()
        {
            mCancel = true;
        }
		/// <summary>
		/// Every exit path calls Done, so waiting code is released even when the path is empty or
		/// the unit is cancelled.
		/// </summary>
		public IEnumerator SetIcon_co( RawImage _img, string _iconPath )
		{
			if (string.IsNullOrEmpty (_iconPath)) {
				DebugHelper.LogError ("icon path is empty/null!!");
				Done ();
				yield break;
			}
			var loadUnit = StartDownload (_iconPath);
			yield return loadUnit.Wait (); 
			// Cancel only prevents the texture from being assigned; the download itself is still
			// awaited.
			if (mCancel) {
				Done ();
				yield break;
			}
			if (_img != null) {
				_img.texture = loadUnit.Target;
			}
			Done ();
		}
		protected virtual AssetMan.csIconBase StartDownload( string _iconPath )
		{
			return null;
		}
	}
	class SetIconUnit_PNG : SetIconUnit
	{
		protected override AssetMan.csIconBase StartDownload (string _iconPath)
		{
			return AssetMan.LoadIcon (_iconPath);
		}
	}
	class SetIconUnit_JPG : SetIconUnit
	{
		protected override AssetMan.csIconBase StartDownload (string _iconPath)
		{
			return AssetMan.LoadIconJPG (_iconPath);
		}
	}
	public class SetIconFromBoundleUnit : MyCustomYieldInstruction
	{
		private bool mCancel = false;
		public void Cancel()
		{
            // Stops the coroutine and the bundle download at once and marks the unit done, because
            // SetIcon_co will no longer reach its own Done.
            if( SetIconCo != null)
            {
                Undead.StopCo( SetIconCo );
                SetIconCo = null;
            }
			mCancel = true;
			IsDone = true;
            if( mDLUnit != null)
            {
                mDLUnit.Stop();
                mDLUnit = null;
            }
		}
		protected override void Done ()
		{
			base.Done ();
			SetIconCo = null;
			mDLUnit = null;
		}
		public Coroutine SetIconCo = null;
		private AssetMan.csBundleUnit mDLUnit;
		public IEnumerator SetIcon_co( RawImage _img, string _iconPath )
		{
			if (string.IsNullOrEmpty (_iconPath)) {
				Done ();
				yield break;
			}	
			Texture2D tex = null;
			// A texture already cached for this path skips the bundle load entirely.
			if ( AssetManUtility.BundleTextureDict.TryGetValue(_iconPath, out tex) == false )
			{
				mDLUnit = AssetMan.Load (_iconPath, true);
				yield return mDLUnit.Wait ();
				if (mDLUnit.IsSucceed) {
					// The asset inside the bundle is named by the file name without its extension,
					// so pic/role/b/a_1 loads the asset a_1.
					var assetName = Path.GetFileNameWithoutExtension (_iconPath);
					var loadReq = mDLUnit.Target.LoadAssetAsync<Texture2D>(assetName);
					yield return loadReq;
					if(loadReq.isDone) {	
						try{
							tex = loadReq.asset as Texture2D;
						}catch( System.Exception _ex ){
							tex = null;
							DebugHelper.LogException( _ex, _img );
						}
					}
					//Android can't load Texture, load TextAsset instead;
					var texAsset = tex == null ? mDLUnit.Target.LoadAsset<TextAsset>(assetName) : null;
					// The fallback decodes the TextAsset bytes into a new texture, and LoadImage
					// resizes the 1x1 placeholder to the image's own size.
					if (texAsset != null)
					{
						var texInByte = texAsset.bytes;
						yield return null;
						tex = new Texture2D(1,1);
						tex.Apply(false, true);
						yield return null;
						tex.LoadImage(texInByte);

					}
				} else {
					AssetMan.Unload (_iconPath);
				}
				// Only a non-null texture is cached, so a failed load is tried again on the next
				// request.
				if (tex != null) {
					AssetManUtility.BundleTextureDict [_iconPath] = tex;
				} 
			}

			if (mCancel) {
				Done ();
				yield break;
			}
			
			if (_img != null) {
				_img.texture = tex;
    			// The image is hidden when no texture was found.
    			_img.enabled = tex == null ? false : true;
			}
			Done ();
		}
	}

	public class LoadBundleIconUnit : MyCustomYieldInstruction
	{
		private Texture2D mTexture = null;


		public LoadBundleIconUnit()
		{

		}

		public Texture2D Texture
		{
			get{ return mTexture; }
		}

		public IEnumerator Load_co( string _path )
		{
			var setUnit = AssetManUtility.SetIconFromBundle (null, _path);
			yield return setUnit.Wait ();
			// TryGetValue sets mTexture to null when the load failed and nothing was cached.
			AssetManUtility.BundleTextureDict.TryGetValue (_path, out mTexture);
			Done ();
		}
	}

	class AssetManUtility
	{
		public static Dictionary<string, Texture2D> BundleTextureDict = new Dictionary<string, Texture2D> (); //存放圖片的路徑與更新後的圖片，方便直接給圖和stop做索引。
		public static bool TryGetIcon( string _name, out Texture2D _output )
		{
			return BundleTextureDict.TryGetValue( _name, out _output ) ;
		}
		public static string GetRoleHeadIconBigPath(string _role, string _skin)
		{
			// Returns an empty path when the role or skin is missing; otherwise role a with skin 1
			// gives pic/role/b/a_1.
			if (string.IsNullOrEmpty (_role) || string.IsNullOrEmpty (_skin))
			{
				return string.Empty;
			}
			return string.Format ("pic/role/b/{0}_{1}", _role, _skin);
		}
		public static string GetRoleHeadIconSmallPath(string _role, string _skin)
		{
			if (string.IsNullOrEmpty (_role) || string.IsNullOrEmpty (_skin))
			{
				return string.Empty;
			}
			return string.Format ("pic/role/s/{0}_head_{1}", _role, _skin);
		}

		public static string GetRoleBattleBackgroundIconPath( string _role, string _skin )
		{
			if (string.IsNullOrEmpty (_role) || string.IsNullOrEmpty (_skin))
			{
				return string.Empty;
			}
			return string.Format ("pic/role/l/{0}_battle_head_{1}", _role, _skin);
		}
		public static SetIconUnit SetIconPNG( RawImage _img, string _iconPath )
		{
			var unit = new SetIconUnit_PNG ();
			Undead.StartCo( unit.SetIcon_co (_img, _iconPath) );
			return unit;
		}
		public static SetIconUnit SetIconJPG( RawImage _img, string _iconPath )
		{
			var unit = new SetIconUnit_JPG ();
			Undead.StartCo( unit.SetIcon_co (_img, _iconPath) );
			return unit;
		}
		public static SetIconFromBoundleUnit SetIconFromBundle( RawImage _img, string _iconPath )
		{
			var unit = new SetIconFromBoundleUnit ();
			// The coroutine handle is kept so Cancel can stop it.
			unit.SetIconCo = Undead.StartCo (unit.SetIcon_co (_img, _iconPath));
			return unit;
		}
		public static LoadBundleIconUnit LoadIconFromBundle( string _iconPath)
		{
			var unit = new LoadBundleIconUnit ();
			Undead.StartCo (unit.Load_co (_iconPath));
			return unit;
		}
		public static void UnloadTexture( string _name )
		{
			// The bundle is unloaded even when no texture was cached under that name.
			if(BundleTextureDict.ContainsKey(_name))
			{
				BundleTextureDict.Remove( _name );
			}
			AssetMan.Unload( _name );
		}
		public static void ClearTextureCaching()
		{
			// Every cached path is unloaded before the dictionary is cleared, so the dictionary is
			// not modified while it is being enumerated.
			foreach(var itm in BundleTextureDict.Keys)
			{
				AssetMan.Unload( itm );
			}
			BundleTextureDict.Clear();
		}
	}
}

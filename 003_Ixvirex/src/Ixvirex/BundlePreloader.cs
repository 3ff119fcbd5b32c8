/*
 * Finds the asset bundles in AssetMapping that are neither loaded in AssetMan nor cached at their
 * mapped hash, then downloads them one by one on the Undead coroutine runner. CheckAndLoad builds
 * this list once, reports its size through Event_CheckCompleted and starts Loading, which reports
 * progress for each item. Interrupt stops loading after the current item and keeps the unfinished
 * keys for the next CheckAndLoad. Init stops the loader and forces a fresh check.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Ixvirex
{
	// UnityBundle 下載管理器
	public class BundlePreloader
	{
		public static event System.Action<int> Event_CheckCompleted;
		public static event System.Action<int,int> Event_LoadingProgress;
		public static event System.Action Event_Interrupt;

		private static List<string> mPreloadList = new List<string>();
		private static bool mIsChecked = false;
		public static bool IsLoading { get; private set; }
		public static bool IsCompleted { get; private set; }
		private static bool mIsInterrupt = false;
		private static Coroutine mLoader = null;
		public static void Init()
		{
			if( mLoader != null)
			{
				Undead.StopCo (mLoader);
			}
			mPreloadList.Clear ();
			mIsChecked = false;
			IsLoading = false;
			IsCompleted = false;
		}
		public static void CheckAndLoad()
		{
			mIsInterrupt = false;
			// 檢查要更新的Bundle
			if( mIsChecked == false )
			{
				IsLoading = false;
				var dictionary = AssetMapping.MappingDict;
				foreach( var pair in dictionary )
				{
					var key = pair.Key;
					var unit = pair.Value;
					if (AssetMan.HasAsset (key))
						continue;

					var aFileName = unit.FileName;
					var dataPath = Application.dataPath + "/../AssetBundles/" ;
					// Removes the parent step from the path; for example,
					// C:/Game/Assets/../AssetBundles/ becomes C:/Game/AssetBundles/.
					dataPath = dataPath.Replace("/Assets/../", "/");
					var bundleUrl = string.Format ("{0}{1}.{2}", dataPath, aFileName, AssetMan.BundleExtension).ToLower ();
					if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor) {
						bundleUrl = string.Format ("file://{0}",bundleUrl);
					}
					// A bundle already cached with the same Hash128 is skipped.
					if( Caching.IsVersionCached(bundleUrl, unit.Hash128) ){
						continue;
					}
					mPreloadList.Add (key);
				}
				mIsChecked = true;
			}
			var total = mPreloadList.Count;
			IsCompleted = (total == 0);
			if( Event_CheckCompleted != null )
			{
				Event_CheckCompleted.Invoke (total);
			}
			// Loading starts only when there is work to do and no loader is already running, so a
			// call made during loading does not start a second loader.
			if( (IsLoading == false) && (IsCompleted == false) )
			{
				mLoader = Undead.StartCo( Loading () );
			}
		}
		public static void Interrupt()
		{
			mIsInterrupt = true;
			if (Event_Interrupt != null)
				Event_Interrupt ();
		}
		private static IEnumerator Loading()
		{
			IsLoading = true;
			var total = mPreloadList.Count;
			var current = 0;
			var succeedCount = 0;
			var retryList = new List<string> ();
			for (int index = 0; index < total; ++index) {
				current = index+1;
				var key = mPreloadList[index];
				if( Event_LoadingProgress != null )
				{
					Event_LoadingProgress.Invoke (current, total);
				}
				var bundle = AssetMan.Load (key, false, false, false);
				yield return bundle.Wait ();
				if (bundle.IsDone) {
					++succeedCount;
				} else {
					retryList.Add (key);
					DebugHelper.LogWarningFormat ("下載失敗:{0}", bundle.Name);
				}
				// The interrupt flag is checked only after the current load has been awaited.
				if (mIsInterrupt) {
					break;
				}
			}
			if (total > 0) {
				if (mIsInterrupt) {
					if (current < total) {
						// Keeps the failed keys followed by the keys never tried. For example,
						// with total 10 and a stop after item 4, items 5–10 follow the failures,
						// and the next CheckAndLoad loads only these.
						var remainList = mPreloadList.GetRange (current, total - current);
						retryList.AddRange (remainList);
						mPreloadList = retryList;
						mIsInterrupt = false;
						IsLoading = false;
						yield break;
					}
				}
			}
			/////檢測是否下載完成
			IsCompleted = (succeedCount == total);
			IsLoading = false;
			if( Event_LoadingProgress != null )
			{
				Event_LoadingProgress.Invoke (total, total); 
			}
		}
	}
}

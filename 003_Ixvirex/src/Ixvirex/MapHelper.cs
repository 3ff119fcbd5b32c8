/*
 * Builds map bundle paths and reads a map's list of referenced assets. Load_co is a coroutine: it
 * loads the map's _ref bundle, reads the TextAsset of the same name, and adds a map/ path for each
 * non-blank line to AssetList. A failed load, a missing asset, empty text or an exception is
 * logged and ends the coroutine, and AssetList keeps whatever was already added. AssetList is
 * never cleared, so running Load_co twice on one loader adds the entries again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Ixvirex
{
	internal class MapHelper
	{
		public static string GetMapPath(string _mapId)
		{
			return string.Format("map/{0}", _mapId);
		}
		
		public class RefResLoader
		{
			private List<string> mAssetList = new List<string>();

			public List<string> AssetList
			{
				get { return this.mAssetList; }
			}
			
			public IEnumerator Load_co(string _mapId)
			{
				string relPath = string.Format("map/{0}_ref", _mapId);
				AssetMan.csBundleUnit loadUnit = AssetMan.Load(relPath, true);
				// Waits for the bundle to finish loading before checking whether it succeeded.
				yield return loadUnit.Wait();
				
				if (!loadUnit.IsSucceed)
				{
					DebugHelper.LogErrorFormat("下載地圖_ref失敗 : {0}", _mapId);
					yield break;
				}
				
				TextAsset refInfoAsset = loadUnit.Target.LoadAsset<TextAsset>(string.Format("{0}_ref", _mapId));
				if (refInfoAsset == null)
				{
					DebugHelper.LogErrorFormat("_ref.TextAsset有誤 : {0}", _mapId);
					yield break;
				}
				
				if (string.IsNullOrEmpty(refInfoAsset.text))
				{
					DebugHelper.LogErrorFormat("_ref.TextAsset 是空的 : {0}", _mapId);
					yield break;
				}
				
				try
				{
					// Split on '\n' and strip a trailing '\r' from each name;
					// blank lines are skipped.
					string[] refAssets = refInfoAsset.text.Split('\n');
					if (refAssets != null && refAssets.Length > 0)
					{
						for (int i = 0; i < refAssets.Length; ++i)
						{
							string asset = refAssets[i].TrimEnd('\r');
							if (!string.IsNullOrEmpty(asset))
							{
								// Example: the line "Rock_A\r" becomes "map/rock_a".
								var newAssetName = string.Format("map/{0}", asset.ToLower());
								AssetList.Add(newAssetName);
							}
						}
					}
					else
					{
						DebugHelper.LogErrorFormat("_ref.內容 : {0}", _mapId);
					}
				}
				catch (Exception _e)
				{
					DebugHelper.LogErrorFormat("解析 _ref 遭遇錯誤 : {0}, {1} {2}", _mapId, _e.Message, _e.StackTrace);
				}
			}
		}
	}
}

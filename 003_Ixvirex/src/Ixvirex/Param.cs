/*
 * Fetches remote configuration and applies it to asset loading. GetParam clears Inited and starts
 * GetParam_co, which queries the primary endpoint; if that returns an error or the body fails to
 * decode, it resubmits to a fallback address. DecodingParam turns the JSON into a new DataClass,
 * which replaces the static Data only on success. The coroutine then chooses the bundle folder,
 * matching the app version through GetBundleVersion, sets the icon folders and sets Inited. On
 * failure Data keeps its previous value and Inited stays false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

namespace Ixvirex
{
	internal class Param
	{
		public class DataClass
		{
			public class Bundle_Mapping
			{
				public string ver;

				public string bundle;
			}
			public string[] bundle;

			public string[] icon;

			public string[] icon_language;
			public string[] mapList;

			public Param.DataClass.Bundle_Mapping[] bundle_mapping;

			public string testServer;

			public bool crcCheck;

			/// <summary>
			/// Filled by DecodingParam from exerciseMap through LoadExerciseMap; null on an
			/// instance that was never decoded.
			/// </summary>
			public Dictionary<GameMode, List<string>> AvailableMaps
			{
				get;
				private set;
			}

			public DataClass()
			{
				this.mapList = new string[0];
			}

			public void LoadExerciseMap(Dictionary<GameMode, List<string>> _maps)
			{
				this.AvailableMaps = _maps;
			}

			/// <summary>
			/// Scans bundle_mapping in stored order and returns the bundle of the first entry whose
			/// ver is not above the app's major.minor, so list order decides which threshold wins.
			/// Returns empty when there are no mappings, the version lacks three numeric parts, or
			/// nothing matches.
			/// </summary>
			public string GetBundleVersion(string _version)
			{
				if (this.bundle_mapping == null || this.bundle_mapping.Length < 1)
				{
					LoggerBase<Fred>.Error(new object[]
					{
						"沒有mapping data, 跳過比對 : ",
						_version
					});
					return string.Empty;
				}
				int[] array = Tools.ToInt32Array(_version.Split(new char[]
				{
					'.'
				}));
				if (array == null || array.Length != 3)
				{
					LoggerBase<Fred>.Error(new object[]
					{
						"非法的版本格式 : ",
						_version
					});
					return string.Empty;
				}
				// The patch part is dropped: "2.3.7" gives (2*10+3)*0.1 = 2.3, so with mappings
				// "2.5" then "2.0" the first is skipped and the second bundle is returned.
				float num = (float)(array[0] * 10 + array[1]) * 0.1f;
				for (int i = 0; i < this.bundle_mapping.Length; i++)
				{
					Param.DataClass.Bundle_Mapping bundle_Mapping = this.bundle_mapping[i];
					float num2 = Tools.ToSingle(bundle_Mapping.ver);
					if (num >= num2)
					{
						return bundle_Mapping.bundle;
					}
				}
				LoggerBase<Fred>.Error("沒有對應的版本(不太可能)");
				return string.Empty;
			}
		}

		private const string PARAM_URL = "https://config.example/gunsrushm/param.php";

		private const string PARAM_URL_IP = "http://203.0.113.10/gunsrushm/param.php";

		private const string PARAM_ONLINE = "online";

		private const string PARAM_VERSION = "1";

		public static Param.DataClass Data = new Param.DataClass();

		public static string Server
		{
			get;
			set;
		}

		public static string AssetsSource
		{
			get;
			set;
		}

		public static bool Inited
		{
			get;
			private set;
		}

		/// <summary>
		/// Inited is cleared first, so callers can yield on the returned instruction and then read
		/// Inited to learn whether this fetch succeeded.
		/// </summary>
		public static YieldInstruction GetParam()
		{
			Param.Inited = false;
			return Undead.StartCo(Param.GetParam_co());
		}

		private static IEnumerator GetParam_co()
		{
			UnityHttpRequest hr = new UnityHttpRequest(Undead.Instance, "https://config.example/gunsrushm/param.php", UnityHttpRequest.emHttpMethod.Get);
			hr.AppendRandomStringForRefresh = true;
			DebugHelper.LogFormat("server [{0}], assets [{1}]", new object[]
			{
				Param.Server,
				Param.AssetsSource
			});
			if (!string.IsNullOrEmpty(Param.Server))
			{
				hr.SetParam("test", Param.Server);
			}
			hr.SetParam("version", "1");
			// Only "online", "pre_client" and "test" are forwarded as ftest; any other source,
			// including "local", adds nothing.
			if (Param.AssetsSource != null)
			{
				if (!(Param.AssetsSource == "online") && !(Param.AssetsSource == "pre_client"))
				{
					if (Param.AssetsSource == "test")
					{
						hr.SetParam("ftest", Param.AssetsSource);
					}
				}
				else
				{
					hr.SetParam("ftest", Param.AssetsSource);
				}
			}
			hr.Submit(15f);
			yield return hr.Wait();
			// isOk turns true only when there is no HTTP error and decoding completes; a decode
			// exception is logged and counts as a failure.
			bool isOk = false;
			try
			{
				if (string.IsNullOrEmpty(hr.WWW.error))
				{
					Param.Data = Param.DecodingParam(hr.WWW.text);
					isOk = true;
				}
			}
			catch (Exception ex)
			{
				Exception e = ex;
				DebugHelper.LogException(e);
			}
			if (!isOk)
			{
				// The retry reuses the same request and its parameters, changing only the Url.
				hr.Url = "http://203.0.113.10/gunsrushm/param.php";
				hr.Submit(15f);
				yield return hr.Wait();
				try
				{
					if (string.IsNullOrEmpty(hr.WWW.error))
					{
						Param.Data = Param.DecodingParam(hr.WWW.text);
						isOk = true;
					}
				}
				catch (Exception ex2)
				{
					Exception e2 = ex2;
					DebugHelper.LogException(e2);
				}
			}
			string platformPath = "an";
			if (isOk)
			{
				// A "local" source switches AssetMan to local files and ignores the bundle data;
				// otherwise the server bundle list is used with the matched bundle, which is empty
				// if GetBundleVersion found no match.
				if ("local".Equals(Param.AssetsSource))
				{
					AssetMan.UseLocalFolder(true, Param.Data.crcCheck);
				}
				else
				{
					AssetMan.SetFolder(Param.Data.bundle, true, platformPath, Param.Data.GetBundleVersion(Platform.getAppVersion()), Param.Data.crcCheck);
				}
				AssetMan.SetIconFolder(Param.Data.icon, Param.Data.icon_language);
				Param.Inited = true;
				DebugHelper.LogFormat("GetParam_co succeed:{0}", new object[]
				{
					hr.WWW.text
				});
			}
			else
			{
				DebugHelper.LogErrorFormat("GetParam_co failed : {0}", new object[]
				{
					hr.WWW.error
				});
			}
			yield break;
		}

		/// <summary>
		/// crcCheck is true only for the value 1, and a missing bundle_mapping yields an empty
		/// array, which later makes GetBundleVersion log and return empty.
		/// </summary>
		private static Param.DataClass DecodingParam(string _json)
		{
			Dictionary<string, object> dictionary = JsonReader.Deserialize(_json) as Dictionary<string, object>;
			Param.DataClass dataClass = new Param.DataClass();
			dataClass.bundle = Tools.ToStringArray(ObjectUtility.GetListValue<string, object>(dictionary, "bundle", null));
			dataClass.icon = Tools.ToStringArray(ObjectUtility.GetListValue<string, object>(dictionary, "icon", null));
			dataClass.icon_language = Tools.ToStringArray(ObjectUtility.GetListValue<string, object>(dictionary, "icon_language", null));
			dataClass.mapList = Tools.ToStringArray(ObjectUtility.GetListValue<string, object>(dictionary, "mapList", null));
			dataClass.testServer = DataExtension.GetString(dictionary, "testServer");
			dataClass.crcCheck = (DataExtension.GetInt(dictionary, "crcCheck") == 1);
			List<object> listValue = ObjectUtility.GetListValue<string, object>(dictionary, "bundle_mapping", null);
			int count = (listValue != null) ? listValue.Count : 0;
			dataClass.bundle_mapping = new Param.DataClass.Bundle_Mapping[count];
			for (int i = 0; i < count; i++)
			{
				Dictionary<string, object> dictionary2 = listValue[i] as Dictionary<string, object>;
				Param.DataClass.Bundle_Mapping bundle_Mapping = new Param.DataClass.Bundle_Mapping();
				bundle_Mapping.ver = ObjectUtility.GetStringValue<string, object>(dictionary2, "ver", string.Empty);
				bundle_Mapping.bundle = ObjectUtility.GetStringValue<string, object>(dictionary2, "bundle", string.Empty);
				dataClass.bundle_mapping[i] = bundle_Mapping;
			}
			// Keys are numeric strings cast to GameMode, e.g. "2" becomes (GameMode)2; a value
			// that is not a list throws at list.Count, and GetParam_co catches that as a failed
			// attempt.
			Dictionary<string, object> dictionaryValue = ObjectUtility.GetDictionaryValue<string, object>(dictionary, "exerciseMap", null);
			Dictionary<GameMode, List<string>> dictionary3 = new Dictionary<GameMode, List<string>>();
			if (dictionaryValue != null)
			{
				foreach (KeyValuePair<string, object> current in dictionaryValue)
				{
					GameMode key = (GameMode)Tools.ToInt32(current.Key);
					List<object> list = current.Value as List<object>;
					List<string> list2 = new List<string>();
					for (int j = 0; j < list.Count; j++)
					{
						list2.Add(Tools.ToString(list[j]));
					}
					dictionary3.Add(key, list2);
				}
			}
			// An absent exerciseMap stores an empty map, never null.
			dataClass.LoadExerciseMap(dictionary3);
			return dataClass;
		}
	}
}

/*
 * Loads the manifest bundle "mp" and builds a name-to-entry table that bundle units use to load
 * through the Unity cache with a hash and CRC. Init starts the build and returns a
 * YieldInstruction to wait on; lookups return null until the build completes without failure.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Eng = LoggerBase<Fred>;
using Object = UnityEngine.Object;

namespace Ixvirex {
	public class AssetMapping {
		/// <summary>
		/// Computes Hash128 once from the manifest entry; FileName and Crc are read from the entry
		/// on each access.
		/// </summary>
		public class Unit {
			public Unit(ManifestElement _fest) {
				Manifest = _fest;

				Hash128 = _fest.GetHash128();
			}

			public string FileName {
				get {
					return Manifest.FileName;
				}
			}

			public uint Crc {
				get {
					return Manifest.Crc;
				}
			}

			public Hash128 Hash128 { get; private set; }
			public ManifestElement Manifest { get; private set; }
		}

		private Dictionary<string, Unit> mMappingDict = new Dictionary<string, Unit>();

		#region static
		static AssetMapping Singleton = null;
		public static bool Inited { get; private set; }
		public static bool HasFailures { get; private set; }

		public static Dictionary<string, Unit> MappingDict {
			get {
				return Singleton.mMappingDict;
			}
		}

		/// <summary>
		/// Resets Inited and HasFailures on every call, so lookups return null until this run
		/// finishes.
		/// </summary>
		public static YieldInstruction Init() {
			if (Singleton == null) {
				Singleton = new AssetMapping();
			}

			Inited = false;
			HasFailures = false;

			return Undead.StartCo(Singleton.Init_co());
		}

		public static Unit GetMappingData(string _key) {
			if (Inited) {
				Unit output = null;
				Singleton.TryGetData(_key, out output);
				return output;
			}

			return null;
		}

		/// <summary>
		/// When CrcCheck is off nothing is loaded and Inited stays false, so bundle units never
		/// read from the cache.
		/// </summary>
		IEnumerator Init_co() {
			mMappingDict.Clear();

			if (AssetMan.CrcCheck) {
				// IgnoreCrc is true, so the manifest bundle itself is always downloaded without
				// the cache check, and it is kept in mAssetDict.
				var unit = AssetMan.Load("mp", true, false, true);
				yield return unit.Wait();

				ManifestScriptable mfScriptable = null;
				if (unit.IsSucceed) {
					mfScriptable = unit.Target.LoadAsset<ManifestScriptable>("mp");
					if (mfScriptable == null) {
						HasFailures = true;
						yield break;
					}
				} else {
					Eng.Error("無 mapping data.");
					HasFailures = true;
					yield break;
				}

				//============================================

				// -- 強制等一個 frame.
				yield return null;

				// -- check mp data.
				if (mfScriptable == null) {
					HasFailures = true;
					yield break;
				}

				// -- process		
				int count = 0;
				for (int i = 0; i < mfScriptable.Content.Count; i++) {
					ManifestElement me = mfScriptable.Content[i];

					// The first entry for a file name wins; later duplicates are logged and
					// skipped.
					if (mMappingDict.ContainsKey(me.FileName)) {
						Eng.Error("重複的資源名稱 : ", me.FileName);
						continue;
					}

					var mappingUnit = new Unit(me);
					mMappingDict.Add(mappingUnit.FileName, mappingUnit);

				// --- Action 太多, 造成 mobile 當機
					if (((count++) % 50) == 0) {
						yield return null;
					}
				} // foreach Content

				// Reached only after every entry is processed; every failure path above exits
				// before this.
				Inited = true;

			} // if AssetMan.CrcCheck

			// -- Done!
			yield break;
		}
		#endregion

		bool HasData(string _name) {
			return mMappingDict.ContainsKey(_name);
		}

		bool TryGetData(string _name, out Unit _data) {
			return mMappingDict.TryGetValue(_name, out _data);
		}
	}
}

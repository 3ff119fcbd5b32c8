/*
 * Downloads asset bundles and icon textures on demand and keeps the results in two dictionaries
 * keyed by name. Callers create a load unit through Load, LoadIcon, LoadIconJPG or
 * LoadIconDirectly, or queue a csBundleList with StartLoad, and get the unit back to wait on or
 * subscribe to. A coroutine on the single AssetMan component takes units from a queue and runs
 * them strictly one at a time. Each unit resolves its own URL list and stores its result in the
 * shared dictionaries through HoldAsset or HoldIcon. Init must run before any static member, and
 * SetFolder must run before bundle loads, since the bundle extension and download folders come
 * from it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Ixvirex {
	public class AssetMan : MonoBehaviour {
		/// <summary>
		/// Every static member reads through this reference, so any call before Init has attached
		/// the component throws.
		/// </summary>
		static AssetMan Instance;

		/// <summary>
		/// Set by SetFolder; bundle units may read from the Unity cache only when both this and
		/// mCrcCheck are true.
		/// </summary>
		private bool mUseCache;
		private bool mCrcCheck;
		/// <summary>
		/// True while one unit is being processed; Updating_co takes no new unit from the queue
		/// until it is cleared again.
		/// </summary>
		private bool mIsLoading;

		/// <summary>
		/// Stays null until SetFolder assigns "gs"; bundle file names are built as name + "." +
		/// this value.
		/// </summary>
		public static string BundleExtension { get; private set; }

		/// <summary>
		/// Holds only bundles loaded with IsNeedSave; a unit whose name is already here is finished
		/// from this entry without downloading.
		/// </summary>
		private Dictionary<string, AssetBundle> mAssetDict = new Dictionary<string, AssetBundle>();

		// online url
		private string[] mAssetFolderArr = new string[0];

		private AssetMapping mAssetMapping = new AssetMapping();

		/// <summary>
		/// Keyed by the icon path including its extension, or by the full URL for direct loads;
		/// csIconBase checks it on construction and before downloading.
		/// </summary>
		private Dictionary<string, Texture2D> mIconDict = new Dictionary<string, Texture2D>();

		// online url
		private string[] mIconFolderArr = new string[0];

		// depend on language. english, chinese, etc.
		private string[] mIconLanguageDependedFolderArr = new string[0];

		#region Init
		/// <summary>
		/// Adds the AssetMan component to Undead.Root only while Instance is null, then passes it
		/// and Instance by ref to Tools._Static.InitStaticVariable, so repeated calls attach
		/// nothing new.
		/// </summary>
		public static void Init() {
			var root = Undead.Root;
			if (Instance == null) {
				// -- Create Instance
				var script = root.AddMissingComponent<AssetMan>();
				Tools._Static.InitStaticVariable(script, ref Instance);
			}
		} // Init

		#endregion

		#region Queue

		/// <summary>
		/// Units wait here in request order; Updating_co dequeues one only when no unit is loading.
		/// </summary>
		Queue<csLoadUnit> mLoadQueue = new Queue<csLoadUnit>();

		private static void RequestLoad(csLoadUnit _unit) {
			Instance.PutInLoadQueue(_unit);
		}

		/// <summary>
		/// Units already done are dropped, e.g. an icon found in mIconDict by its constructor, so
		/// they never take a turn in the queue.
		/// </summary>
		private void PutInLoadQueue(csLoadUnit _unit) {
			if (_unit.IsDone)
				return;

			mLoadQueue.Enqueue(_unit);
		}
		#endregion

		#region Set folder

		/// <summary>
		/// Rewrites each entry of the passed array in place into folder/platform/version/ with
		/// doubled slashes removed, so the caller's array is changed too; a null array leaves the
		/// folder list null.
		/// </summary>
		public static void SetFolder(string[] _folderArr, bool _useCache, string _platformPath, string _bundleVersion, bool _crcCheck) {
			Instance.mAssetFolderArr = _folderArr;
			BundleExtension = "gs";
			Instance.mUseCache = _useCache;
			Instance.mCrcCheck = _crcCheck;

			if (Instance.mAssetFolderArr != null) {
				for (int i = 0; i < Instance.mAssetFolderArr.Length; i++) {
					string url = Instance.mAssetFolderArr[i];
					url = ClearExtraSlash(string.Format("{0}/{1}/{2}/", url, _platformPath, _bundleVersion));

					Instance.mAssetFolderArr[i] = url;
				}
			}
		}

		public static void UseLocalFolder(bool _useCache, bool _crcCheck) {
			// Throws unconditionally, so any call ends in an exception.
			throw new Exception("不應該在 editor 以外的環境使用 local folder!!");
		}

		private static string ClearExtraSlash(string _path) {
			string kSPLITTER = "://";
			int idx = _path.IndexOf(kSPLITTER);
			if (idx == -1) {
				if (_path.IndexOf("//") == -1)
					return _path;

				return ClearExtraSlash(_path.Replace("//", "/"));
			} else {
				int beginIdx = idx + kSPLITTER.Length;
				string leftSide = _path.Substring(0, beginIdx);
				string rightSide = _path.Substring(beginIdx);
				return string.Format("{0}{1}", leftSide, ClearExtraSlash(rightSide));
			}
		}

		#endregion

		#region Query

		public static bool HasAsset(string _name) {
			return Instance.mAssetDict.ContainsKey(_name);
		}

		public static bool TryGetAsset(string _name, out AssetBundle _output) {
			return Instance.mAssetDict.TryGetValue(_name, out _output);
		}

		#endregion

		#region Folder

		public static int FolderCount {
			get {
				return Instance.mAssetFolderArr.Length;
			}
		}

		public static string GetFolder(int _index) {
			return Instance.mAssetFolderArr[_index];
		}

		public static bool UseCache {
			get {
				return Instance.mUseCache;
			}
		}

		public static bool CrcCheck {
			get {
				return Instance.mCrcCheck;
			}
		}
		#endregion

		#region Hold/Release

		/// <summary>
		/// A duplicate name is logged as an error but still overwrites the stored bundle.
		/// </summary>
		private static void HoldAsset(string _name, AssetBundle _ab) {
			if (Instance.mAssetDict.ContainsKey(_name)) {
				DebugHelper.LogErrorFormat("重複的asset : {0}", _name);
			}
			Instance.mAssetDict[_name] = _ab;
		}

		#endregion

		private static AssetMapping smAssetMapping {
			get {
				return Instance.mAssetMapping;
			}
		}

		#region Load

		/// <summary>
		/// The unit is only queued here; the caller waits with Wait() or Event_OnDone and reads
		/// Target or IsSucceed afterwards.
		/// </summary>
		public static csBundleUnit Load(string _name, bool _isNeedSave) {
			return Instance.CreateAndPush(_name, _isNeedSave);
		}

		public static csBundleUnit Load(string _name, bool _isNeedSave, bool _isEncryption, bool _ignoreCrc) {
			return Instance.CreateAndPush(_name, _isNeedSave, _isEncryption, _ignoreCrc);
		}

		/// <summary>
		/// Unloads the bundle together with its loaded objects, then removes the key whether or not
		/// it was present.
		/// </summary>
		public static void Unload(string _name) {
			AssetBundle ab;
			if (Instance.mAssetDict.TryGetValue(_name, out ab) && (ab != null)) {
				ab.Unload(true);
			}
			Instance.mAssetDict.Remove(_name);
		}
		#endregion

		#region Push Create

		private csBundleUnit CreateAndPush(string _name, bool _isNeedSave) {
			var unit = new csBundleUnit(_name, _isNeedSave);
			PutInLoadQueue(unit);

			return unit;
		}

		private csBundleUnit CreateAndPush(string _name, bool _isNeedSave, bool _isEncryption, bool _ignoreCrc) {
			var unit = new csBundleUnit(_name, _isNeedSave, _isEncryption, _ignoreCrc);
			PutInLoadQueue(unit);

			return unit;
		}
		#endregion

		#region Icon

		/// <summary>
		/// _languageDependedFolderArr : depend on language. english, chinese, etc.
		/// </summary>
		/// <param name="_folderArr"></param>
		/// <param name="_languageDependedFolderArr"></param>
		public static void SetIconFolder(string[] _folderArr, string[] _languageDependedFolderArr) {
			Instance.mIconFolderArr = _folderArr;
			Instance.mIconLanguageDependedFolderArr = _languageDependedFolderArr;
		}

		public static bool TryGetIcon(string _name, out Texture2D _output) {
			return Instance.mIconDict.TryGetValue(_name, out _output);
		}

		public static Texture2D DefaultIcon {
			get {
				return null;
			}
		}

		/// <summary>
		/// The ".png" suffix is part of both the download path and the mIconDict key, so the same
		/// name loaded as JPG is a separate entry.
		/// </summary>
		public static csIconBase LoadIcon(string _name, bool _isLanguageDepended = false) {
			string name2 = _name + ".png";
			return Instance.CreateAndPushIcon(name2, _isLanguageDepended);
		}

		public static csIconBase LoadIconJPG(string _name, bool _isLanguageDepended = false) {
			string name2 = _name + ".jpg";

			return Instance.CreateAndPushIcon(name2, _isLanguageDepended);
		}

		/// <summary>
		/// The URL itself is the cache key and the only address tried.
		/// </summary>
		public static csIconBase LoadIconDirectly(string _url) {
			return Instance.CreateAndIconDirectly(_url);
		}

		#endregion

		#region Setter Getter

		private static int IconFolderCount {
			get {
				return Instance.mIconFolderArr.Length;
			}
		}

		private static string GetIconFolder(int _index) {
			return Instance.mIconFolderArr[_index];
		}

		private static int IconLanguageDependedFolderCount {
			get {
				return Instance.mIconLanguageDependedFolderArr.Length;
			}
		}

		private static string GetIconLanguageDependedFolder(int _index) {
			return Instance.mIconLanguageDependedFolderArr[_index];
		}

		#endregion

		#region Hold/Release

		/// <summary>
		/// A duplicate key is logged as an error but the new texture replaces the old one.
		/// </summary>
		private static void HoldIcon(string _key, Texture2D _tex) {
			if (Instance.mIconDict.ContainsKey(_key)) {
				DebugHelper.LogErrorFormat("iconDict already has [{0}]", _key);
			}
			Instance.mIconDict[_key] = _tex;
		}

		#endregion

		#region Push Create

		/// <summary>
		/// Language-dependent units search only the language folders; the others search the icon
		/// folders and then a default.
		/// </summary>
		private csIconBase CreateAndPushIcon(string _path, bool _isLanguageDepended = false) {
			csIconBase unit = null;
			if (_isLanguageDepended) {
				unit = new csIconLanguageDependedUnit(_path);
			} else {
				unit = new csIconUnit(_path);
			}

			PutInLoadQueue(unit);

			return unit;
		}

		private csIconBase CreateAndIconDirectly(string _url) {
			var unit = new csIconDirectlyUnit(_url);
			PutInLoadQueue(unit);

			return unit;
		}
		#endregion

	#region System

		public void Start() {
			StartCoroutine(Updating_co());
		}

		/// <summary>
		/// Runs for the component's whole life, checking the queue once per frame; units queued
		/// while one is loading stay queued until it finishes.
		/// </summary>
		IEnumerator Updating_co() {
			while (true) {
				// -- 載入中要將新的項目放進 queue. 等下次要載入時才去 deque.
				// -- 這樣才能排序
				if (mLoadQueue.Count > 0 && !mIsLoading) {
					yield return StartCoroutine(Process_co(mLoadQueue.Dequeue()));
				}

				yield return null;
			} // while updating.
		} // Updating_co

		/// <summary>
		/// mIsLoading brackets the unit's own coroutine, so the next unit starts only after this
		/// one's Proccess_co has completed.
		/// </summary>
		IEnumerator Process_co(csLoadUnit _unit) {
			StartProcess();
			yield return StartCoroutine(_unit.Proccess_co());
			FinishProcess();
		}

		private void StartProcess() {
			mIsLoading = true;
		}

		private void FinishProcess() {
			mIsLoading = false;
		}
	#endregion

	#region unit

		public enum emAssetType {
			Base,

			AssetBundle,
			AssetBundleList,

			IconBase,
			IconClassic, // 使用 default id 的 iconBase
			IconNormal,
			Icon_LanguageDepended,
		}

		/// <summary>
		/// Common state for every queued unit: a done flag that raises Event_OnDone, a stop flag,
		/// and a per-frame wait.
		/// </summary>
		public abstract class csLoadUnit {
			protected bool mIsDone;

			public event Action<csLoadUnit> Event_OnDone;
			public event Action<csLoadUnit> Event_OnStop;

			public csLoadUnit() {
				IsDone = false;
			}

			public virtual emAssetType UnitType {
				get {
					return emAssetType.Base;
				}
			}

			/// <summary>
			/// Event_OnDone fires on each assignment of true, and never on false.
			/// </summary>
			public virtual bool IsDone {
				get {
					return mIsDone;
				}

				protected set {
					mIsDone = value;

					if ((Event_OnDone != null) && value) {
						Event_OnDone(this);
					}
				}
			}
			public bool IsStopped { get; protected set; }

			public abstract IEnumerator Proccess_co();

			/// <summary>
			/// Polls IsDone once per frame; a unit that never becomes done keeps this coroutine
			/// running.
			/// </summary>
			public virtual IEnumerator Wait_co() {
				while (true) {
					if (IsDone)
						break;

					yield return null;
				}
			}

			public YieldInstruction Wait() {
				return Undead.StartCo(Wait_co());
			}

			/// <summary>
			/// Sets IsStopped before HandleStop and Event_OnStop, so both already see the stopped
			/// state.
			/// </summary>
			public void Stop() {
				IsStopped = true;
				HandleStop();

				if (Event_OnStop != null) {
					Event_OnStop(this);
				}
			}

			protected virtual void HandleStop() {
			}
		}

		public abstract class csAssetUnitBase<T> : csLoadUnit where T : class {
			public WWW WWW;

			public T Target;

			// -- for Process_co
			public T TempForProcess;


			protected csAssetUnitBase() {
			}

			/// <summary>
			/// Without a WWW it reports only 0 or 1 from IsDone; with one it reports the WWW's own
			/// progress, including for a unit finished from the cache after an earlier attempt.
			/// </summary>
			public float Progress {
				get {
					float num = 0f;
					if (WWW == null) {
						num = (!IsDone) ? 0f : 1f;
					} else {
						num = WWW.progress;
					}

					return num;
				}
			}
			/// <summary>
			/// A unit that finished with a null result counts as done but not succeeded.
			/// </summary>
			public bool IsSucceed {
				get {
					return mIsDone && (Target != null);
				}
			}

			/// <summary>
			/// TempForProcess is cleared and Target set before IsDone, so OnDone handlers already
			/// see the final Target.
			/// </summary>
			public virtual void Done(T _tar) {
				TempForProcess = null;
				Target = _tar;
				IsDone = true;
			}
		} // csAssetUnitBase

		/// <summary>
		/// Loads one asset bundle by name, trying each download folder in turn, optionally
		/// decrypting it, and then either keeping it in mAssetDict or unloading it.
		/// </summary>
		public class csBundleUnit : csAssetUnitBase<AssetBundle> {
			public event Action<csBundleUnit> Event_OnDownloadFailed;
			private string mName = string.Empty;

			// 會 hold 住 或 unload.
			public bool IsNeedSave;
			public bool IsEncryption;
			public bool IgnoreCrc { get; protected set; }

			/// <summary>
			/// Rejects null or empty names by throwing, before the unit is ever queued.
			/// </summary>
			public csBundleUnit(string _bundleName, bool _isNeedSave) {
				if (string.IsNullOrEmpty(_bundleName)) {
					throw new System.Exception("_bundleName is empty/null.");
				}

				this.mName = _bundleName;
				this.IsNeedSave = _isNeedSave;
			}
			public csBundleUnit(string _bundleName, bool _isNeedSave, bool _isEncryption) : this(_bundleName, _isNeedSave) {
				IsEncryption = _isEncryption;
			}
			public csBundleUnit(string _bundleName, bool _isNeedSave, bool _isEncryption, bool _ignoreCrc)
				: this(_bundleName, _isNeedSave, _isEncryption) {
					IgnoreCrc = _ignoreCrc;
			}

			string mNameWithExtension {
				get {
					return string.Format("{0}.{1}", mName, BundleExtension);
				}
			}

			public string Name {
				get {
					return mName;
				}
			}
			public string Error { get; private set; }

			// -- Log用
			public override string ToString() {
				return mName;
			}

			public override emAssetType UnitType {
				get {
					return emAssetType.AssetBundle;
				}
			}

			#region 讀取bundle
			/// <summary>
			/// A bundle already in mAssetDict finishes the unit at once; otherwise the encrypted or
			/// plain path does the download and calls Done itself.
			/// </summary>
			public override IEnumerator Proccess_co() {
				// -- 是否已有此資源
				AssetBundle ab;
				if (TryGetAsset(mName, out ab)) {
					Done(ab);
					yield break;
				}

				// -- 是否要加密
				if (IsEncryption) {
					yield return Undead.StartCo(Load_Secret_co());
				} else {
					yield return Undead.StartCo(Load_co());
				}
			}

			public IEnumerator Load_Secret_co() {
				// -- 是否已有此資源
				AssetBundle ab;
				if (TryGetAsset(mName, out ab)) {
					DebugHelper.LogFormat("已有此資源：{0}", mName);

					TempForProcess = ab;
				} else {
					DebugHelper.LogFormat("LoadSecret 讀取 ：{0}", mName);

					yield return Undead.StartCo(LoadByDiffFolder_co());

					if (WWW.error != null) {
						DebugHelper.LogErrorFormat("WWW.error:{0}", WWW.error);
					}

					// -- 解密
					AssetBundleCreateRequest abCreateRequest = null;
					Exception ex = null;

					// A failure anywhere in reading the main TextAsset, decrypting it, or starting
					// the memory load lands here instead of escaping the coroutine.
					try {
						// -- Create Decrypt Assetbundle
						abCreateRequest = CreateRequestFromEncryptAssetBundle(WWW.assetBundle);
					} catch (Exception _ex) {
						ex = _ex;
					}

					// When decryption throws, the failure is reported and the unit finishes with a
					// null Target.
					if (ex != null) {
						yield return Undead.StartCo(DownloadFailedHandle_co());
						Done(null);
						yield break;
					}

					// The encrypted download bundle is unloaded only after the decrypted bundle
					// has been created from its bytes.
					yield return abCreateRequest;

					// -- Unload Encrypt Assetbundle
					WWW.assetBundle.Unload(true);

					// -- get Decrypt Assetbundle
					TempForProcess = abCreateRequest.assetBundle;

					Record();
				}

				Done(TempForProcess);
			}

			/// <summary>
			/// Downloads through the folder list; a remaining error or an unfinished WWW leaves a
			/// null result, which Record skips and Done turns into a failed unit.
			/// </summary>
			private IEnumerator Load_co() {
				#region Entry
				// -- 是否已有此資源
				AssetBundle ab;
				if (TryGetAsset(mName, out ab)) {
					DebugHelper.Log("已有此資源：" + mName);

					TempForProcess = ab;
				} else
				#endregion
				{
				// -- 按照順序取得 asset
					yield return Undead.StartCo(LoadByDiffFolder_co());

					if (Error != null || !WWW.isDone) {
						TempForProcess = null;
					} else {
						TempForProcess = WWW.assetBundle;
					}

					Record();
				}

			// -- 返回
				Done(TempForProcess);
			}

			/// <summary>
			/// Tries folders in SetFolder order and stops at the first one that completes without
			/// error; a folder whose download errors or stalls is followed by the next.
			/// </summary>
			private IEnumerator LoadByDiffFolder_co() {
				for (int i = 0; i < FolderCount; i++) {
					// -- 組合路徑
					string path = string.Format("{0}{1}?rnd={2}", GetFolder(i), mNameWithExtension, UnityEngine.Random.Range(0, 999999));

					// Lowercases the whole URL, folder part included, after replacing spaces with
					// %20.
					path = path.Replace(" ", "%20").ToLower();
					DebugHelper.LogFormat("讀取[{0}]", path);

					// -- 防止舊資料
					if (WWW != null) {
						// Each attempt starts from a fresh WWW, so Error and isDone checks below
						// never read an earlier folder's request.
						WWW.Dispose();
						WWW = null;
					}

					// -- 要不要從 cache 拿 & 是否忽略 crc check
					AssetMapping.Unit fest = null;
					// Cache use needs UseCache, CrcCheck, no IgnoreCrc and a manifest entry for
					// this name; if any is missing a plain WWW is used.
					bool fromCache = UseCache && !IgnoreCrc;

					// -- 檢查 crc. 是否使用 manifest 來檢查
					fromCache &= AssetMan.CrcCheck;
					if (fromCache) {
						fest = AssetMapping.GetMappingData(mName);
						fromCache &= (fest != null);
					}

					// -- check
					if (fromCache) {
					// -- 按照 hash & crc 的數值, 來進行非同步資料抓取
						WWW = WWW.LoadFromCacheOrDownload(path, fest.Hash128, fest.Crc);
					} else {
						WWW = new WWW(path);
					}

					// Returns with Error set only if the request finished; a stalled request
					// returns with isDone false and Error unchanged.
					yield return Undead.StartCo(WaitWWW_co());

					if (WWW.isDone) {
						if (string.IsNullOrEmpty(Error))
							// -- 有拿到資料, 且是最正確的資料
							yield break;

						// -- 有拿到資料, 可是不是最正確的資料
						try {
							var www = WWW;
							string url = www == null ? "N/A" : www.url;
							string err = www == null ? "N/A" : www.error;

							GoogleAnalyticsHelper.LogEventThread("WWW", url, err);
						} catch {
						}


						DebugHelper.LogError(Error);
					}
				}

				// Reached when no folder succeeded; the failure handler logs and raises
				// Event_OnDownloadFailed but does not finish the unit.
				if (Error != null || !WWW.isDone) {
					// -- 失敗
					yield return Undead.StartCo(DownloadFailedHandle_co());
				}
			} // Download_co


			/// <summary>
			/// Resets the stall clock for each request, so every folder gets its own 15 second
			/// grace periods.
			/// </summary>
			IEnumerator WaitWWW_co() {
				mLastCheckProgress = 0f;
				mLastCheckTime = Time.time;

				while (true) {
					// -- 都完成了, 或有問題抓不到資料
					if (WWW.isDone) {
						Error = WWW.error;
						break;
					}

					// -- 網路正常
					if (mIsDownloadNormal) {
						yield return null;
						continue;
					}

					break; // 網路異常. 離開等待更久時間回圈
				}
			}

			float mLastCheckTime;
			float mLastCheckProgress;

			/// <summary>
			/// Has side effects: once 15 seconds have passed it resets the clock and progress
			/// sample. E.g. progress 0.4 at the first check beats 0 and waiting continues; still
			/// 0.4 fifteen seconds later returns false and the wait ends.
			/// </summary>
			bool mIsDownloadNormal {
				get {
					// -- 15秒內, 不要判斷是否有離開了回圈
					float kCheckInterval = 15;
					if (Time.time - mLastCheckTime < kCheckInterval) {
						return true;
					}

					mLastCheckTime = Time.time;

					// -- 15秒內, download 進度有增加沒.
					bool rv = WWW.progress > mLastCheckProgress;
					mLastCheckProgress = WWW.progress;
					return rv;
				}
			}
			/// <summary>
			/// Exceptions from the log call or from failure handlers are caught and logged, so they
			/// never stop the loading coroutine.
			/// </summary>
			IEnumerator DownloadFailedHandle_co() {
				try {
					// WWW 可能為 null, 此時改用 bundle 名稱
					string url = WWW == null ? Name : WWW.url;
					DebugHelper.LogErrorFormat("bundle error : {0}\n{1}", url, Error);

					if (Event_OnDownloadFailed != null) {
						Event_OnDownloadFailed(this);
					}
				} catch (Exception _e) {
					DebugHelper.LogException(_e);
				}
				yield break;
			}

			/// <summary>
			/// Expects the downloaded bundle's main asset to be a TextAsset holding the encrypted
			/// bytes; they are decrypted with Tools._Encryption.Desencrypt and loaded as a bundle
			/// from memory.
			/// </summary>
			AssetBundleCreateRequest CreateRequestFromEncryptAssetBundle(AssetBundle _encryptAssetBundle) {
				TextAsset txt = GetAssetEncryptText(_encryptAssetBundle);

				byte[] descryptBytes = Tools._Encryption.Desencrypt(txt.bytes);
				return AssetBundle.LoadFromMemoryAsync(descryptBytes);
			}

			TextAsset GetAssetEncryptText(AssetBundle _encryptAssetBundle) {
				return _encryptAssetBundle.mainAsset as TextAsset;
			}
			#endregion

			/// <summary>
			/// Bundles loaded with IsNeedSave are kept in mAssetDict; any other loaded bundle is
			/// unloaded with its objects before Done hands it over as Target.
			/// </summary>
			protected virtual void Record() {
				// -- 紀錄
				if (IsNeedSave && TempForProcess != null) {
					HoldAsset(mName, TempForProcess);
				// -- 卸裝不儲存的::
                // -- 對於同樣東西多重下載的情況,來說, 只做 unload bundle. 因為 Resources 類的東西應常駐在記憶體.
				} else if (TempForProcess) {
					TempForProcess.Unload(true);
				}
			}
		} // csBundleUnit

		/// <summary>
		/// Loads a named set of bundles one after another inside a single queue turn, forwarding
		/// each item's download failure and announcing each item before it starts.
		/// </summary>
		internal class csBundleList : csLoadUnit {
			public int CompletedCount;

			public Dictionary<string, csBundleUnit> Dict = new Dictionary<string, csBundleUnit>();
			string mListName = string.Empty;

			public csBundleList(string _listName) {
				this.mListName = _listName;
			}

			public event Action<csBundleUnit> Event_OnDownloadFailed;
			public event Action<string> Event_BeforeDownloadUnit;

			public int FileCount {
				get {
					return Dict.Count;
				}
			}

			/// <summary>
			/// Averages the items' Progress values and reports 1 for an empty list; e.g. two items
			/// at 1.0 and 0.5 give 0.75.
			/// </summary>
			public float Progress {
				get {
					if (FileCount <= 0) {
						return 1.0f;
					}

					float rv = 0;
					foreach (var x in Dict.Values) {
						rv += x.Progress;
					}

					return rv / FileCount;
				}
			}

			public string CurrentUnitName { get; private set; }

			public override string ToString() {
				return string.Format("csBundleList_{0}", mListName);
			}

			/// <summary>
			/// Waits on items in dictionary order instead of polling the list's own IsDone.
			/// </summary>
			public override IEnumerator Wait_co() {
				foreach (var x in Dict.Values) {
					yield return Undead.StartCo(x.Wait_co());
					CompletedCount++;
				}
			}

			/// <summary>
			/// can not add duplicated items.
			/// </summary>
			/// <param name="_name"></param>
			/// <param name="_onDoneCallback"></param>
			/// <param name="_isNeedSave"></param>
			public bool Add(string _name, Action<csLoadUnit> _onDoneCallback = null, bool _isNeedSave = true) {
				if (Dict.ContainsKey(_name))
					return false;

				var unit = new csBundleUnit(_name, _isNeedSave);

				if (_onDoneCallback != null) {
					unit.Event_OnDone += _onDoneCallback;
				}

				Dict.Add(_name, unit);

				return true;
			}

			public override emAssetType UnitType {
				get {
					return emAssetType.AssetBundleList;
				}
			}

			/// <summary>
			/// An empty list finishes at once; otherwise CompletedCount starts again from zero for
			/// this run.
			/// </summary>
			public override IEnumerator Proccess_co() {
				if (FileCount <= 0) {
					IsDone = true;
					yield break;
				}

				// -- 計數器歸零
				CompletedCount = 0;

				// -- go!
				yield return Undead.StartCo(Load_OneByOne_co());
			}

			/// <summary>
			/// IsStopped is checked only between items, so a stop lets the item in progress finish
			/// loading.
			/// </summary>
			IEnumerator Load_OneByOne_co() {
				foreach (var x in Dict) {
					if (IsStopped) {
						yield break;
					}

					CurrentUnitName = x.Value.Name;

					if (Event_BeforeDownloadUnit != null) {
						Event_BeforeDownloadUnit(CurrentUnitName);
					}

					// The forwarding handler is attached only while this item loads and removed
					// right after.
					x.Value.Event_OnDownloadFailed += Item_Event_OnDownloadFailed;
					yield return Undead.StartCo(x.Value.Proccess_co());
					x.Value.Event_OnDownloadFailed -= Item_Event_OnDownloadFailed;

					CompletedCount++;
				}

				CurrentUnitName = string.Empty;
				IsDone = true;
			}

			void Item_Event_OnDownloadFailed(csBundleUnit _unit) {
				if (Event_OnDownloadFailed != null) {
					Event_OnDownloadFailed(_unit);
				}
			}

			/// <summary>
			/// Marks the list done when stopped, so Event_OnDone fires and waiters are released
			/// even though items may be unloaded.
			/// </summary>
			protected override void HandleStop() {
				IsDone = true;
			}

			bool mIsStarted = false;

			/// <summary>
			/// Queues the list at most once per instance; later calls do nothing.
			/// </summary>
			public void StartLoad() {
				if (mIsStarted) {
					return;
				}
				mIsStarted = true;
				AssetMan.RequestLoad(this);
			}
		} // csBundleList

		/// <summary>
		/// Loads one texture by asking the subclass for successive URLs until a download succeeds
		/// or GetUrl returns null or empty, then stores the result under mPath.
		/// </summary>
		public abstract class csIconBase : csAssetUnitBase<Texture2D> {
			// -- Constructor
			protected string mPath;

			/// <summary>
			/// An icon already in mIconDict finishes the unit during construction, so
			/// PutInLoadQueue will not queue it.
			/// </summary>
			public csIconBase(string _path) {
				mPath = _path;

				Texture2D tex;
				if (TryGetIcon(_path, out tex)) {
					Done(tex);
				}
			}

			public override emAssetType UnitType {
				get {
					return emAssetType.IconBase;
				}
			}

			/// <summary>
			/// The result is recorded under mPath whether or not a texture was obtained.
			/// </summary>
			public override IEnumerator Proccess_co() {
				Texture2D tex;

				if (!TryGetIcon(mPath, out tex)) {
					yield return Undead.StartCo(Download_co(GetUrl()));
					if (TempForProcess != null) { // -- 2021/9/9 測試表示 jpeg 也會失敗導致啟動卡LOADING畫面 https://developer.apple.com/forums/thread/119561
						TempForProcess.wrapMode = TextureWrapMode.Clamp;
						TempForProcess.filterMode = FilterMode.Bilinear;
					}
					tex = TempForProcess;

					Record(tex);
				}

				Done(tex);
			}

			/// <summary>
			/// Each failed attempt is logged and reported, then the next URL from GetUrl is tried
			/// recursively; a null or empty URL ends the chain with TempForProcess left null.
			/// </summary>
			IEnumerator Download_co(string _url) {
				if (string.IsNullOrEmpty(_url)) {
					yield break;
				}

				WWW = new WWW(_url);
				yield return WWW;

				if (DownloadIsOkay(WWW)) {
					Texture2D tex = WWW.texture;

					TempForProcess = tex;
				} else {
					DebugHelper.LogFormat("load icon failed : {0}", _url);

					try {
						var www = WWW;
						string url = www == null ? "N/A" : www.url;
						string err = www == null ? "N/A" : www.error;

						GoogleAnalyticsHelper.LogEventThread("WWW", url, err);
					} catch {
					}

					yield return Undead.StartCo(Download_co(GetUrl()));
				}
			} // Download_co

			protected abstract string GetUrl();
			bool DownloadIsOkay(WWW _www) {
				return WWW.error == null;
			}
			bool mIsClassicType {
				get {
					return UnitType == emAssetType.IconClassic;
				}
			}

			void Record(Texture2D _tex) {
				HoldIcon(mPath, _tex);
			}
		}

		/// <summary>
		/// Tries each icon folder in order and then one default address.
		/// </summary>
		internal class csIconUnit : csIconBase {
			int mCount = 0;

			public csIconUnit(string _iconName) : base(_iconName) {
			}
			public csIconUnit(string _iconName, string _extension)
				: base(_iconName + _extension) {
			}

			/// <summary>
			/// mCount advances on every call. E.g. with two folders and "a.png": folder0 + "a.png",
			/// folder1 + "a.png", the default URL, then null for every later call.
			/// </summary>
			protected override string GetUrl() {
				string url = null;
				if (mCount < IconFolderCount) {
					url = string.Format("{0}{1}", GetIconFolder(mCount), mPath);
				} else if (mCount == IconFolderCount) { // last url
					url = GetDefaultUrl();
				}
				mCount++;

				return url;
			}

			/// <summary>
			/// Built from the first icon folder plus mPath, with its file name replaced via
			/// Tools._String.ChangeFileName using "default".
			/// </summary>
			string GetDefaultUrl() {
				return Tools._String.ChangeFileName(string.Format("{0}{1}", GetIconFolder(0), mPath), "default");
			}

			public override emAssetType UnitType {
				get {
					return emAssetType.IconClassic;
				}
			}
		}

		internal class csIconLanguageDependedUnit : csIconBase {
			int mCount = 0;
			public csIconLanguageDependedUnit(string _iconName)
				: base(_iconName) {
			}

			/// <summary>
			/// Tries only the language folders in order, with no default afterwards, then returns
			/// null.
			/// </summary>
			protected override string GetUrl() {
				string url = null;
				if (mCount < IconLanguageDependedFolderCount) {
					url = string.Format("{0}{1}", GetIconLanguageDependedFolder(mCount), mPath);
				}
				mCount++;

				return url;
			}
			public override emAssetType UnitType {
				get {
					return emAssetType.Icon_LanguageDepended;
				}
			}
		}

		internal class csIconDirectlyUnit : csIconBase {
			int mCount = 0;

			public csIconDirectlyUnit(string _url) : base(_url) {
			}

			/// <summary>
			/// Returns the stored URL on the first call and null afterwards, so a direct load gets
			/// exactly one attempt.
			/// </summary>
			protected override string GetUrl() {
				string rv = null;
				if (mCount == 0) {
					rv = mPath;
				}

				mCount++;

				return rv;
			}

			public override emAssetType UnitType {
				get {
					return emAssetType.IconNormal;
				}
			}
		}

	#endregion
	} // class AssetMan
} // namespact Ixvirex

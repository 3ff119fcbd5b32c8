/*
 * Looks up display strings by text key. One instance per language code is cached in
 * `smInstanceDict`. The first Set for a code loads the bundle `lang/lang_<code>`, then its
 * `Storage_Localization` asset `lang_<code>`, and copies the asset's pairs into a dictionary. That
 * instance then becomes current. Get, GetFormat, GetMappingFormat and TryGet all read the current
 * instance, so a Set must have finished first. The nested Utility class builds keys for items,
 * tips, stages, star conditions and errors, and resolves them through GetFormat.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using Ixvirex;
using Ixvirex.UI;


namespace Ixvirex
{
    /// <summary>
    /// 多国语系管理系统：提供多国语系的载入、翻译等功能
    /// </summary>
    internal class Localization
    {
        /// <summary>
        /// An entry is stored even when loading failed, leaving an empty dictionary. Each code is
        /// therefore loaded at most once, and later Sets for it do not set HasFailures.
        /// </summary>
        private static Dictionary<string, Localization> smInstanceDict = new Dictionary<string, Localization>();

        public static string CurrentLanguage { get; private set; }
        /// <summary>
        /// When true, Get, GetFormat and Get with a default return `**` for every key, found or
        /// not. GetMappingFormat then also yields `**`, while TryGet is unaffected.
        /// </summary>
        public static bool CoverageCheckMode { get; set; }
        /// <summary>
        /// When true, a key whose value is empty returns the key itself. GetMappingFormat also
        /// returns the key when formatting throws.
        /// </summary>
        public static bool ShowKeyOnContentIsEmpty { get; set; }

        private static Localization Instance = null;
        /// <summary>
        /// Cleared by Set, and set only when the bundle or asset fails to load.
        /// </summary>
        public static bool HasFailures { get; private set; }

        /// <summary>
        /// 設定目前使用的語言
        /// </summary>
        static public YieldInstruction Set(string _languageCode)
        {
            // Reset before starting, so it describes only this call. Callers can yield on the
            // returned instruction to wait until the language is current.
            HasFailures = false;
            return Undead.StartCo(Set_co(_languageCode));
        }

        static private IEnumerator Set_co(string _languageCode)
        {
            Localization get_lang;
            // check original cahce
            if (smInstanceDict.TryGetValue(_languageCode, out get_lang) == false)
            {
                get_lang = new Localization();

                // load bundle
                var loadBundleReq = AssetMan.Load("lang/lang_" + _languageCode, true);
                // Waits for the bundle load to finish before checking whether it succeeded.
                yield return loadBundleReq.Wait();

                if (loadBundleReq.IsSucceed == true)
                {
                    // load asset
                    string assetName = string.Format("lang_{0}", _languageCode);
                    var loadAssetReq = loadBundleReq.Target.LoadAssetAsync<Storage_Localization>(assetName);
                    yield return loadAssetReq;

                    // load success!!
                    var storage = loadAssetReq.asset as Storage_Localization;
                    if (storage != null)
                    {
                        // yield chaining
                        yield return Undead.StartCo(get_lang.Load_co(storage));
                    }
                    else
                    {
                        HasFailures = true;
                        DebugHelper.LogErrorFormat("load language '{0}''s asset failed.", _languageCode);
                    }
                }
                else
                {
                    HasFailures = true;
                    DebugHelper.LogErrorFormat("load language '{0}''s bundle failed.", _languageCode);
                }

                smInstanceDict[_languageCode] = get_lang;
            }

            // set current info
            CurrentLanguage = _languageCode;
            // The language switches only after loading completes. A Get made while a Set is
            // pending still reads the previous language.
            Instance = get_lang;
        }

        static public string Get(string _key)
        {
            return Instance.Get_internal(_key);
        }
        /// <summary>
        /// Formats the key before looking it up. Example: `GetFormat("tip/{0}", "A1")` looks up the
        /// key `tip/A1`.
        /// </summary>
        static public string GetFormat(string _fmt, params object[] _objs)
        {
            return Instance.Get_internal(string.Format(_fmt, _objs));
        }

        static public string Get(string _key, string _default)
        {
            return Instance.Get_internal(_key, _default);
        }

        /// <summary>
        /// Looks up first, then formats the found value. Example: a value of `{0} wins` with the
        /// argument `Red` gives `Red wins`. A value that does not fit the arguments gives an empty
        /// string, or the key when ShowKeyOnContentIsEmpty is set.
        /// </summary>
        static public string GetMappingFormat(string _fmtKey, params object[] _objs)
        {
            string _output = string.Empty;
            string _final_fmt = Instance.Get_internal(_fmtKey);

            try
            {
                _output = string.Format(_final_fmt, _objs);
            }
            catch
            {
                if (ShowKeyOnContentIsEmpty)
                {
                    _output = _fmtKey;
                }
            }            

            return _output;
        }

        static public bool TryGet(string _key, out string _output)
        {
            return Instance.TryGet_internal(_key, out _output);
        }
        
        /// <summary>
        /// A missing key returns `_default`, or the key itself when no default is given, and is
        /// also logged as an exception and reported through `FabricReport`. CoverageCheckMode is
        /// checked last, so it overrides both outcomes.
        /// </summary>
        private string Get_internal(string _key, string _default = null)
        {
            string _output;
            if (TryGet_internal(_key, out _output) == false)
            {
                _output = (_default == null) ? _key : _default;

                string _msg = string.Format("查無:{0}", _key);
                DebugHelper.LogError(new Exception(_msg));
                FabricReport.RecordCustomException("查無", _key, string.Empty);
            }
            else if (ShowKeyOnContentIsEmpty && string.IsNullOrEmpty(_output))
            {
                _output = _key;
            }

            if (CoverageCheckMode == true)
            {
                return "**";
            }
            else
            {
                return _output;
            }
        }

        private bool TryGet_internal(string _key, out string _output)
        {
            // Returns the raw value, without the empty-value or coverage substitutions that
            // Get_internal applies.
            return mDataDict.TryGetValue(_key, out _output);
        }

        private Dictionary<string, string> mDataDict = new Dictionary<string, string>();

        private IEnumerator Load_co(Storage_Localization _storage)
        {
            // Clearing first lets reloading refill the table. Within one asset, a later duplicate
            // key overwrites an earlier one.
            mDataDict.Clear();

            for (int i = 0; i < _storage.data.Count; i++)
            {
                var data = _storage.data[i];
                mDataDict[data.key] = data.value;
            }

            yield break;
        }

        #region Utility_Extention
        public class Utility
        {
            public static string GetItemName(Data_Item _data)
            {
                return GetItemName(_data.Id);
            }
            public static string GetItemName(string _itemID)
            {
                return GetFormat("道具名稱/{0}", _itemID);
            }

            public static string GetItemInfo(Data_Item _data)
            {
                return GetFormat("tip/{0}", _data.Id);
            }
            public static string GetItemInfo(string _itemID)
            {
                return GetFormat("tip/{0}", _itemID);
            }

            /// <summary>
            /// 內含 _startID, _endID 兩個ID
            /// </summary>
            public static string GetLoadingTip(int _startID, int _endID)
            {
                // `Random.Range` with integers excludes its upper bound, so the `+1` makes
                // `_endID` reachable. The number is zero-padded to three digits. Example: bounds 5
                // and 12 can give 12, formatted as `012`.
                return GetFormat("小提示/{0:D3}", UnityEngine.Random.Range(_startID, _endID + 1));
            }

            public static string GetSectionName(Data_Single_Section_2 _data)
            {
                // The key is built from the stage's owner, chapter and section fields in that
                // order.
                return GetFormat("小節名稱/{0}/{1}_{2}", _data.誰的關卡, _data.關卡章, _data.關卡節);
            }

            public static string GetChallengeText(Data_Single_Section_2 _data)
            {
                // The count of attempts is read from the player's stage record at the same owner,
                // chapter and section. Example: a label, then 2 attempts out of a limit of 5,
                // gives the label followed by `2/5`.
                int _time = ClientData.Instance.Stages[_data.誰的關卡][_data.關卡章][_data.關卡節].Times;
                return string.Format("{0}{1}/{2}",
                    Localization.Get("介面文字/挑戰次數"), _time, _data.挑戰次數上限);
            }

            /// <summary>
            /// Only indexes 1 to 3 are valid, and any other index returns an empty string. The
            /// chosen condition names the localized format, and its value fills `{0}`. A format
            /// that does not fit produces a marker string holding the format instead of throwing.
            /// </summary>
            public static string GetStarCondition(Data_Single_Section_2 _data, int _index)
            {
                string _fmt_key = string.Empty;
                string _fmt_value = string.Empty;

                switch (_index)
                {
                    case 1:
                        _fmt_key = _data.星1條件;
                        _fmt_value = _data.星1值;
                        break;

                    case 2:
                        _fmt_key = _data.星2條件;
                        _fmt_value = _data.星2值;
                        break;

                    case 3:
                        _fmt_key = _data.星3條件;
                        _fmt_value = _data.星3值;
                        break;

                    default:
                        return string.Empty;
                }

                string _localize_value = Localization.GetFormat("獲星條件/{0}", _fmt_key);
                string _output = string.Empty;
                try
                {
                    _output = string.Format(_localize_value, _fmt_value);
                }
                catch
                {
                    _output = string.Format("invaild fmt : {0}", _localize_value);
                }

                return _output;
            }

            public static string Error(string _errorCode)
            {
                string _msg = Localization.GetFormat("err/{0}", _errorCode);
                return _msg;
            }
        }
        #endregion
    }
}

/*
 * Gathers static helpers for a Unity game into the partial class Tools. Nested classes group
 * singleton setup and teardown, DES string encryption, asset-bundle loading, odds rolls, string
 * cleanup and URL parsing, GameObject parenting and lookup, and device location. Top-level members
 * convert loosely typed JSON values (strings, boxed numbers, ArrayList, Hashtable) into bools,
 * numbers, vectors and arrays. Most converters return the sentinel defaults declared here
 * (int.MinValue, long.MinValue, NaN) for null or empty input, and the guards near the end map
 * those sentinels back to usable values. _GameObject hands its transform work to _Transform, with
 * emMoveToOption flags choosing which pose parts are kept or copied. The only shared static state
 * is the DES provider, the symbol set and one StringBuilder, all reused across calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Ixvirex
{
    public static partial class Tools
    {
        public class _Static
        {
            /// <summary>
            /// Destroys at once, not at end of frame, the GameObject of every active T that
            /// FindObjectsOfType returns, so none of them is left afterwards. Everything else on
            /// those GameObjects goes with them.
            /// </summary>
            public static void DeleteDuplicateInstace<T>() where T : MonoBehaviour
            {
                var instancesAry = UnityEngine.Object.FindObjectsOfType<T>();
                if (instancesAry != null)
                {
                    var iCount = instancesAry.Length;
                    for (var i = 0; i < iCount; i++)
                    {
                        // A slot can already read as null when destroying an earlier entry took
                        // this component with it, for example two T on the same GameObject.
                        if (null == instancesAry[i]) continue;
                        UnityEngine.Object.DestroyImmediate(instancesAry[i].gameObject);
                    }
                }
            }
            /// <summary>
            /// Stores _input in a static slot such as a singleton field. When the slot holds a
            /// different instance, compared by reference, an error naming _input's type is logged,
            /// but the slot is still overwritten, so the newest caller wins.
            /// </summary>
            public static void InitStaticVariable<T>(T _input, ref T _target) where T : class
            {
                if (null != _target && _input != _target)
                {
                    DebugHelper.LogErrorFormat("已有存在的實體：{0}", _input.GetType());
                }
                _target = _input;
            }
            /// <summary>
            /// Clears the slot only when it is empty or already holds _input. If another instance
            /// owns it, the error is logged and the slot is left as it is. A UnityEngine.Object in
            /// the slot is queued for Destroy, which for a component removes only the component,
            /// not its GameObject.
            /// </summary>
            public static void DestroyStaticVariable<T>(T _input, ref T _target) where T : class
            {
                if (null != _target && _input != _target)
                {
                    DebugHelper.LogErrorFormat("已有其他存在的實體：{0}", _input.GetType());
                    return;
                }
                else
                {
                    var t = _target as UnityEngine.Object;
                    if (null != t)
                    {
                        UnityEngine.Object.Destroy(t);
                    }
                }
                _target = null;
            }
        }
        public class _Encryption
        {
            /// <summary>
            /// Key and IV must stay declared above smProvider, because static initializers run in
            /// textual order. DES needs both to be exactly 8 bytes, which the ASCII bytes of these
            /// 8-character strings give.
            /// </summary>
            private static string s_Key = "abcdefgh";
            private static string s_Iv = "12345678";
            /// <summary>
            /// One provider serves every method below, and each call asks it for a fresh encryptor
            /// or decryptor. The provider's default CBC mode with PKCS7 padding therefore applies
            /// throughout.
            /// </summary>
            private static DESCryptoServiceProvider smProvider = new DESCryptoServiceProvider { Key = ASCIIEncoding.ASCII.GetBytes(s_Key), IV = ASCIIEncoding.ASCII.GetBytes(s_Iv) };
            /// <summary>
            /// Decrypts the whole ciphertext in one TransformFinalBlock call and strips the
            /// padding. Input whose length is not a multiple of 8 bytes, or whose padding is bad,
            /// throws, since nothing here catches.
            /// </summary>
            public static Byte[] Desencrypt(Byte[] _byteArr)
            {
                var SourceStream = smProvider.CreateDecryptor();
                var nByte = SourceStream.TransformFinalBlock(_byteArr, 0, _byteArr.Length);
                return nByte;
            }
            /// <summary>
            /// Output is padded up to a multiple of 8 bytes and always gains at least one byte: 5
            /// bytes give 8, and 8 bytes give 16.
            /// </summary>
            public static Byte[] Encrypt(Byte[] _byteArr)
            {
                var SourceStream = smProvider.CreateEncryptor();
                var nByte = SourceStream.TransformFinalBlock(_byteArr, 0, _byteArr.Length);
                return nByte;
            }
            /// <summary>
            /// UTF-8 partner of StringToByte. Bytes that are not valid UTF-8 come back as
            /// replacement characters rather than throwing.
            /// </summary>
            public static String ByteToString(Byte[] _byteArr)
            {
                String _RetStr = System.Text.Encoding.UTF8.GetString(_byteArr);
                return _RetStr;
            }
            public static Byte[] StringToByte(String _text)
            {
                var __ByteArr = System.Text.Encoding.UTF8.GetBytes(_text);
                return __ByteArr;
            }
            /// <summary>
            /// Encrypts the UTF-8 bytes and returns them as uppercase hex, two characters per byte:
            /// a 3-byte string becomes 8 cipher bytes and 16 hex characters. Any exception,
            /// including null input, returns the input unchanged.
            /// </summary>
            public static string EncryptDES(string original)
            {
                try
                {
                    byte[] bytes = System.Text.Encoding.UTF8.GetBytes(original);
                    ICryptoTransform encryptor = smProvider.CreateEncryptor();
                    byte[] results = encryptor.TransformFinalBlock(bytes, 0, bytes.Length);
                    // BitConverter.ToString writes the bytes as AB-CD; removing the dashes gives
                    // the ABCD form that DecryptDES reads back.
                    return BitConverter.ToString(results).Replace("-", "");
                }
                catch (Exception)
                {
                    return original;
                }
            }
            /// <summary>
            /// Reverses EncryptDES: reads hex two characters at a time, decrypts, then decodes
            /// UTF-8. Odd-length input drops its last character. Any parse, padding or null failure
            /// returns the input itself, so plain text such as hello fails the hex parse and comes
            /// back as is.
            /// </summary>
            public static string DecryptDES(string hexString)
            {
                try
                {
                    byte[] bytes = new byte[hexString.Length / 2];
                    int j = 0;
                    for (int i = 0; i < hexString.Length / 2; i++)
                    {
                        // j advances twice as fast as i, so byte 0 comes from characters 0 and 1
                        // and byte 1 from characters 2 and 3. HexNumber accepts either letter
                        // case.
                        bytes[i] = byte.Parse(hexString[j] + hexString[j + 1].ToString(), System.Globalization.NumberStyles.HexNumber);
                        j += 2;
                    }
                    ICryptoTransform decryptor = smProvider.CreateDecryptor();
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(bytes, 0, bytes.Length));
                }
                catch
                {
                    return hexString;
                }

            }
        }
        public class _AssetBundle
        {
            /// <summary>
            /// Returns the T on the root of a fresh clone of the named asset. It logs and returns
            /// null when the bundle lacks the name or loading yields nothing. The asset is expected
            /// to be a GameObject prefab, and T is looked up only on the clone's root, not its
            /// children.
            /// </summary>
            public static T LoadAndInstantiate<T>(AssetBundle _ab, string _assetName) where T : Component
            {
                if (!_ab.Contains(_assetName))
                {
                    DebugHelper.LogErrorFormat("不存在:{0}", _assetName);
                    return null;
                }
                var unityObj = _ab.LoadAsset(_assetName);
                if (unityObj == null)
                {
                    DebugHelper.LogErrorFormat("沒有抓到:{0}", _assetName);
                    return null;
                }
                var go = UnityEngine.Object.Instantiate(unityObj) as GameObject;
                return go.GetComponent<T>();
            }
        }
        public class _Probability
        {
            /// <summary>
            /// Rolls luck uniformly in [0, _max], both ends included by the float overload of
            /// Random.Range, and succeeds when _chance reaches it. _chance 30 with _max 100
            /// succeeds about 30% of the time. Any _chance at or above _max always succeeds, and a
            /// negative one never does.
            /// </summary>
            public static bool IsSuccess(float _chance, float _max = 100)
            {
                var luck = UnityEngine.Random.Range(0, _max);
                return _chance >= luck;
            }
        }
        public class _String
        {
            /// <summary>
            /// In a verbatim string the doubled quote stands for one quote, so the symbols start
            /// with a backslash and a double quote, followed by common ASCII punctuation including
            /// the underscore.
            /// </summary>
            public const string Symbols = @"\""~`!@#$%^&*()_-+=,.<>:;'{}[]|?/";
            /// <summary>
            /// Backing set for SymbolsSet, filled on first access. It is handed out directly, so a
            /// caller that edits it changes it for everyone; this is why RemoveSymbols works on a
            /// copy.
            /// </summary>
            static HashSet<string> SymbolsSetInside = new HashSet<string>();
            /// <summary>
            /// Every Build call clears and reuses this one builder, so Build calls must not
            /// overlap, for example across threads.
            /// </summary>
            static StringBuilder stringBuilder = new StringBuilder(128);
            /// <summary>
            /// 去除Tools.Symbols字串中的所有符號的集合
            /// </summary>
            public static HashSet<string> SymbolsSet
            {
                get
                {
                    // A count below 1 means the set is not filled yet. Each character becomes a
                    // one-character string so the set can feed RemoveChars, which replaces
                    // substrings.
                    if (SymbolsSetInside.Count < 1)
                    {
                        for (var i = 0; i < Symbols.Length; i++)
                        {
                            SymbolsSetInside.Add(Symbols[i].ToString());
                        }
                    }
                    return SymbolsSetInside;
                }
            }
            /// <summary>
            /// 組合字串
            /// 與String.Format差異
            /// 相同：輸入字串
            /// 差異：只接受一個物件及string格式的字串輸入
            /// </summary>
            /// <param name="_values">
            /// ex:
            /// string text = Tools._String.Build("a", 1, "b");
            /// </param>
            /// <returns></returns>
            public static string Build(params object[] _values)
            {
                // A single value skips the builder and returns its own ToString. With no values
                // the loop never runs, and the cleared builder yields an empty string.
                if (_values.Length == 1)
                {
                    return _values[0].ToString();
                }
                // The builder is static and still holds the previous result, so it must be emptied
                // first.
                stringBuilder.Remove(0, stringBuilder.Length);
                for (var i = 0; i < _values.Length; i++)
                {
                    // Append(object) writes each value's ToString, and a null value adds nothing:
                    // Build("a", null, 1) gives "a1".
                    stringBuilder.Append(_values[i]);
                }
                return stringBuilder.ToString();
            }
            /// <summary>
            /// 水果機字串解開成數字表
            /// </summary>
            /// <returns></returns>
            public static int[] SplitToInt(string _data)
            {
                // Every character must be a digit: "0123" gives [0,1,2,3], while a letter makes
                // Convert.ToInt32 throw FormatException. An empty string gives an empty array.
                return Array.ConvertAll(_data.ToCharArray(), _id => Convert.ToInt32(_id.ToString()));
            }
            /// <summary>
            /// 抓取字串網址中的參數
            /// Model_20151116.xlsx?rows=0&cols=0&prefix=ABC
            /// </summary>
            public static string GetUrlParam(string _url)
            {
                // With no '?', IndexOf returns -1 and the +1 turns it into 0, so the whole string
                // comes back. Otherwise only the part after the first '?' is kept.
                return _url.Substring(_url.IndexOf("?") + 1);
            }
            /// <summary>
            /// 讀取網址中的參數列
            /// Model_20151116.xlsx?rows=0&cols=0&prefix=ABC
            /// </summary>
            public static Dictionary<string, string> ReadUrlParam(string _url)
            {
                var dict = new Dictionary<string, string>();
                var args = GetUrlParam(_url);
                // Example: "x.xlsx?rows=0&prefix=A%20B" gives rows → "0" and prefix → "A B". A
                // repeated key makes Dictionary.Add throw ArgumentException.
                var tmp = args.Split('&');
                foreach (var v in tmp)
                {
                    // pair[1] is read directly, so a piece without '=', or an empty query, throws.
                    // With two '=' signs, as in "a=1=2", only "1" is kept as the value.
                    var pair = v.Split('=');
                    var key = pair[0];
                    var value = WWW.UnEscapeURL(pair[1]);
                    dict.Add(key, value);
                }
                return dict;
            }

            /// <summary>
            /// 取得最後的數字
            /// 以'_'分割，再轉成int
            /// </summary>
            /// <returns>最後的數字</returns>
            public static int GetLastNumberBySplit(string _name)
            {
                // Splits on every underscore and reads only the last piece: "enemy_12" gives 12,
                // "42" with no underscore gives 42, and "enemy_boss" logs a warning and returns
                // -1.
                var names = _name.Split('_');

                var lastItem = names[names.Length - 1];
                // Only the first character is tested, so a piece like "3b" passes here and then
                // int.Parse throws. An empty last piece, as in "enemy_", makes char.IsNumber
                // throw.
                if (!char.IsNumber(lastItem, 0))
                {
                    DebugHelper.LogWarningFormat("無法轉換成數字:{0}", lastItem);
                    return -1;
                }
                return int.Parse(lastItem);
            }
            /// <summary>
            /// 消除字串中的字元
            /// </summary>
            /// <param name="_args">被消除的字元集</param>
            /// <returns>消除字元後的字串</returns>
            public static string RemoveChars(string _data, IEnumerable<string> _args)
            {
                // Replacements run in the given order on the already shortened text, so a
                // multi-character entry can match text joined by an earlier removal. An empty
                // entry makes string.Replace throw.
                foreach (var v in _args)
                {
                    _data = _data.Replace(v, string.Empty);
                }
                return _data;
            }
            /// <summary>
            /// 測試 ChangeFileName
            /// </summary>
            public static void ChangeFileName_Test()
            {
                // Each case logs the input, the output, the expected value and whether they match.
                // Nothing is asserted, so results must be read from the log.
                Action<string, string> OnTest = (ori, expect) =>
                {
                    string result = ChangeFileName(ori, "newName");
                    DebugHelper.LogFormat("input:{0}", ori);
                    DebugHelper.LogFormat("output:{0}", result);
                    DebugHelper.LogFormat("expect:{0}", expect);
                    DebugHelper.LogFormat("vaild?{0}", result.Equals(expect));
                };

                OnTest("filename.exe", "newName.exe");
                OnTest("myFolder/filename.exe", "myFolder/newName.exe");
                OnTest(@"myFolder\filename.exe", @"myFolder\newName.exe");
                // Checks that only the text after the final dot counts as the extension, so a
                // double extension keeps only its last part.
                OnTest(@"D:\Project\GunsRush\prototype\Assets\Editor\Sprites\Lobby\Common\pic_infor.png.meta", @"D:\Project\GunsRush\prototype\Assets\Editor\Sprites\Lobby\Common\newName.meta");
            }
            /// <summary>
            /// 轉換 檔案名稱
            /// 保留路徑與最後的副檔名
            /// </summary>
            public static string ChangeFileName(string _path, string _newName)
            {
                ///類別
                int extStart = _path.LastIndexOf('.');
                // Example: "myFolder/filename.exe" with "newName" gives extension ".exe" and
                // folder "myFolder/", so the result is "myFolder/newName.exe". A path without a
                // dot gets no extension.
                string extension = string.Empty;
                if (extStart != -1)
                {
                    extension = _path.Substring(extStart);
                }
                ///路徑
                int dash = _path.LastIndexOf('\\');
                // A backslash anywhere wins; slashes are searched for only when the path has no
                // backslash at all.
                if (dash == -1)
                {
                    dash = _path.LastIndexOf('/');
                }
                // dash + 1 keeps the separator itself in the folder part. With no separator, the
                // new name stands alone.
                string restPath = dash != -1 ? _path.Substring(0, dash + 1) : string.Empty;

                return string.Format("{0}{1}{2}", restPath, _newName, extension);
            }
            /// <summary>
            /// 大寫前導字元
            /// </summary>
            public static string UpperFirstLetter(string _value)
            {
                // Needs at least one character, because an empty string makes _value[0] throw.
                // Only the first UTF-16 unit is uppercased, using the current culture.
                return Char.ToUpper(_value[0]) + _value.Substring(1);
            }
            /// <summary>
            /// [v1.4 b22]限制中文字長度
            /// 中文 +2
            /// 英文 +1
            /// </summary>
            public static string LimitNameChars(string _value, int _maxScore)
            {
                // Letters with case and digits cost 1 point; everything else, such as CJK, spaces
                // and punctuation, costs 2. The cut happens at the first character that brings the
                // total to _maxScore or beyond, and that character is kept. "ab中文" with 4 gives
                // "ab中" (running totals 1, 2, 4); with 3 it also gives "ab中", which scores 4.
                int counter = 0;
                char[] letters = _value.ToCharArray();

                ///一個一個數
                for (int i = 0; i < letters.Length; i++)
                {
                    char ch = letters[i];
                    // Char.IsLower and Char.IsUpper also hold for accented and other cased
                    // letters, so those cost 1 as well.
                    if (Char.IsDigit(ch) || Char.IsLower(ch) || Char.IsUpper(ch))
                    {
                        counter++;
                    }
                    else
                    {
                        counter += 2;
                    }
                    ///如果超過，就剪短
                    if (counter >= _maxScore)
                    {
                        return _value.Substring(0, (i + 1));
                    }
                }

                return _value;
            }
            /// <summary>
            /// emoji會在ListView出現錯誤，會讓得Text component有錯亂
            /// 問題解決參考
            /// http://www.regular-expressions.info/unicode.html
            /// http://stackoverflow.com/questions/5147758/regex-to-remove-emoji
            /// http://www.unicode.org/Public/UNIDATA/Blocks.txt
            /// 使用的屬性
            /// Cs          Other, Surrogate
            /// http://www.unicode.org/reports/tr44/tr44-14.html
            /// </summary>
            public static string RemoveEmoji(string value)
            {
                // \p{Cs} matches single UTF-16 surrogate units, so both halves of every character
                // above U+FFFF are removed, emoji or not. Emoji that fit in one unit remain.
                return System.Text.RegularExpressions.Regex.Replace(value, @"\p{Cs}", string.Empty);
            }
            /// <summary>
            /// 去除特殊符號(Tools.Symbols) 除了_excludeSymbols
            /// </summary>
            public static string RemoveSymbols(string _data, params string[] _excludeSymbols)
            {
                // Works on a copy so the shared SymbolsSet keeps every symbol for later calls.
                // Example: RemoveSymbols("a.b!c", ".") gives "a.bc".
                var copiedSymbolsSet = new HashSet<string>(SymbolsSet);
                for (var i = 0; i < _excludeSymbols.Length; i++)
                {
                    copiedSymbolsSet.Remove(_excludeSymbols[i]);
                }
                // When every symbol is excluded there is nothing to strip, so the input is
                // returned as is.
                if (copiedSymbolsSet.Count < 1)
                {
                    return _data;
                }
                return RemoveChars(_data, copiedSymbolsSet);
            }
            /// <summary>
            /// 將字串轉成反轉過來的
            /// </summary>
            public static string ReverseString(string _data)
            {
                // Reverses UTF-16 units, not characters, so a surrogate pair ends up with its
                // halves swapped.
                char[] arr = _data.ToCharArray();
                Array.Reverse(arr);
                return new string(arr);
            }
            public static string AddEscapeSymbol(string _data)
            {
                // Backslashes are doubled before quotes are escaped; the reverse order would
                // double the backslash just added before each quote. For example, a"b\ becomes
                // a\"b\\.
                _data = _data.Replace(@"\", @"\\");
                return _data.Replace("\"", "\\\"");
            }
            public static string UserNameFormat(string _data)
            {
                // Steps run in this order: remove emoji, remove symbols other than . - _ ~ ', then
                // remove half-width and full-width spaces. Tabs and other whitespace stay. "Ann!
                // Lee" gives "AnnLee".
                var result = Tools._String.RemoveEmoji(_data);
                result = Tools._String.RemoveSymbols(result, new string[] { ".", "-", "_", "~", "'" });
                result = result.Replace(" ", string.Empty);
                // This literal is the full-width ideographic space U+3000, not an ASCII space.
                result = result.Replace("　", string.Empty);
                return result;
            }
            /// <summary>
            /// [v1.5 b56] RFC 5646 5.1
            /// 設定裝置的顯示語系
            /// 地區代碼須大寫
            /// </summary>
            public static string IETF_LanguageTag(string _lang)
            {
                // Uppercases everything after the first underscore: "zh_tw" gives "zh_TW" and
                // "zh_hant_tw" gives "zh_HANT_TW". Text without an underscore, or ending in one
                // such as "zh_", comes back unchanged, as do hyphenated tags like "zh-tw".
                if (!_lang.Contains("_"))
                {
                    return _lang;
                }

                var startIndex = _lang.IndexOf("_");

                if (startIndex + 1 >= _lang.Length)
                {
                    return _lang;
                }

                return _lang.Substring(0, startIndex + 1) + _lang.Substring(startIndex + 1).ToUpper();
            }
        }

        /// <summary>
        /// Bit flags that choose which pose parts an operation keeps, resets or copies. The
        /// composites are ORs of the basic bits, for example PosRot = 1 | 2 = 3 and PosRotScale =
        /// 7, and every consumer tests each bit with a mask.
        /// </summary>
        [Flags]
        public enum emMoveToOption
        {
            None = 0,
            Position = 1,
            Rotation = 2,
            Scale = 4,
            PosRot = 3,
            PosScale = 5,
            RotScale = 6,
            PosRotScale = 7
        }
        public class _GameObject
        {
            /// <summary>
            /// 移動到 目的 遊戲物件底 的 子物件
            /// </summary>
            public static void MoveTo(GameObject _destinationRoot, GameObject _movedGO,
                emMoveToOption _option = emMoveToOption.None)
            {
                // Unity's overloaded == also treats destroyed objects as null, so a destroyed root
                // or moved object makes this a silent no-op.
                if (_destinationRoot == null || _movedGO == null)
                {
                    return;
                }

                // With the default None, only the parenting happens and the world pose is kept;
                // _Transform.MoveTo decides what each flag restores.
                _Transform.MoveTo(_destinationRoot.transform, _movedGO.transform, _option);
            }
            /// <summary>
            /// Unlike MoveTo, this wrapper and the two Copy wrappers below check nothing, so every
            /// argument must be non-null.
            /// </summary>
            public static void ResetTransform(GameObject _go, emMoveToOption _option = emMoveToOption.PosRotScale)
            {
                _Transform.Reset(_go.transform, _option);
            }
            public static void CopyTransformWorld(GameObject _changedGo, GameObject _source, emMoveToOption _option = emMoveToOption.PosRotScale)
            {
                _Transform.CopyWorld(_changedGo.transform, _source.transform, _option);
            }
            public static void CopyTransformLocal(GameObject _changedGo, GameObject _source, emMoveToOption _option = emMoveToOption.PosRotScale)
            {
                _Transform.CopyLocal(_changedGo.transform, _source.transform, _option);
            }
            /// <summary>
            /// 依據 遊戲物件搜尋 所給定型別的元件腳本，單一個
            /// 錯誤:如果目標物件未啟用，就找不到
            /// 導致返回錯誤
            /// </summary>
            public static T GetComponent<T>(GameObject _targetGO, bool _includeInactive) where T : Component
            {
                // GetComponentsInChildren is used for its _includeInactive switch, and the results
                // are then filtered to components on _targetGO itself, skipping matches on
                // children. The cost grows with the size of the hierarchy below.
                var gs = _targetGO.GetComponentsInChildren<T>(_includeInactive);
                foreach (var g in gs)
                {
                    if (g.gameObject == _targetGO)
                    {
                        return g;
                    }
                }
                return null;
            }
            /// <summary>
            /// 依據 遊戲物件搜尋 所給定型別的元件腳本，陣列
            /// 錯誤:如果目標物件未啟用，就找不到
            /// 導致返回錯誤
            /// </summary>
            public static T[] GetComponents<T>(GameObject _targetGO, bool _includeInactive) where T : Component
            {
                var gs = _targetGO.GetComponentsInChildren<T>(_includeInactive);
                var result = gs.Where(g => g.gameObject == _targetGO);
                // No match gives null rather than an empty array, so callers must check for null.
                return null != result && result.Count() > 0 ? result.ToArray() : null;
            }
            /// <summary>
            /// [v1.1 b1]最早被[v0.8 b10]用在遊戲內字型抓取中
            /// </summary>
            public static T GetComponentInChildren<T>(GameObject _targetGO, bool _includeInactive) where T : Component
            {
                // Returns the first match in GetComponentsInChildren order, which starts with
                // _targetGO's own components, or null when there is none.
                var targetComponent = _targetGO.GetComponentsInChildren<T>(_includeInactive);
                if (targetComponent != null && targetComponent.Length > 0)
                {
                    return targetComponent[0];
                }
                return null;
            }
            public static bool HasComponent<T>(GameObject _targetGO) where T : Component
            {
                return _targetGO.GetComponent<T>() != null;
            }
            /// <summary>
            /// 新遊戲物件(母物件)
            /// </summary>
            public static GameObject NewTo(GameObject _parentGO)
            {
                // The new GameObject starts at the scene root. PosRotScale then restores its zero
                // position, identity rotation and unit scale after parenting, so it sits exactly
                // at the parent's origin. A null parent leaves it at the scene root.
                GameObject ngo = new GameObject();
                MoveTo(_parentGO, ngo, emMoveToOption.PosRotScale);
                return ngo;
            }
            /// <summary>
            /// 新遊戲物件(母物件,名稱)
            /// </summary>
            public static GameObject NewTo(GameObject _parentGO, string _name)
            {
                GameObject dngo = NewTo(_parentGO);
                dngo.name = _name;
                return dngo;
            }
            /// <summary>
            /// 複製 遊戲物件
            /// </summary>
            public static GameObject InstantiateTo(UnityEngine.Object _sampleGO, GameObject _parentGO)
            {
                // The clone keeps the sample's local position, rotation and scale, now relative to
                // _parentGO. A sample that is not a GameObject gives null from the cast; MoveTo
                // then does nothing and null is returned.
                var ngo = UnityEngine.Object.Instantiate(_sampleGO) as GameObject;
                MoveTo(_parentGO, ngo, emMoveToOption.PosRotScale);
                return ngo;
            }
            /// <summary>
            /// 移除所有子物件
            /// </summary>
            public static GameObject RemoveChildAll(GameObject _parentGO)
            {
                // Destroy is deferred to the end of the frame, so the hierarchy does not change
                // while this loop walks it. Right after the call, childCount and the children are
                // still there.
                foreach (Transform child in _parentGO.transform)
                {
                    UnityEngine.Object.Destroy(child.gameObject);
                }
                return _parentGO;
            }
            /// <summary>
            /// [v1.7 b54 v1.7遷移腳本]取得物件在遊戲場景中的完整路徑
            /// </summary>
            public static string GetPathInScene(GameObject _go)
            {
                // Walks up to the root, putting each parent's name in front: a Leaf under Mid
                // under Root gives "Root/Mid/Leaf". The scene name is not included.
                var path = _go.name;
                while (_go.transform.parent != null)
                {
                    _go = _go.transform.parent.gameObject;
                    path = string.Format("{0}/{1}", _go.name, path);
                }
                return path;
            }
            public static List<T> FindInScene<T>()
            {
                // T must be a UnityEngine.Object type. Only loaded, active objects are returned,
                // in no guaranteed order.
                return UnityEngine.Object.FindObjectsOfType(typeof(T)).Cast<T>().ToList();
            }
            public static void GetGameObjectException(GameObject _target)
            {
                // Logs an exception whose message holds the object's scene path, and passes the
                // object as the log context.
                DebugHelper.LogException(new Exception("目標位置: " + Tools._GameObject.GetPathInScene(_target)), _target);
            }

        }
        /// <summary>
        /// Thin wrappers over Input.location. The readings come from lastData and mean something
        /// only after Start has been called and status reports Running.
        /// </summary>
        public class Location
        {
            public static bool isEnabledByUser
            {
                get
                {
                    return Input.location.isEnabledByUser;
                }
            }
            public static float longitude
            {
                get
                {
                    return Input.location.lastData.longitude;
                }
            }
            public static float latitude
            {
                get
                {
                    return Input.location.lastData.latitude;
                }
            }
            /// <summary>
            /// Start only requests updates; readings arrive later, once status moves from
            /// Initializing to Running, and only if isEnabledByUser is true.
            /// </summary>
            public static void Start()
            {
                Input.location.Start();
            }
            public static void Stop()
            {
                Input.location.Stop();
            }
            public static LocationServiceStatus status
            {
                get
                {
                    return Input.location.status;
                }
            }
            public static double timestamp
            {
                get
                {
                    // Seconds since 1970 at the moment lastData was last updated.
                    return Input.location.lastData.timestamp;
                }
            }
        }
        #region 類型、字符轉換系列
        /// <summary>
        /// Sentinels returned by the converters below for null or empty input. NaN never equals
        /// itself, so a FloatDefault result must be tested with float.IsNaN, not ==.
        /// </summary>
        public const bool BoolDefault = false;
        /// <summary>
        /// int.MinValue is also a real value, so a genuine int.MinValue cannot be told apart from
        /// empty input; ConvertIntOverflow maps it to a default.
        /// </summary>
        public const int Int32Default = int.MinValue;
        public const long LongDefault = long.MinValue;
        public const float FloatDefault = float.NaN;
        #endregion
        #region 格式字串回答
        /// <summary>
        /// 類似String.Format，例:Tools.DataToString("xxx","xxxxx",0)
        /// </summary>
        /// <remarks>
        /// 歷程：[v0.9 b4](新使用方式簡化)[v0.9 b1](通用寫法) [v0.8 b3] 思考產出。
        /// </remarks>
        /// <param name="_texts"></param>
        /// <returns></returns>
        public static string DataToString(params object[] _texts)
        {
            // Builds "[{0}][{1}]..." with one slot per argument and formats once:
            // DataToString("a", 1) gives "[a][1]", and no arguments give an empty string. Braces
            // inside the values are harmless because they are arguments, not part of the format.
            string formats = String.Empty;
            for (int i = 0; i < _texts.Length; i++)
            {
                formats += "[{" + i.ToString() + "}]";
            }
            return String.Format(formats, _texts);
        }
        /// <summary>
        /// [v1.6 b111]物件的資料攤開。
        /// ex:[v1.6 b51]給CinemaRecorder的Error Log
        /// </summary>
        /// <param name="_obj">想看的物件實體</param>
        /// <param name="_option"></param>
        /// <returns></returns>
        public static string ObjectToString<T>(T _obj, System.Reflection.BindingFlags _option = System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance)
        {
            // A value-type T is never null, so this branch matters only for reference types.
            if (null == _obj)
            {
                return "[OBJ is NULL]";
            }
            //欄位：
            var fieldInfos = typeof(T).GetFields(_option);
            //字串建造物件：使用+或是String.Format每次一個+就多新生一個string，
            //越長越耗效能，使用字串建造物件append，將資料匯整再通通tostring。
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // Fields come from typeof(T), the static type, so an object passed as a base type
            // shows only that type's fields, and properties never appear. Output looks like
            // "[x:1][y:2]".
            foreach (var fieldInfo in fieldInfos)
            {
                sb.AppendFormat("[{0}:{1}]", fieldInfo.Name, fieldInfo.GetValue(_obj));
            }
            return sb.ToString();
        }
        #endregion
        #region 剪貼簿
        public static string Clipboard
        {
            get
            {
                // A throwaway IMGUI TextEditor reaches the system clipboard: Paste fills its
                // content, which is then read back.
                TextEditor Te = new TextEditor();
                Te.Paste();
                return Te.content.text;
            }
            set
            {
                // OnFocus runs before Copy so the whole text is selected, since Copy takes only
                // the selection.
                TextEditor Te = new TextEditor();
                Te.content = new GUIContent(value);
                Te.OnFocus();
                Te.Copy();
            }
        }
        #endregion
        #region 隨機系列
        /// <summary>
        /// 拿到隨機數列表
        /// </summary>
        /// <param name="_min">min:最小值(整數)</param>
        /// <param name="_max">max:最大值(整數)</param>
        /// <param name="_total">total:有幾個</param>
        /// <returns></returns>
        public static int[] GetRandomIntList(int _min, int _max, int _total)
        {
            // Returns _total distinct ints from [_min, _max), since the int overload of
            // Random.Range excludes _max. For example, (0, 10, 3) might give [7, 2, 9].
            List<int> roulette = new List<int>();
            if (_total <= 0)
            {
                DebugHelper.LogErrorFormat("不合法的長度:{0}", _total);
                return roulette.ToArray();
            }
            // The width is computed in long so that a span such as int.MaxValue minus int.MinValue
            // cannot overflow. When _max is not above _min, the width counts as 1; when the two
            // are equal, Random.Range returns _min.
            long available = _max > _min ? (long)_max - _min : 1;
            if (_total > available)
            {
                DebugHelper.LogErrorFormat("不合法的長度:{0}", _total);
                return roulette.ToArray();
            }
            // Duplicates are simply drawn again, so retries climb sharply as _total nears the
            // range width, and List.Contains scans the whole list on every draw.
            while (roulette.Count < _total)
            {
                int luck = UnityEngine.Random.Range(_min, _max);

                if (roulette.Contains(luck))
                {
                    continue;
                }
                roulette.Add(luck);
            }
            return roulette.ToArray();
        }
        #endregion
        #region 反射列舉類型系列
        /// <summary>
        /// 【ver1.4 b12】
        /// 取得enum型別的固定資料： 數值（鍵） 名字（值）
        /// </summary>
        public static Dictionary<T, string> GetEnumValueNameCache<T>()
        {
            var type = typeof(T);
            // A non-enum T gives null. Enum.GetValues and Enum.GetNames both list members sorted
            // by value, which keeps values[i] paired with names[i]. Two names sharing one value
            // make Dictionary.Add throw, and a new dictionary is built on every call.
            if (!type.IsEnum)
            {
                return null;
            }

            T[] values = (T[])Enum.GetValues(type);
            string[] names = Enum.GetNames(type);
            Dictionary<T, string> dictionary = new Dictionary<T, string>(values.Length);
            for (int i = 0; i < values.Length; i++)
            {
                dictionary.Add(values[i], names[i]);
            }
            return dictionary;
        }
        #endregion
        #region 基本變數類型轉換系列
        public static bool ToBoolean(string _txt)
        {
            // Null or empty gives false. Text other than the four special cases goes to
            // Convert.ToBoolean, which accepts only true or false in any letter case, with
            // surrounding spaces allowed, and throws FormatException on text such as "yes" or "2".
            if (string.IsNullOrEmpty(_txt))
            {
                return false;
            }
            // 為了方便 XML Excel 等各方資料來源，額外判斷 1/0 與 是/否
            if (_txt.Equals("1") || _txt.Equals("是"))
            {
                return true;
            }
            if (_txt.Equals("0") || _txt.Equals("否"))
            {
                return false;
            }
            var result = System.Convert.ToBoolean(_txt);
            return result;
        }
        public static bool ToBoolean(object _obj)
        {
            // Strings follow the string rules above. Other values use Convert.ToBoolean, where any
            // non-zero number is true and a type without a conversion throws InvalidCastException.
            if (null != _obj)
            {
                var result = _obj is string
                    ? Tools.ToBoolean(_obj as string)
                    : System.Convert.ToBoolean(_obj)
                    ;
                return result;
            }
            return false;
        }
        public static int ToInt32(string _txt)
        {
            if (string.IsNullOrEmpty(_txt))
            {
                return Int32Default;
            }
            int r = Int32Default;
            // TryParse sets r to 0 when it fails, so unparsable text like "abc" logs an error and
            // returns 0, while null or empty returns Int32Default.
            if (!int.TryParse(_txt, out r))
            {
                DebugHelper.LogErrorFormat("parse to int failed : {0}", _txt);
            }
            return r;
        }
        /// <summary>
        /// This is an extension on every object. Non-strings go to Convert.ToInt32, which rounds
        /// doubles half to even (2.5 gives 2, 3.5 gives 4) and throws OverflowException outside the
        /// int range.
        /// </summary>
        public static int ToInt32(this object _obj)
        {
            if (null != _obj)
            {
                //使用as的好處：引用只需要轉型一次
                var objStr = _obj as String;
                var result = null != objStr
                    ? Tools.ToInt32(objStr)
                    : System.Convert.ToInt32(_obj)
                    ;
                return result;
            }
            return Int32Default;
        }
        public static long ToInt64(string _txt)
        {
            if (string.IsNullOrEmpty(_txt))
            {
                return LongDefault;
            }
            // Unlike ToInt32, bad text is not caught here: Convert.ToInt64 throws FormatException.
            return System.Convert.ToInt64(_txt);
        }
        public static long ToInt64(object _obj, long _default)
        {
            // _default applies only to null; an empty string still gives LongDefault through
            // ToInt64(string).
            if (null != _obj)
            {
                var result = _obj is string
                    ? Tools.ToInt64(_obj as string)
                    : System.Convert.ToInt64(_obj)
                    ;
                return result;
            }
            return _default;
        }
        public static float ToSingle(string _txt)
        {
            if (string.IsNullOrEmpty(_txt))
            {
                return FloatDefault;
            }
            // Parses with the current culture and throws FormatException on bad text. Null or
            // empty gives NaN instead of throwing.
            return System.Convert.ToSingle(_txt);
        }
        public static float ToSingle(this object _obj)
        {
            if (null != _obj)
            {
                var result = _obj is string
                    ? Tools.ToSingle(_obj as string)
                    : System.Convert.ToSingle(_obj)
                    ;
                return result;
            }
            return FloatDefault;
        }
        #endregion
        #region 陣列轉V系列
        //ex.
        //"gausses": [ 1.22,2.33,44.5 ], // 不用管是否是string
        //"gausses": [ 4 ],
        //只有一個值時，所有分量都使用list[0]
        //數量不符時返回預設值
        public static Vector2 ToVector2(ArrayList _list)
        {
            return Tools.ToVector2(_list, Vector2.zero);
        }
        public static Vector2 ToVector2(ArrayList _list, Vector2 _default)
        {
            if (null == _list)
            {
                return _default;
            }
            // Elements go through ToSingle(object), so numbers and numeric strings both work,
            // while an empty-string element becomes NaN. For example, ["1", 2.5] gives (1, 2.5).
            switch (_list.Count)
            {
                case 1: return new Vector2(ToSingle(_list[0]), ToSingle(_list[0]));
                case 2: return new Vector2(ToSingle(_list[0]), ToSingle(_list[1]));
                default: return _default;
            }
        }
        public static Vector2 ToVector2(object _obj)
        {
            return ToVector2(_obj, Vector2.zero);
        }
        public static Vector2 ToVector2(object _obj, Vector2 _default)
        {
            // A string is first parsed by MiniJSON.ToArrayList. Any other value that is not an
            // ArrayList fails the as cast and falls back to _default.
            if (_obj is string)
            {
                return ToVector2(MiniJSON.ToArrayList(_obj as string), _default);
            }
            return ToVector2(_obj as ArrayList, _default);
        }
        public static Vector3 ToVector3(ArrayList _list)
        {
            return Tools.ToVector3(_list, Vector3.zero);
        }
        public static Vector3 ToVector3(ArrayList _list, Vector3 _default)
        {
            if (null == _list)
            {
                return _default;
            }
            // Two values leave z at 0, while a single value fills all three components.
            switch (_list.Count)
            {
                case 1: return new Vector3(ToSingle(_list[0]), ToSingle(_list[0]), ToSingle(_list[0]));
                case 2: return new Vector3(ToSingle(_list[0]), ToSingle(_list[1]), 0f);
                case 3: return new Vector3(ToSingle(_list[0]), ToSingle(_list[1]), ToSingle(_list[2]));
                default: return _default;
            }
        }
        public static Vector3 ToVector3(object _obj)
        {
            // Same conversion as the overload below, with Vector3.zero as the fallback.
            var _list = _obj is string
                ? MiniJSON.ToArrayList(_obj as string)
                : _obj as ArrayList;
            return Tools.ToVector3(_list);
        }
        public static Vector3 ToVector3(object _obj, Vector3 _default)
        {
            var _list = _obj is string
                ? MiniJSON.ToArrayList(_obj as string)
                : _obj as ArrayList;
            return Tools.ToVector3(_list, _default);
        }
        public static Quaternion ToQuaternion(ArrayList _list)
        {
            // Components are copied as given, in x, y, z, w order. They are not read as Euler
            // angles and are not normalized, so the data must already be a unit quaternion such as
            // [0, 0, 0, 1]. Null, empty, or more than four values give identity.
            if (null == _list)
            {
                return Quaternion.identity;
            }
            else if (_list.Count == 1)
            {
                // A single value fills all four components: 0.5 gives (0.5, 0.5, 0.5, 0.5), which
                // is of unit length.
                return new Quaternion(ToSingle(_list[0]), ToSingle(_list[0]), ToSingle(_list[0]), ToSingle(_list[0]));
            }
            else if (_list.Count == 2)
            {
                return new Quaternion(ToSingle(_list[0]), ToSingle(_list[1]), 0, 0);
            }
            else if (_list.Count == 3)
            {
                return new Quaternion(ToSingle(_list[0]), ToSingle(_list[1]), ToSingle(_list[2]), 0);
            }
            else if (_list.Count == 4)
            {
                return new Quaternion(ToSingle(_list[0]), ToSingle(_list[1]), ToSingle(_list[2]), ToSingle(_list[3]));
            }
            return Quaternion.identity;
        }
        public static Quaternion ToQuaternion(object _obj)
        {
            var _list = _obj is string
                ? MiniJSON.ToArrayList(_obj as string)
                : _obj as ArrayList;
            return Tools.ToQuaternion(_list);
        }
        #endregion
        #region JSON轉換系列
        public static string ToString(object _obj)
        {
            if (null != _obj)
            {
                // Convert.ToString formats with the current culture, so 1.5 may come out as "1,5".
                // Null gives null here, while ToStringDefault lets the caller choose.
                var result = System.Convert.ToString(_obj);
                return result;
            }
            return null;
        }
        public static string ToStringDefault(object _obj, string _default)
        {
            if (null != _obj)
            {
                var result = System.Convert.ToString(_obj);
                return result;
            }
            return _default;
        }
        /// <summary>A null or unparsable value gives _default.</summary>
        public static int ToInt32Default(this object _obj, int _default)
        {
            int result;
            if (_obj is string)
            {
                // "12" gives 12, but "12.5" fails TryParse and gives _default. A boxed 12.5
                // instead goes to Convert.ToInt32 and rounds half to even, to 12.
                return int.TryParse((string)_obj, out result) ? result : _default;
            }
            try
            {
                return null != _obj ? System.Convert.ToInt32(_obj) : _default;
            }
            catch (Exception)
            {
                return _default;
            }
        }
        public static uint ToUInt32(this object _obj)
        {
            // Negative or too-large values make Convert.ToUInt32 throw OverflowException; only
            // null maps to 0.
            return null != _obj ? System.Convert.ToUInt32(_obj) : 0u;
        }
        /// <summary>Table times are in milliseconds, e.g. 1500 gives 1.5 seconds.</summary>
        public static float TableTimeToSecend(this float _time)
        {
            return _time * 0.001f;
        }
        public static float[] ToSingleArray(string[] _ss)
        {
            // Null or empty entries become NaN, and unparsable entries throw from
            // Convert.ToSingle.
            var ss = new float[_ss.Length];
            for (int i = 0; i < ss.Length; i++)
            {
                ss[i] = ToSingle(_ss[i]);
            }
            return ss;
        }
        public static int[] ToInt32Array(this string[] _ss)
        {
            // As in ToInt32(string), empty entries become int.MinValue and unparsable ones become
            // 0 after logging.
            var ss = new int[_ss.Length];
            for (int i = 0; i < ss.Length; i++)
            {
                ss[i] = ToInt32(_ss[i]);
            }
            return ss;
        }
        public static List<int> ToInt32List(IList _obj)
        {
            // A null input gives null, not an empty list.
            List<int> result = null;
            if (null != _obj)
            {
                result = new List<int>();
                for (int i = 0; i < _obj.Count; i++)
                {
                    result.Add(ToInt32(_obj[i]));
                }
            }
            return result;
        }
        public static string[] ToStringArray(this ArrayList _list)
        {
            // Null or empty input gives null. Null and empty entries are dropped, so the result
            // can be shorter than the input: [1, "", null, "a"] gives ["1", "a"].
            if (null == _list || _list.Count <= 0)
            {
                return null;
            }
            var result = new List<string>();
            foreach (var v in _list)
            {
                string s = Tools.ToStringDefault(v, null);
                if (!string.IsNullOrEmpty(s))
                {
                    result.Add(s);
                }
            }
            return result.ToArray();
        }
        public static string[] ToStringArray(List<object> _list)
        {
            // Null gives an empty array. Positions are kept, so a null element stays null in its
            // slot.
            if (null == _list)
            {
                return new string[0];
            }
            var iLength = _list.Count;
            var ss = new string[iLength];
            for (var i = 0; i < _list.Count; i++)
            {
                ss[i] = Tools.ToString(_list[i]);
            }
            return ss;
        }
        public static T[] ToArray<T>(ArrayList _list)
        {
            if (null == _list || _list.Count <= 0)
            {
                return null;
            }
            T[] result = null;
            try
            {
                // ArrayList.ToArray(Type) converts nothing, so every element must already be a T.
                // Boxed ints asked for as long throw InvalidCastException, which is logged and
                // turned into null.
                result = (T[])_list.ToArray(typeof(T));
            }
            catch (Exception _exception)
            {
                DebugHelper.LogException(_exception);
                result = null;
            }
            return result;
        }
        public static Hashtable ToHashtable(this object _obj)
        {
            // This and ToArrayList and ToJsonTable below are plain casts: anything of another
            // type, and null, gives null.
            var result = _obj as Hashtable;
            return result;
        }
        public static ArrayList ToArrayList(this object _obj)
        {
            var result = _obj as ArrayList;
            return result;
        }
        public static ArrayList ToArrayList<T>(List<T> _list)
        {
            // Copies the elements into a new ArrayList; a null list throws ArgumentNullException.
            var result = new ArrayList(_list);
            return result;
        }
        public static List<T> ToList<T>(this object _obj)
        {
            // _obj must be an ArrayList, otherwise list is null and list.Count throws. The foreach
            // casts each element to T and throws InvalidCastException on a mismatch.
            var list = Tools.ToArrayList(_obj);
            var listResult = new List<T>(list.Count);
            foreach (T v in list)
            {
                listResult.Add(v);
            }
            return listResult;
        }
        public static IDictionary ToJsonTable(object _obj)
        {
            var hashtable = _obj as Hashtable;
            return hashtable;
        }
        #endregion
        #region 防呆處理
        /// <summary>
        /// 【v1.6 b111】防止numeric[overflow等於int最大值],傳入預設值
        /// </summary>
        public static int ConvertIntOverflow(int _value, int _defaultValue = 0)
        {
            // Both int.MaxValue and Int32Default count as invalid, so ToInt32("") followed by this
            // gives _defaultValue. A genuine value at either extreme is replaced too.
            if (_value == int.MaxValue || _value == Int32Default)
            {
                return _defaultValue;
            }
            return _value;
        }
        /// <summary>
        /// 【v1.6 b111】防止numeric[overflow]
        /// </summary>
        public static float ConvertFloatException(float _value, float _defaultValue = 0)
        {
            // NaN covers FloatDefault from empty input; infinities come from overflow or from
            // dividing by zero.
            if (Single.IsNaN(_value) || Single.IsInfinity(_value))
            {
                return _defaultValue;
            }
            return _value;
        }
        /// <summary>
        /// 【v1.6 b111】四捨五位數【_value】小數點第【_decimals】位處理
        /// </summary>
        public static float DoFloatRound(float _value, int _decimals)
        {
            // The float is widened to double, and Math.Round rounds half to even by default: 2.5
            // with 0 decimals gives 2, and 3.5 gives 4. _decimals outside 0..15 throws
            // ArgumentOutOfRangeException.
            return Convert.ToSingle(Math.Round(_value, _decimals));
        }
        #endregion
        #region shader強制回復系列
        /// <summary>
        /// 為了Unity Editor的場景所設立。
        /// 重新以名稱尋找shader，讓材質在Editor中正確顯示。
        /// 只在Editor中執行。
        /// [v1.4 b5] 從MainActor.CinemaRecorder.ResetS1mShader遷移至此
        /// </summary>
        /// <param name="_gameObj"></param>
        public static void ResetShaders(GameObject _gameObj)
        {
            if (!Application.isEditor)
            {
                return;
            }
            // Includes inactive children. Because sharedMaterials are edited, the new shader
            // reaches every renderer that uses the same material asset.
            var renderers = _gameObj.GetComponentsInChildren<Renderer>(true);
            foreach (var renderer in renderers)
            {
                for (int i = 0; i < renderer.sharedMaterials.Length; i++)
                {
                    var mat = renderer.sharedMaterials[i];
                    if (mat == null)
                    {
                        DebugHelper.LogErrorFormat("SharedMaterials不存在:{0}", renderer.gameObject.name);
                        continue;
                    }
                    // Looking the shader up again by its own name assigns the instance the editor
                    // has loaded now. Shader.Find returns null when no shader has that name.
                    mat.shader = Shader.Find(mat.shader.name);
                }
            }
        }
        public static void ResetShader(Renderer _renderer)
        {
            if (!Application.isEditor)
            {
                return;
            }
            for (int i = 0; i < _renderer.sharedMaterials.Length; i++)
            {
                var mat = _renderer.sharedMaterials[i];
                if (mat == null)
                {
                    DebugHelper.LogErrorFormat("SharedMaterials不存在:{0}", _renderer.gameObject.name);
                    continue;
                }
                mat.shader = Shader.Find(mat.shader.name);
            }
        }
        /// <summary>
        /// Same reassignment for a single material, also only in the editor.
        /// </summary>
        public static void ResetShader(Material _mat)
        {
            if (!Application.isEditor)
            {
                return;
            }
            _mat.shader = Shader.Find(_mat.shader.name);
        }
        #endregion
        #region 座標系轉換系列
        /// <summary>
        /// 【@ v1.4 b12】原：LittleBalloon.S.GetLocalPosFromTouch
        /// </summary>
        public static Vector2 TouchToCanvasPos(RectTransform _canvasRect, Vector3 _touchPos,
            Camera _camera = null)
        {
            // Without a camera argument, Camera.main is used, so a camera tagged MainCamera must
            // exist.
            if (_camera == null) _camera = Camera.main;

            ///http://answers.unity3d.com/questions/857690/getting-canvas-relative-mouse-position.html
            var viewportPoint = _camera.ScreenToViewportPoint(_touchPos);
            // Maps viewport 0..1 to canvas units measured from the middle, assuming a centered
            // pivot. On a 1080 x 1920 canvas, the screen center gives (0, 0) and the bottom-left
            // corner gives (-540, -960). sizeDelta equals the canvas size only when the anchors do
            // not stretch, as on a root canvas.
            return new Vector2(
                (viewportPoint.x * _canvasRect.sizeDelta.x - _canvasRect.sizeDelta.x * 0.5f),
                (viewportPoint.y * _canvasRect.sizeDelta.y - _canvasRect.sizeDelta.y * 0.5f));
        }
        /// <summary>
        /// 世界座標轉成Canvas座標，位於攝影機後方時水平翻轉
        /// </summary>
        public static Vector2 WorldToCanvasPos(RectTransform _canvasRect, Vector3 _worldPos, Camera _camera = null)
        {
            if (_camera == null) _camera = Camera.main;

            var viewportPoint = _camera.WorldToViewportPoint(_worldPos);
            // 1 - x flips x horizontally: 0.2 becomes 0.8, which lands 30% of the canvas width
            // right of center. y is not flipped.
            if (viewportPoint.z < 0)
            {
                viewportPoint.x = 1 - viewportPoint.x;
            }
            return new Vector2(
                (viewportPoint.x * _canvasRect.sizeDelta.x - _canvasRect.sizeDelta.x * 0.5f),
                (viewportPoint.y * _canvasRect.sizeDelta.y - _canvasRect.sizeDelta.y * 0.5f));
        }
        #endregion
    }
}

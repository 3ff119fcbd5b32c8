using System;
using System.Collections.Generic;
using System.Globalization;

namespace JsonFx.Json
{
    /// <summary>
    /// Reads typed values out of decoded JSON (Dictionary&lt;string, object&gt; / List&lt;object&gt;).
    /// A missing key, an index out of range, a null or a value of the wrong kind gives the default.
    /// </summary>
    public static class ObjectUtility
    {
        public static int GetIntValue<K, V>(this IDictionary<K, V> _dict, K _key, int _default = 0)
        {
            return ToInt(Find(_dict, _key), _default);
        }

        public static int GetIntValue<T>(this IList<T> _list, int _index, int _default = 0)
        {
            return ToInt(At(_list, _index), _default);
        }

        public static float GetFloatValue<K, V>(this IDictionary<K, V> _dict, K _key, float _default = 0f)
        {
            return (float)ToDouble(Find(_dict, _key), _default);
        }

        public static float GetFloatValue<T>(this IList<T> _list, int _index, float _default = 0f)
        {
            return (float)ToDouble(At(_list, _index), _default);
        }

        public static double GetDoubleValue<K, V>(this IDictionary<K, V> _dict, K _key, double _default = 0d)
        {
            return ToDouble(Find(_dict, _key), _default);
        }

        public static double GetDoubleValue<T>(this IList<T> _list, int _index, double _default = 0d)
        {
            return ToDouble(At(_list, _index), _default);
        }

        public static string GetStringValue<K, V>(this IDictionary<K, V> _dict, K _key, string _default = null)
        {
            object value = Find(_dict, _key);
            // Numbers and bools are formatted with the invariant culture, so 1.5 gives "1.5" and
            // true gives "True"; an empty string is kept and is not replaced by _default.
            return value == null ? _default : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public static string GetStringValue<T>(this IList<T> _list, int _index, string _default = null)
        {
            object value = At(_list, _index);
            return value == null ? _default : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public static List<object> GetListValue<K, V>(this IDictionary<K, V> _dict, K _key, List<object> _default = null)
        {
            // A List<object> comes back as the same instance, while arrays and other sequences
            // come back as a new copy.
            return ToList(Find(_dict, _key)) ?? _default;
        }

        public static List<object> GetListValue<T>(this IList<T> _list, int _index, List<object> _default = null)
        {
            return ToList(At(_list, _index)) ?? _default;
        }

        public static Dictionary<string, object> GetDictionaryValue<K, V>(this IDictionary<K, V> _dict, K _key, Dictionary<string, object> _default = null)
        {
            // Only a Dictionary<string, object> passes the as-cast; any other dictionary type,
            // such as Dictionary<string, int>, yields _default.
            return Find(_dict, _key) as Dictionary<string, object> ?? _default;
        }

        public static Dictionary<string, object> GetDictionaryValue<T>(this IList<T> _list, int _index, Dictionary<string, object> _default = null)
        {
            return At(_list, _index) as Dictionary<string, object> ?? _default;
        }

        public static string ToJsonString(this object _obj)
        {
            return JsonWriter.Serialize(_obj);
        }

        private static object Find<K, V>(IDictionary<K, V> _dict, K _key)
        {
            V value;
            // The null-key check comes first because TryGetValue on a Dictionary throws for a null
            // key; a stored null value also ends up as null here.
            if (_dict == null || _key == null || !_dict.TryGetValue(_key, out value))
            {
                return null;
            }
            return value;
        }

        private static object At<T>(IList<T> _list, int _index)
        {
            // Negative and past-the-end indexes return null instead of throwing, so index 5 on a
            // three-item list falls back to the default.
            if (_list == null || _index < 0 || _index >= _list.Count)
            {
                return null;
            }
            return _list[_index];
        }

        private static List<object> ToList(object _value)
        {
            var list = _value as List<object>;
            // A string is an IEnumerable of chars, so it is excluded and gives null; otherwise
            // "ab" would become ['a','b']. A dictionary is not excluded and becomes a list of its
            // KeyValuePair entries.
            if (list != null || !(_value is System.Collections.IEnumerable) || _value is string)
            {
                return list;
            }
            list = new List<object>();
            foreach (object item in (System.Collections.IEnumerable)_value)
            {
                list.Add(item);
            }
            return list;
        }

        private static int ToInt(object _value, int _default)
        {
            // NaN marks failure, so an unconvertible value, and also a parsed "NaN" string, maps
            // to _default.
            double d = ToDouble(_value, double.NaN);
            return double.IsNaN(d) ? _default : (int)d;
        }

        private static double ToDouble(object _value, double _default)
        {
            if (_value == null || _value is bool)
            {
                // Booleans count as numbers: true gives 1 and false gives 0.
                return _value is bool ? ((bool)_value ? 1d : 0d) : _default;
            }
            if (_value is string)
            {
                double parsed;
                // NumberStyles.Float accepts signs, decimals and exponents but no thousands
                // separator, so "1e3" gives 1000 and "1,000" gives _default.
                return double.TryParse((string)_value, NumberStyles.Float, CultureInfo.InvariantCulture, out parsed) ? parsed : _default;
            }
            try
            {
                return Convert.ToDouble(_value, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return _default;
            }
        }
    }
}

using System.Collections.Generic;
using JsonFx.Json;

namespace Ixvirex
{
    /// <summary>JSON to and from the project's [Serializable] message classes, over JsonFx.</summary>
    public static class JsonTools
    {
        public static T FromJson<T>(string _json)
        {
            return JsonReader.Deserialize<T>(_json);
        }

        public static string ToJson(object _obj)
        {
            return JsonWriter.Serialize(_obj);
        }

        /// <summary>A reply's JSON object as a dictionary (null when it is not an object).</summary>
        public static Dictionary<string, object> ToStrObjDictionary(this string _json)
        {
            return JsonReader.Deserialize(_json) as Dictionary<string, object>;
        }

        /// <summary>Boxes each value, e.g. the money array of a reply, for the List&lt;object&gt; readers.</summary>
        public static List<object> ToListObject<T>(IEnumerable<T> _values)
        {
            var list = new List<object>();
            if (_values != null)
            {
                foreach (T v in _values)
                {
                    list.Add(v);
                }
            }
            return list;
        }
    }
}

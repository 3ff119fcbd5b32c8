// Stand-in for JsonFx.Json's JsonReader, handing the parsing on to Newtonsoft.Json. Untyped reads give
// Dictionary<string, object> for objects, List<object> for arrays, int (long when it does not fit),
// double, bool, string and null.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JsonFx.Json
{
    public class JsonReader
    {
        private readonly TextReader input;

        public JsonReader(Stream input)
        {
            this.input = new StreamReader(input);
        }

        public JsonReader(string input)
        {
            this.input = new StringReader(input);
        }

        public object Deserialize()
        {
            return ToPlain(Parse(input));
        }

        public static object Deserialize(string value)
        {
            return new JsonReader(value).Deserialize();
        }

        public static T Deserialize<T>(string value)
        {
            JToken token = Parse(new StringReader(value));
            object plain = ToPlain(token);
            if (plain is T)
            {
                return (T)plain;
            }
            return token == null ? default(T) : token.ToObject<T>();
        }

        private static JToken Parse(TextReader text)
        {
            using (JsonTextReader reader = new JsonTextReader(text) { DateParseHandling = DateParseHandling.None })
            {
                return reader.Read() ? JToken.ReadFrom(reader) : null;
            }
        }

        private static object ToPlain(JToken token)
        {
            if (token == null) return null;
            switch (token.Type)
            {
                case JTokenType.Object:
                    Dictionary<string, object> dict = new Dictionary<string, object>();
                    foreach (JProperty property in ((JObject)token).Properties())
                    {
                        dict[property.Name] = ToPlain(property.Value);
                    }
                    return dict;
                case JTokenType.Array:
                    List<object> list = new List<object>();
                    foreach (JToken item in (JArray)token)
                    {
                        list.Add(ToPlain(item));
                    }
                    return list;
                case JTokenType.Integer:
                    object number = ((JValue)token).Value;
                    if (number is long && (long)number >= int.MinValue && (long)number <= int.MaxValue)
                    {
                        return (int)(long)number;
                    }
                    return number;
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                default:
                    return ((JValue)token).Value;
            }
        }
    }
}

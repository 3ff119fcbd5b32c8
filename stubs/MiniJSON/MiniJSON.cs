// Stand-in for the MiniJSON helper (Hashtable/ArrayList flavour), handing on to Newtonsoft.Json.
// Decode gives Hashtable for objects, ArrayList for arrays, double for numbers, bool, string and
// null, and null for text that is not JSON.
using System.Collections;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// Text is read by Newtonsoft.Json into a token tree, and ToPlain rebuilds it recursively into
/// Hashtables, ArrayLists and boxed values. Encode hands the value straight to JsonConvert.
/// </summary>
public static class MiniJSON
{
    public static object Decode(string json)
    {
        if (json == null) return null;
        try
        {
            using (JsonTextReader reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
            {
                return ToPlain(JToken.ReadFrom(reader));
            }
        }
        catch (JsonException)
        {
            return null;
        }
    }

    public static string Encode(object value)
    {
        return JsonConvert.SerializeObject(value);
    }

    public static ArrayList ToArrayList(string json)
    {
        return Decode(json) as ArrayList;
    }

    public static Hashtable ToHashtable(string json)
    {
        return Decode(json) as Hashtable;
    }

    public static Hashtable CreateTable()
    {
        return new Hashtable();
    }

    public static ArrayList CreateArray()
    {
        return new ArrayList();
    }

    private static object ToPlain(JToken token)
    {
        switch (token.Type)
        {
            case JTokenType.Object:
                Hashtable table = new Hashtable();
                foreach (JProperty property in ((JObject)token).Properties())
                {
                    table[property.Name] = ToPlain(property.Value);
                }
                return table;
            case JTokenType.Array:
                ArrayList list = new ArrayList();
                foreach (JToken item in (JArray)token)
                {
                    list.Add(ToPlain(item));
                }
                return list;
            case JTokenType.Integer:
            case JTokenType.Float:
                return token.Value<double>();
            case JTokenType.Null:
            case JTokenType.Undefined:
                return null;
            default:
                return ((JValue)token).Value;
        }
    }
}

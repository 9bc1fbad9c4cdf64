// Stand-in for the Prime31 JSON helpers (Json, JsonExtensions): they hand on to System.Text.Json.
// Decoding gives Dictionary<string, object> for objects, List<object> for arrays, double for
// numbers, string, bool and null; text that does not parse (or has the wrong shape) gives null.
using System.Collections;
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Prime31
{
    /// <summary>
    /// Decoding parses with JsonDocument and turns the tree into plain objects through toObject
    /// inside the using block, because a JsonElement cannot be read once its document is disposed.
    /// The extension methods call Json and cast the result, so valid JSON of the other shape also
    /// gives null.
    /// </summary>
    public static class Json
    {
        // Leaves quotes, '<', '&' and non-ASCII text unescaped, as the plugin's own encoder does.
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public static string jsonEncode(object obj)
        {
            return JsonSerializer.Serialize(obj, options);
        }

        internal static object decode(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json))
                {
                    return toObject(doc.RootElement);
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static object toObject(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    Dictionary<string, object> dict = new Dictionary<string, object>();
                    foreach (JsonProperty p in e.EnumerateObject())
                    {
                        dict[p.Name] = toObject(p.Value);
                    }
                    return dict;
                case JsonValueKind.Array:
                    List<object> list = new List<object>();
                    foreach (JsonElement item in e.EnumerateArray())
                    {
                        list.Add(toObject(item));
                    }
                    return list;
                case JsonValueKind.String:
                    return e.GetString();
                case JsonValueKind.Number:
                    return e.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }
    }

    public static class JsonExtensions
    {
        public static string toJson(this IDictionary obj)
        {
            return Json.jsonEncode(obj);
        }

        public static List<object> listFromJson(this string json)
        {
            return Json.decode(json) as List<object>;
        }

        public static Dictionary<string, object> dictionaryFromJson(this string json)
        {
            return Json.decode(json) as Dictionary<string, object>;
        }
    }
}

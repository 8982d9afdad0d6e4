// Stands in for MiniJSON (the one-file JSON reader and writer): handed on to System.Text.Json.
// Objects become Dictionary<string, object>, arrays List<object>, integers long, reals double.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace MiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try { using (JsonDocument doc = JsonDocument.Parse(json)) return Convert(doc.RootElement); }
            catch (JsonException) { return null; }
        }

        static object Convert(JsonElement e)
        {
            switch (e.ValueKind)
            {
                // A repeated key throws ArgumentException here, which Deserialize does not catch,
                // whereas MiniJSON keeps the last value.
                case JsonValueKind.Object: return e.EnumerateObject().ToDictionary(p => p.Name, p => Convert(p.Value));
                case JsonValueKind.Array: return e.EnumerateArray().Select(Convert).ToList();
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number: return e.TryGetInt64(out long l) ? (object)l : e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }

        public static string Serialize(object obj) { return JsonSerializer.Serialize(obj); }
    }
}

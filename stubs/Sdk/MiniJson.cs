// Stand-in for Tenjin's MiniJson decoder, built on System.Text.Json: objects, arrays, numbers, strings, booleans and null.
using System.Collections.Generic;
using System.Text.Json;

public static class MiniJson
{
    // Returns Dictionary<string, object>, List<object>, long, double, string, bool or null; null for text that is not JSON.
    public static object JsonDecode(string json)
    {
        if (json == null)
        {
            return null;
        }
        try
        {
            using (var doc = JsonDocument.Parse(json))
            {
                return Convert(doc.RootElement);
            }
        }
        catch (JsonException)
        {
            return null;
        }
    }

    private static object Convert(JsonElement element)
    {
        switch (element.ValueKind)
        {
            case JsonValueKind.Object:
                var obj = new Dictionary<string, object>();
                foreach (var member in element.EnumerateObject())
                {
                    obj[member.Name] = Convert(member.Value);
                }
                return obj;
            case JsonValueKind.Array:
                var list = new List<object>();
                foreach (var item in element.EnumerateArray())
                {
                    list.Add(Convert(item));
                }
                return list;
            case JsonValueKind.String:
                return element.GetString();
            case JsonValueKind.Number:
                return element.TryGetInt64(out var whole) ? (object)whole : element.GetDouble();
            case JsonValueKind.True:
                return true;
            case JsonValueKind.False:
                return false;
            default:
                return null;
        }
    }
}

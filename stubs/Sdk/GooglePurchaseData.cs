// Stand-in for the GooglePurchaseData receipt helper: reads the Google Play purchase fields out of a store receipt (Payload -> json).
using System.Text.Json;

public class GooglePurchaseData
{
    public GooglePurchaseJson json = new GooglePurchaseJson();

    public GooglePurchaseData(string receipt)
    {
        var payload = StringField(receipt, "Payload");
        var purchase = StringField(payload, "json");
        if (string.IsNullOrEmpty(purchase))
        {
            return;
        }
        using (var doc = Parse(purchase))
        {
            if (doc == null || doc.RootElement.ValueKind != JsonValueKind.Object)
            {
                return;
            }
            var root = doc.RootElement;
            json.orderId = Text(root, "orderId");
            json.packageName = Text(root, "packageName");
            json.productId = Text(root, "productId");
            json.purchaseTime = Text(root, "purchaseTime");
            json.purchaseState = Text(root, "purchaseState");
            json.purchaseToken = Text(root, "purchaseToken");
            json.autoRenewing = Text(root, "autoRenewing");
        }
    }

    // Reads a string member of a JSON object; null when the text or the member is missing.
    private static string StringField(string text, string name)
    {
        if (string.IsNullOrEmpty(text))
        {
            return null;
        }
        using (var doc = Parse(text))
        {
            return doc != null && doc.RootElement.ValueKind == JsonValueKind.Object ? Text(doc.RootElement, name) : null;
        }
    }

    // Any member as text: strings as they are, other values as written (true, 1538394283000).
    private static string Text(JsonElement obj, string name)
    {
        if (!obj.TryGetProperty(name, out var value))
        {
            return null;
        }
        return value.ValueKind == JsonValueKind.String ? value.GetString() : value.GetRawText();
    }

    private static JsonDocument Parse(string text)
    {
        try
        {
            return JsonDocument.Parse(text);
        }
        catch (JsonException)
        {
            return null;
        }
    }
}

public class GooglePurchaseJson
{
    public string autoRenewing;
    public string orderId;
    public string packageName;
    public string productId;
    public string purchaseTime;
    public string purchaseState;
    public string purchaseToken;
}

// Stand-in for the Tenjin SDK (Tenjin, BaseTenjin): one instance per API key that logs each call.
using System.Collections.Generic;
using UnityEngine;

public abstract class BaseTenjin
{
    public abstract void Connect();
    public abstract void OptIn();
    public abstract void OptOut();
    public abstract void Transaction(string productId, string currencyCode, int quantity, double unitPrice,
        string transactionId, string receipt, string signature);
}

public static class Tenjin
{
    private static readonly Dictionary<string, BaseTenjin> instances = new Dictionary<string, BaseTenjin>();

    public static BaseTenjin getInstance(string apiKey)
    {
        if (!instances.TryGetValue(apiKey, out var instance))
        {
            // Each new key gets an instance that only logs, so nothing is connected, tracked or
            // sent.
            instance = new LoggingTenjin();
            instances[apiKey] = instance;
        }
        return instance;
    }

    private class LoggingTenjin : BaseTenjin
    {
        public override void Connect() => Debug.Log("Tenjin: connect");
        public override void OptIn() => Debug.Log("Tenjin: opt in");
        public override void OptOut() => Debug.Log("Tenjin: opt out");

        public override void Transaction(string productId, string currencyCode, int quantity, double unitPrice,
            string transactionId, string receipt, string signature)
        {
            Debug.Log("Tenjin: transaction " + productId + " " + quantity + " x " + unitPrice + " " + currencyCode);
        }
    }
}

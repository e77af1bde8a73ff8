// Stand-in for the Adjust SDK (com.adjust.sdk) and the Amplitude SDK: both record the events they are given.
using System;
using System.Collections.Generic;

namespace com.adjust.sdk
{
    public enum AdjustEnvironment { Sandbox, Production }

    public enum AdjustLogLevel { Verbose = 1, Debug, Info, Warn, Error, Assert, Suppress }

    public class AdjustConfig
    {
        public string appToken;
        public AdjustEnvironment environment;
        public AdjustLogLevel? logLevel;

        public AdjustConfig(string appToken, AdjustEnvironment environment) { this.appToken = appToken; this.environment = environment; }
        public AdjustConfig(string appToken, AdjustEnvironment environment, bool allowSuppressLogLevel) : this(appToken, environment) { }

        public void setLogLevel(AdjustLogLevel level) { logLevel = level; }
    }

    public class AdjustEvent
    {
        public string eventToken;
        public double? revenue;
        public string currency;
        public string transactionId;
        public readonly List<string> callbackList = new List<string>();
        public readonly List<string> partnerList = new List<string>();

        public AdjustEvent(string eventToken) { this.eventToken = eventToken; }

        public void setRevenue(double amount, string currency) { revenue = amount; this.currency = currency; }
        public void addCallbackParameter(string key, string value) { callbackList.Add(key); callbackList.Add(value); }
        public void addPartnerParameter(string key, string value) { partnerList.Add(key); partnerList.Add(value); }
        public void setTransactionId(string transactionId) { this.transactionId = transactionId; }
    }

    public static class Adjust
    {
        public static AdjustConfig StartedConfig { get; private set; }
        public static readonly List<AdjustEvent> TrackedEvents = new List<AdjustEvent>();

        public static void start(AdjustConfig adjustConfig) { StartedConfig = adjustConfig; }
        public static void trackEvent(AdjustEvent adjustEvent) { if (adjustEvent != null) TrackedEvents.Add(adjustEvent); }
        public static void setEnabled(bool enabled) { }
        public static bool isEnabled() { return StartedConfig != null; }

        public static void TestReset() { StartedConfig = null; TrackedEvents.Clear(); }
    }
}

public class Amplitude
{
    public class LoggedEvent
    {
        public string EventType;
        public IDictionary<string, object> Properties;
    }

    public class Revenue
    {
        public string ProductId;
        public int Quantity;
        public double Price;
    }

    private static Amplitude instance;

    public static Amplitude Instance
    {
        get
        {
            if (instance == null) instance = new Amplitude();
            return instance;
        }
    }

    public bool logging;
    public string ApiKey { get; private set; }
    public string UserId { get; private set; }
    public bool TracksSessionEvents { get; private set; }
    public readonly List<LoggedEvent> LoggedEvents = new List<LoggedEvent>();
    public readonly List<Revenue> LoggedRevenue = new List<Revenue>();
    public readonly Dictionary<string, object> UserProperties = new Dictionary<string, object>();

    public void init(string apiKey) { ApiKey = apiKey; }
    public void trackSessionEvents(bool enabled) { TracksSessionEvents = enabled; }
    public void setUserId(string userId) { UserId = userId; }

    public void setUserProperties(IDictionary<string, object> properties)
    {
        if (properties == null) return;
        foreach (KeyValuePair<string, object> kv in properties) UserProperties[kv.Key] = kv.Value;
    }

    public void logEvent(string eventType) { logEvent(eventType, null); }

    public void logEvent(string eventType, IDictionary<string, object> eventProperties)
    {
        LoggedEvents.Add(new LoggedEvent { EventType = eventType, Properties = eventProperties == null ? null : new Dictionary<string, object>(eventProperties) });
        if (logging) UnityEngine.Debug.Log("Amplitude logEvent " + eventType);
    }

    public void logRevenue(double amount) { logRevenue(null, 1, amount); }

    public void logRevenue(string productId, int quantity, double price)
    {
        LoggedRevenue.Add(new Revenue { ProductId = productId, Quantity = quantity, Price = price });
    }

    public static void TestReset() { instance = null; }
}

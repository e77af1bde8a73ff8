// Stand-in for the Adjust SDK (com.adjust.sdk) and the Amplitude SDK: both record the events they are given.
using System;
using System.Collections.Generic;

namespace com.adjust.sdk
{
    public class AdjustEvent
    {
        public string eventToken;
        public double? revenue;
        public string currency;

        public AdjustEvent(string eventToken) { this.eventToken = eventToken; }

        public void setRevenue(double amount, string currency) { revenue = amount; this.currency = currency; }
    }

    public static class Adjust
    {
        public static readonly List<AdjustEvent> TrackedEvents = new List<AdjustEvent>();
        /// <summary>
        /// Unlike Adjust, nothing is sent: a non-null event is only kept in TrackedEvents.
        /// </summary>
        public static void trackEvent(AdjustEvent adjustEvent) { if (adjustEvent != null) TrackedEvents.Add(adjustEvent); }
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
    public bool TracksSessionEvents { get; private set; }
    public readonly List<LoggedEvent> LoggedEvents = new List<LoggedEvent>();
    public readonly List<Revenue> LoggedRevenue = new List<Revenue>();

    public void init(string apiKey) { ApiKey = apiKey; }
    public void trackSessionEvents(bool enabled) { TracksSessionEvents = enabled; }

    public void logEvent(string eventType, IDictionary<string, object> eventProperties)
    {
        // Unlike Amplitude, nothing is uploaded; the properties are copied, so later edits by the
        // caller don't show here.
        LoggedEvents.Add(new LoggedEvent { EventType = eventType, Properties = eventProperties == null ? null : new Dictionary<string, object>(eventProperties) });
        if (logging) UnityEngine.Debug.Log("Amplitude logEvent " + eventType);
    }

    public void logRevenue(string productId, int quantity, double price)
    {
        LoggedRevenue.Add(new Revenue { ProductId = productId, Quantity = quantity, Price = price });
    }
}

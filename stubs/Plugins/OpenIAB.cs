// Stand-in for OpenIAB (OnePF billing, OpenIABEventManager; failures carry the store's response codes): products priced as the shop data holds them; billing answers unpaid (purchase cancelled) unless a test hook says otherwise.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace OpenIABEvents
{
    public static class OpenIABEventsNamespace { }
}

namespace OnePF
{
    public enum OptionsVerifyMode { VERIFY_EVERYTHING = 0 }

    public class Options
    {
        public bool checkInventory = true;
        public OptionsVerifyMode verifyMode = OptionsVerifyMode.VERIFY_EVERYTHING;
        public Dictionary<string, string> storeKeys = new Dictionary<string, string>();
    }

    public class SkuDetails
    {
        public string ItemType { get; private set; }
        public string Sku { get; private set; }
        public string Type { get; private set; }
        public string Price { get; private set; }
        public string Title { get; private set; }
        public string Description { get; private set; }
        public string Json { get; private set; }
        public string CurrencyCode { get; private set; }
        public string PriceValue { get; private set; }

        public SkuDetails(string sku, string title, string description, string price, string currencyCode, string priceValue)
        {
            ItemType = "inapp";
            Type = "inapp";
            Sku = sku;
            Title = title;
            Description = description;
            Price = price;
            CurrencyCode = currencyCode;
            PriceValue = priceValue;
            Json = string.Format("{{\"productId\":\"{0}\",\"type\":\"inapp\",\"price\":\"{1}\",\"title\":\"{2}\",\"description\":\"{3}\"}}", sku, price, title, description);
        }

        public override string ToString() { return string.Format("[SkuDetails: type = {0}, SKU = {1}, title = {2}, price = {3}]", ItemType, Sku, Title, Price); }
    }

    public class Purchase
    {
        public string ItemType { get; private set; }
        public string OrderId { get; private set; }
        public string PackageName { get; private set; }
        public string Sku { get; private set; }
        public long PurchaseTime { get; private set; }
        public int PurchaseState { get; private set; }
        public string DeveloperPayload { get; private set; }
        public string Token { get; private set; }
        public string OriginalJson { get; private set; }
        public string Signature { get; private set; }
        public string AppstoreName { get; private set; }
        public string Receipt { get; private set; }

        internal Purchase(string sku, string developerPayload)
        {
            ItemType = "inapp";
            Sku = sku;
            OrderId = "TEST." + Guid.NewGuid().ToString("N");
            PackageName = "com.funfungus.cards";
            PurchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            PurchaseState = 0;
            DeveloperPayload = developerPayload ?? string.Empty;
            Token = Guid.NewGuid().ToString("N");
            AppstoreName = OpenIAB_Android.STORE_GOOGLE;
            OriginalJson = string.Format("{{\"orderId\":\"{0}\",\"packageName\":\"{1}\",\"productId\":\"{2}\",\"purchaseTime\":{3},\"purchaseState\":0,\"developerPayload\":\"{4}\",\"purchaseToken\":\"{5}\"}}",
                OrderId, PackageName, Sku, PurchaseTime, DeveloperPayload, Token);
            // Unlike a store purchase, the order ID, token and signature are made up here and
            // nothing checks the signature.
            Signature = "test-signature";
            Receipt = OriginalJson;
        }

        public override string ToString() { return "SKU:" + Sku + ";" + OriginalJson; }
    }

    public class Inventory
    {
        private readonly Dictionary<string, SkuDetails> skuMap = new Dictionary<string, SkuDetails>();
        private readonly Dictionary<string, Purchase> purchaseMap = new Dictionary<string, Purchase>();

        internal Inventory(IEnumerable<SkuDetails> details, IEnumerable<Purchase> purchases)
        {
            foreach (SkuDetails d in details) skuMap[d.Sku] = d;
            foreach (Purchase p in purchases) purchaseMap[p.Sku] = p;
        }
        public List<Purchase> GetAllPurchases() { return purchaseMap.Values.ToList(); }
        public List<SkuDetails> GetAllAvailableSkus() { return skuMap.Values.ToList(); }

        public override string ToString() { return "{purchaseMap:" + string.Join(",", purchaseMap.Keys) + ";skuMap:" + string.Join(",", skuMap.Keys) + "}"; }
    }

    public static class OpenIAB_Android
    {
        public const string STORE_GOOGLE = "com.google.play";
    }

    public static class OpenIAB
    {
        private static readonly Dictionary<string, Dictionary<string, string>> skuMap = new Dictionary<string, Dictionary<string, string>>();
        private static readonly List<Purchase> owned = new List<Purchase>();
        private static bool initialized;

        public static Options InitOptions { get; private set; }
        public static readonly List<string> PurchaseRequests = new List<string>();
        public static readonly List<string> ConsumedSkus = new List<string>();

        private static bool nextPurchaseSucceeds;

        public static void mapSku(string sku, string storeName, string storeSku)
        {
            Dictionary<string, string> stores;
            if (!skuMap.TryGetValue(sku, out stores)) skuMap[sku] = stores = new Dictionary<string, string>();
            stores[storeName] = storeSku;
        }

        /// <summary>
        /// Unlike OpenIAB, which binds to the store and may answer billingNotSupported, this stub
        /// only stores the options (store keys and verify mode affect nothing) and always raises
        /// billingSupported in a posted step.
        /// </summary>
        public static void init(Options options)
        {
            InitOptions = options;
            Engine.Post(() =>
            {
                initialized = true;
                OpenIABEventManager.RaiseBillingSupported();
            });
        }

        public static void queryInventory(string[] skus)
        {
            string[] asked = skus == null ? new string[0] : (string[])skus.Clone();
            Engine.Post(() =>
            {
                if (!initialized)
                {
                    OpenIABEventManager.RaiseQueryInventoryFailed("Billing service is not initialized");
                    return;
                }
                List<SkuDetails> details = new List<SkuDetails>();
                // Unlike a store query, the price comes from the shop item whose inAppPurchaseId
                // equals the SKU, as a bare invariant number with USD rather than a formatted
                // store price, or empty price and currency when no item matches; title and
                // description are the SKU, and only SKUs given to mapSku are listed.
                foreach (string sku in asked.Distinct())
                {
                    // The store's price of a product: the shop's item assets (data/assets/shop.json) hold it, in dollars.
                    UnityEngine.Object item = StandInAssets.All.FirstOrDefault(a => a.GetType().GetField("inAppPurchaseId")?.GetValue(a) as string == sku);
                    string price = item == null ? string.Empty : ((float)item.GetType().GetField("moneyPrice").GetValue(item)).ToString(CultureInfo.InvariantCulture);
                    if (skuMap.ContainsKey(sku)) details.Add(new SkuDetails(sku, sku, sku, price, item == null ? string.Empty : "USD", price));
                }
                OpenIABEventManager.RaiseQueryInventorySucceeded(new Inventory(details, owned));
            });
        }

        /// <summary>
        /// Unlike the store's purchase flow, no dialog appears: the success flag is read and reset
        /// when the request is made, and while it is false the purchase fails with code 1, user
        /// canceled; a success is added to owned, and a SKU already held fails with code 7.
        /// </summary>
        public static void purchaseProduct(string sku, string developerPayload = "")
        {
            PurchaseRequests.Add(sku);
            bool succeed = nextPurchaseSucceeds;
            nextPurchaseSucceeds = false;
            Engine.Post(() =>
            {
                if (!initialized)
                {
                    OpenIABEventManager.RaisePurchaseFailed(3, "Billing service is not initialized");
                    return;
                }
                if (!succeed)
                {
                    OpenIABEventManager.RaisePurchaseFailed(1, "User canceled");
                    return;
                }
                if (owned.Any(p => p.Sku == sku))
                {
                    OpenIABEventManager.RaisePurchaseFailed(7, "Item already owned");
                    return;
                }
                Purchase purchase = new Purchase(sku, developerPayload);
                owned.Add(purchase);
                OpenIABEventManager.RaisePurchaseSucceeded(purchase);
            });
        }

        public static void consumeProduct(Purchase purchase)
        {
            Engine.Post(() =>
            {
                Purchase held = purchase == null ? null : owned.FirstOrDefault(p => p.OrderId == purchase.OrderId);
                if (held == null)
                {
                    OpenIABEventManager.RaiseConsumePurchaseFailed("Item not owned");
                    return;
                }
                owned.Remove(held);
                ConsumedSkus.Add(held.Sku);
                OpenIABEventManager.RaiseConsumePurchaseSucceeded(held);
            });
        }

        public static void TestReset()
        {
            skuMap.Clear();
            owned.Clear();
            initialized = false;
            InitOptions = null;
            PurchaseRequests.Clear();
            ConsumedSkus.Clear();
            nextPurchaseSucceeds = false;
        }
    }
}

public class OpenIABEventManager : MonoBehaviour
{
    /// <summary>
    /// billingNotSupported and the restore events are never raised by this stub.
    /// </summary>
    public static event Action billingSupportedEvent;
    public static event Action<string> billingNotSupportedEvent;
    public static event Action<OnePF.Inventory> queryInventorySucceededEvent;
    public static event Action<string> queryInventoryFailedEvent;
    public static event Action<OnePF.Purchase> purchaseSucceededEvent;
    public static event Action<int, string> purchaseFailedEvent;
    public static event Action<OnePF.Purchase> consumePurchaseSucceededEvent;
    public static event Action<string> consumePurchaseFailedEvent;
    public static event Action<string> transactionRestoredEvent;
    public static event Action restoreSucceededEvent;
    public static event Action<string> restoreFailedEvent;

    internal static void RaiseBillingSupported() { if (billingSupportedEvent != null) billingSupportedEvent(); }
    internal static void RaiseQueryInventorySucceeded(OnePF.Inventory inventory) { if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(inventory); }
    internal static void RaiseQueryInventoryFailed(string error) { if (queryInventoryFailedEvent != null) queryInventoryFailedEvent(error); }
    internal static void RaisePurchaseSucceeded(OnePF.Purchase purchase) { if (purchaseSucceededEvent != null) purchaseSucceededEvent(purchase); }
    internal static void RaisePurchaseFailed(int code, string error) { if (purchaseFailedEvent != null) purchaseFailedEvent(code, error); }
    internal static void RaiseConsumePurchaseSucceeded(OnePF.Purchase purchase) { if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(purchase); }
    internal static void RaiseConsumePurchaseFailed(string error) { if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(error); }

    public static void TestClearSubscribers()
    {
        billingSupportedEvent = null; billingNotSupportedEvent = null; queryInventorySucceededEvent = null; queryInventoryFailedEvent = null;
        purchaseSucceededEvent = null; purchaseFailedEvent = null; consumePurchaseSucceededEvent = null; consumePurchaseFailedEvent = null;
        transactionRestoredEvent = null; restoreSucceededEvent = null; restoreFailedEvent = null;
    }
}

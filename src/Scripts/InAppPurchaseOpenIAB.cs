/*
 * Connects the shop to the OpenIAB billing plugin for the Google Play store. The constructor
 * subscribes to the plugin's static events. Init maps the real-money shop SKUs and starts the
 * plugin. QueryInventory, Purchase and ConsumePurchase start plugin calls whose results return
 * through those events; the handlers refresh the cached inventory, products and purchases and then
 * invoke the callbacks stored by the base class. ValidatePurchase sends a held purchase's receipt
 * to PlayFab. playerData must be set before Init, and Init must run before QueryInventory so the
 * SKU list is filled.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using OnePF;

using PlayFab.ClientModels;
using PlayFab;
using System.Linq;

public class InAppPurchaseOpenIAB : InAppPurchaseProxy
{
    /// <summary>
    /// Cached after the first successful query; while it is set, QueryInventory does not query the
    /// store again.
    /// </summary>
    private Inventory inventory = null;
    /// <summary>
    /// SKUs registered in Init, used as the query list when QueryInventory gets no ids.
    /// </summary>
    private List<string> productsIds = new List<string>();

    /// <summary>
    /// Replaced by each inventory query, appended on purchase success and trimmed on consume;
    /// validation and consumption look purchases up here by Sku.
    /// </summary>
    private List<Purchase> purchases = new List<Purchase>();
    private string currentBuyingItem;

	public InAppPurchaseOpenIAB()
	{
        // These are static events, so each instance receives every plugin result; base-class
        // handlers are wired in directly where no local handling is needed.
        OpenIABEventManager.billingSupportedEvent += OnBillingSupported;
        OpenIABEventManager.billingNotSupportedEvent += OnBillingNotSupported;
        OpenIABEventManager.queryInventorySucceededEvent += OnQueryInventorySucceeded;
        OpenIABEventManager.queryInventoryFailedEvent += OnQueryInventoryFailed;
        OpenIABEventManager.purchaseSucceededEvent += OnPurchaseSucceded;
        OpenIABEventManager.purchaseFailedEvent += OnPurchaseFailed;
        OpenIABEventManager.consumePurchaseSucceededEvent += OnConsumePurchaseSucceeded;
        OpenIABEventManager.consumePurchaseFailedEvent += OnConsumePurchaseFailed;
        OpenIABEventManager.transactionRestoredEvent += OnTransactionRestored;
        OpenIABEventManager.restoreSucceededEvent += OnRestoreSucceeded;
        OpenIABEventManager.restoreFailedEvent += OnRestoreFailed;
    }

    public override bool hasPurchases
    {
        get
        {
            return purchases.Count > 0;
        }
    }

    #region InventoryMethods
    public override List<string> GetPurchases ()
	{
        return purchases.Select(x => x.Sku).ToList();
	}
	#endregion

	#region implemented abstract members of OpenIABProxy
	public override void Init ()
	{
		// SKU mapping runs only before the first Init; later calls skip it but still start the
		// plugin again.
		if(!initialized)
		{
            // Map SKUs
            foreach(ShopItem item in playerData.gemsShopItems.itemCollection)
            {
                OpenIAB.mapSku(item.inAppPurchaseId,OpenIAB_Android.STORE_GOOGLE, item.inAppPurchaseId);
                productsIds.Add(item.inAppPurchaseId);
            }

            foreach(ShopItem item in playerData.boosterShopItems.itemCollection)
            {
                if(item.realMoneyFlag)
                {
                    OpenIAB.mapSku(item.inAppPurchaseId,OpenIAB_Android.STORE_GOOGLE, item.inAppPurchaseId);
                    productsIds.Add(item.inAppPurchaseId);
                }
            }
            // Unlike the gem and booster loops, these skip ids already in productsIds.
            foreach(ShopItemCollection collection in playerData.specialShopItems)
            {
                foreach(ShopItem item in collection.itemCollection)
                {
                    if(item.realMoneyFlag && !productsIds.Contains(item.inAppPurchaseId))
                    {
                        OpenIAB.mapSku(item.inAppPurchaseId,OpenIAB_Android.STORE_GOOGLE, item.inAppPurchaseId);
                        productsIds.Add(item.inAppPurchaseId);
                    }
                }
            }

            foreach(ShopItem item in playerData.dailyBoosterItems)
            {
                if(item.realMoneyFlag && !productsIds.Contains(item.inAppPurchaseId))
                {
                    OpenIAB.mapSku(item.inAppPurchaseId,OpenIAB_Android.STORE_GOOGLE, item.inAppPurchaseId);
                    productsIds.Add(item.inAppPurchaseId);
                }
            }
            
            // Fixed SKUs not taken from playerData: four individual card products and two entrance
            // products.
            OpenIAB.mapSku("individual_card_1",OpenIAB_Android.STORE_GOOGLE, "individual_card_1");
            productsIds.Add("individual_card_1");

            OpenIAB.mapSku("individual_card_2",OpenIAB_Android.STORE_GOOGLE, "individual_card_2");
            productsIds.Add("individual_card_2");

            OpenIAB.mapSku("individual_card_3",OpenIAB_Android.STORE_GOOGLE, "individual_card_3");
            productsIds.Add("individual_card_3");

            OpenIAB.mapSku("individual_card_4",OpenIAB_Android.STORE_GOOGLE, "individual_card_4");
            productsIds.Add("individual_card_4");

            OpenIAB.mapSku("arena_entrance",OpenIAB_Android.STORE_GOOGLE, "arena_entrance");
            productsIds.Add("arena_entrance");

            OpenIAB.mapSku("adventure_entrance",OpenIAB_Android.STORE_GOOGLE, "adventure_entrance");
            productsIds.Add("adventure_entrance");

        }
        
        // Set without waiting; billingSupportEnable changes only when the plugin reports support
        // through the billing events.
        initialized = true;

        Options options = new Options();
        // Inventory is not checked at startup; QueryInventory fetches it on demand.
        options.checkInventory = false;
        options.verifyMode = OptionsVerifyMode.VERIFY_EVERYTHING;
        options.storeKeys.Add(OpenIAB_Android.STORE_GOOGLE,"GOOGLE_PLAY_PUBLIC_KEY");

        OpenIAB.init(options);

    }
    public override void QueryInventory(Action<bool, string> callback, string[] productIds = null)
    {
        // The base call stores the callback and fires it at once if products are cached. The store
        // is queried only while no inventory is held, for example on the first call after Init.
        base.QueryInventory(callback, null);
        if (inventory == null)
        {
            if (productIds == null)
            {
                OpenIAB.queryInventory(productsIds.ToArray());
            }
            else
            {
                OpenIAB.queryInventory(productIds);
            }
        }       

	}
    public override void Purchase(ShopItemInstance item, System.Object ProviderData , Action<bool,BillingResult,string> result)
    {
        base.Purchase(item,ProviderData, result);

        // The result arrives later through OnPurchaseSucceded or OnPurchaseFailed, which invoke
        // the callback stored by the base call.
        OpenIAB.purchaseProduct(item.inAppItem.Sku, string.Empty);
    }

    public override void ValidatePurchase(ShopItemInstance item, string transactionId, Action<bool, PlayFabError> result )
    {
        base.ValidatePurchase(item, transactionId, result);

        // The held purchase is matched by the local item's inAppPurchaseId.
        Purchase obj = purchases.Find(x => x.Sku == item.localItem.inAppPurchaseId);

        if( obj != null )
        {
            // PlayFab checks the receipt JSON and signature; both outcomes are routed to the
            // stored validation callback.
            ValidateGooglePlayPurchaseRequest request = new ValidateGooglePlayPurchaseRequest();
            request.ReceiptJson = obj.OriginalJson;
            request.Signature = obj.Signature;

            PlayFabClientAPI.ValidateGooglePlayPurchase( request, validationResult => {
                OnValidatePurchaseSuccessful();
            }, error =>
            {
                OnValidatePurchaseFail(error);
            });
        }
        else
        {
            // With no held purchase for that SKU, this fails at once with an InvalidMarketplace
            // error that names the id.
            OnValidatePurchaseFail( new PlayFabError(){Error = PlayFab.PlayFabErrorCode.InvalidMarketplace, ErrorMessage = string.Format("Unable to find product id {0}", item.localItem.inAppPurchaseId)} );
        }
    }

    public override void ConsumePurchase(string inAppProductId , Action<bool> result)
    {
        base.ConsumePurchase(inAppProductId,result);

        Purchase obj = purchases.Find(x => x.Sku == inAppProductId);
		
		if( obj != null )
		{
        	// Success returns through OnConsumePurchaseSucceeded(Purchase), which drops the
        	// purchase from the list.
        	OpenIAB.consumeProduct(obj);
		}
		else
		{
            OnConsumePurchaseFailed("No purchase found for " + inAppProductId);
		}
	}
    #endregion
    #region billing callback handlers

    void OnQueryInventorySucceeded (Inventory obj)
    {
        Debug.Log (obj.ToString());
        inventory = obj;
        // Products and purchases are replaced wholesale by the store's view, so purchases appended
        // before this query are superseded.
        ClearProducts();
        purchases = obj.GetAllPurchases();
       
        var details = inventory.GetAllAvailableSkus();
        for( int i = 0; i < details.Count; i++)
        {
            AddProduct( new InAppProductDetail(details[i].ItemType,details[i].Sku,details[i].Type,
                                               details[i].Price, details[i].Title, details[i].Description,details[i].Json, 
                                               details[i].CurrencyCode, details[i].PriceValue));
        }

        // An empty SKU list is only logged; the query is still reported as successful.
        if(details.Count == 0)
        {
        	Debug.LogError("No in app products found");
		}

        // Calls the parameterless base overload, which invokes the stored query callback.
        OnQueryInventorySucceeded();

    }
    void OnPurchaseSucceded (Purchase obj)
    {
        // Kept so ValidatePurchase and ConsumePurchase can find the purchase by Sku; the
        // transaction id passed on is empty.
        purchases.Add(obj);
        OnPurchaseSuccessful(string.Empty);
    }

    void OnConsumePurchaseSucceeded(Purchase obj)
    {
        // Removed by OrderId, so only the consumed order goes even if another purchase shares its
        // Sku.
        purchases.Remove( purchases.Find(x => x.OrderId == obj.OrderId));
        OnConsumePurchaseSucceeded();
    }
    #endregion

}

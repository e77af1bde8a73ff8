/*
 * Simulates billing without any store. Init marks billing available at once, and Purchase reports
 * success straight away. Consume and validate store their callback through the base class and then
 * raise the base success handler, so each answers true synchronously. QueryInventory builds the
 * product list from the shop collections in playerData, all in USD, plus four fixed card products,
 * and caches it in the shared products list.
 */
using UnityEngine;
using System;
using PlayFab;

using PlayFab.ClientModels;

public class InAppPurchaseFake : InAppPurchaseProxy
{
	public InAppPurchaseFake()
    {
    }

    /// <summary>
    /// No purchases are ever held, so callers find nothing pending to consume.
    /// </summary>
    public override bool hasPurchases
    {
        get
        {
            return false;
        }
    }

    #region implemented abstract members of OpenIABProxy
    /// <summary>
    /// Both flags are set directly because no store event will arrive to set them.
    /// </summary>
    public override void Init()
    {
        billingSupportEnable = true;
        initialized = true;
    }
    /// <summary>
    /// Answers through the given callback with an OK result and an empty transaction id; the base
    /// method is not called, so no purchase callback is stored here.
    /// </summary>
    public override void Purchase(ShopItemInstance item, System.Object providerData ,Action<bool,BillingResult,string> callback)
    {
        callback(true,BillingResult.BILLING_RESPONSE_RESULT_OK,string.Empty);
    }
    public override void ConsumePurchase(string inAppProductId , Action<bool> result)
    {
        // The base call must come first, because OnConsumePurchaseSucceeded invokes the callback
        // it stores.
        base.ConsumePurchase(inAppProductId , result);
        OnConsumePurchaseSucceeded();
    }

    public override void ValidatePurchase(ShopItemInstance item, string transactionId, Action<bool, PlayFabError> result )
    {
        // Same order as ConsumePurchase: store the callback, then report success with no error.
        base.ValidatePurchase(item, transactionId, result);
        OnValidatePurchaseSuccessful();
    }

    public override void QueryInventory(Action<bool, string> callback, string[] productIds = null)
    {
        // The base call stores the callback and reports success if products are already cached;
        // the return below then prevents a second callback and a rebuild.
        base.QueryInventory(callback, null);

        if (products.Count > 0)
            return;

        ClearProducts();

        // Each entry uses the item category as both item type and type, and moneyPrice as both
        // price and price value.
        foreach(ShopItem item in playerData.gemsShopItems.itemCollection)
        {
            AddProduct( new InAppProductDetail(item.itemData.itemCategory.ToString(),item.inAppPurchaseId,item.itemData.itemCategory.ToString(),item.moneyPrice.ToString(),
                                               item.itemName, item.itemDesc,string.Empty,PlayFab.ServerModels.Currency.USD.ToString(),item.moneyPrice.ToString()));
        }

        // Booster, special and daily items are added only when realMoneyFlag is set, while gem and
        // event entrance items are always added. Repeated ids are not filtered, so
        // GetInAppPurchaseItem returns the first match.
        foreach(ShopItem item in playerData.boosterShopItems.itemCollection)
        {
            if(item.realMoneyFlag)
                AddProduct( new InAppProductDetail(item.itemData.itemCategory.ToString(),item.inAppPurchaseId,item.itemData.itemCategory.ToString(),item.moneyPrice.ToString(),
                                               item.itemName, item.itemDesc,string.Empty,PlayFab.ServerModels.Currency.USD.ToString(),item.moneyPrice.ToString()));
        }

        foreach(ShopItem item in playerData.eventEntranceItems.itemCollection)
        {
            AddProduct( new InAppProductDetail(item.itemData.itemCategory.ToString(),item.inAppPurchaseId,item.itemData.itemCategory.ToString(),item.moneyPrice.ToString(),
                item.itemName, item.itemDesc,string.Empty,PlayFab.ServerModels.Currency.USD.ToString(),item.moneyPrice.ToString()));
        }
        
        foreach(ShopItemCollection collection in playerData.specialShopItems)
        {
            foreach(ShopItem item in collection.itemCollection)
            {
                if(item.realMoneyFlag)
                    AddProduct( new InAppProductDetail(item.itemData.itemCategory.ToString(),item.inAppPurchaseId,item.itemData.itemCategory.ToString(),item.moneyPrice.ToString(),
                        item.itemName, item.itemDesc,string.Empty,PlayFab.ServerModels.Currency.USD.ToString(),item.moneyPrice.ToString()));
             }
        }
        
        foreach(ShopItem item in playerData.dailyBoosterItems)
        {
            if(item.realMoneyFlag)
                AddProduct( new InAppProductDetail(item.itemData.itemCategory.ToString(),item.inAppPurchaseId,item.itemData.itemCategory.ToString(),item.moneyPrice.ToString(),
                    item.itemName, item.itemDesc,string.Empty,PlayFab.ServerModels.Currency.USD.ToString(),item.moneyPrice.ToString()));
        }

        // Four fixed card products, each listed at "1000" in USD, added after the shop items.
        AddProduct( new InAppProductDetail("individual_card_1","individual_card_1","card","1000",
            "card", "card",string.Empty,PlayFab.ServerModels.Currency.USD.ToString(),"1000"));

        AddProduct( new InAppProductDetail("individual_card_2","individual_card_2","card","1000",
                                           "card", "card",string.Empty,PlayFab.ServerModels.Currency.USD.ToString(),"1000"));

        AddProduct( new InAppProductDetail("individual_card_3","individual_card_3","card","1000",
                                           "card", "card",string.Empty,PlayFab.ServerModels.Currency.USD.ToString(),"1000"));

        AddProduct( new InAppProductDetail("individual_card_4","individual_card_4","card","1000",
                                           "card", "card",string.Empty,PlayFab.ServerModels.Currency.USD.ToString(),"1000"));
    
        // Reached only when the list was empty on entry, so the callback fires once per call.
        callback(true,string.Empty);
    }
    #endregion
}

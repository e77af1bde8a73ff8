/*
 * Defines the store-independent billing layer. InAppProductDetail holds one product's data as
 * strings, and the abstract InAppPurchaseProxy keeps the product list and one pending callback per
 * operation kind. Subclass overrides first call the base method to store the caller's callback;
 * later, the protected On* handlers, raised by store events or called directly, invoke it. A new
 * call of the same kind replaces the stored callback, so only the latest caller is answered.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using PlayFab;
using ParadoxDecks.Network;

public class InAppProductDetail
{
    /// <summary>
    /// All values, prices included, are strings fixed at construction.
    /// </summary>
    public InAppProductDetail( string itemType, string sku, string type, string price, string title, string description, string json, string currencyCode, string priceValue)
    {
        ItemType = itemType;
        Sku = sku;
        Type = type;
        Price = price;
        Title = title;
        Description = description;
        Json = json;
        CurrencyCode = currencyCode;
        PriceValue = priceValue;
    }
    public string ItemType { get; private set; }
    public string Sku { get; private set; }
    public string Type { get; private set; }
    public string Price { get; private set; }
    public string Title { get; private set; }
    public string Description{ get; private set; }
    public string Json{ get; private set; }
    public string CurrencyCode { get; private set; }
    public string PriceValue { get; private set; }
}

public abstract class InAppPurchaseProxy
{
    public abstract bool hasPurchases { get; }

    public abstract void Init ();
    
    /// <summary>
    /// Each is set by its matching virtual method and read by the handlers below, and it holds only
    /// the most recent caller's callback.
    /// </summary>
    private Action<bool, string> queryInventoryCallback;
    private Action<bool, BillingResult, string> purchaseResult;
    private Action<bool> consumePurchaseResult;
    private Action<bool, PlayFabError> validatePurchaseResult;

    /// <summary>
    /// Shared with subclasses, which fill it through AddProduct and ClearProducts; a non-empty list
    /// lets QueryInventory answer without a store query.
    /// </summary>
    protected List<InAppProductDetail> products = new List<InAppProductDetail>();

    protected InAppPurchaseProxy() 
	{
	}

    /// <summary>
    /// Read by the subclasses when listing shop SKUs, so it must be assigned before Init or
    /// QueryInventory.
    /// </summary>
    public PlayerDataManager playerData { get; set; }

    public bool billingSupportEnable { get; protected set; }
    /// <summary>
    /// Set once billing availability is known, whether or not billing is supported.
    /// </summary>
    public bool initialized { get; protected set; } 

    public virtual List<string> GetPurchases ()
    {
        return new List<string>();
    }

    public virtual void Purchase(ShopItemInstance item, System.Object ProviderData , Action<bool,BillingResult,string> result)
    {
        purchaseResult = result;
    }

    public virtual void ConsumePurchase(string inAppProductId , Action<bool> result)
    {
        consumePurchaseResult = result;
    }

    public virtual void ValidatePurchase(ShopItemInstance item, string transactionId,  Action<bool,PlayFabError> result)
    {
        validatePurchaseResult = result;
    }

    public InAppProductDetail GetInAppPurchaseItem(string shopItem)
    {
        // Returns the first product whose Sku matches, or null when none does.
        return products.Find(x => x.Sku == shopItem );
    }

    public void LogProducts()
    {
        if(products == null)
            return;
    }

    public virtual void QueryInventory(Action <bool, string> callback, string[] productIds = null)
    {
        queryInventoryCallback = callback;

        // With products cached, success is reported at once; otherwise the subclass must report
        // the result later.
        if (products.Count > 0)
        {
            OnQueryInventorySucceeded ();
        }
    }

    protected void AddProduct( InAppProductDetail product )
    {
        products.Add(product);
    }

    protected void ClearProducts()
    {
        products.Clear();
    }

    #region billing callback handlers
    protected void OnRestoreFailed(string obj)
    {
        Debug.LogError (obj);
    }

    protected void OnRestoreSucceeded()
    {
    }

    protected void OnTransactionRestored(string obj)
    {
    }

    protected void OnConsumePurchaseFailed(string obj)
    {
        Debug.LogError("Error " + obj);
        // Invokes the stored callback without a null check, so ConsumePurchase must have been
        // called first; the purchase and validation handlers below follow the same rule.
        consumePurchaseResult(false);
    }

    protected void OnConsumePurchaseSucceeded()
    {        
        consumePurchaseResult(true);
    }
		
    protected void OnPurchaseFailed(int arg1, string arg2)
    {
        Debug.LogError("Error " + arg1 + " " + arg2);
        // The plugin's integer error code is cast straight to BillingResult.
        purchaseResult(false,(BillingResult)arg1,string.Empty);
    }

    protected void OnValidatePurchaseSuccessful()
    {
        validatePurchaseResult(true,null);
    }

    protected void OnValidatePurchaseFail(PlayFabError error)
    {
        Debug.LogError(error.ErrorMessage);

        validatePurchaseResult(false,error);
    }

    protected void OnPurchaseSuccessful(string transactionIdentifier)
    {
        purchaseResult(true, BillingResult.BILLING_RESPONSE_RESULT_OK, transactionIdentifier);
    }
	
    protected void OnQueryInventorySucceeded()
    {
        // The inventory callback is null-checked, so these handlers do nothing before any
        // QueryInventory call.
        if(queryInventoryCallback !=null)
        {
            queryInventoryCallback(true, "noError");
        }
    }

    protected void OnQueryInventoryFailed(string obj)
    {
        if(queryInventoryCallback !=null)
        {
            queryInventoryCallback(false, obj);
        }
    }

    protected void OnBillingNotSupported (string obj)
    {
        // Both availability handlers set initialized, so it means an answer arrived, not that
        // billing works.
        billingSupportEnable = false;
        initialized = true;
        Debug.LogWarning("Billing not supported");
    }

    protected void OnBillingSupported ()
    {
        billingSupportEnable = true;
        initialized = true;
        Debug.Log("Billing Supported");
    }
    #endregion
}

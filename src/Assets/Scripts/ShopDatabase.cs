/*
 * Builds and holds the shop catalog. Local item definitions from player data become
 * ShopItemInstance entries in per-category lists and in allItems, which is keyed by item name.
 * Daily items are fetched from the PlayFab "Daily" store, and store products come from the in-app
 * purchase proxy. Timed special offers are kept as SpecialOffer objects whose state is read from
 * and written to the player's online data under "SpecialOffers". InitializeLocalData has to run
 * first, because the other methods use the player data and proxy it stores; databaseReady turns
 * true only after both downloads succeed.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;

/// <summary>
/// Pairs a ShopItem definition with its gem price and, once the products are fetched, its in-app
/// store product.
/// </summary>
public class ShopItemInstance
{
    public ShopItem localItem;
    public uint price;
    public InAppProductDetail inAppItem;

    public ShopItemInstance(ShopItem localItem)
    {
        this.localItem = localItem;

        // Only gem-priced items copy their price here. Real-money items keep 0 and are priced
        // through inAppItem.
        if (!localItem.realMoneyFlag)
        {
            price = (uint)localItem.gemsPrice;
        }
    }

    /// <summary>
    /// The item name is the key in allItems, so an item with the same name as an earlier one
    /// replaces it there.
    /// </summary>
    public string id { get { return localItem.itemName; } }
}

/// <summary>
/// The serialized state of one offer as stored in the player's online data.
/// </summary>
[Serializable]
public class SpecialOfferData
{
    public string id;
    /// <summary>
    /// Ticks of the UTC time recorded by BeginOffer.
    /// </summary>
    public long startedTicks;
    public bool available;
}

/// <summary>
/// Runtime state of one timed offer. It is active while running and available while it may still be
/// started or shown.
/// </summary>
public class SpecialOffer
{
    public List<ShopItemInstance> items = new List<ShopItemInstance>();

    public bool active = false;
    public bool available;

    DateTime startedTime;

    ShopItemCollection collection;

    public SpecialOffer(ShopItemCollection itemCollection)
    {
        available = true;
        collection = itemCollection;
        foreach (var shopItem in collection.itemCollection)
        {
            ShopItemInstance item = new ShopItemInstance(shopItem);
            items.Add(item);
        }
    }

    public bool oneTimeOffer { get { return collection.oneTime; } }
    /// <summary>
    /// The collection's duration minus the whole minutes elapsed since the start. A 60-minute offer
    /// started 75 minutes ago gives −15.
    /// </summary>
    public int minutesLeft { get { return collection.minutesLeft - (int)(DateTime.UtcNow - startedTime).TotalMinutes; } }
    public long startTicks { get { return startedTime.Ticks; } }
    public string id { get { return collection.collectionId; } }

    public bool filterByArmy { get { return collection.filterByInitialArmy; } }

    public void BeginOffer()
    {
        active = true;
        startedTime = DateTime.UtcNow;
    }

    public void StopOffer()
    {
        active = false;
        // A non-repeatable offer becomes unavailable once stopped. A repeatable one can be started
        // again.
        available = collection.repeatableOffer;
    }

    /// <summary>
    /// Restores the start time and flags from saved data. It returns true when the saved state is
    /// out of date: a non-repeatable offer saved as available whose time has run out, which is then
    /// made inactive.
    /// </summary>
    public bool Load(SpecialOfferData data)
    {
        startedTime = new DateTime(data.startedTicks);
        available = data.available || collection.repeatableOffer;

        if(data.available && !collection.repeatableOffer && minutesLeft < 0)
        {
            active = false;
            return true;
        }

        // In every other case the offer is active only while it is available and has time left.
        active = available && minutesLeft > 0;
        return false;
    }

    /// <summary>
    /// Ends a running offer whose time has passed and returns true so the caller saves the change.
    /// A repeatable offer stays available afterwards.
    /// </summary>
    public bool Update()
    {
        if(active && available && minutesLeft < 0)
        {
            available = collection.repeatableOffer;
            active = false;
            return true;
        }

        return false;
    }

}

public class ShopDatabase {
    public List<ShopItemInstance> boosters = new List<ShopItemInstance>();
    public List<ShopItemInstance> gems = new List<ShopItemInstance>();
    public List<ShopItemInstance> dailyItems = new List<ShopItemInstance>();
    public List<ShopItemInstance> eventsEntrance = new List<ShopItemInstance>();

    public List<SpecialOffer> specialOffers = new List<SpecialOffer>();

    /// <summary>
    /// Every instance from the category lists, special offers and daily store, keyed by id. A later
    /// insert with the same id overwrites an earlier one.
    /// </summary>
    public Dictionary<string, ShopItemInstance> allItems = new Dictionary<string, ShopItemInstance>();
    public Dictionary<string, ItemInstance> allCategoryItems = new Dictionary<string, ItemInstance>();

    public bool databaseReady { get; private set; }

    InAppPurchaseProxy inAppPurchase;

    PlayerDataManager playerData;

    public void InitializeLocalData(PlayerDataManager playerData, InAppPurchaseProxy inAppPurchase)
    {
        Debug.Log("InitializeLocalData");
        this.playerData = playerData;
        this.inAppPurchase = inAppPurchase;

        foreach (var shopItem in playerData.gemsShopItems.itemCollection)
        {
            ShopItemInstance item = new ShopItemInstance(shopItem);
            allItems[item.id] = item;
            gems.Add(item);
        }

        foreach (var shopItem in playerData.boosterShopItems.itemCollection)
        {
            ShopItemInstance item = new ShopItemInstance(shopItem);
            allItems[item.id] = item;
            boosters.Add(item);
        }

        foreach (var shopItem in playerData.eventEntranceItems.itemCollection)
        {
            ShopItemInstance item = new ShopItemInstance(shopItem);
            allItems[item.id] = item;
            eventsEntrance.Add(item);
        }

        // The offers are sorted ascending by priority and then reversed, so the highest priority
        // comes first. GetActiveSpecialOffer's Find therefore returns the highest-priority running
        // offer.
        var specials = playerData.specialShopItems.OrderBy(x => x.priority).ToList();
        specials.Reverse();

        foreach(var special in specials)
        {
            SpecialOffer item = new SpecialOffer(special);
            specialOffers.Add(item);
            foreach (var i in item.items)
            {
                allItems[i.id] = i;
            }
        }
    }

    public void UpdateSpecialOffer()
    {
        var offerChanged = false;

        foreach(var offer in specialOffers)
        {
            // The non-short-circuit |= makes every offer run Update, even after one has already
            // reported a change.
            offerChanged |= offer.Update();
        }

        if (offerChanged)
            UpdateOffers();
    }

    public SpecialOffer GetActiveSpecialOffer()
    {
        return specialOffers.Find(x => x.active && x.available);
    }

    public void LoadSpecialOffers(OnlinePlayerData onlinePlayerData)
    {
        bool offerChanged = false;
        // If the key is missing, every offer keeps the state it was given when constructed.
        if (onlinePlayerData.Data.ContainsKey("SpecialOffers"))
        {
            var offers = JsonWrapper.DeserializeObject<List<SpecialOfferData>>(onlinePlayerData.Data["SpecialOffers"]);
            foreach (var offerData in offers)
            {
                // Saved entries whose id matches no configured offer are ignored.
                var offer = specialOffers.Find(x => x.id == offerData.id);
                if (offer != null)
                {
                    offerChanged |= offer.Load(offerData);
                }
            }
        }

        if(offerChanged)
            UpdateOffers();
    }

    /// <summary>
    /// Saves every offer that is running or no longer available. Offers that are available but not
    /// running are left out, so on the next load they keep their constructed state.
    /// </summary>
    private void UpdateOffers()
    {
        List<SpecialOfferData> offers = new List<SpecialOfferData>();
        foreach(var offer in specialOffers)
        {
            if(offer.active || !offer.available)
                offers.Add(new SpecialOfferData()
                {
                    available = offer.available,
                    id = offer.id,
                    startedTicks = offer.startTicks
                });
        }

        Dictionary<string, string> list = new Dictionary<string, string>();

        list.Add("SpecialOffers", JsonWrapper.SerializeObject(offers));

        playerData.UpdateOnlineUserData(list);
    }

    /// <summary>
    /// The downloads run in a chain: the PlayFab store first, then in-app products only if the
    /// store succeeded. The callback gets the product step's result, or the store's failure and
    /// error.
    /// </summary>
    public void DownloadOnlineContent(Action<bool, object> callback)
    {
        DownloadPlayFabStore((bool res, object error) =>
        {
            Debug.Log("** Finished DownloadPlayFabStore with res " + res + ", error? " + (error != null));
            if (res)
            {
                DownloadInAppPurchaseProducts((bool resInApp, object inAppError) =>
                {
                    if(resInApp)
                    {
                        databaseReady = true;
                    }
                    callback(resInApp, inAppError);
                });
            }
            else
            {
                Debug.LogError("Unable to dl playfab store items");
                callback(false, error);
            }
        });
    }

    void DownloadInAppPurchaseProducts(Action<bool, object> callback)
    {
        // Without billing support the product step counts as a success and attaches no products,
        // so every inAppItem stays null.
        if (!inAppPurchase.billingSupportEnable)
        {
            callback.Invoke(true, null);
            return;
        }

        Debug.Log("** Calling DownloadInAppPurchaseProducts"); 
        inAppPurchase.QueryInventory((success, error) =>
        {
            if (success)
            {
                Debug.Log("** QueryInventory is success");
                foreach(var itemKey in allItems.Keys)
                {
                    // A product is looked up for every item, gem-priced ones included. A missing
                    // product is logged only for real-money items.
                    allItems[itemKey].inAppItem = inAppPurchase.GetInAppPurchaseItem(allItems[itemKey].localItem.inAppPurchaseId);
                    if (allItems[itemKey].localItem.realMoneyFlag && allItems[itemKey].inAppItem == null)
                    {
                        Debug.LogError("Unable to get in app product for item " + allItems[itemKey].localItem.itemName + " InAppId " + allItems[itemKey].localItem.inAppPurchaseId);
                    }
                }
                // The callback runs before the product list is logged.
                callback(true, null);
                inAppPurchase.LogProducts();
            }
            else
            {
                Debug.Log("** QueryInventory is !success");
                Debug.LogError(error);
                callback(false, error);
            }
        });
    }

    /// <summary>
    /// A purchase either starts the offer it triggers, if that offer is available and not already
    /// running, or ends the first one-time offer that holds this exact instance. It returns true
    /// when offer state changed and was saved.
    /// </summary>
    public bool OnItemPurchased(ShopItemInstance item)
    {
        Debug.Log("OnItemPurchased " + item.id);
        if (!string.IsNullOrEmpty(item.localItem.triggeredSpecialOffer))
        {
            var specialOffer = specialOffers.Find(x => x.id == item.localItem.triggeredSpecialOffer);
            Debug.Log("specialOffer.available " + specialOffer.available + ", specialOffer.active " + specialOffer.active);
            if (specialOffer.available && !specialOffer.active)
            {
                specialOffer.BeginOffer();
                playerData.GameAnalytics.SendSpecialOfferStarted(specialOffer.id);
                playerData.AddIngameNotification(new IngameNotification(IngameNotification.EType.TimedOffer));
                UpdateOffers();
                return true;
            }
        }
        else
        {
            foreach (var offer in specialOffers)
            {
                if (offer.oneTimeOffer)
                {
                    // IndexOf uses the default equality of ShopItemInstance, so only the instance
                    // object stored in the offer matches, not another instance with the same id.
                    if (offer.items.IndexOf(item) >= 0)
                    {
                        offer.StopOffer();
                        UpdateOffers();
                        return true;
                    }
                }
            }
        }

        return false;
    }

    public void OnPlayerRegister()
    {
        // automatically starts the welcome pack when the player is first registered
        var welcomePack = specialOffers.Find(x => x.id == "Welcome pack");
        // Nothing happens if no offer has this id. An offer that is found is started whatever its
        // available flag says.
        if (welcomePack != null)            
        {
            welcomePack.BeginOffer();
            playerData.GameAnalytics.SendSpecialOfferStarted(welcomePack.id);
            playerData.AddIngameNotification(new IngameNotification(IngameNotification.EType.TimedOffer));
            UpdateOffers();            
        }
    }

    /// <summary>
    /// Starts the offer with the given id whatever its current state, which restarts the timer of
    /// an offer already running. Unknown ids are ignored.
    /// </summary>
    public void OnStartOffer(string offerId, bool showNotification = true)
    {
        var specialOffer = specialOffers.Find(x => x.id == offerId);
        if (specialOffer != null)
        {
            specialOffer.BeginOffer();
            playerData.GameAnalytics.SendSpecialOfferStarted(specialOffer.id);
            if (showNotification)
                playerData.AddIngameNotification(new IngameNotification(IngameNotification.EType.TimedOffer));
            UpdateOffers();
        }
    }

    /// <summary>
    /// Fetches the "Daily" store of the configured PlayFab catalog and rebuilds dailyItems. An
    /// entry whose ItemId equals a card's uniqueId becomes a newly created individual-card
    /// ShopItem. Other entries are matched by name against the daily booster definitions, and
    /// entries that match neither are skipped.
    /// </summary>
    void DownloadPlayFabStore(Action<bool, object> callback) {
        PlayFabClientAPI.GetStoreItems(new GetStoreItemsRequest
        {
            CatalogVersion = GameStaticData.playFabCatalog,
            StoreId = "Daily",
        }, dailyStore =>
        {
            dailyItems.Clear();
            for (int i = 0; i < dailyStore.Store.Count; i++)
            {
                var card = playerData.fullCardCollection.Find(x => x.uniqueId == dailyStore.Store[i].ItemId);
                if (card != null)
                {
                    var shopItem = ScriptableObject.CreateInstance<ShopItem>();
                    // The product id is built from the card's rarity, so cards of the same rarity
                    // share one in-app product.
                    shopItem.inAppPurchaseId = "individual_card_" + card.cardRarity;
                    // A positive "RM" price makes the card a real-money item. Otherwise a positive
                    // "C1" price makes it gem-priced.
                    if (dailyStore.Store[i].VirtualCurrencyPrices != null && dailyStore.Store[i].VirtualCurrencyPrices.ContainsKey("RM") && dailyStore.Store[i].VirtualCurrencyPrices["RM"] > 0)
                    {
                        shopItem.itemName = card.name;
                        shopItem.itemData = new ItemData();
                        shopItem.itemData.individualCard = card;
                        shopItem.itemData.itemCategory = ShopItemCategory.IndividualCards;
                        shopItem.realMoneyFlag = true;
                        shopItem.moneyPrice = dailyStore.Store[i].VirtualCurrencyPrices["RM"];
                    }
                    else if(dailyStore.Store[i].VirtualCurrencyPrices != null && dailyStore.Store[i].VirtualCurrencyPrices.ContainsKey("C1") && dailyStore.Store[i].VirtualCurrencyPrices["C1"] > 0)
                    {
                        shopItem.itemName = card.name;
                        shopItem.itemData = new ItemData();
                        shopItem.itemData.individualCard = card;
                        shopItem.itemData.itemCategory = ShopItemCategory.IndividualCards;
                        shopItem.realMoneyFlag = false;
                        shopItem.gemsPrice = (int)dailyStore.Store[i].VirtualCurrencyPrices["C1"];
                    }
                    else
                    {
                        shopItem.itemName = card.name;
                        shopItem.itemData = new ItemData();
                        shopItem.itemData.individualCard = card;
                        shopItem.itemData.itemCategory = ShopItemCategory.IndividualCards;
                        shopItem.realMoneyFlag = true;
                        shopItem.moneyPrice = dailyStore.Store[i].VirtualCurrencyPrices["RM"];
                    }


                    var instance = new ShopItemInstance(shopItem);
                    allItems[instance.id] = instance;
                    dailyItems.Add(instance);
                }
                else{
                    var shopItem = playerData.dailyBoosterItems.Find(x => x.itemName == dailyStore.Store[i].ItemId);
                    if (shopItem != null)
                    {                        
                        var instance = new ShopItemInstance(shopItem);
                        if (!shopItem.realMoneyFlag)
                        {
                            var price = dailyStore.Store[i].VirtualCurrencyPrices["C1"];
                            if (price > 0)
                            {
                                // A positive "C1" price from PlayFab replaces the gem price
                                // configured locally. A zero price keeps the local one.
                                instance.price = price;
                            }
                        }
						Debug.Log("$$ Add shop item from Playfab Store " + instance.id + ", inAppItem != null " + (instance.inAppItem != null) + ", inAppPurchaseId " + shopItem.inAppPurchaseId);
                        allItems[instance.id] = instance;
                        dailyItems.Add(instance);
                    }
                }
            }
            // Success is reported once all entries have been processed, even if none of them
            // matched.
            callback.Invoke(true, null);

            }, 
        dailyError =>
            {
                callback.Invoke(false, dailyError);
            
            }, null);
    }
}

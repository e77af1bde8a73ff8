using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using PlayFab;
using UnityEngine;
using Xunit;

// The shop ("ShopMenu"): boosters bought with gems on the PlayFab stand-in, packs opened into the collection,
// real-money items through the billing stand-in (which answers unpaid), and back to the main menu.
public class ShopTests
{
    const string Slot = "ShopCounterManager/shopItemSlot";   // boosters: 1 = 1 pack (10 gems), 2 = 5 packs (45), 3 = 1 Elves pack (12)

    // A new player from the start to the main menu, who chooses a name and opens the shop (at its booster counter).
    static Game AtShop(bool boosterCounter = true)
    {
        Game game = Game.NewPlayerAtMainMenu().Do("type GameMenuManager/chooseNamePopup/inputFieldUsername Alice",
            "click GameMenuManager/chooseNamePopup/okButton", "send GameMenuManager ClickShop");
        Assert.Equal("ShopMenu", game.Scene);
        // Startup errors are dropped here, so the later Assert.Empty(Engine.Errors) checks judge
        // only what the test itself does in the shop.
        Engine.Errors.Clear();
        // Pass false to stay on the counter the shop opens on, as the real-money test does.
        if (boosterCounter)
            game.Do("click ShopCounterManager/boosterCategoryButton");
        return game;
    }

    static PlayFabStandIn.Account Account { get { return PlayFabStandIn.Find(PlayFabStandIn.LoggedInPlayFabId); } }

    static int Gems { get { return PlayFabStandIn.Balance(Account, "C1"); } }

    static Dictionary<string, int> Cards()
    {
        // Maps each card item id to its copy count; an item with no RemainingUses counts as one
        // copy.
        return Account.Inventory.Where(i => i.ItemClass == "Card").ToDictionary(i => i.ItemId, i => i.RemainingUses ?? 1);
    }

    [Fact]
    public void BuyingABoosterWithGemsTakesThePriceAndAddsThePack()
    {
        using (var game = AtShop())
        {
            Assert.Contains(Slot + "1/buyButton/priceText:   10", game.Screen());
            game.Do("click " + Slot + "1/buyButton", "key Escape");
            // 20 starting gems minus the 10-gem single pack leaves 10.
            Assert.Equal(10, Gems);
            string screen = game.Screen();
            Assert.Contains("ShopManager/gemCounter/gemCounterText: 10", screen);
            Assert.Contains("ShopManager/unopenedPacksCounter: 1", screen);
            // One booster item whose RemainingUses holds the number of unopened packs.
            Assert.Equal(1, Account.Inventory.Single(i => i.ItemId == "Booster_PremiumBooster_Neutral").RemainingUses);
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void TooLittleCurrencyTakesNothing()
    {
        using (var game = AtShop())
        {
            game.Do("click " + Slot + "2/buyButton");
            // The 5-pack costs 45 but the balance is 20, so the purchase is refused before any
            // currency moves.
            Assert.Contains("Trying to buy item PremiumBooster_Neutral_5 costing 45 gems, but only 20 available", game.Output.ToString());
            Assert.Equal(20, Gems);
            string screen = game.Screen();
            Assert.Contains("ShopManager/gemCounter/gemCounterText: 20", screen);
            Assert.DoesNotContain("unopenedPacksCounter", screen);
            // No booster item is created at all, not even one with zero uses.
            Assert.DoesNotContain(Account.Inventory, i => i.ItemClass == "Booster");
            Assert.Empty(Engine.Errors);
        }
    }

    // A pack holds five cards rolled from its drop tables: four basic ones and one of higher rarity, of its army or neutral.
    [Fact]
    public void OpeningAPackRevealsItsCardsAndAddsThemToTheCollection()
    {
        using (var game = AtShop())
        {
            var before = Cards();
            // Buys the Elves pack from slot 3, then goes through the box and pack selection to
            // open it.
            game.Do("click " + Slot + "3/buyButton", "key Escape", "click ShopManager/arrowRight", "click BoxSelectorManager/box1", "click PackToOpenManager/pack4", "key Escape");
            Assert.Equal(5, Regex.Matches(game.Screen(), @"NewCardsManager/newCard\d/costText: \d").Count);
            game.Do("key Escape");
            var player = PlayerDataManager.singletonManager;
            // Expands each card's gain in copies into that many entries; for example, a card held
            // once before and three times after adds two, and cards absent before count from zero.
            var opened = Cards().SelectMany(c => Enumerable.Repeat(player.cardCollection.GetCard(c.Key), c.Value - (before.ContainsKey(c.Key) ? before[c.Key] : 0))).ToList();
            Assert.Equal(5, opened.Count);
            Assert.Equal(4, opened.Count(c => c.cardRarity == 0));
            Assert.All(opened, c => Assert.True(c.cardArmy == CardArmy.Elves || c.cardArmy == CardArmy.None));
            // The game's owned-copy count must agree with the account inventory for every opened
            // card.
            Assert.All(opened, c => Assert.Equal(Cards()[c.uniqueId], player.ownedCardsCollection.GetOwnedCopies(c)));
            Assert.DoesNotContain(Account.Inventory, i => i.ItemClass == "Booster");
            // 20 gems minus the 12-gem Elves pack leaves 8.
            Assert.Contains("ShopManager/gemCounter/gemCounterText: 8", game.Screen());
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void APackWithNoneLeftShowsTheTipAndTheBoxKeepsItsOpenedSlots()
    {
        using (var game = AtShop())
        {
            game.Do("click " + Slot + "1/buyButton", "key Escape", "click ShopManager/arrowRight", "click PackToOpenManager/pack0", "key Escape", "key Escape");
            // After its single pack is opened, pack0 is no longer among the active objects.
            Assert.DoesNotContain("PackToOpenManager/pack0", string.Join("\n", Runner.AllActive().Select(t => Runner.Path(t))));
            game.Do("click PackToOpenManager/pack1");
            Assert.Contains("You have no boosters left", Object.FindObjectOfType<ShopManager>().noBoostersTip.text);
            // Spaces and newlines are stripped so the match does not depend on how the stored JSON
            // is formatted.
            Assert.Contains("\"emptySlots\":[true,false", PlayFabStandIn.GetRecord(Account.ReadOnlyData, "PackBoxes").Replace(" ", "").Replace("\n", ""));
            Assert.Empty(Engine.Errors);
        }
    }

    // The main menu starts the introductory offer on the first visit; the shop opens on it. It costs real money.
    [Fact]
    public void ARealMoneyItemGoesToBillingWhichAnswersUnpaid()
    {
        using (var game = AtShop(false))
        {
            string screen = game.Screen();
            Assert.Contains("ShopCounterManager/timeLeftText: 24h left", screen);
            Assert.Contains("ShopCounterManager/shopItemSlot2/itemCounterText: 5", screen);
            Assert.Contains("ShopCounterManager/shopItemSlot2/buyButton/priceText: 1.99", screen);  // the store's price, from the shop data
            game.Do("click " + Slot + "2/buyButton");
            // Exactly one request reaches billing, carrying the offer's product id.
            Assert.Equal(new[] { "intro_bundle" }, OnePF.OpenIAB.PurchaseRequests);
            Assert.Contains("ShopManager/errorPopup/errorMsgText: Purchase cancelled.", game.Screen());
            // The balance stays at the starting 20 because the unpaid answer grants nothing.
            Assert.Equal(20, Gems);
            Assert.DoesNotContain(Account.Inventory, i => i.ItemClass == "Booster");
            // The pending-purchase record is left as an empty list, so no purchase remains to be
            // resumed.
            Assert.Equal("[]", PlayFabStandIn.GetRecord(Account.Data, "PendingInAppPurchase"));
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void BackReturnsToTheMainMenuWithTheNewTotals()
    {
        using (var game = AtShop())
        {
            game.Do("click " + Slot + "1/buyButton", "key Escape", "click ShopManager/backButton");
            Assert.Equal("GameMenu", game.Scene);
            string screen = game.Screen();
            // The main menu shows the 10 gems left after buying one 10-gem pack.
            Assert.Contains("GameMenuManager/gemCounter/gemCounterText: 10", screen);
            Assert.Contains("GameMenuManager/unopenedPacksCounter: 1", screen);
        }
    }
}

/*
 * Drives the shop counter: it picks which list of shop items (gems, boosters, daily items or a
 * timed special offer) or the promo-code entry is shown, fills up to three item slots, and runs
 * purchases and coupon redemption through the player data on the shared ShopManager. Every
 * category change goes through UpdateCounter, which resets the texts, fills the slots through
 * SetupCounterItems and sets the button lights. lastCategory and currentOffer are the state it
 * shares with the minute timer and the purchase callbacks. SetupCounterMgr must run once the
 * manager is assigned and before any click handler, and a successful purchase or redemption shows
 * its popups in a coroutine before asking the manager to refresh menu data.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using I2.Loc;
using PlayFab;

public class ShopCounterManager : MonoBehaviour {
    private enum CounterCategory {
        nothing,
        gems,
        boosters,
        daily,
        special1,
        special2,
        promoCode
    };

    [Header("Buttons And Navigation")]
    public ClickButton gemsCategoryButton;
    public ClickButton boosterCategoryButton;
    public ClickButton dailyDealButton;
    public ClickButtonNavigationSwitchable specialDeal1Button;
    public ClickButtonNavigationSwitchable specialDeal2Button;
    public ClickButton promoCodesButton;

    public SpriteRenderer gemsButtonLight;
    public SpriteRenderer boosterButtonLight;
    public SpriteRenderer dailyButtonLight;
    public SpriteRenderer couponButtonLight;

    [Header("Receiving pop-up")]
    public ConfirmationPopup purchaseConfirmationPopup;
    public ConfirmationPopup cardReceivedPopup;
    public AlbumCard cardReceived;

    [Header("Promo Codes Related")]
    public InputField inputFieldPromoCode;
    public TextMeshPro promoCodeText;

    [Header("Texts")]
    public TextMeshPro timeLeftText;
    public GameObject timeLeftTextLightAnim;
    public TextMeshPro itemDescText;
    public TextMeshPro timeLeftSpecialDeal1Text;
    public TextMeshPro timeLeftSpecialDeal2Text;

    [Header("All Possible Items")]
    public ShopItemButton shopItemSlot1;
    public ShopItemButton shopItemSlot2;
    public ShopItemButton shopItemSlot3;

    [Header("Category Images")]
    public SpriteRenderer gemsCategoryImage;
    public SpriteRenderer boosterCategoryImage;
    public SpriteRenderer dailyCategoryImage;
    public CardSprites   cardSprites;
    public Color         selectedCategoryColor;

    [HideInInspector]
    public ShopManager manager;
    /// <summary>
    /// Last category other than nothing that was shown; ReloadCounter reopens it, so ShowNothing
    /// followed by ReloadCounter brings back the previous view. It starts as nothing, the enum's
    /// default value.
    /// </summary>
    CounterCategory lastCategory;

    /// <summary>
    /// Active special offer as last read from the shop database; null hides the special deal 1
    /// button and makes the special1 category fall back to boosters.
    /// </summary>
    SpecialOffer currentOffer = null;

    // Use this for initialization
    void Start () {
        // Refreshes the offer timer every 60 seconds, the first time after 60 seconds; the string
        // must match the method name, because InvokeRepeating looks the method up by name.
        InvokeRepeating("UpdateSpecialOfferTimer", 60, 60);
    }

    /// <summary>
    /// Re-reads the active offer without asking the database to update it, then shows or hides the
    /// deal button. The remaining time goes to the main timer text when the offer is on the
    /// counter, otherwise to the deal button's own text.
    /// </summary>
    void UpdateSpecialOfferTimer() {
        currentOffer = this.manager.playerData.shopDatabase.GetActiveSpecialOffer();
        specialDeal1Button.gameObject.SetActive(currentOffer != null);

        if (currentOffer != null) {
            if (this.lastCategory == CounterCategory.special1) timeLeftText.text = GetTimeString(currentOffer.minutesLeft);
            else timeLeftSpecialDeal1Text.text = GetTimeString(currentOffer.minutesLeft);
        }
    }

    /// <summary>
    /// Asks the database to update the special offer before reading it, so currentOffer is set
    /// before UpdateCounter runs, since its special1 case reads it. Starting category priority:
    /// special1 when an offer exists, then daily when daily items exist, else boosters; e.g. no
    /// offer and three daily items gives daily.
    /// </summary>
    public void SetupCounterMgr() {
        this.manager.playerData.shopDatabase.UpdateSpecialOffer();
        currentOffer = this.manager.playerData.shopDatabase.GetActiveSpecialOffer();
        specialDeal1Button.gameObject.SetActive(currentOffer != null);

        // A null or empty daily list hides the daily button.
        dailyDealButton.gameObject.SetActive(this.manager.playerData.shopDatabase.dailyItems != null && this.manager.playerData.shopDatabase.dailyItems.Count > 0);

        CounterCategory startingCategory = CounterCategory.boosters;
        if (dailyDealButton.gameObject.activeSelf) startingCategory = CounterCategory.daily;
        if (currentOffer != null) startingCategory = CounterCategory.special1;

        UpdateCounter(startingCategory);

        specialDeal2Button.gameObject.SetActive(false);
        promoCodesButton.gameObject.SetActive(false);

        promoCodesButton.gameObject.SetActive(!specialDeal2Button.gameObject.activeSelf);
    }

    public void ShowNothing() {
        UpdateCounter(CounterCategory.nothing);
    }

    public void ReloadCounter() {
        UpdateCounter(this.lastCategory);
    }

    /// <summary>
    /// Each click handler ignores input while the manager is opening boosters and passes playSound
    /// true, so only these user clicks play the selection sound.
    /// </summary>
    public void ClickGemsCategory() {
        if (this.manager.openingBoostersFlag) return; // Don't allow open multiple at once
        UpdateCounter(CounterCategory.gems, true);
    }

    public void ClickBoosterCategory() {
        if (this.manager.openingBoostersFlag) return; // Don't allow open multiple at once
        UpdateCounter(CounterCategory.boosters, true);
    }

    public void ClickDailyCategory() {
        if (this.manager.openingBoostersFlag) return; // Don't allow open multiple at once
        UpdateCounter(CounterCategory.daily, true);
    }

    public void ClickSpecial1Category() {
        if (this.manager.openingBoostersFlag) return; // Don't allow open multiple at once
        UpdateCounter(CounterCategory.special1, true);
    }

    public void ClickSpecial2Category() {
        if (this.manager.openingBoostersFlag) return; // Don't allow open multiple at once
        UpdateCounter(CounterCategory.special2, true);
    }

    public void ClickPromoCodes() {
        if (this.manager.openingBoostersFlag) return; // Don't allow open multiple at once
        UpdateCounter(CounterCategory.promoCode, true);
    }

    /// <summary>
    /// Shows a blocking spinner until the coupon callback returns. A PlayFab error and an
    /// unsuccessful result both show the same localized coupon-failed message, and only success
    /// passes the received cards on to SuccessfulPurchase.
    /// </summary>
    public void ClickRedeemCode() {
        if (this.manager.openingBoostersFlag) return; // Don't allow open multiple at once

        this.manager.PlaySound(ShopSounds.PurchaseStart);

        this.manager.blockingOverlay.StartSpinning(true, true, true, null);

        Debug.Log("RedeemCode " + inputFieldPromoCode.text);
        this.manager.playerData.RedeemCoupon(inputFieldPromoCode.text, delegate (bool success, PlayFabError error, List<OwnedCard> cardsReceived) {

            this.manager.blockingOverlay.StopSpinning();

            if (error != null) {
                this.manager.errorPopup.DisplayError(ScriptLocalization.Get("MenuShop/Tips/CouponFailed"));
            } else if (success) {
                StartCoroutine(SuccessfulPurchase(cardsReceived));
            } else {
                this.manager.errorPopup.DisplayError(ScriptLocalization.Get("MenuShop/Tips/CouponFailed"));
            }
        });
    }

    /// <summary>
    /// Items with an inAppItem go through a real-money store purchase, all others through a gem
    /// purchase; both callbacks stop the spinner first, so it stays up until the result arrives.
    /// </summary>
    public void ClickBuyShopItem(ShopItemInstance itemClicked) {

        if (this.manager.openingBoostersFlag) {
            Debug.Log("Can't buy item because manager.openingBoostersFlag = " + this.manager.openingBoostersFlag);
            return; // Don't allow grant item of there's one being opened
        }

        Debug.Log("ClickBuyShopItem");

        this.manager.PlaySound(ShopSounds.PurchaseStart);

        this.manager.blockingOverlay.StartSpinning(true, true, true, null);

        if (itemClicked.inAppItem != null) {
            this.manager.playerData.BuyWithMoney(itemClicked, (bool success, ShopItemInstance item, object error, InAppPurchaseData inAppData) => {
                this.manager.blockingOverlay.StopSpinning();

                if (success) {
                    StartCoroutine(SuccessfulPurchase());

                    if (itemClicked.localItem.itemData.isBooster) {
                        this.manager.arrowRight.FlashButton();
                    }

                    // When OnItemPurchased returns true, the offer is re-read and the counter
                    // redrawn: the next offer is shown at once, or the counter falls back to
                    // boosters when none is left.
                    if (this.manager.playerData.shopDatabase.OnItemPurchased(item)) {
                        // Repeatable one-time offer was purchased, reload it right away
                        currentOffer = this.manager.playerData.shopDatabase.GetActiveSpecialOffer();
                        specialDeal1Button.gameObject.SetActive(currentOffer != null);

                        if (currentOffer != null) {
                            timeLeftSpecialDeal1Text.text = GetTimeString(currentOffer.minutesLeft);
                            timeLeftSpecialDeal1Text.gameObject.SetActive(true);
                            UpdateCounter(CounterCategory.special1);
                        } else {
                            UpdateCounter(CounterCategory.boosters);
                        }
                    }
                } else {
                    this.manager.PlaySound(ShopSounds.PurchaseCancelled);

                    // A failed purchase with a null error only plays the cancel sound. Any error
                    // that is not a PlayFabError is cast to BillingResult, so it must be that
                    // type; a user cancel shows its own message and is not logged as an error.
                    if (error != null) {
                        if (error is PlayFabError) {
                            this.manager.errorPopup.DisplayError(GameStaticData.GetLocalizedPlayfabError(((PlayFabError)error).Error));
                            Debug.LogError(((PlayFabError)error).ErrorMessage);
                        } else {
                            BillingResult billingResult = (BillingResult)error;
                            if (billingResult == BillingResult.BILLING_RESPONSE_RESULT_USER_CANCELED) {
                                this.manager.errorPopup.DisplayError(
                                    ScriptLocalization.Get("MenuShop/Error/UserCancelled")
                                );
                            } else {
                                this.manager.errorPopup.DisplayError(
                                    ScriptLocalization.Get("MenuShop/Error/NonUserCancelled")
                                );
                                Debug.LogError(error.ToString());
                            }
                        }
                    }
                }
            });
        } else {
            // Gem purchases show the PlayFab error message as it comes, not a localized one, and
            // do not touch the special offer.
            this.manager.playerData.BuyWithGems(itemClicked, (bool success, PlayFabError error, ShopItemInstance item) => {
                this.manager.blockingOverlay.StopSpinning();

                if (success) {
                    StartCoroutine(SuccessfulPurchase());
                } else {
                    this.manager.PlaySound(ShopSounds.PurchaseCancelled);

                    if (error != null) {
                        this.manager.errorPopup.DisplayError(error.ErrorMessage);
                    }
                }

                if (success) {
                    if (itemClicked.localItem.itemData.isBooster) {
                        this.manager.arrowRight.FlashButton();
                    }
                }
            });
        }
    }

    /// <summary>
    /// Waits for the confirmation popup to open, then shows each received card in turn with a 0.3 s
    /// gap; e.g. two cards add about 2 × (0.3 + popup opening + 4) seconds. Menu data is refreshed
    /// only after every card has been shown; purchases pass no cards, so they refresh right after
    /// the popup.
    /// </summary>
    IEnumerator SuccessfulPurchase(List<OwnedCard> cardsReceived = null) {
        this.manager.PlaySound(ShopSounds.PurchaseSuccessful);
        yield return StartCoroutine( purchaseConfirmationPopup.OpenPopup(0.3f) );

        // Check if we need to grant the card when received individually
        Debug.Log("Checking if we should grant individual card");
        if (cardsReceived != null && cardsReceived.Count > 0) {
            for (int i = 0 ; i < cardsReceived.Count ; i++) {
                yield return new WaitForSeconds(0.3f);
                yield return StartCoroutine(ShowReceivedCard(cardsReceived[i]));
            }
        }

        this.manager.RefreshMenuData();
    }

    IEnumerator ShowReceivedCard(OwnedCard card) {
        Debug.Log("Showing individual card " + card.cardScript.cardName);
        // Fills the single cardReceived display with this card and its copy count; the fixed 4 s
        // wait keeps each card on screen before the next one replaces it.
        cardReceived.SetRawCardData(card.cardScript, this.cardSprites, 0);
        cardReceived.SetCardCopies(card.numberOfCopies);

        this.manager.PlaySound(ShopSounds.PurchaseSuccessful);
        yield return StartCoroutine(cardReceivedPopup.OpenPopup(0.3f));
        yield return new WaitForSeconds(4.0f);
    }

    /// <summary>
    /// Central redraw: lastCategory is only overwritten for real categories, the sound plays only
    /// on request, and every timer, description and promo-code element is hidden first, so each
    /// case only turns on what it needs.
    /// </summary>
    void UpdateCounter(CounterCategory newCounterCategory, bool playSound = false) {
        if (newCounterCategory != CounterCategory.nothing) this.lastCategory = newCounterCategory;

        if (playSound) this.manager.PlaySound(ShopSounds.SelectShopCounter);

        StopShowingItemDesc();

        timeLeftText.gameObject.SetActive(false);
        timeLeftSpecialDeal1Text.gameObject.SetActive(false);
        timeLeftSpecialDeal2Text.gameObject.SetActive(false);
        timeLeftTextLightAnim.gameObject.SetActive(false);
        inputFieldPromoCode.gameObject.SetActive(false);
        promoCodeText.gameObject.SetActive(false);

        switch (newCounterCategory) {
            case CounterCategory.gems:
                SetupCounterItems(this.manager.playerData.shopDatabase.gems);
                break;

            case CounterCategory.boosters:
                SetupCounterItems(this.manager.playerData.shopDatabase.boosters);
                break;

            case CounterCategory.daily:
                SetupCounterItems(this.manager.playerData.shopDatabase.dailyItems);
                timeLeftText.text = string.Empty;
                timeLeftText.gameObject.SetActive(true);
                break;

            case CounterCategory.special1:
                // Without an offer the call recurses once with boosters, a case that does not
                // recurse, and returns so the light and deal-button steps below do not run a
                // second time for special1.
                if (currentOffer == null) {
                    UpdateCounter(CounterCategory.boosters);
                    return;
                }
                // With filterByArmy only items whose army equals the player's initial army are
                // listed; if none match, SetupCounterItems hides all three slots.
                if (currentOffer.filterByArmy) {
                    SetupCounterItems(currentOffer.items.FindAll(x => x.localItem.itemData.itemArmy == this.manager.playerData.initialArmy));
                } else {
                    SetupCounterItems(currentOffer.items);
                }
                timeLeftText.gameObject.SetActive(true);
                timeLeftText.text = GetTimeString(currentOffer.minutesLeft);
                timeLeftTextLightAnim.gameObject.SetActive(true);
                ShowItemDesc(ScriptLocalization.Get("MenuShop/ItemDescription/SpecialOffer"));

                // The offer description is hidden again after five seconds by
                // StopShowingSpecialOfferText.
                StartCoroutine(StopShowingSpecialOfferText());
                break;

            case CounterCategory.special2:
                break;

            case CounterCategory.promoCode:
                // The input is cleared on each visit; Update mirrors it into promoCodeText and
                // shows the placeholder text while it is empty.
                inputFieldPromoCode.text = string.Empty;
                promoCodeText.gameObject.SetActive(true);
                inputFieldPromoCode.gameObject.SetActive(true);
                inputFieldPromoCode.placeholder.GetComponent<Text>().text = ScriptLocalization.Get("MenuShop/ItemDescription/Coupons");
                ShowItemDesc(ScriptLocalization.Get("MenuShop/ItemDescription/PromoCodes"));

                shopItemSlot1.gameObject.SetActive(false);
                shopItemSlot2.gameObject.SetActive(false);
                shopItemSlot3.gameObject.SetActive(false);
                break;

            case CounterCategory.nothing:
                shopItemSlot1.gameObject.SetActive(false);
                shopItemSlot2.gameObject.SetActive(false);
                shopItemSlot3.gameObject.SetActive(false);
                break;

            default:
                break;
        }

        // Setup buttons lighting
        gemsButtonLight.gameObject.SetActive( newCounterCategory == CounterCategory.gems );
        boosterButtonLight.gameObject.SetActive( newCounterCategory == CounterCategory.boosters );
        dailyButtonLight.gameObject.SetActive( newCounterCategory == CounterCategory.daily );
        couponButtonLight.gameObject.SetActive( newCounterCategory == CounterCategory.promoCode );

        // Setup special deal 1
        if (currentOffer != null) {
            specialDeal1Button.inactiveState = ( newCounterCategory == CounterCategory.special1 );
            specialDeal1Button.pressedState  = ( newCounterCategory == CounterCategory.special1 );

            if (newCounterCategory != CounterCategory.special1 && newCounterCategory != CounterCategory.nothing) {
                timeLeftSpecialDeal1Text.text = GetTimeString(currentOffer.minutesLeft);
                timeLeftSpecialDeal1Text.gameObject.SetActive(true);
            } else {
                timeLeftSpecialDeal1Text.gameObject.SetActive(false);
            }
        }

    }

    /// <summary>
    /// Hides the description after 5 s only if it still holds the special offer text, so a
    /// description shown since then, e.g. by pressing an item, stays.
    /// </summary>
    IEnumerator StopShowingSpecialOfferText() {
        yield return new WaitForSeconds(5.0f);

        bool stopDesc = itemDescText.text == ScriptLocalization.Get("MenuShop/ItemDescription/SpecialOffer");
        Debug.Log("StopShowingSpecialOfferText? " + stopDesc);
        if (stopDesc) StopShowingItemDesc();
    }

    /// <summary>
    /// Whole hours when at least 60 minutes remain, else minutes, followed by the localized
    /// time-left text: 150 gives 2h (floor of 2.5), 45 gives 45m, and 0 or less gives an empty
    /// string.
    /// </summary>
    string GetTimeString(int minutes) {
        if (minutes <= 0) return string.Empty;

        int hours = Mathf.FloorToInt(minutes / 60.0f);
        string timeText;
        if (hours > 0) timeText = hours + "h";
        else          timeText = minutes + "m";
        timeText += " " + ScriptLocalization.Get("MenuShop/HUD/TimeLeft");

        return timeText;
    }

    /// <summary>
    /// Same scheme one unit up: 50 hours gives 2d, 23 gives 23h, and 0 or less gives an empty
    /// string.
    /// </summary>
    string GetTimeShortString(int hoursLeft) {
        if (hoursLeft <= 0) return string.Empty;

        int days = Mathf.FloorToInt(hoursLeft / 24.0f);
        string timeText;
        if (days > 0) timeText = days + "d";
        else          timeText = hoursLeft + "h";
        timeText += " " + ScriptLocalization.Get("MenuShop/HUD/TimeLeft");

        Debug.Log("GetTimeString result for hoursLeft=" + hoursLeft + " and daysLeft=" + days + ": " + timeText);
        return timeText;
    }

    /// <summary>
    /// Lays out up to three items: one goes to the middle slot in its normal place, two use slots 1
    /// and 2 each moved right by their centered offset, three fill every slot, and zero or more
    /// than three hide all slots. counterItems must not be null. Each slot is activated before
    /// SetupShopItem, because setup may hide a slot whose real-money item has no store price, and
    /// that must win.
    /// </summary>
    void SetupCounterItems(List<ShopItemInstance> counterItems) {
        switch (counterItems.Count) {
            case 1:
                this.shopItemSlot2.gameObject.SetActive(true);
                this.shopItemSlot2.SetupShopItem(counterItems[0], this.cardSprites);

                this.shopItemSlot1.gameObject.SetActive(false);
                this.shopItemSlot2.ShowCentered(false);
                this.shopItemSlot3.gameObject.SetActive(false);
                break;

            case 2:
                this.shopItemSlot1.gameObject.SetActive(true);
                this.shopItemSlot1.ShowCentered(true);
                this.shopItemSlot2.gameObject.SetActive(true);
                this.shopItemSlot2.ShowCentered(true);
                this.shopItemSlot1.SetupShopItem(counterItems[0], this.cardSprites);
                this.shopItemSlot2.SetupShopItem(counterItems[1], this.cardSprites);

                this.shopItemSlot3.gameObject.SetActive(false);
                break;

            case 3:
                this.shopItemSlot1.gameObject.SetActive(true);
                this.shopItemSlot1.ShowCentered(false);
                this.shopItemSlot2.gameObject.SetActive(true);
                this.shopItemSlot2.ShowCentered(false);
                this.shopItemSlot3.gameObject.SetActive(true);
                this.shopItemSlot3.ShowCentered(false);
                this.shopItemSlot1.SetupShopItem(counterItems[0], this.cardSprites);
                this.shopItemSlot2.SetupShopItem(counterItems[1], this.cardSprites);
                this.shopItemSlot3.SetupShopItem(counterItems[2], this.cardSprites);
                break;

            default:
                this.shopItemSlot1.gameObject.SetActive(false);
                this.shopItemSlot2.gameObject.SetActive(false);
                this.shopItemSlot3.gameObject.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Shared description line used by the counter and the item slots; StopShowingItemDesc only
    /// hides it and keeps the text, which StopShowingSpecialOfferText compares against.
    /// </summary>
    public void ShowItemDesc(string itemDesc) {
        Debug.Log("$$$$ ShowItemDesc");
        itemDescText.text = itemDesc;
        itemDescText.gameObject.SetActive(true);
    }

    public void StopShowingItemDesc() {
        Debug.Log("$$$$ StopShowingItemDesc");
        itemDescText.gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update () {
        // While the promo input is visible, its text, or the placeholder text when it is empty, is
        // copied into the promoCodeText display each frame.
        if (inputFieldPromoCode.gameObject.activeSelf) {
            if (string.IsNullOrEmpty(inputFieldPromoCode.text)) {
                promoCodeText.text = inputFieldPromoCode.placeholder.GetComponent<Text>().text;
            } else {
                promoCodeText.text = inputFieldPromoCode.text;
            }
        }
    }
}

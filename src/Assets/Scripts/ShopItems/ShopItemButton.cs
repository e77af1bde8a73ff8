/*
 * Displays one shop item in a counter slot: it sets the picture, price and quantity from a
 * ShopItemInstance, hides itself when a real-money item has no store price, and passes purchase
 * clicks to ShopCounterManager. Pressing a normal item shows its description on the counter while
 * held. Pressing an individual-card item tweens its card display up to the middle of the screen
 * and back on release or when the pointer leaves. The card's position, rotation and scale from
 * Awake are the rest state the return tweens aim for, and sorting layers are switched so the
 * raised card draws above other elements.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;

public class ShopItemButton : MonoBehaviour {
    public ShopCounterManager manager;

    public SpriteRenderer mainImage;
    public BuyButtonScript buyButton;
    public TextMeshPro itemCounterText;

    public BasicCardScript individualCardDisplay;

    ShopItemInstance shopItem;
    /// <summary>
    /// World position from Awake; ShowCentered always offsets from it, so repeated calls never add
    /// up.
    /// </summary>
    Vector2 startPos;

    /// <summary>
    /// Numeric sorting layer IDs given to the card's text parts in SetCardSortingLayer; the sprite
    /// parts use the layer name instead.
    /// </summary>
    private int BackgroundLayerID = 1954195551;
    private int ElementsLayerID   = 229362899;
    private int HandLayerID       = 2099470215;
    private int GameFXLayerID     = 2007638115;

    public float timeToMoveIndivCard = 0.7f;
    public float indivCardDisplayScale = 1.4f;
    private Vector3 indivCardStartPos;
    private Vector3 indivCardStartRot;
    private float indivCardStartScale;
    /// <summary>
    /// Tweens of the current raise or return, kept so StopShowingDesc can kill them part-way.
    /// </summary>
    private Tween indivCardMove;
    private Tween indivCardRot;
    private Tween indivCardScale;

    float centeredXOffset = 1.1f;

    /// <summary>
    /// Caches the card display's rest state: local position, world rotation angles and a scale
    /// taken from x alone, so the return tween restores a uniform scale.
    /// </summary>
    void Awake() {
        startPos = transform.position;

        indivCardStartPos = individualCardDisplay.transform.localPosition;
        indivCardStartRot = individualCardDisplay.transform.rotation.eulerAngles;
        indivCardStartScale = individualCardDisplay.transform.localScale.x;
        individualCardDisplay.gameObject.SetActive(false);
    }

    public void SetupShopItem(ShopItemInstance shopItem, CardSprites cardSprite) {
        this.shopItem = shopItem;

        if (shopItem.localItem.itemData.isBooster) {
            mainImage.sprite = cardSprite.GetBoosterSprite(shopItem.localItem.itemData.itemQuantity, shopItem.localItem.itemData.itemArmy);
        } else {
            mainImage.sprite = shopItem.localItem.itemData.itemSprite;
        }

        // Individual cards show the card display and make the main image fully transparent; other
        // items show only the main image at full alpha.
        if (shopItem.localItem.itemData.itemCategory == ShopItemCategory.IndividualCards
            && shopItem.localItem.itemData.individualCard != null) {

            individualCardDisplay.SetRawCardData(shopItem.localItem.itemData.individualCard, this.manager.cardSprites, 0);
            individualCardDisplay.gameObject.SetActive(true);

            SupportMethods.SetSpriteAlpha(mainImage, 0.0f);
        } else {
            individualCardDisplay.gameObject.SetActive(false);

            SupportMethods.SetSpriteAlpha(mainImage, 1.0f);
        }

        if (shopItem.localItem.realMoneyFlag) {
            if (shopItem.inAppItem != null) {
                buyButton.SetPriceText(shopItem.inAppItem.Price, false);
            } else {
                gameObject.SetActive(false); // Disable item as no suitable price point was found on the app store
            }
        } else {
            // Gem prices use the instance's price field.
            buyButton.SetPriceText("  " + shopItem.price, true);
        }

        // The quantity badge appears only for quantities above one.
        if (shopItem.localItem.itemData.itemQuantity > 1) {
            itemCounterText.text = shopItem.localItem.itemData.itemQuantity.ToString();

            itemCounterText.gameObject.SetActive(true);
        } else {
            itemCounterText.gameObject.SetActive(false);
        }
    }

    public void ShowCentered(bool showCentered) {
        transform.position = showCentered ? new Vector2(startPos.x + centeredXOffset, startPos.y)
                                          : startPos;
    }

    /// <summary>
    /// Non-card items show their description while held. A card is put on the GameFX layer first,
    /// so it draws above the other slots for the whole move, then moved to world (0, 1, 0), turned
    /// to zero rotation and scaled to indivCardDisplayScale, all with the same duration and ease.
    /// </summary>
    public void OnMouseDown() {
        if (shopItem.localItem.itemData.itemCategory != ShopItemCategory.IndividualCards) {
            manager.ShowItemDesc(GameStaticData.GetShopItemDesc(shopItem.localItem));
        } else {
            // Bring the individual card up close
            if (shopItem.localItem.itemData.individualCard != null) {
                this.SetCardSortingLayer("GameFX");

                indivCardMove = individualCardDisplay.gameObject.transform.DOMove(new Vector3(0, 1.0f, 0), timeToMoveIndivCard)
                                                        .SetEase(Ease.InOutCubic);
                indivCardRot = individualCardDisplay.gameObject.transform.DORotate(Vector3.zero, timeToMoveIndivCard)
                                                        .SetEase(Ease.InOutCubic);
                indivCardScale = individualCardDisplay.gameObject.transform.DOScale(indivCardDisplayScale, timeToMoveIndivCard)
                                                        .SetEase(Ease.InOutCubic).OnComplete(DisplayIndivCardPerspective);
            }
        }
    }

    public void OnMouseUpAsButton() {
        StopShowingDesc();
    }

    /// <summary>
    /// Runs on release and on pointer exit, so leaving the slot while held also ends the preview;
    /// the null check covers a slot that was never set up. Running tweens are killed without
    /// completing, so the return starts from wherever the card is and the raise tween's OnComplete
    /// does not fire.
    /// </summary>
    void StopShowingDesc() {
        if (shopItem == null) return;

        if (shopItem.localItem.itemData.itemCategory != ShopItemCategory.IndividualCards) {
            manager.StopShowingItemDesc();
        } else {
            // Return the individual card to its slot
            indivCardMove.Kill(false);
            indivCardRot.Kill(false);
            indivCardScale.Kill(false);

            indivCardMove = individualCardDisplay.gameObject.transform.DOLocalMove(indivCardStartPos, timeToMoveIndivCard)
                                                        .SetEase(Ease.InOutCubic);
            indivCardRot = individualCardDisplay.gameObject.transform.DORotate(indivCardStartRot, timeToMoveIndivCard)
                                                        .SetEase(Ease.InOutCubic);
            indivCardScale = individualCardDisplay.gameObject.transform.DOScale(indivCardStartScale, timeToMoveIndivCard)
                                                        .SetEase(Ease.InOutCubic).OnComplete(RevertIndivCardPerspective);
        }
    }

    /// <summary>
    /// Called when the raise finishes, keeping the card on GameFX.
    /// </summary>
    void DisplayIndivCardPerspective() {
        this.SetCardSortingLayer("GameFX");
    }

    /// <summary>
    /// Called when the return finishes, so the card stays above the other slots until it is back in
    /// place and only then moves to Elements.
    /// </summary>
    void RevertIndivCardPerspective() {
        this.SetCardSortingLayer("Elements");
    }

    public void OnMouseExit() {
        StopShowingDesc();
    }

    public void ClickBuy() {
        manager.ClickBuyShopItem(shopItem);
    }

    /// <summary>
    /// Sprite parts take the layer name directly and text parts take the matching numeric ID; a
    /// name outside the four cases leaves the ID at 0 while the sprites still get the given name.
    /// </summary>
    public void SetCardSortingLayer(string layerName) {
        int layerID = 0;
        switch (layerName) {
            case "Background":
                layerID = BackgroundLayerID;
                break;
            case "Elements":
                layerID = ElementsLayerID;
                break;
            case "Hand":
                layerID = HandLayerID;
                break;
            case "GameFX":
                layerID = GameFXLayerID;
                break;
        }

        individualCardDisplay.cardImage.sortingLayerName = layerName;
        individualCardDisplay.placeholderArt.sortingLayerName = layerName;
        individualCardDisplay.cardFrame.sortingLayerName = layerName;
        individualCardDisplay.cardFrameOver.sortingLayerName = layerName;
        individualCardDisplay.healthFrameGrey.sortingLayerName = layerName;
        individualCardDisplay.attackFrameGrey.sortingLayerName = layerName;

        individualCardDisplay.nameText.sortingLayerID = layerID;
        individualCardDisplay.descText.sortingLayerID = layerID;
        individualCardDisplay.costText.sortingLayerID = layerID;
        individualCardDisplay.attackText.sortingLayerID = layerID;
        individualCardDisplay.healthText.sortingLayerID = layerID;
        individualCardDisplay.raceText.sortingLayerID = layerID;

        individualCardDisplay.racePlaque.sortingLayerName = layerName;
        individualCardDisplay.cardLight.sortingLayerName = layerName;

        individualCardDisplay.rarityIcon.sortingLayerName = layerName;
        individualCardDisplay.eraIcon.sortingLayerName = layerName;
    }
}

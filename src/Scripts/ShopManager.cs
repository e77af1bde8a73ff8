/*
 * Runs the shop scene, where the background slides between a counter side and a side for opening
 * booster packs from the selected box. Awake links the persistent PlayerDataManager or sends the
 * player back to the Intro scene. Start sets up the UI from the unopened pack count and opens any
 * box that has no packs left. Dropping a pack on TryOpenBooster starts the OpenPack coroutine,
 * which waits for the cards, reports analytics, reveals them and then waits until the player
 * dismisses them by clicking outside the card area or pressing Escape. The two flags
 * showingNewCardsFlag and waitingToFinishReviewingFlag block most click handlers while cards are
 * on screen.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using PlayFab;

public class ShopManager : MonoBehaviour
{
	public Camera mainCamera;

    public FadingAudioSource bgAudio;
	public AudioSource buttonAudioSource;

	public float menuChangeTime;

	public ShopCounterManager shopCounterMgr;

	// click outside these positions to discard new cards
	public float upperYtoDiscardNewCards;
	/// <summary>
	/// Both limits are in world units and are compared with the camera-converted mouse position in
	/// ClickOutsideLimits.
	/// </summary>
	public float lowerYtoDiscardNewCards;

	public TMPro.TextMeshPro noBoostersTip;

	public ErrorPopup errorPopup;

	public GameObject candleAnim;

	public GameObject bg;
	/// <summary>
	/// X position the background moves to for the pack-opening side; the counter side is at the
	/// origin.
	/// </summary>
	public float rightSideX;

	public ClickButtonFlashing arrowLeft;
	public ClickButtonFlashing arrowRight;

	public GemCounter gemCounter;

	public Shade menuShade;
	public Shade settingsShade;

	public TMPro.TextMeshPro unopenedPacksCounter;

	public NewCardsManager newCardsManager;
	public BoxSelectorManager boxManager;
	public PackToOpenManager packToOpenManager;

	public NewBoxScript newBox;


	// SHOP/LEGENDARY BOOSTER SPECIFIC
	public Color preLegendaryBoosterColor;
	public Color afterLegendaryBoosterColor;

	public GameObject boosterPackOpenAnim;
	public GameObject boosterPackOpeningAnim;

	// SHARE BUTTON
	public ClickButtonNavigation shareButton;

	// Scene variables
	private PackToOpen packBeingDragged;
	private GameObject instantiatedBoosterPackOpeningAnim;
	private List<PackBoxData> boxesToShow;
	/// <summary>
	/// Index into boxesToShow of the selected box; UpdateOpenPacksData resets it to 0 when the list
	/// shrinks below it.
	/// </summary>
	private int boxIndex;
	/// <summary>
	/// True from the start of OpenPack until the cards are recalled or the opening fails.
	/// </summary>
	private bool showingNewCardsFlag;
	/// <summary>
	/// Set by OpenPack after the reveal; cleared by FinishedReviewingNewCards or by a click outside
	/// the card limits in Update.
	/// </summary>
	private bool waitingToFinishReviewingFlag;	// Available to finish reviewing cards
	/// <summary>
	/// Escape uses this to slide back to the counter side instead of leaving the shop.
	/// </summary>
	public bool openingBoostersFlag {get; private set;}	// Booster is a state open with current -> 0 boosters left

    public PlayerDataManager playerData { get; private set; }
	/// <summary>
	/// Null when no PlayerDataManager was found; PlaySound then returns without playing.
	/// </summary>
	public SoundAssetCollection soundCollection
	{
		get
		{
			if(playerData != null)
				return playerData.soundCollection;
			return null;
		}
	}

	private BlockingOverlay _blockingOverlay;
	/// <summary>
	/// Looks up the overlay by object name the first time it is read and caches it after that.
	/// </summary>
	public BlockingOverlay blockingOverlay
	{
		get
		{
			// Find blocking overlay if not set
			if(_blockingOverlay == null)
				blockingOverlay = GameObject.Find("BlockingOverlay").GetComponent<BlockingOverlay>();
			return _blockingOverlay;
		}
		private set
		{
			_blockingOverlay = value;
		}
	}

	/// <summary>
	/// Runs before Start, so playerData is set before Start reads it; if the manager is missing,
	/// the Intro scene is loaded instead.
	/// </summary>
	void Awake()
    {
		Debug.Log("Trying to find PlayerDataManager in Shopmanager");
		var playerDataObj = GameObject.Find("PlayerDataManager");
		if(playerDataObj == null)
		{
			Debug.LogWarning("Can't find PlayerDataManager from StoreManager. Loading Intro scene");
			SceneManager.LoadScene("Intro");
		}
		else
		{
			Debug.Log("Found PlayerDataManager in Shopmanager");
	    	playerData = playerDataObj.GetComponent<PlayerDataManager>();
			Debug.Log("Finished Awake call in Shopmanager");
			GameMenuManager.currentScene = CurrentScene.ShopMenu;
		}
    }

	// Use this for initialization
	void Start()
    {
		Debug.Log("Starting Start call in Shopmanager");

		if(GameStaticData.musicOn)
			bgAudio.Play();


		menuShade.gameObject.SetActive(false);
		settingsShade.gameObject.SetActive(true);
		// Starts with the settings shade fully black; InitializeShop then fades it out.
		settingsShade.SwitchBlack();

		bg.transform.position = GetBgPos();

		gemCounter.UpdateGemCounter(playerData.playerGems);
		UpdateUnopenedPacksCounter();
		newCardsManager.HideNewCards();
		SetShareButtonAboveShader(false);
		newBox.pressedState = false;
		noBoostersTip.gameObject.SetActive(false);

		// With unopened packs the background starts on the right, so only the left arrow is shown;
		// without them only the right arrow is shown.
		arrowRight.gameObject.SetActive(playerData.GetTotalUnopenedPacks() <= 0);
		arrowLeft.gameObject.SetActive(playerData.GetTotalUnopenedPacks() > 0);

		openingBoostersFlag = playerData.GetTotalUnopenedPacks() > 0;

		playerData.GameAnalytics.SendEnterStore(playerData.GetTotalUnopenedPacks(), playerData.playerGems);

		Debug.Log("Finished Start call in Shopmanager");

		InitializeShop();
	}

	/// <summary>
	/// Pausing records the time; on resume, &amp;&amp; binds tighter than ||, so the session resets
	/// if (logged in and past maxHoursLoggedIn) or the pause lasted at least maxMinInBackground
	/// minutes.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		if (playerData == null)
		{
			Debug.LogWarning("OnApplicationPause called with playerData == null");
		}

	    else if(pause)
		{
			// set to background => store time
			playerData.pauseTime = System.DateTime.Now;
		}

		else
		{
			// set to foreground => compare time with stored time
			var pausedTime = System.DateTime.Now - playerData.pauseTime;
			var loggedInTime = System.DateTime.Now - playerData.loginTime;
			if(	playerData.IsLoggedIn && loggedInTime.TotalHours >= GameStaticData.maxHoursLoggedIn ||
				pausedTime.TotalMinutes >= GameStaticData.maxMinInBackground)
			{
				// The persistent player data and overlay objects are destroyed before the Intro
				// scene loads.
				GameStaticData.firstLaunch = true;
				Destroy(playerData.gameObject);
				Destroy(blockingOverlay.gameObject);
				SceneManager.LoadScene("Intro");
			}
		}
	}

	// Main function to start shop: opens boxes and collects boxes to show
	private void InitializeShop()
	{
		settingsShade.SwitchShade(false, true);
		boxesToShow = playerData.GetShownBoxesData();

		int numBoxesOpened = 0;
		int numBoxesToOpen = 0;
		for (int i = 0; i < boxesToShow.Count; i++){
			if(SupportMethods.CountAvailablePacks(boxesToShow[i].emptySlots) <= 0){
				numBoxesToOpen++;
				// The callback compares against numBoxesToOpen as it is when the callback runs,
				// since the closure captures the variable.
				playerData.OpenNewBox(boxesToShow[i].itemID, (success, error) =>
					{
						if(success){
							numBoxesOpened++;
							if(numBoxesOpened == numBoxesToOpen){
								UpdateOpenPacksData();
							}
						}else if(error != null){
							errorPopup.DisplayError(error.ErrorMessage);
						}
					});
			}else{
				UpdateOpenPacksData();
			}
		}

		shopCounterMgr.SetupCounterMgr();

		// The background starts on the right side here, so the counter and candle are hidden.
		if(playerData.GetTotalUnopenedPacks() > 0)
		{
			shopCounterMgr.ShowNothing();
			candleAnim.gameObject.SetActive(false);
		}
	}


	private void OnApplicationFocus(bool focusStatus)
	{
		if(focusStatus)
		{
			// Hides the system navigation UI each time the app regains focus.
			DisableSystemUI.DisableNavUI();
		}
	}

	private Vector2 GetBgPos()
	{
		return playerData.GetTotalUnopenedPacks() > 0 ? GetRightBgPos() : Vector2.zero;
	}

	private Vector2 GetRightBgPos()
	{
		Vector2 pos = new Vector2(rightSideX, 0);
		return pos;
	}

	/// <summary>
	/// Refreshes the box data before sliding right; the left arrow appears only when the tween
	/// completes, in FinishArrowRight.
	/// </summary>
	public void ClickArrowRight()
	{
		if(showingNewCardsFlag | waitingToFinishReviewingFlag)
			return;

		arrowRight.StopFlashButton();
		arrowRight.gameObject.SetActive(false);
		UpdateOpenPacksData();
		openingBoostersFlag = true;
		candleAnim.gameObject.SetActive(false);

		bg.transform.DOMove(GetRightBgPos(), menuChangeTime).SetEase(Ease.OutQuad).OnComplete(FinishArrowRight);
	}

	public void ClickArrowLeft()
	{
		if(showingNewCardsFlag | waitingToFinishReviewingFlag)
			return;

		arrowLeft.StopFlashButton();
		arrowLeft.gameObject.SetActive(false);

		// openingBoostersFlag stays true until the tween ends and FinishArrowLeft clears it.
		bg.transform.DOMove(Vector2.zero, menuChangeTime).SetEase(Ease.OutQuad).OnComplete(FinishArrowLeft);
	}

	private void FinishArrowRight(){
		arrowLeft.gameObject.SetActive(true);
		shopCounterMgr.ShowNothing();		// Hide counter
	}

	private void FinishArrowLeft(){
		arrowRight.gameObject.SetActive(true);
		candleAnim.gameObject.SetActive(true);
		shopCounterMgr.ReloadCounter();
		openingBoostersFlag = false;
	}

	IEnumerator ShowNoBoostersTip()
	{
		noBoostersTip.text = I2.Loc.ScriptLocalization.Get("MenuShop/Tips/BuyMoreBoosters");
		noBoostersTip.gameObject.SetActive(true);
		// The tip stays visible for two seconds.
		yield return new WaitForSeconds(2);
		noBoostersTip.gameObject.SetActive(false);
	}

	// Play selected sound on shop
	//		- shopSound: what sound to play (login sound, booster rip open, etc
	public void PlaySound(ShopSounds shopSound)
	{
		if(!GameStaticData.soundFxOn || soundCollection == null || buttonAudioSource == null)
			return;

		// The default asset is always replaced by the switch; an unknown value logs an error and
		// returns without playing.
		SoundAsset soundAsset = soundCollection.selectItem;

		switch(shopSound)
		{
			case ShopSounds.PurchaseStart:
				soundAsset = soundCollection.purchaseStart;
				break;

			case ShopSounds.PurchaseSuccessful:
				soundAsset = soundCollection.purchaseSuccessful;
				break;

			case ShopSounds.PurchaseCancelled:
				soundAsset = soundCollection.purchaseCancelled;
				break;

			case ShopSounds.BoosterSelect:
				soundAsset = soundCollection.boosterSelect;
				break;

			case ShopSounds.BoosterOpen:
				soundAsset = soundCollection.boosterOpen;
				break;

			case ShopSounds.BoosterCardReveal:
				soundAsset = soundCollection.boosterRevealCard;
				break;

			case ShopSounds.BoosterRecallCards:
				soundAsset = soundCollection.boosterRecallCards;
				break;

			case ShopSounds.GemCounter:
				soundAsset = soundCollection.increasingGems;
				break;

			case ShopSounds.SelectShopCounter:
				soundAsset = soundCollection.selectShopCounter;
				break;

			case ShopSounds.BoxSelect:
				soundAsset = soundCollection.selectBox;
				break;

			case ShopSounds.BoosterRipOpen:
				soundAsset = soundCollection.boosterRipOpen;
				break;

			case ShopSounds.RevealCardRare:
				soundAsset = soundCollection.cardRevealRare;
				break;

			case ShopSounds.RevealCardEpic:
				soundAsset = soundCollection.cardRevealLegend;
				break;

			case ShopSounds.RevealCardLegendary:
				soundAsset = soundCollection.cardRevealMyth;
				break;

			default:
				Debug.LogError("shopSound not found " + shopSound);
				return;
		}

		if(soundAsset != null)
			buttonAudioSource.PlayOneShot(soundAsset.clip, soundAsset.volume);
		else
			Debug.Log("Can't find sound file for shopSound " + shopSound);
	}

	public bool CanDragPack()
	{
		return !showingNewCardsFlag && !waitingToFinishReviewingFlag;
	}

	// Attempt to open new boosters. Check if there are boosters left to open and if it isn't already opening new cards
	public void TryOpenBooster(PackToOpen chosenBooster)
	{
		// The non-short-circuit | evaluates both flags; the result is the same as with ||.
		if(showingNewCardsFlag | waitingToFinishReviewingFlag)
		{
			Debug.Log("Waiting to finish reviewing cards");
			return;
		}

		// Only the selected box is checked; when it has no packs, the pack is reset, a tip is
		// shown and the left arrow flashes to point back to the counter.
		if(boxesToShow[boxIndex].packsUnopened <= 0)
		{
			Debug.Log("No boosters owned and unopened");
			chosenBooster.UpdatePack(false);
			StartCoroutine(ShowNoBoostersTip());
			arrowLeft.FlashButton();
			return;
		}

		packBeingDragged = chosenBooster;
		chosenBooster.StartOpenPackAnim();

		// The opening animation object is kept so OpenPack can hide and destroy it later.
		instantiatedBoosterPackOpeningAnim = Instantiate(boosterPackOpeningAnim, chosenBooster.transform.position, Quaternion.identity) as GameObject;
	    StartCoroutine(OpenPack());
	}

	// OnClick functions
	// Select/Deselect

	public void ClickBoxSelect(int boxNumber)
	{
		if(showingNewCardsFlag | waitingToFinishReviewingFlag)
			return;

		Debug.Log("Selected box " + boxNumber);
		PlaySound(ShopSounds.BoxSelect);
		boxIndex = boxNumber;

		UpdateOpenPacksData();
	}

	public void ClickNewBox()
	{
		if(showingNewCardsFlag | waitingToFinishReviewingFlag)
			return;

		// Computed before the request, so analytics gets the count from before the box was opened.
		int boostersLeft = SupportMethods.CountAvailablePacks(boxesToShow[boxIndex].emptySlots);
		// While the overlay spins, Escape is ignored in Update; it stops after either result.
		blockingOverlay.StartSpinning(true);
		playerData.OpenNewBox(boxesToShow[boxIndex].itemID, (success, error) =>
			{
				if(success)
				{
					playerData.GameAnalytics.SendOpenNewBox(boostersLeft);
					UpdateOpenPacksData();
				}
				else if(error != null)
				{
					errorPopup.DisplayError(error.ErrorMessage);
				}
				blockingOverlay.StopSpinning();
			});
	}

	public void RefreshMenuData()
	{
		// The displayed gem text is parsed as an int below; the non-short-circuit | means the
		// parse runs even when the first test is already true.
		Debug.Log("RefreshMenuData with playerGems=" + playerData.playerGems + ", tempPlayerGems=" + playerData.tempPlayerGems + ", displayed gems " + gemCounter.gemCounterText.text);

		// if gems changed, update gem counter
		if(playerData.tempPlayerGems != playerData.playerGems | playerData.playerGems != int.Parse(gemCounter.gemCounterText.text))
		{
			// play sound if they're different. Weird condition
			if(playerData.tempPlayerGems != playerData.playerGems)
				PlaySound(ShopSounds.GemCounter);

			// The counter goes from the pending value to the actual one, and SyncGemCounters is
			// then called so the next refresh sees no change.
			gemCounter.UpdateGemCounter(playerData.tempPlayerGems, playerData.playerGems);
			playerData.SyncGemCounters();
		}

		UpdateUnopenedPacksCounter();
	}

	/// <summary>
	/// Clearing the flag ends the wait loop in OpenPack.
	/// </summary>
	public void FinishedReviewingNewCards()
	{
		waitingToFinishReviewingFlag = false;
	}

    // open new boxes click methods
	public void ClickBoxInfo(){
		noBoostersTip.text = I2.Loc.ScriptLocalization.Get("MenuShop/Tips/BoxInstructions");
		noBoostersTip.gameObject.SetActive(true);
	}
	public void ClickStopBoxInfo(){
		noBoostersTip.gameObject.SetActive(false);
	}

	public void ClickBack()
	{
		if(showingNewCardsFlag | waitingToFinishReviewingFlag)
			return;

		shopCounterMgr.ShowNothing();
		StartCoroutine(OpenMainMenu());
	}

	// Logout method
	public void ReloadAccount()
	{
		Destroy(playerData.gameObject);
		Destroy(blockingOverlay.gameObject);
		SceneManager.LoadScene("Intro");
	}

	public void ShareBoosterCards()
	{
		// Sharing is skipped while a request is in progress; the caption depends on whether new
		// cards are on screen.
		if(blockingOverlay.isSpinning)
			return;

		if(showingNewCardsFlag)
			playerData.ShareScreenPicture(I2.Loc.ScriptLocalization.Get("Sharing/BoosterPackResult"), ShareLocation.storeBooster);
		else
			playerData.ShareScreenPicture(I2.Loc.ScriptLocalization.Get("Sharing/BoosterBox"), ShareLocation.storeBox);
	}


	IEnumerator OpenMainMenu()
	{
		settingsShade.SwitchBlackAnim(true);

		if(GameStaticData.musicOn)
			bgAudio.FadeOut(menuShade.defaultTimeToSwitch);

		if(GameStaticData.soundFxOn)
			buttonAudioSource.Play();

		// Waiting for the shade's switch time lets the fade and the music fade-out finish before
		// the scene changes.
		yield return new WaitForSeconds(menuShade.defaultTimeToSwitch);

		SceneManager.LoadScene("GameMenu");
	}

	// Get information of booxes (from playermanager) and update chosen box's open pack data (selector status)
	private void UpdateOpenPacksData()
	{
		// Fetches the box list again because opening boxes or packs changes it.
		boxesToShow = playerData.GetShownBoxesData();

		if(boxIndex >= boxesToShow.Count)
			boxIndex = 0;

		boxManager.UpdateBoxSelectors(boxesToShow, boxIndex);

		packToOpenManager.Initialize( boxesToShow[boxIndex].packsUnopened > 0, boxesToShow[boxIndex]);
		Debug.Log("UpdateOpenPacksData with packs left " + boxesToShow[boxIndex].emptySlots);
		// The new-box button blinks when the selected box has no available packs.
		newBox.StartBlink(SupportMethods.CountAvailablePacks(boxesToShow[boxIndex].emptySlots) <= 0);

		UpdateUnopenedPacksCounter();
	}

    // Play new cards animation
	IEnumerator OpenPack()
	{
		Debug.Log("Starting OpenPack subroutine");
		showingNewCardsFlag = true;
		PlaySound(ShopSounds.BoosterOpen);
		menuShade.SwitchShade(true);
		blockingOverlay.StartSpinning(true, false);

		// Finds where the dragged pack sits among the packs so the server knows which one to open.
		int packOpened = packToOpenManager.GetIndexOfPack(packBeingDragged);

		List<RawCardScript> newCards = null;
		playerData.OpenBooster(boxIndex, packOpened, (List<RawCardScript> cards) =>
			{
				newCards = cards;
			});

		// Waits each frame until the callback gives cards or the overlay stops spinning, whichever
		// comes first.
		while(newCards == null && blockingOverlay.isSpinning){
			yield return null;
		}

		blockingOverlay.StopSpinning();

		bool legendBooster = false;
		int sumRarity = 0;
		int rarityCode = 0;
		if(newCards != null)
		{
			for(int i = 0; i < newCards.Count; i++)
			{
				sumRarity += newCards[i].cardRarity;
				if(newCards[i].cardRarity >= 3)
					legendBooster = true;

				// rarityCode is useful to identify the number of each type of rarity card
				switch(newCards[i].cardRarity)
				{
					case 1:
						rarityCode += 1;
				  		break;
					case 2:
						rarityCode += 10;
						break;
					case 3:
						rarityCode += 100;
						break;
					case 4:
						rarityCode += 1000;
						break;
					default:
						rarityCode += 10000;
						break;
				}
			}
		}
		int boostersLeft = SupportMethods.CountAvailablePacks(boxesToShow[boxIndex].emptySlots);
		Debug.Log("SendOpenBooster to analytics, rarityCode = " + rarityCode + ", legendBooster " + legendBooster + " boostersLeft " + boostersLeft + ", army " + boxesToShow[boxIndex].armyColor);
		playerData.GameAnalytics.SendOpenBooster(legendBooster, boostersLeft, sumRarity, rarityCode, newCards, boxesToShow[boxIndex].armyColor);
		Debug.Log("Finished sending to analytics");

		// An opening counts as successful only if at least five cards came back; otherwise the
		// else branch cancels it.
		if(newCards != null && newCards.Count >= 5)
		{
			Debug.Log("packBeingDragged.EndOpenPackAnim()");
			packBeingDragged.StopShake();

			Instantiate(boosterPackOpenAnim, packBeingDragged.transform.position, Quaternion.identity);
			PlaySound(ShopSounds.BoosterRipOpen);
			instantiatedBoosterPackOpeningAnim.SetActive(false);

			yield return new WaitForSeconds(1f);
			packBeingDragged.EndOpenPackAnim();
			Destroy(instantiatedBoosterPackOpeningAnim);

			SetShareButtonAboveShader(true);
			Debug.Log("StartCoroutine");
			// Yields on the reveal coroutine, so the code below runs only after every card has
			// been shown.
			yield return StartCoroutine(newCardsManager.DisplayNewCards(newCards, packBeingDragged.transform.position, boxesToShow[boxIndex].armyColor));

			Debug.Log("Finished revealing cards, waiting for user to be done");
			waitingToFinishReviewingFlag = true;
			// Polls every 0.2 seconds until the player dismisses the cards in Update or
			// FinishedReviewingNewCards is called.
			while(waitingToFinishReviewingFlag)
				yield return new WaitForSeconds(0.2f);

			// The pack data is refreshed before the cards are recalled, so the pack counts show
			// the opened pack.
			UpdateOpenPacksData();

			newCardsManager.RecallNewCards();

			yield return new WaitForSeconds(0.3f);
			menuShade.SwitchShade();
			SetShareButtonAboveShader(false);

			showingNewCardsFlag = false;
		}
		else
		{
			// Failure path: removes the opening animation, puts the pack back, clears the shade
			// and shows a localized error.
			instantiatedBoosterPackOpeningAnim.SetActive(false);
			Destroy(instantiatedBoosterPackOpeningAnim);
			packBeingDragged.CancelOpening();
			menuShade.SwitchShade();
			showingNewCardsFlag = false;
			errorPopup.DisplayError(I2.Loc.ScriptLocalization.Get("MenuShop/Tips/BoosterPackError"));
			Debug.LogError("Error opening booster pack. newCards == null (" + (newCards == null) + ") or newCards.Count < 5");
		}

		yield return null;
	}

	// Area in shop where packs should be thrown for them to open
	private bool IsPosInOpenPacksArea(Vector2 pos)
	{
		// The comparisons are strict, so a point exactly on either edge counts as outside the
		// area.
		return pos.x > 4.3f && pos.y < -1.75;
	}

	private void UpdateUnopenedPacksCounter()
	{
		int unopenedPacksLeft = playerData.GetTotalUnopenedPacks();
		unopenedPacksCounter.text = unopenedPacksLeft.ToString();
		// The counter is hidden at zero; with packs left, the left arrow stops flashing since
		// there is something to open.
		unopenedPacksCounter.gameObject.SetActive(unopenedPacksLeft > 0);

		if(unopenedPacksLeft > 0)
		{
			arrowLeft.StopFlashButton();
		}
	}

    // Check if mouse clicked to discard new cards in between limits (so if pointer is a button, it continues)
	private bool ClickOutsideLimits(Vector2 clickedPos)
	{
		// Clicks strictly above the upper limit or below the lower limit count as outside.
		return clickedPos.y > upperYtoDiscardNewCards | clickedPos.y < lowerYtoDiscardNewCards;
	}

    // Check if pointer is over a button
	private bool IsButtonInPos(Vector2 clickedPos)
	{
		// The buffer holds one collider, so only the first overlap found is checked; the ~0 mask
		// includes every layer.
		Collider2D[] colliders = new Collider2D[1];
		int numColliders = Physics2D.OverlapPointNonAlloc(clickedPos, colliders, ~(0));
		for(int i = 0; i < numColliders; i++)
		{
			ClickButtonNavigation pressedButton = colliders[i].gameObject.GetComponent<ClickButtonNavigation>();
			if(pressedButton != null)
			{
				return true;
			}
		}

		return false;
	}

	// Changes button layer to improve views. If true, the button is above others
	private void SetShareButtonAboveShader(bool setAboveY)
	{
		// Moves the share button sprites to a layer above the shade while new cards show, and back
		// to the default layer afterward.
		int layerIndex = setAboveY ? GameStaticData.AboveShaderElementLayer : GameStaticData.DefaultLayer;

		if(shareButton.buttonSprite != null)
			shareButton.buttonSprite.gameObject.layer = layerIndex;

		if(shareButton.pressedSpriteLight != null)
			shareButton.pressedSpriteLight.gameObject.layer = layerIndex;

		if(shareButton.pressedSprite != null)
			shareButton.pressedSprite.gameObject.layer = layerIndex;
	}

	// Update checks mouse/escape button clicks. Discards cards when clicking away or log outs/return to main screen
	void Update()
	{
		// GetMouseButton is true on every frame the button is held, not only on the first one.
		if(waitingToFinishReviewingFlag && Input.GetMouseButton(0))
		{
			Vector3 clickPos3D = mainCamera.ScreenToWorldPoint(Input.mousePosition);
			Vector2 clickPos = new Vector2(clickPos3D.x, clickPos3D.y);

			// A click on a button returns early, so buttons such as share can be used without
			// dismissing the cards.
			if(IsButtonInPos(clickPos))
				return;

			if(ClickOutsideLimits(clickPos))
			{
				waitingToFinishReviewingFlag = false;
			}
		}

		// If ESC is pressed, log out the account (unless it is in the middle of loading)
		if(Input.GetKeyDown(KeyCode.Escape) && !blockingOverlay.isSpinning)
		{
			// if error popup is pressed
			if(errorPopup.isActiveAndEnabled)
				errorPopup.ClosePopup();
			else if(shopCounterMgr.cardReceivedPopup.isActiveAndEnabled)
				shopCounterMgr.cardReceivedPopup.ClosePopup();
			else if(shopCounterMgr.purchaseConfirmationPopup.isActiveAndEnabled)
				shopCounterMgr.purchaseConfirmationPopup.ClosePopup();
			else if(showingNewCardsFlag)
			{
				Debug.Log("Clicked escape while showingNewCardsFlag");
				// If this returns false, the review wait is ended directly.
				bool cardsAreRevealed = newCardsManager.AutoRevealCards();
				if(!cardsAreRevealed)
				{
					FinishedReviewingNewCards();
				}
			}
			else if(openingBoostersFlag)
			{
					ClickArrowLeft();
			}
			else
			{
				ClickBack();
			}
		}
	}
}

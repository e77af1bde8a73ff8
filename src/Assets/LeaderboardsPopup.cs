/*
 * Popup showing three leaderboards for one statistic: global, friends and top. On each open it
 * requests every board that is not already pending. Each callback fills its container in order,
 * reusing existing rows, creating more as needed and removing leftovers, and it skips entries
 * whose stat value is 0. The global board is also scrolled to the player's row, and that offset is
 * reapplied when the popup is disabled.
 */
using UnityEngine;
using PlayFab.ClientModels;

public class LeaderboardsPopup : PopupMenu {

	/// <summary>
	/// Optional formatter for the score column; when it is unset, the raw stat value is shown.
	/// </summary>
	public delegate string FormatScore(int score);

	[SerializeField] LeaderboardUIElement leaderBoardElementPrefab;
	[SerializeField] RectTransform globalContainer;
	[SerializeField] RectTransform globalScrollRectTransform;
	[SerializeField] RectTransform friendsContainer;
	[SerializeField] RectTransform topContainer;
	[SerializeField] GameObject spinner;
	[SerializeField] string leaderboardStatName = "Rating";

	public ButtonSounds buttonSound;

	/// <summary>
	/// Set when a board's first reply arrives and never reset, so the spinner counts boards that
	/// have answered at least once.
	/// </summary>
	bool globalLeaderboardReceived;
	bool friendLeaderboardReceived;
	bool topLeaderboardReceived;

	Vector2 centeredToPlayerGlobalContainerPosition = new Vector3(0, 0);
	public FormatScore formatScoreDelegate;


	/// <summary>
	/// Blocks a second request for the same board while one is in flight; each flag is cleared at
	/// the start of its callback.
	/// </summary>
	bool waitingForGlobalLeaderboard = false;
	bool waitingForFriendsLeaderboard = false;
	bool waitingForTopLeaderboard = false;

	public string leaderbordStatNameValue {
		get { 
			return leaderboardStatName;
		} set {
			leaderboardStatName = value;
		}
	}

	protected override void OnOpened () {
		if (!waitingForGlobalLeaderboard) {
			waitingForGlobalLeaderboard = true;

			PlayerDataManager.singletonManager.GetLeaderboard (leaderboardStatName, (entries) => {
			
				waitingForGlobalLeaderboard = false;

				if (this.gameObject == null)
					return;
			
				globalLeaderboardReceived = true;
				if (entries == null)
					return;

				// Counts the rows actually filled; it is also the index of the next row to reuse
				// and the cut-off for leftovers.
				int entriesCreated = 0;
				RectTransform playerRect = null;

				foreach (var item in entries) {
					if (item.StatValue == 0)
						continue;

					var elementRect =CreateEntry (item, this.globalContainer, entriesCreated);

					if (item.PlayFabId == PlayerDataManager.singletonManager.playFabId) {
						playerRect = elementRect;
					}

					entriesCreated++;
				}

				// Children from entriesCreated upward are left from a longer earlier list and are
				// removed from the end back.
				for (int i = this.globalContainer.childCount - 1; i >= entriesCreated; i--) {
					DestroyImmediate (this.globalContainer.GetChild (i).gameObject);
				}

				if (playerRect != null) {

					// Forces layout so the positions read below are current for rows that were
					// just created or moved.
					Canvas.ForceUpdateCanvases ();
					var relativePosition = globalScrollRectTransform.transform.InverseTransformPoint (globalContainer.position);
					var childRelativePosition = globalScrollRectTransform.transform.InverseTransformPoint (playerRect.position);

					// Vertical distance between the container and the player's row, in the scroll
					// rect's local space; it becomes the new anchored y, capped at the container
					// height.
					var toSubstract = relativePosition.y - childRelativePosition.y;

					toSubstract = Mathf.Min (globalContainer.sizeDelta.y, toSubstract); // Never go too far down.

					centeredToPlayerGlobalContainerPosition = new Vector2 (globalContainer.anchoredPosition.x, toSubstract);

					globalContainer.anchoredPosition = centeredToPlayerGlobalContainerPosition;

				}

				// The spinner hides only once the other two boards have also replied.
				spinner.SetActive (!topLeaderboardReceived || !friendLeaderboardReceived);
			});


		}

		if (!waitingForFriendsLeaderboard) {
			waitingForFriendsLeaderboard = true;

			PlayerDataManager.singletonManager.GetFriendsLeaderboard (leaderboardStatName, (entries) => {
				waitingForFriendsLeaderboard = false;

				if (this.gameObject == null)
					return;
			
				friendLeaderboardReceived = true;

				if (entries == null)
					return;
			
				int entriesCreated = 0;

				foreach (var item in entries) {

					if (item.StatValue == 0)
						continue;

					CreateEntry (item, this.friendsContainer, entriesCreated);

					entriesCreated++;

				}

				for (int i = this.friendsContainer.childCount - 1; i >= entriesCreated; i--) {
					Destroy (this.friendsContainer.GetChild (i).gameObject);
				}

				spinner.SetActive (!globalLeaderboardReceived || !topLeaderboardReceived);
			});
		}

		if (!waitingForTopLeaderboard) {
			waitingForTopLeaderboard = true;

			PlayerDataManager.singletonManager.GetTopLeaderboard (leaderboardStatName, (entries) => {
				waitingForTopLeaderboard = false;

				if (this.gameObject == null)
					return;
			
				topLeaderboardReceived = true;

				if (entries == null)
					return;
			
				int entriesCreated = 0;
				foreach (var item in entries) {

					if (item.StatValue == 0)
						continue;

					CreateEntry (item, this.topContainer, entriesCreated);

					entriesCreated++;

				}

				for (int i = this.topContainer.childCount - 1; i >= entriesCreated; i--) {
					Destroy (this.topContainer.GetChild (i).gameObject);
				}

				spinner.SetActive (!globalLeaderboardReceived || !friendLeaderboardReceived);
			});
		}
	}

	protected override void OnDisable () {
		base.OnDisable ();

		// Reapplies the player-centred offset, or (0,0) if none has been computed yet.
		globalContainer.anchoredPosition = centeredToPlayerGlobalContainerPosition;
	}

	/// <summary>
	/// Reuses the container's child at index, or instantiates the prefab when there is none, then
	/// moves the row to that sibling slot and fills it.
	/// </summary>
	private RectTransform CreateEntry(PlayerLeaderboardEntry entry, Transform container, int index = -1) {

		LeaderboardUIElement newElement = null;

		if (index == -1 || index >= container.childCount) {
			newElement = Instantiate (leaderBoardElementPrefab);
			newElement.gameObject.SetActive (true);
			newElement.transform.SetParent (container);
			newElement.transform.localScale = Vector3.one;
		} else {
			newElement = container.GetChild(index).GetComponent<LeaderboardUIElement>();
		}

		newElement.transform.SetSiblingIndex (index);

		var scoreString = entry.StatValue.ToString ();

		if (formatScoreDelegate != null) {
			scoreString = formatScoreDelegate (entry.StatValue);
		}
	
		// Position is zero-based, so the shown rank adds one, e.g. Position 0 shows as 1.
		newElement.Initialize (entry.DisplayName, entry.Position + 1, scoreString, entry.PlayFabId == PlayerDataManager.singletonManager.playFabId);
	
		return newElement.GetComponent<RectTransform> ();
	
	}

	public void PlayButtonSound() {
		SoundAsset asset = GameStaticData.GetStaticSound(buttonSound);

		if (this.audioSource != null && asset != null)
			this.audioSource.PlayOneShot(asset.clip, asset.volume);
	}
}

/*
 * Drives a popup with profile, friends and referral tabs, showing the player's rating stats and
 * managing friend invites, requests and referral gifts. Every server call goes through
 * PlayerDataManager, reached via the manager, with a callback. Most calls start the manager's
 * blocking spinner first, and the callback stops it. Friend rows and pending-request rows are
 * keyed by PlayFab id in dictionaries, which keep rows from being duplicated and let callbacks
 * find the row to update or destroy. While the friends tab is shown, a repeating invoke refreshes
 * online status every 20 seconds until the popup is disabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using TMPro;

/// <summary>
/// Popup controller: the inspector-wired fields below are panels, input fields, prefabs and text
/// targets that the methods toggle or fill.
/// </summary>
public class FriendsPopup : PopupMenu 
{
	public ButtonSounds buttonSound;
	public GameMenuManager manager;

	// Friends vars 
	[SerializeField]
	private GameObject friendsPanel, profileGroup, friendInviteGroup, friendMustRegisterGroup;
	[SerializeField]
	private InputField friendInputField;
	[SerializeField]
	private GameObject newRequestAlert;
	[SerializeField]
	private FriendUIElement friendRequestElementPrefab, friendElementPrefab;
	[SerializeField]
	private RectTransform friendElementContainer;
	
	// Referral vars
	[SerializeField]
	private GameObject sendReferralPanel;
	[SerializeField]
	private InputField sendReferralInputField;
	[SerializeField]
	private GameObject sendReferralDescription;
	[SerializeField]
	private GameObject collectReferralPanel;
	[SerializeField]
	private GameObject newGiftsAlert;
	[SerializeField]
	private FriendUIElement referralElementPrefab;
	[SerializeField]
	private RectTransform referralElementContainer;
	[SerializeField]
	private GameObject referralMustRegisterGroup;

	[SerializeField]
	private MessagePopup messagePopup;
	[SerializeField]
	private MessagePopup confirmPopup;

	[SerializeField]
	private GameObject legendPointsGroup;
	// Profile vars
	[SerializeField]
	private TextMeshProUGUI playerNameText;
	[SerializeField]
	private TextMeshProUGUI currentRatingText;
	[SerializeField]
	private TextMeshProUGUI currentSeasonText;
	[SerializeField]
	private TextMeshProUGUI rankedMatchesWonText;
	[SerializeField]
	private TextMeshProUGUI maxRatingText;
	[SerializeField]
	private TextMeshProUGUI bestSeasonNumberText;
	[SerializeField]
	private TextMeshProUGUI bestSeasonRatingText;
	[SerializeField]
	private TextMeshProUGUI bestSeasonPositionText;
	[SerializeField]
	private TextMeshProUGUI legendPointsText;
	[SerializeField]
	private Image rankIcon;

	// Friends private vars
	private Dictionary<String, FriendUIElement> friendRequestElements = new Dictionary<string, FriendUIElement>();
	/// <summary>
	/// Friend rows keyed by the friend's PlayFab id, so UpdateFriends adds rows only for ids it has
	/// not seen and UpdateFriendsStatus can find the row for a status record by its Name.
	/// </summary>
	private Dictionary<String, FriendUIElement> friendElements = new Dictionary<string, FriendUIElement>();
	
	// Referral private vars
	private Dictionary<String, FriendUIElement> referralGiftsElements = new Dictionary<string, FriendUIElement>();

	/// <summary>
	/// Shorthand for manager.playerData, so callers must have the manager assigned before any
	/// method here runs.
	/// </summary>
	private PlayerDataManager playerData { get { return manager.playerData; } }

	private void Start ()
	{
		// Sets correct initial state of 2 first tabs
		profileGroup.SetActive(true);
		// The friends panel starts hidden, so the profile tab is the one visible when the popup
		// first appears.
		friendsPanel.SetActive(false);
	}

	#region Profile Methods
	/// <summary>
	/// Fills the profile tab from the current player data; call it again after that data changes,
	/// because nothing here refreshes on its own.
	/// </summary>
	public void UpdateProfile()
	{
		playerNameText.text = manager.playerData.playerName;
		currentSeasonText.text = ScriptLocalization.Get("MainMenu/Friends/Profile/Season") + " " + manager.playerData.currentSeason;
		currentRatingText.text = manager.playerData.currentEloRating.ToString();
		maxRatingText.text = ScriptLocalization.Get("MainMenu/Friends/Profile/MaxRating") + " " + manager.playerData.maxRating;
		rankedMatchesWonText.text = ScriptLocalization.Get("MainMenu/Friends/Profile/RankedMatchesWon") + " " + manager.playerData.rankedMatchesWon;
		
		if(manager.playerData.onlineHighestPosition != null)
		{
			var highestPos = manager.playerData.onlineHighestPosition;
			bestSeasonNumberText.text = ScriptLocalization.Get("MainMenu/Friends/Profile/Season") + ": " + highestPos.Season;
			bestSeasonRatingText.text = ScriptLocalization.Get("MainMenu/Friends/Profile/Rating") + " " + highestPos.Rating;
			// Positions of 99999 or more hide the position line. Shown positions are zero-based,
			// so a stored 0 displays as 1.
			if( highestPos.Position < 99999)
			{
				bestSeasonPositionText.text = ScriptLocalization.Get("MainMenu/Friends/Profile/Position") + " " + (highestPos.Position+1);
				bestSeasonPositionText.gameObject.SetActive(true);
			}
			else
			{
				bestSeasonPositionText.gameObject.SetActive(false);
			}
		}
		else
		{
			// With no best-position record, the best-season lines fall back to the current season
			// and current rating, and no position is shown.
			bestSeasonNumberText.text = ScriptLocalization.Get("MainMenu/Friends/Profile/Season") + ": " + manager.playerData.currentSeason;
			bestSeasonRatingText.text = ScriptLocalization.Get("MainMenu/Friends/Profile/Rating") + " " + manager.playerData.currentEloRating;
			bestSeasonPositionText.gameObject.SetActive(false);
		}

		legendPointsText.text = manager.playerData.legendPoints.ToString();
		// The legend points group is shown only for a positive count, so 0 hides it.
		legendPointsGroup.gameObject.SetActive(manager.playerData.legendPoints > 0);

		rankIcon.sprite = manager.playerData.GetPlayerRankSprite();
	}
	#endregion
	
	#region Friend Methods
	/// <summary>
	/// Sends a friend request for the typed name. An empty field does nothing, and the field is
	/// cleared only after the player dismisses the success message.
	/// </summary>
	public void InviteFriend()
	{
		if (string.IsNullOrEmpty(friendInputField.text))
			return;

		manager.blockingOverlay.StartSpinning();
		playerData.SendFriendRequest(friendInputField.text, delegate(PlayFabErrorCode error)
		{
			manager.blockingOverlay.StopSpinning();

			if (error != PlayFabErrorCode.Success)
			{
				StartCoroutine(messagePopup.OpenPopup(0.3f, false));
				messagePopup.ShowMessage(GameStaticData.GetLocalizedPlayfabError(error), delegate(bool ok)
				{
					StartCoroutine(messagePopup.ClosePopup(0.3f));
				}); 
			}
			else
			{
				StartCoroutine(messagePopup.OpenPopup(0.3f, false));
				messagePopup.ShowMessage(ScriptLocalization.Get("MainMenu/Friends/RequestSuccesful"), delegate(bool ok)
				{
					friendInputField.text = string.Empty;
					StartCoroutine(messagePopup.ClosePopup(0.3f));
				}); 
			}
		});
	}
		
	/// <summary>Displays list of friends</summary>
	public void DisplayFriends(Toggle toggle)
	{
		// Toggle handlers fire on both on and off, so only switching on loads data.
		if (!toggle.isOn)
			return;

		if (manager.playerData.isGuestAccount)
		{
			friendMustRegisterGroup.SetActive(true);
			friendInviteGroup.SetActive(false);
		} 
		else
		{
			friendMustRegisterGroup.SetActive(false);
			friendInviteGroup.SetActive(true);
			// The spinner started here is stopped later: in OnFriendsReceived when there are no
			// friends, otherwise when the status lookup triggered through UpdateFriends completes.
			manager.blockingOverlay.StartSpinning();

			// Friends are fetched first, then pending request user info, so OnFriendsReceived
			// always gets both lists together.
			playerData.GetFriends(delegate(List<PlayFab.ClientModels.FriendInfo> serverFriends)
			{
				playerData.GetPendingFriendRequestsUserInfo(delegate(Dictionary<string, UserAccountInfo> serverUsers)
				{
					OnFriendsReceived(serverFriends, serverUsers);
				});
			});

			// Status refresh starts 20 seconds after the tab opens and repeats every 20 seconds;
			// OnDisable cancels it by the same method name.
			InvokeRepeating("UpdateFriendsStatus", 20f, 20f);
		}
	}
	
	public void UpdateFriendRequestCounter()
	{
		newRequestAlert.SetActive(playerData.pendingFriendRequests != null && playerData.pendingFriendRequests.Count > 0);
		// Without the include-inactive flag, this lookup finds the text only while the alert is
		// active, so the number is written only when there are pending requests.
		TextMeshProUGUI counter = newRequestAlert.GetComponentInChildren<TextMeshProUGUI>();

		if (counter!= null)
		{
			counter.text = playerData.pendingFriendRequests.Count.ToString();
		}
	}
	#endregion

	#region Referral/Gift Methods
	/// <summary>
	/// Rejects a referral target that matches an entry already in referralData before any server
	/// call; otherwise sends the request and, on success, records the target and swaps to the
	/// collect panel.
	/// </summary>
	public void SendReferralRequest()
	{
		if (string.IsNullOrEmpty(sendReferralInputField.text))
			return;

		if (playerData.referralData != null)
		{
			for (int i = 0; i < playerData.referralData.Count; i++)
			{
				Debug.Log("Checking if " + sendReferralInputField.text + " is same user as " + playerData.referralData[i]);
				if (playerData.referralData[i] == sendReferralInputField.text)
				{
					StartCoroutine(messagePopup.OpenPopup(0.3f, false));
					string rejectMessage = ScriptLocalization.Get("MainMenu/Friends/ReferralsRejectedDevice");
					Debug.Log("Showing reject message: " + rejectMessage);
					messagePopup.ShowMessage(rejectMessage, delegate (bool ok)
					{
						StartCoroutine(messagePopup.ClosePopup(0.3f));
					});
					return;
				}
			}
		}

		manager.blockingOverlay.StartSpinning();
		playerData.SendReferralRequest(sendReferralInputField.text, delegate(PlayFabErrorCode error)
		{
			manager.blockingOverlay.StopSpinning();

			if (error != PlayFabErrorCode.Success)
			{
				StartCoroutine(messagePopup.OpenPopup(0.3f, false));
				messagePopup.ShowMessage(GameStaticData.GetLocalizedPlayfabError(error), delegate(bool ok)
				{
					StartCoroutine(messagePopup.ClosePopup(0.3f));
				}); 
			}
			else
			{
				manager.UpdateUnopenedPacksCounter();
				// Saving the target means a later attempt with the same text is rejected by the
				// loop above without reaching the server.
				playerData.SaveReferralData(sendReferralInputField.text);
				StartCoroutine(messagePopup.OpenPopup(0.3f, false));
				messagePopup.ShowMessage(ScriptLocalization.Get("MainMenu/Friends/RequestSuccesful"), delegate(bool ok)
				{
					sendReferralPanel.SetActive(false);
					collectReferralPanel.SetActive(true);

					StartCoroutine(messagePopup.ClosePopup(0.3f));
				}); 
			}
		});
	}

	/// <summary>
	/// Sets up the referral tab. Guests see only the register prompt; for others, collect and send
	/// panels are mutually exclusive.
	/// </summary>
	public void UpdateReferralsPanel()
	{
		UpdateGiftAlertCounter();
		Debug.LogWarning("UpdateReferralsPanel with isGuestAccount " + manager.playerData.isGuestAccount);
		
		if (manager.playerData.isGuestAccount)
		{
			referralMustRegisterGroup.SetActive(true);
			collectReferralPanel.SetActive(false);
			sendReferralDescription.SetActive(false);
			sendReferralPanel.SetActive(false);
		} 
		else
		{
			referralMustRegisterGroup.SetActive(false);
			
			// This bool check is to make sure that we do not put new round of referral requests, but instead collect already sent requests.
			collectReferralPanel.SetActive(playerData.hasSentReferralRequest || playerData.pendingReferralGifts.Count > 0);
			sendReferralDescription.SetActive(playerData.pendingReferralGifts.Count <= 0);
			sendReferralPanel.SetActive(!collectReferralPanel.activeSelf);
			
			// Populates list of pending gifts
			if (referralGiftsElements.Count == 0 && playerData.pendingReferralGifts.Count > 0)
			{
				for (int i = 0; i < playerData.pendingReferralGifts.Count; i++)
				{
					FriendUIElement element = Instantiate(referralElementPrefab);
					element.gameObject.SetActive(true);
					element.transform.SetParent(referralElementContainer);
					element.transform.localScale = Vector3.one;
					referralGiftsElements.Add(playerData.pendingReferralGifts[i], element);
					// The gift id serves as both the row id and its displayed label. Collecting is
					// the only action, so no second callback is given.
					element.Initialize(playerData.pendingReferralGifts[i], playerData.pendingReferralGifts[i], OnClickCollectReferalGift, null);
					
					// While the referral promotion is active, each row also shows the promotion
					// booster packs.
					if (playerData.activePromotions.Contains(Promotions.Referral.ToString()))
					{
						element.SetReferralBoosterPacks(GameStaticData.referralPromotionPacks);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// On success, destroys the gift row, drops it from the dictionary and refreshes the gift,
	/// friend-button and unopened-pack counters; on failure only the spinner stops.
	/// </summary>
	private void OnClickCollectReferalGift(FriendUIElement uiElement)
	{
		manager.blockingOverlay.StartSpinning();
		playerData.CollectReferralGift(uiElement.playFabId, delegate(PlayFabErrorCode result) 
		{
			manager.blockingOverlay.StopSpinning();
			if (result == PlayFabErrorCode.Success)
			{
				Destroy(referralGiftsElements[uiElement.playFabId].gameObject);
				referralGiftsElements.Remove(uiElement.playFabId);
				UpdateGiftAlertCounter();
				manager.UpdateFriendButtonCounter();
				manager.UpdateUnopenedPacksCounter();
			}
		});
	}

	private void UpdateGiftAlertCounter()
	{
		// Includes inactive children because the alert may be hidden when this runs. The alert is
		// toggled only if its text is found.
		TextMeshProUGUI counter = newGiftsAlert.GetComponentInChildren<TextMeshProUGUI>(true);
		
		if (counter!= null)
		{
			counter.text = playerData.pendingReferralGifts.Count.ToString();
			newGiftsAlert.SetActive(playerData.pendingReferralGifts.Count > 0);
		}
	}
	#endregion
	
	#region Friend Methods
	/// <summary>
	/// Stops the periodic status refresh so it does not keep polling while the popup is disabled.
	/// </summary>
	protected override void OnDisable()
	{
		base.OnDisable();
		CancelInvoke("UpdateFriendsStatus");
	}

	private void UpdateFriendsStatus()
	{
		// Refreshes status for every friend held in player data, using their PlayFab ids.
		UpdateFriendsStatus(playerData.friends.Select(x => x.FriendPlayFabId).ToArray());
	}

	private void UpdateFriendsStatus(string[] playFabFriends) 
	{
		// Nothing is requested for an empty id list, so no status callback runs in that case.
		if (playFabFriends.Length == 0)
			return;

		NetworkCustomManager.singletonManager.GetFriends(playFabFriends, delegate(List<FriendInfo> photonFriends)
		{
			// Unity's overloaded equality reports a destroyed component as null, so a reply
			// arriving after the popup is gone is ignored.
			if (this == null)
				return;

			if (photonFriends != null && this != null)
			{
				int requestDelta = 0;
				if (playerData.pendingFriendRequests != null)
				{
					requestDelta = playerData.pendingFriendRequests.Count;
				}

				// OrderBy places false before true, so online friends come first and keep their
				// relative order otherwise.
				photonFriends = photonFriends.OrderBy(x => !x.IsOnline).ToList();
				foreach (FriendInfo friend in photonFriends)
				{
					var isInRoom = !String.IsNullOrEmpty(friend.Room);
					if (friendElements != null && friendElements.Keys.Contains(friend.Name))
					{
						// The first matched friend gets the pending-request count as its first
						// argument, and each later match one more. For example, with 2 pending
						// requests the matches get 2, 3 and 4 in online-first order. The last flag
						// is set only when the friend is in a room whose name differs from that
						// friend's own id.
						friendElements[friend.Name].SetFriendStatus((requestDelta++), friend.IsOnline, isInRoom, isInRoom && friend.Room != friendElements[friend.Name].playFabId);
					}
				}
				manager.blockingOverlay.StopSpinning();
			}
		});
	}
	
	/// <summary>
	/// Adds friend rows when friends exist, then adds one request row per pending user not yet
	/// shown. A null user map skips the request rows.
	/// </summary>
	private void OnFriendsReceived(List<PlayFab.ClientModels.FriendInfo> friends, Dictionary<string, UserAccountInfo> users)
	{
		if (friends != null && friends.Count > 0)
		{
			UpdateFriends(friends);
		}
		else
		{
			manager.blockingOverlay.StopSpinning();
		}

		if (users == null)
			return;

		foreach (string playFabId in users.Keys)
		{
			if (!friendRequestElements.ContainsKey(playFabId))
			{
				UserAccountInfo userInfo = users[playFabId];
				FriendUIElement element = Instantiate(friendRequestElementPrefab);
				element.gameObject.SetActive(true);
				element.transform.SetParent(friendElementContainer);
				element.transform.localScale = Vector3.one;
				friendRequestElements.Add(playFabId, element);
				// Label uses the username, or the account email when the username is empty.
				element.Initialize(playFabId, string.IsNullOrEmpty(userInfo.Username) ? userInfo.PrivateInfo.Email : userInfo.Username, 
									(uiElement) => AcceptFriendRequest(uiElement, friends), DeclineFriendRequest);
			}
		}
	}
		
	/// <summary>
	/// Accepts a request; on success it removes its row, updates the request alert, then refetches
	/// friends so the new friend gets a row before the spinner stops.
	/// </summary>
	private void AcceptFriendRequest(FriendUIElement uiElement, List<PlayFab.ClientModels.FriendInfo> friends)
	{
		manager.blockingOverlay.StartSpinning();
		playerData.AcceptFriendRequest(uiElement.playFabId, true, delegate(PlayFabErrorCode error)
		{
			if (error == PlayFabErrorCode.Success)
			{
				// Remove request panel	
				Destroy (friendRequestElements [uiElement.playFabId].gameObject);
				friendRequestElements.Remove (uiElement.playFabId);

				// Update request counter
				TextMeshProUGUI counter = newRequestAlert.GetComponentInChildren<TextMeshProUGUI>();
				// The count is written while requests remain; at zero the alert is hidden instead.
				if (playerData.pendingFriendRequests.Count > 0)
			    {
					counter.text = playerData.pendingFriendRequests.Count.ToString();
				}
				else
				{
					newRequestAlert.SetActive (false);
				}
			 	manager.UpdateFriendButtonCounter();
				// Add friend panel
				playerData.GetFriends (delegate(List<PlayFab.ClientModels.FriendInfo> newFriends) {
					if (newFriends != null) {
						UpdateFriends (newFriends);
					}
					manager.blockingOverlay.StopSpinning();
				});

			}
			else
			{
				manager.blockingOverlay.StopSpinning();
				StartCoroutine(messagePopup.OpenPopup(0.3f, false));
				messagePopup.ShowMessage(GameStaticData.GetLocalizedPlayfabError(error), delegate(bool ok)
				{
					StartCoroutine(messagePopup.ClosePopup(0.3f));	
				});
			}
		});
	}
	
	/// <summary>
	/// Declines by calling the same server method with false. On success, the row and its
	/// dictionary entry are removed and the request alert and friend button counters are updated.
	/// </summary>
	private void DeclineFriendRequest(FriendUIElement uiElement)
	{
		manager.blockingOverlay.StartSpinning();
		playerData.AcceptFriendRequest(uiElement.playFabId, false, delegate(PlayFabErrorCode error)
		{
			manager.blockingOverlay.StopSpinning();
			if (error == PlayFabErrorCode.Success)
			{
				TextMeshProUGUI counter = newRequestAlert.GetComponentInChildren<TextMeshProUGUI>();
				// The entry is removed before the row is destroyed so the dictionary no longer
				// points at the destroyed row.
				friendRequestElements.Remove(uiElement.playFabId);
				DestroyImmediate(uiElement.gameObject);

				if (playerData.pendingFriendRequests.Count > 0)
				{
					counter.text = playerData.pendingFriendRequests.Count.ToString();
				} 
				else
				{
					newRequestAlert.SetActive(false);
				}
			 	manager.UpdateFriendButtonCounter();
			} 
			else
			{
				StartCoroutine(messagePopup.OpenPopup(0.3f, false));
				messagePopup.ShowMessage(GameStaticData.GetLocalizedPlayfabError(error), delegate(bool ok)
				{
					StartCoroutine(messagePopup.ClosePopup(0.3f));	
				});
			}
		});
	}

	/// <summary>
	/// Creates rows only for friend ids not already in friendElements, then refreshes the request
	/// counter and requests online status for all friends.
	/// </summary>
	private void UpdateFriends(List<PlayFab.ClientModels.FriendInfo> friends)
	{
		if (gameObject == null || friends == null){
            return;
        }

		for(int i = 0; i < friends.Count; i++)
		{
			// Checking the key first keeps refetches, such as after accepting a request, from
			// duplicating existing rows.
			if (!friendElements.ContainsKey(friends[i].FriendPlayFabId))
			{
				FriendUIElement element = Instantiate(friendElementPrefab);
				element.gameObject.SetActive(true);
				element.transform.SetParent(friendElementContainer);
				element.transform.localScale = Vector3.one;
				friendElements.Add(friends[i].FriendPlayFabId, element);
				element.Initialize(friends[i].FriendPlayFabId, friends[i].Username, ChallengeFriend, DeleteFriend);
			}
		}

		UpdateFriendRequestCounter();		
		UpdateFriendsStatus();
	}
		
	/// <summary>
	/// Asks the manager to send a challenge; on failure it refreshes that friend's status so the
	/// row reflects whether they are still reachable.
	/// </summary>
	private void ChallengeFriend(FriendUIElement friendElement)
	{
		manager.blockingOverlay.StartSpinning();
		manager.ChallengeFriend(friendElement.playFabId, delegate(bool success)
		{
			manager.blockingOverlay.StopSpinning();
			if (!success)
			{
				// failed to send invite, try again
				UpdateFriendsStatus(new string[]{friendElement.playFabId});

				StartCoroutine(messagePopup.OpenPopup(0.3f, false));
				messagePopup.ShowMessage(ScriptLocalization.Get("MainMenu/Friends/FailedChallenge"), delegate(bool ok)
				{
					StartCoroutine(messagePopup.ClosePopup(0.3f));	
				});
			}
		});
	}
		
	/// <summary>
	/// Asks for confirmation first. The popup closes on either answer, and only a positive answer
	/// calls the server.
	/// </summary>
	private void DeleteFriend(FriendUIElement friendElement)
	{
		StartCoroutine(confirmPopup.OpenPopup(0.3f, false));
		confirmPopup.ShowMessage (ScriptLocalization.Get ("MainMenu/Friends/RemoveFriend"),delegate(bool ok)
		{
			StartCoroutine(confirmPopup.ClosePopup(0.3f));	
			if(ok)
			{
				manager.blockingOverlay.StartSpinning();
				playerData.DeleteFriend(friendElement.playFabId, delegate(bool success)
				{
					manager.blockingOverlay.StopSpinning();
					if (success)
					{
						// The dictionary entry is removed before the row is destroyed, so status
						// updates no longer look it up.
						friendElements.Remove(friendElement.playFabId);
						DestroyImmediate(friendElement.gameObject);
					}
				});
			}
		});
	}
	#endregion

	/// <summary>
	/// The localized template gets the player's name in its first format slot before sharing.
	/// </summary>
	public void ShareURL()
	{
		var txtKey = ScriptLocalization.Get("Sharing/Referal");
		playerData.ShareURL(string.Format(txtKey, playerData.playerName), ShareLocation.referral);
	}

	public void ShareProfile()
	{
		playerData.ShareScreenPicture(ScriptLocalization.Get("Sharing/Profile"), ShareLocation.profile );
	}

	/// <summary>
	/// Plays the configured button sound once through the inherited audio source, and does nothing
	/// if either the source or the sound is missing.
	/// </summary>
	public void PlayButtonSound()
	{
		SoundAsset sound = GameStaticData.GetStaticSound (buttonSound);
		if (audioSource != null && sound != null)
		{
			audioSource.PlayOneShot(sound.clip, sound.volume);
		}
	}
}

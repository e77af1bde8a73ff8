/*
 * Fills a fixed set of friend slots in list order, hides the surplus slots, and passes challenges
 * up to GameMenuManager.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class FriendListManager : PopupMenu {

    public GameMenuManager manager;
    public FriendItemScript[] friendSlots;
    public TextMeshPro noFriendsText;

    public void DisplayFriends (List<PhotonPlayer> playerList) {
        // Unity's overloaded equality reports a destroyed component as null, so a call that
        // arrives after destruction returns here before touching any slots.
        if (this == null) {
            return;
        }
		for (int i = 0; i < friendSlots.Length; i++) {
            if(playerList != null && i < playerList.Count) {
                friendSlots[i].UpdateFriendInfo(playerList[i]);
                friendSlots[i].gameObject.SetActive(true);
            } else {
                friendSlots[i].gameObject.SetActive(false);
            }
            
        }
        // The no-friends text shows only for an empty list; a null list hides it along with every
        // slot.
        noFriendsText.gameObject.SetActive(playerList != null && playerList.Count <= 0);
	}

    public void ChallengeFriend (PhotonPlayer challengedPlayer) {
        manager.ChallengeFriend(challengedPlayer);
    }
}

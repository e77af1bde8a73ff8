/*
 * One slot in the friend list: keeps the PhotonPlayer it shows, adds (me) to the local player's
 * name, and forwards a challenge click to FriendListManager.
 */
using I2.Loc;
using TMPro;
using UnityEngine;

public class FriendItemScript : MonoBehaviour {

    public FriendListManager friendManager;
    public TextMeshPro nameText;
    public ClickButtonNavigationSwitchable challengeButton;
    public TextMeshPro statusText;

    private PhotonPlayer friendData;

	public void UpdateFriendInfo (PhotonPlayer friend) {
        friendData = friend;
        nameText.text = friend.isLocal ? friend.name + " (me)" : friend.name;
	}

    public void ClickChallenge() {
        Debug.Log("Challenged " + friendData.name);
        friendManager.ChallengeFriend(friendData);
    }
}

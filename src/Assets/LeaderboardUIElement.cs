/*
 * One leaderboard row: the name (a localized guest label when it is null or empty), the position,
 * the rank text, and a marker image enabled only for the local player.
 */
using UnityEngine;
using I2.Loc;
using TMPro;
using UnityEngine.UI;

public class LeaderboardUIElement : MonoBehaviour {

	[SerializeField] TextMeshProUGUI userLabel;
	[SerializeField] TextMeshProUGUI positionLabel;
	[SerializeField] TextMeshProUGUI rankLabel;

	[SerializeField] Image playerImage;

	public void Initialize(string userName, int position, string rank, bool isPlayer) {

		if (string.IsNullOrEmpty (userName))
			this.userLabel.text = ScriptLocalization.Get ("MenuLogin/Guest");
		else
			this.userLabel.text = userName;

		rankLabel.text = rank;
		positionLabel.text = position.ToString ();
		playerImage.enabled = isPlayer;
	
	}
}

/*
 * One inbox row: it shows a news item's localized message and, when clicked, hands that same item
 * back to its SettingsPopup.
 */
using UnityEngine;
using TMPro;

public class InboxMessageElement : MonoBehaviour {
	public SettingsPopup manager;
	public TextMeshPro messageText;
	NewsPieceData newsData;

	public void Initialize (NewsPieceData newsData) {
		this.newsData = newsData;
		messageText.text = newsData.GetLocalizedMessage ();
	}

	public void ClickReadMessage() {
		manager.ClickedMessage (newsData);
	}
}

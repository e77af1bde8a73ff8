using UnityEngine;
using TMPro;

public class ManaCounter : MonoBehaviour {
	//assign manually the "Bricks" to stack
	public GameObject[] buildingBlocks;
	public TextMeshPro cardCount;
	public float verticalOffset = 0.3f;

	private Vector2 cardCountStartPos;

	void Awake()
	{
		// The start position is cached once, so repeated calls offset from it and do not pile up.
		cardCountStartPos = cardCount.transform.localPosition;
	}
	public void showCardNumber(int cardNumber) {
		//This just turns on the bricks until there are enough bricks active!
		for (int i = 0; i < buildingBlocks.Length; i++) {
			buildingBlocks[i].SetActive(i < cardNumber);
		}
		cardCount.text = cardNumber.ToString();
		// The label drops lower the fewer cards there are. At 10 or more cards it stays put; at 7
		// cards it drops by 3 × 0.3 = 0.9 by default.
		float stepOffset = Mathf.Max(0, 10 - cardNumber);
		cardCount.transform.localPosition = new Vector2(cardCountStartPos.x, cardCountStartPos.y - stepOffset * verticalOffset);
	}

}

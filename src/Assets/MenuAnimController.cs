/*
 * Shows the menu animation for one army. StartMenuAnim first turns every animation off, then turns
 * on the one matching the army, so at most one is active. The Knight and Watcher objects are
 * optional and null-checked, while the other four must be assigned. An unknown army leaves them
 * all off and logs a warning.
 */
using UnityEngine;

public class MenuAnimController : MonoBehaviour {

	public GameObject elfAnim;
	public GameObject orcAnim;
	public GameObject vampireAnim;
	public GameObject necroAnim;
	public GameObject knightAnim;
	public GameObject watcherAnim;
	
	public void StartMenuAnim(CardArmy menuArmy) {
		StopAnims ();

		switch (menuArmy) {
		case CardArmy.Elves:
			elfAnim.SetActive (true);
			break;
		case CardArmy.Orcs:
			orcAnim.SetActive (true);
			break;
		case CardArmy.Vampires:
			vampireAnim.SetActive (true);
			break;
		case CardArmy.Undead:
			necroAnim.SetActive (true);
			break;
		case CardArmy.Knight:
			if (knightAnim != null)
				knightAnim.SetActive (true);
			break;
		case CardArmy.Watcher:
			if (watcherAnim != null)
				watcherAnim.SetActive (true);
			break;
		default:
			Debug.LogWarning ("Trying to StartMenuAnim for unknown army " + menuArmy);
			break;
		}
	}

	public void StopAnims() {
		elfAnim.SetActive (false);
		orcAnim.SetActive (false);
		vampireAnim.SetActive (false);
		necroAnim.SetActive (false);
		if (knightAnim != null)
			knightAnim.SetActive (false);
		if (watcherAnim != null)
			watcherAnim.SetActive (false);
	}
}

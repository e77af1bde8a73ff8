/*
 * Plays the blackboard intro for a tutorial lesson. Completed lessons' tick marks fade in, then
 * the current one, followed by a sound and a spawned animation. Next come the lesson's own group,
 * set up with the player's initial army, then the gnome and its sound, and finally the play
 * button. With lessonNumber 2 and four ticks, ticks 0 and 1 fade in at once, tick 2 after 0.5 s,
 * tick 3 stays hidden, and the button appears about 1.9 s in.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class TutorialLesson : MonoBehaviour {
	public BattleManager manager;
	public List<SpriteRenderer> tickMarks;
	public List<TutorialLessonItem> lessonGroups;
	public GameObject playButton;
	public GameObject lessonAnim;
	public SpriteRenderer bg;
	public TMPro.TextMeshPro bgLabel;
	public SpriteRenderer gnome;
	public SoundAsset gnomeLesson;
	public SoundAsset blackboardSound;

	public IEnumerator SetupLesson(int lessonNumber) {
		Debug.Log("@@@ SetupLesson " + lessonNumber);

		SupportMethods.SetSpriteAlpha(bg, 0);
		SupportMethods.SetSpriteAlpha(gnome, 0);
		SupportMethods.SetTextAlpha(bgLabel, 0);
		playButton.gameObject.SetActive(false);

		for(int i = 0; i < tickMarks.Count; i++) {
			if(i < lessonNumber) {
				SupportMethods.SetSpriteAlpha(tickMarks[i], 0);
				tickMarks[i].gameObject.SetActive(true);
				tickMarks[i].DOFade(1, 0.4f);
			} else {
				tickMarks[i].gameObject.SetActive(false);
			}
		}

		bg.DOFade(1, 0.4f);
		bgLabel.DOFade(1, 0.4f);

		yield return new WaitForSeconds(0.5f);

		if(lessonNumber < tickMarks.Count) {
			SupportMethods.SetSpriteAlpha(tickMarks[lessonNumber], 0);
			tickMarks[lessonNumber].gameObject.SetActive(true);
			tickMarks[lessonNumber].DOFade(1, 0.4f);
		}

		manager.PlaySoundAsset(blackboardSound);
		yield return new WaitForSeconds(0.3f);

		Instantiate(lessonAnim, new Vector2(0,-0.35f), Quaternion.identity);

		yield return new WaitForSeconds(0.3f);

		// With no lesson group for this number, the sequence stops here, so the gnome and the play
		// button never appear.
		if(lessonNumber >= lessonGroups.Count) {
			Debug.LogError("lessonNumber " + lessonNumber + " < lessonGroups.Count " + lessonGroups.Count);
			yield break;
		}
		TutorialLessonItem newLesson = Instantiate(lessonGroups[lessonNumber]);
		newLesson.SetupLesson(manager.playerData.initialArmy);

		yield return new WaitForSeconds(0.3f);

		gnome.gameObject.SetActive(true);
		gnome.DOFade(1, 0.2f);
		yield return new WaitForSeconds(0.2f);

		manager.PlaySoundAsset(gnomeLesson);
		yield return new WaitForSeconds(0.3f);

		playButton.gameObject.SetActive(true);
	}
}

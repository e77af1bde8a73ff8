/*
 * Chooses which lesson object in a tutorial prefab stays visible. SetupLesson hides every assigned
 * lesson, shows the shared items, then turns on the lesson for the starting army, or defaultLesson
 * when that army's object is unassigned.
 */
using UnityEngine;

public class TutorialLessonItem : MonoBehaviour
{
    // multiple lessons in one tutorial item prefab
    public GameObject defaultLesson;
    public GameObject elfLesson;
    public GameObject orcLesson;
    public GameObject vampireLesson;
    public GameObject knightLesson;
    public GameObject sharedItems;

    /// <summary>
    /// Deactivate all lessons except the one we're using for the tutorial
    /// </summary>
    /// <param name="startingArmy">Selected Starting Army</param>
    public void SetupLesson(CardArmy startingArmy)
    {
        // disable active lessons
        defaultLesson.gameObject.SetActive(false);
        // Army-specific lessons are optional in the prefab, so unassigned ones are skipped here
        // rather than deactivated.
        if (elfLesson != null) { elfLesson.gameObject.SetActive(false); }
        if (orcLesson != null) { orcLesson.gameObject.SetActive(false); }
        if (vampireLesson != null) { vampireLesson.gameObject.SetActive(false); }
        if (knightLesson != null) { knightLesson.gameObject.SetActive(false); }

        if (sharedItems != null) { sharedItems.gameObject.SetActive(true); }

        switch (startingArmy)
        {
            case CardArmy.Orcs:
                if (orcLesson != null) { orcLesson.gameObject.SetActive(true); }
                else { defaultLesson.gameObject.SetActive(true); }
                break;
            case CardArmy.Vampires:
                if (vampireLesson != null) { vampireLesson.gameObject.SetActive(true); }
                else { defaultLesson.gameObject.SetActive(true); }
                break;
            case CardArmy.Knight:
                if (knightLesson != null) { knightLesson.gameObject.SetActive(true); }
                else { defaultLesson.gameObject.SetActive(true); }
                break;
            // Any CardArmy value other than Orcs, Vampires and Knight lands here and gets the elf
            // lesson, with the same fallback to defaultLesson when it is unassigned.
            default:
                if (elfLesson != null) { elfLesson.gameObject.SetActive(true); }
                else { defaultLesson.gameObject.SetActive(true); }
                break;
        }
    }
}

/*
 * The two renderers StageTracker sets for one stage icon: the stage image and its status overlay.
 */
using UnityEngine;

public class StageTrackerSlot : MonoBehaviour
{
	public SpriteRenderer stageSprite, stageStatusSprite;
}

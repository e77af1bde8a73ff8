/*
 * Shows a rank icon and label, and can animate a change of rank. The label text tweens to the new
 * string. The icon fades out, swaps sprite and fades back in, but only when the sprite actually
 * differs.
 */
using DG.Tweening;
using System.Collections;
using TMPro;
using UnityEngine;

public class RankDisplay : MonoBehaviour
{
    public SpriteRenderer rankIcon;
    public TextMeshPro rankText;

    public float transitionStepTime = 0.2f;

    public void SetupRankDisplay(string rankString, Sprite rankSprite)
    {
        Debug.Log("SetupRankDisplay, rankString " + rankString);
        rankIcon.sprite = rankSprite;
        rankText.text = rankString;
    }

    public void SetupRankDisplayWithoutText(Sprite rankSprite)
    {
        rankIcon.sprite = rankSprite;
    }

    public IEnumerator TransitionToRank(string rankString, Sprite rankSprite)
    {
        rankText.DOText(rankString, transitionStepTime);

        // Comparing sprites tells whether the tier changed. A rank change within the same tier
        // animates only the text.
        bool changeTier = (rankIcon.sprite != rankSprite);

        if (changeTier)
        {
            rankIcon.DOFade(0, transitionStepTime);
            // The wait is 10% longer than the fade, so the sprite is swapped only once the icon is
            // fully transparent.
            yield return new WaitForSeconds(transitionStepTime * 1.1f);
            rankIcon.sprite = rankSprite;
            rankIcon.DOFade(1, transitionStepTime);
        }
    }
}

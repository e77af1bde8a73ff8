/*
 * Runs the hero selection carousel, a large centre sprite with two neighbours on each side, filled
 * from a list of owned heroes around heroListIndex. DisplayChooseHeroPopup fades the screen in.
 * ClickNextHero and ClickPreviousHero slide every sprite one place, then snap the sprites back
 * with new images. ClickChosenHero tells the manager which hero was chosen and fades everything
 * out. All of these coroutines share animFlag, which makes clicks do nothing while an animation
 * runs.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;

// Handles the animations for choosing different heroes/representatives in the selection screen
public class ChooseHeroManager : MonoBehaviour
{
    public GameMenuManager manager;

    public SpriteRenderer characterMain;
    public SpriteRenderer characterLeft1;
    public SpriteRenderer characterLeft2;
    public SpriteRenderer characterRight1;
    public SpriteRenderer characterRight2;
    public SpriteRenderer bg;

    public TextMeshPro nameText;
    public TextMeshPro levelText;
    public SpriteRenderer levelFrame;
    public LevelBar levelBar;
    public SpriteRenderer levelBubble;

    public Sprite dummyCharacter;

    public float fadeTime;
    public float timeToMoveOnce = 0.3f;
    public float timeToMoveTwice = 0.2f;

    public Vector2 mainCharStartPos;
    public Vector2 mainCharEndPos;

    public float mainCharStartScale;
    public float mainCharEndScale;

    [Tooltip("Shows a banner in the Choose hero window text saying that you can unlock multiple warlords")]
    public TextMeshPro tipUnlockWarlords;

    private List<OwnedHero> heroCollection;
    /// <summary>
    /// Index of the hero in the centre slot; the neighbours show the heroes at index ±1 and ±2.
    /// </summary>
    private int heroListIndex;

    /// <summary>
    /// True while an animation runs, and the click handlers return early while it is set. The
    /// rotate coroutines wait for FinishedAnim to clear it.
    /// </summary>
    private bool animFlag;

    public IEnumerator DisplayChooseHeroPopup(List<OwnedHero> heroList, RawCardScript currentHero)
    {
        Debug.Log("Opening choose hero window");
        heroCollection = heroList;
        // Heroes are matched by reference to their card script. If currentHero is not in the list,
        // heroListIndex keeps its value from the previous opening, or 0 the first time.
        for (int i = 0; i < heroList.Count; i++)
        {
            if (currentHero == heroList[i].cardScript)
            {
                heroListIndex = i;
            }
        }

        // The unlock tip appears only when the player owns at most one hero.
        tipUnlockWarlords.gameObject.SetActive(heroList.Count <= 1);

        UpdateHeroImages();
        UpdateHeroLevel(heroCollection[heroListIndex]);
        animFlag = true;

        characterMain.transform.localScale = Vector3.one * mainCharStartScale;
        characterMain.transform.position = mainCharStartPos;

        bg.SetSpriteAlpha(0);
        characterLeft1.SetSpriteAlpha(0);
        characterRight1.SetSpriteAlpha(0);
        levelFrame.SetSpriteAlpha(0);
        levelBubble.SetSpriteAlpha(0);
        levelBar.barSprite.SetSpriteAlpha(0);
        

        nameText.DOFade(0, 0);
        levelText.DOFade(0, 0);

        // Waits one frame before activating the sprites, so they first appear with the alpha and
        // transform just set.
        yield return 1;

        characterMain.gameObject.SetActive(true);
        characterLeft1.gameObject.SetActive(true);
        characterLeft2.gameObject.SetActive(true);
        characterRight1.gameObject.SetActive(true);
        characterRight2.gameObject.SetActive(true);

        bg.gameObject.SetActive(true);

        // First stage: the background fades in while the centre hero grows and moves from its
        // start position to its end position. The coroutine waits the full fadeTime before
        // starting the second stage.
        bg.DOFade(1, fadeTime);
        characterMain.transform.DOMove(mainCharEndPos, fadeTime).SetEase(Ease.InOutSine);
        characterMain.transform.DOScale(mainCharEndScale, fadeTime).SetEase(Ease.InOutSine);
        yield return new WaitForSeconds(fadeTime);

        characterLeft1.DOFade(1, fadeTime);
        characterRight1.DOFade(1, fadeTime);
        levelFrame.DOFade(1, fadeTime);
        levelBubble.DOFade(1, fadeTime);
        levelBar.barSprite.DOFade(1, fadeTime);

        nameText.DOFade(1, fadeTime);
        levelText.DOFade(1, fadeTime);
        // animFlag clears one frame after the second stage starts, not when its fades finish, so
        // the arrows can be clicked while the neighbours are still fading in.
        yield return 0;
        animFlag = false;
    }

    /// <summary>
    /// Fills the five sprites around heroListIndex and uses dummyCharacter wherever a neighbour
    /// index is out of range. With 3 heroes and index 1, both inner neighbours show real heroes and
    /// both outer ones show the dummy.
    /// </summary>
    private void UpdateHeroImages()
    {
        characterMain.sprite = heroCollection[heroListIndex].cardScript.fullHeroSprite;

        if (Left1Available())
        {
            characterLeft1.sprite = heroCollection[heroListIndex - 1].cardScript.fullHeroSprite;
        }
        else
        {
            characterLeft1.sprite = dummyCharacter;
        }

        if (Left2Available())
        {
            characterLeft2.sprite = heroCollection[heroListIndex - 2].cardScript.fullHeroSprite;
        }
        else
        {
            characterLeft2.sprite = dummyCharacter;
        }

        if (Right1Available())
        {
            characterRight1.sprite = heroCollection[heroListIndex + 1].cardScript.fullHeroSprite;
        }
        else
        {
            characterRight1.sprite = dummyCharacter;
        }

        if (Right2Available())
        {
            characterRight2.sprite = heroCollection[heroListIndex + 2].cardScript.fullHeroSprite;
        }
        else
        {
            characterRight2.sprite = dummyCharacter;
        }
    }

    /// <summary>
    /// The level and bar progress are worked out from the hero's experience points through
    /// globalVars. The level colour keeps the bar's current alpha, so a fade in progress is not
    /// undone.
    /// </summary>
    private void UpdateHeroLevel(OwnedHero chosenHero)
    {
        nameText.text = chosenHero.cardScript.GetLocalizedCardName();
        int lvl = manager.globalVars.GetHeroLevel(chosenHero.expPoints);
        levelText.text = lvl.ToString();
        levelBar.SetBarPercentage(manager.globalVars.GetProgressInLevel(chosenHero.expPoints));

        Color levelColor = manager.globalVars.GetLevelColor(lvl, levelBar.barSprite.color.a);
        levelBar.barSprite.color = levelColor;
        levelBubble.color = levelColor;
    }


    
    public void ClickChosenHero()
    {
        if (animFlag) { return; }

        StartCoroutine(ChosenHero());

    }

    /// <summary>
    /// ChangeHero is called before the closing animation, and FinishedChangingHero about two
    /// fadeTime spans later. The closing steps reverse the opening ones.
    /// </summary>
    private IEnumerator ChosenHero()
    {
        animFlag = true;

         // heroListIndex stays inside the list, so the modulo leaves it unchanged.
         manager.ChangeHero(heroCollection[heroListIndex % heroCollection.Count]);

        characterLeft1.DOFade(0, fadeTime);
        characterRight1.DOFade(0, fadeTime);
        levelFrame.DOFade(0, fadeTime);
        levelBubble.DOFade(0, fadeTime);
        levelBar.barSprite.DOFade(0, fadeTime);
        nameText.DOFade(0, fadeTime);
        levelText.DOFade(0, fadeTime);

        characterMain.transform.DOMove(mainCharStartPos, fadeTime).SetEase(Ease.InOutSine);
        characterMain.transform.DOScale(mainCharStartScale, fadeTime).SetEase(Ease.InOutSine);
        yield return new WaitForSeconds(fadeTime);

        bg.DOFade(0, fadeTime);
        yield return new WaitForSeconds(fadeTime);
        manager.FinishedChangingHero();

        animFlag = false;
    }

    public void ClickNextHero()
    {
        if (animFlag) { return; }

        // At the last hero there is nothing to bring in from the right, so the click is ignored.
        if (!Right1Available())
        {
            return;
        }

        StartCoroutine(RotateForward(timeToMoveOnce));
    }

    public void ClickPreviousHero()
    {
        if (animFlag) { return; }

        if (!Left1Available())
        {
            return;
        }

        StartCoroutine(RotateBack(timeToMoveOnce));
    }

    private bool Left1Available()
    {
        return heroListIndex > 0;
    }

    private bool Left2Available()
    {
        return heroListIndex > 1;
    }

    private bool Right1Available()
    {
        return heroListIndex < heroCollection.Count - 1;
    }


    private bool Right2Available()
    {
        return heroListIndex < heroCollection.Count - 2;
    }

    /// <summary>
    /// Slides each sprite one place left over timeToMove. The centre sprite moves to left1's spot,
    /// right1 becomes the centre at mainCharEndPos, and right2 fades in from transparent while
    /// moving to right1's spot. Left2 does not move.
    /// </summary>
    private IEnumerator RotateForward(float timeToMove)
    {

        // Transforms are saved before anything moves so they can be restored once the index has
        // changed.
        Vector2 left1originalPos = characterLeft1.transform.position;
        Vector2 left2originalPos = characterLeft2.transform.position;
        Vector2 right1originalPos = characterRight1.transform.position;
        Vector2 right2originalPos = characterRight2.transform.position;

        Vector2 left1originalScale = characterLeft1.transform.localScale;
        Vector2 left2originalScale = characterLeft2.transform.localScale;
        Vector2 right1originalScale = characterRight1.transform.localScale;
        Vector2 right2originalScale = characterRight2.transform.localScale;

        characterRight2.SetSpriteAlpha(0);
        
        animFlag = true;

        characterRight2.DOFade(1, timeToMove);

        characterMain.transform.DOMove(left1originalPos, timeToMove).SetEase(Ease.InOutSine);
        characterLeft1.transform.DOMove(left2originalPos, timeToMove).SetEase(Ease.InOutSine);
        characterRight1.transform.DOMove(mainCharEndPos, timeToMove).SetEase(Ease.InOutSine);
        characterRight2.transform.DOMove(right1originalPos, timeToMove).SetEase(Ease.InOutSine);

        characterMain.transform.DOScale(left1originalScale, timeToMove).SetEase(Ease.InOutSine);
        characterLeft1.transform.DOScale(left2originalScale, timeToMove).SetEase(Ease.InOutSine);
        characterRight1.transform.DOScale(Vector3.one * mainCharEndScale, timeToMove).SetEase(Ease.InOutSine);
        // Only this last tween calls FinishedAnim. All the tweens share one duration, so the wait
        // below ends at about the same time as the motion.
        characterRight2.transform.DOScale(right1originalScale, timeToMove).SetEase(Ease.InOutSine).OnComplete(FinishedAnim);

        // Polls every 0.1 seconds, so the swap can come up to that long after the tweens finish.
        while (animFlag)
        {
            yield return new WaitForSeconds(0.1f);
        }

        // After the index moves, the sprites are reassigned and every transform snaps back to its
        // saved layout. The carousel looks the same, but each slot now shows the next hero along.
        // The centre is reset to mainCharEndPos, since its own position was never saved.
        heroListIndex++;

        UpdateHeroImages();
        UpdateHeroLevel(heroCollection[heroListIndex]);

        characterMain.transform.position = mainCharEndPos;
        characterMain.transform.localScale = Vector3.one * mainCharEndScale;

        characterLeft1.transform.position = left1originalPos;
        characterLeft1.transform.localScale = left1originalScale;

        characterLeft2.transform.position = left2originalPos;
        characterLeft2.transform.localScale = left2originalScale;

        characterRight1.transform.position = right1originalPos;
        characterRight1.transform.localScale = right1originalScale;

        characterRight2.transform.position = right2originalPos;
        characterRight2.transform.localScale = right2originalScale;
    }

    /// <summary>
    /// Mirrors RotateForward. Sprites slide one place right, left2 fades in and moves to left1's
    /// spot, and right2 stays in place while heroListIndex drops by one.
    /// </summary>
    private IEnumerator RotateBack(float timeToMove)
    {
        
        Vector2 left1originalPos = characterLeft1.transform.position;
        Vector2 left2originalPos = characterLeft2.transform.position;
        Vector2 right1originalPos = characterRight1.transform.position;
        Vector2 right2originalPos = characterRight2.transform.position;

        Vector2 left1originalScale = characterLeft1.transform.localScale;
        Vector2 left2originalScale = characterLeft2.transform.localScale;
        Vector2 right1originalScale = characterRight1.transform.localScale;
        Vector2 right2originalScale = characterRight2.transform.localScale;

        characterLeft2.SetSpriteAlpha(0);
        
        animFlag = true;

        characterLeft2.DOFade(1, timeToMove);

        characterMain.transform.DOMove(right1originalPos, timeToMove).SetEase(Ease.InOutSine);
        characterLeft1.transform.DOMove(mainCharEndPos, timeToMove).SetEase(Ease.InOutSine);
        characterLeft2.transform.DOMove(left1originalPos, timeToMove).SetEase(Ease.InOutSine);
        characterRight1.transform.DOMove(right2originalPos, timeToMove).SetEase(Ease.InOutSine);

        characterMain.transform.DOScale(right1originalScale, timeToMove).SetEase(Ease.InOutSine);
        characterLeft1.transform.DOScale(Vector3.one * mainCharEndScale, timeToMove).SetEase(Ease.InOutSine);
        characterLeft2.transform.DOScale(left1originalScale, timeToMove).SetEase(Ease.InOutSine);
        // As in RotateForward, FinishedAnim is attached to a single tween and ends the wait loop.
        characterRight1.transform.DOScale(right2originalScale, timeToMove).SetEase(Ease.InOutSine).OnComplete(FinishedAnim);

        while (animFlag)
        {
            yield return new WaitForSeconds(0.1f);
        }

        heroListIndex--;

        UpdateHeroImages();
        UpdateHeroLevel(heroCollection[heroListIndex]);

        characterMain.transform.position = mainCharEndPos;
        characterMain.transform.localScale = Vector3.one * mainCharEndScale;

        characterLeft1.transform.position = left1originalPos;
        characterLeft1.transform.localScale = left1originalScale;

        characterLeft2.transform.position = left2originalPos;
        characterLeft2.transform.localScale = left2originalScale;

        characterRight1.transform.position = right1originalPos;
        characterRight1.transform.localScale = right1originalScale;

        characterRight2.transform.position = right2originalPos;
        characterRight2.transform.localScale = right2originalScale;
    }

    /// <summary>
    /// Called through a DOTween OnComplete callback when a rotation ends.
    /// </summary>
    private void FinishedAnim()
    {
        animFlag = false;
    }

}

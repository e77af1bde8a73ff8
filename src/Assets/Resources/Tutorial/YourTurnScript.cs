/*
 * Plays the turn-start sign animation. DisplaySign fades the sign and arrow in while rotating them
 * from 240° to 0°, makes the sign sway through its five pose sprites, then rotates it out to 120°
 * while fading and deactivates the object. Swing advances currentSignStatus through NextState and
 * applies the sprite with UpdateImage. The three methods share movingBack, which records the
 * direction of the swing.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class YourTurnScript : MonoBehaviour
{
    public BattleManager manager;

    public SpriteRenderer arrowImage, signImage;
    public Sprite fullbackSign, backSign, centralSign, frontSign, fullfrontSign;

    public float timeToMoveStep;
    public float signSwaytime;

    public enum SignStatus
    {
        fullback, back, central, front, fullfront
    }
    private SignStatus currentSignStatus;

    /// <summary>
    /// True while the swing heads toward fullback; NextState reads it at central and at the outer
    /// poses and flips it at the ends.
    /// </summary>
    private bool movingBack;

    public IEnumerator DisplaySign()
    {
        signImage.sprite = fullbackSign;
        currentSignStatus = SignStatus.fullback;
        movingBack = false;
        transform.eulerAngles = new Vector3(0, 0, 240);
        SupportMethods.SetSpriteAlpha(arrowImage, 0);
        SupportMethods.SetSpriteAlpha(signImage, 0);
        gameObject.SetActive(true);
        arrowImage.DOFade(1, timeToMoveStep * 2).SetEase(Ease.OutCubic);
        signImage.DOFade(1, timeToMoveStep * 2).SetEase(Ease.OutCubic);
        transform.DORotate(Vector3.zero, timeToMoveStep*3).SetEase(Ease.OutBack);
        manager.PlaySound(BattleSounds.StartTurn);
        yield return new WaitForSeconds(timeToMoveStep);
        // The first call runs ten steps from fullback: back, central, front, fullfront, front,
        // central, back, fullback, back, central, with the third arrival at central ending it. The
        // second call then runs front, central, back, central, reaching central twice without full
        // swings.
        yield return StartCoroutine(Swing(SignStatus.central, true, 3, signSwaytime));
        yield return StartCoroutine(Swing(SignStatus.central, false, 2, signSwaytime * 2));
        yield return new WaitForSeconds(timeToMoveStep * 1.5f);
        manager.PlaySound(BattleSounds.YourTurnMoving);
        transform.DORotate(new Vector3(0, 0, 120), timeToMoveStep * 1.5f).SetEase(Ease.InCubic);
        arrowImage.DOFade(0, timeToMoveStep * 1.5f).SetEase(Ease.InQuint);
        signImage.DOFade(0, timeToMoveStep * 1.5f).SetEase(Ease.InQuint);
        // Setting this makes the next step from central go back, so the final Swing runs back and
        // then fullback.
        movingBack = true;
        yield return StartCoroutine(Swing(SignStatus.fullback, true, 1, signSwaytime * 1.5f));
        yield return new WaitForSeconds(timeToMoveStep);
        gameObject.SetActive(false);
    }

    private IEnumerator Swing(SignStatus finalSignStatus, bool fullSwing, int numPasses, float stepTime)
    {
        // Because | binds tighter than &&, this rejects a partial swing aimed at an outer pose.
        // Without full swings NextState never reaches those poses, so the loop below would never
        // end.
        if (!fullSwing && finalSignStatus == SignStatus.fullback | finalSignStatus == SignStatus.fullfront)
        {
            Debug.LogError("Wrong finalSignStatus attempt " + finalSignStatus);
            yield break;
        }
        int passesDone = 0;        
        // A pass is counted each time the state lands on the final pose; the loop stops only when
        // it is there and the pass count has been reached.
        while (finalSignStatus != currentSignStatus || passesDone < numPasses)
        {
            // The outer poses hold for an extra half step before the sign leaves them.
            if(currentSignStatus == SignStatus.fullback | currentSignStatus == SignStatus.fullfront)
            {
                yield return new WaitForSeconds(stepTime / 2);
            }
            NextState(fullSwing);                        
            if (currentSignStatus == finalSignStatus) {
                passesDone++;
            }
            // The last arrival holds for a full stepTime; every other step waits half.
            if (passesDone == numPasses)
            {
                yield return new WaitForSeconds(stepTime);
            } else {
                yield return new WaitForSeconds(stepTime / 2);
            }
            // The sprite is swapped after the wait, so the image trails the state change by one
            // pause.
            UpdateImage();

        }
    }

    private void UpdateImage()
    {
        switch (currentSignStatus)
        {
            case SignStatus.fullback:
                signImage.sprite = fullbackSign;
                break;
            case SignStatus.back:
                signImage.sprite = backSign;
                break;
            case SignStatus.central:
                signImage.sprite = centralSign;
                break;
            case SignStatus.front:
                signImage.sprite = frontSign;
                break;
            case SignStatus.fullfront:
                signImage.sprite = fullfrontSign;
                break;
        }
    }

    /// <summary>
    /// With a partial swing, back and front snap straight to central and flip movingBack; only full
    /// swings reach fullback or fullfront.
    /// </summary>
    private void NextState(bool fullSwing)
    {
        switch (currentSignStatus)
        {
            case SignStatus.fullback:
                currentSignStatus = SignStatus.back;
                movingBack = false;
                break;
            case SignStatus.back:
                if (fullSwing)
                {
                    currentSignStatus = movingBack ? SignStatus.fullback : SignStatus.central;
                } else
                {
                    currentSignStatus = SignStatus.central;
                    movingBack = false;
                }
                break;
            case SignStatus.central:
                currentSignStatus = movingBack ? SignStatus.back : SignStatus.front;
                break;
            case SignStatus.front:
                if (fullSwing) {
                    currentSignStatus = movingBack ? SignStatus.central : SignStatus.fullfront;
                } else {
                    currentSignStatus = SignStatus.central;
                    movingBack = true;
                }
                break;
            case SignStatus.fullfront:
                currentSignStatus = SignStatus.front;
                movingBack = true;
                break;
        }
    }    
}

/*
 * Animates a tutorial hand pointer that demonstrates a click, a click-and-hold or a drag on a
 * world position. StartPointer increments animCount and starts a looping coroutine for the chosen
 * action. Each coroutine keeps its own copy of animCount and exits at its next check once StopAnim
 * has cleared activeAnim or a newer StartPointer call has changed the counter, so only the latest
 * loop keeps running. The loops share ShowStartingPointer and ShowClickedPointer, which place the
 * pointer offset from the target through GetAdjustedPos, mirror it for left orientation and pulse
 * bgLight's alpha.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class TutorialPointer : MonoBehaviour
{
    public GameObject pointer;
    public SpriteRenderer bgLight;
    public GameObject clickAnim;    

    public float waitBeforeClick = 0.8f;
    public float waitAfterClick = 0.8f;

    /// <summary>
    /// Generation counter: a coroutine compares its starting value against this one, so bumping it
    /// ends older loops without tracking their handles.
    /// </summary>
    private int animCount = 0;
    private bool activeAnim = false;

    /// <summary>
    /// Offset from the target to the pointer's position, with x negated for left orientation. For a
    /// target of (2, 3) with the defaults, right gives (3, 2.1) and left gives (1, 2.1).
    /// </summary>
    public float xOffset = 1f;
    public float yOffset = -0.9f;

    /// <summary>
    /// Uniform scale applied during the "pressed" frame; its sign is kept so a mirrored pointer
    /// stays mirrored.
    /// </summary>
    public float clickScaleFactor = 0.7f;

    public float moveDuration = 1.5f;
    /// <summary>
    /// Only the drag loop assigns this; StopAnim kills it so the pointer stops sliding once the
    /// animation ends.
    /// </summary>
    private Tweener moveTween;

    private void OnDisable()
    {
        StopAnim();
    }

    public void StartPointer(TutorialPointerActions pointerAction, Vector2 startPos, Vector2 endPos, 
        PointerRelativePos pointerOrientation = PointerRelativePos.right)
    {
        // The object must be active before StartCoroutine, because Unity cannot start coroutines
        // on an inactive GameObject.
        gameObject.SetActive(true);
        activeAnim = true;        
        // Any loop already running now sees a mismatched count and quits after its current wait.
        animCount++;
        // endPos is read only by the drag action; the other two ignore it.
        switch (pointerAction)
        {
            case TutorialPointerActions.clickInPosition:
                StartCoroutine(ClickInPosition(startPos, pointerOrientation));
                break;
            case TutorialPointerActions.clickAndHold:
                StartCoroutine(ClickAndHold(startPos, pointerOrientation));
                break;
            case TutorialPointerActions.clickAndDrag:
                StartCoroutine(ClickAndDrag(startPos, endPos, pointerOrientation));
                break;
        }
    }

    public void StopAnim()
    {
        activeAnim = false;
        if (moveTween != null) { moveTween.Kill(); }        
        // Only the pointer child is hidden; click effects that were already spawned are left
        // alone.
        pointer.gameObject.SetActive(false);       
    }

    private IEnumerator ClickInPosition(Vector2 clickPos, PointerRelativePos pointerOrientation = PointerRelativePos.right)
    {
        int startingAnimCount = animCount;
        while(activeAnim && startingAnimCount == animCount)
        {
            ShowStartingPointer(clickPos, pointerOrientation);
            yield return new WaitForSeconds(waitBeforeClick);
            // Rechecked after each wait because StopAnim or a restart can happen during the pause;
            // without it a stopped pointer would still play its click.
            if (!activeAnim || startingAnimCount != animCount) { 
                yield break; 
            }
            ShowClickedPointer(clickPos, pointerOrientation);
            yield return new WaitForSeconds(waitAfterClick);
        }
    }

    private IEnumerator ClickAndHold(Vector2 clickPos, PointerRelativePos pointerOrientation = PointerRelativePos.right)
    {
        int startingAnimCount = animCount;
        while (activeAnim && startingAnimCount == animCount)
        {
            ShowStartingPointer(clickPos, pointerOrientation);
            yield return new WaitForSeconds(waitBeforeClick);
            if (!activeAnim || startingAnimCount != animCount){ 
                yield break; 
            }
            ShowClickedPointer(clickPos, pointerOrientation);
            yield return new WaitForSeconds(waitAfterClick);
            if (!activeAnim || startingAnimCount != animCount){ 
                yield break; 
            }
            // Two extra click effects spaced by waitAfterClick suggest a held press. With the
            // defaults one cycle takes 0.8 + 3 × 0.8 = 3.2 s.
            Instantiate(clickAnim, clickPos, Quaternion.identity);
            yield return new WaitForSeconds(waitAfterClick);
            if (!activeAnim || startingAnimCount != animCount){ 
                yield break; 
            }
            Instantiate(clickAnim, clickPos, Quaternion.identity);
            yield return new WaitForSeconds(waitAfterClick);
        }
    }

    private IEnumerator ClickAndDrag(Vector2 clickPos, Vector2 endPos, PointerRelativePos pointerOrientation = PointerRelativePos.right)
    {
        int startingAnimCount = animCount;
        while (activeAnim && startingAnimCount == animCount)
        {
            // Ends the previous cycle's move so ShowStartingPointer can snap the pointer back to
            // the start position.
            moveTween.Kill();
            ShowStartingPointer(clickPos, pointerOrientation);
            yield return new WaitForSeconds(waitBeforeClick);
            if (!activeAnim || startingAnimCount != animCount){
                Debug.Log("Finished anim");
                yield break; 
            }
            ShowClickedPointer(clickPos, pointerOrientation);
            // Only half the usual after-click pause before the drag begins. With the defaults a
            // cycle is 0.8 + 0.4 + 1.6 = 2.8 s.
            yield return new WaitForSeconds(waitAfterClick/2f);
            if (!activeAnim || startingAnimCount != animCount){
                Debug.Log("Finished anim");
                yield break; 
            }
            moveTween = pointer.transform.DOMove(GetAdjustedPos(endPos, pointerOrientation), moveDuration).SetEase(Ease.Linear);
            // The extra 0.1 s lets the linear move finish before the next cycle resets the
            // pointer.
            yield return new WaitForSeconds(moveDuration + 0.1f);
        }
    }

    private void ShowStartingPointer(Vector2 clickPos, PointerRelativePos pointerOrientation = PointerRelativePos.right)
    {
        // Left orientation mirrors the pointer through a negative x scale and a -180° y rotation;
        // both orientations keep the 40° z tilt.
        pointer.transform.localScale = (pointerOrientation == PointerRelativePos.right) ? Vector3.one : new Vector3(-1,1,1);
        Vector3 rotAngle = (pointerOrientation == PointerRelativePos.right) ? new Vector3(0, 0, 40) : new Vector3(0, -180, 40);
        pointer.transform.rotation = Quaternion.Euler(rotAngle);
        pointer.transform.position = GetAdjustedPos(clickPos, pointerOrientation);
        // bgLight sits at half alpha while idle and goes to full alpha on the click frame.
        SupportMethods.SetSpriteAlpha(bgLight, 0.5f);
        pointer.gameObject.SetActive(true);
    }

    private void ShowClickedPointer(Vector2 clickPos, PointerRelativePos pointerOrientation = PointerRelativePos.right)
    {
        pointer.transform.position = GetAdjustedPos(clickPos, pointerOrientation);
        pointer.transform.localScale = (pointerOrientation == PointerRelativePos.right) ? Vector3.one * clickScaleFactor
            : new Vector3(-1, 1, 1) * clickScaleFactor;
        SupportMethods.SetSpriteAlpha(bgLight, 1f);
        // The click effect spawns at the raw target, not at the offset pointer position.
        Instantiate(clickAnim, new Vector2(clickPos.x, clickPos.y), Quaternion.identity);
    }

    private Vector2 GetAdjustedPos(Vector2 pos, PointerRelativePos pointerOrientation = PointerRelativePos.right)
    {
        float positiveOrNegativeXOffset = (pointerOrientation == PointerRelativePos.right) ? xOffset : -xOffset;
        Vector2 posToReturn = new Vector2(pos.x + positiveOrNegativeXOffset, pos.y + yOffset);
        return posToReturn;
    }
}

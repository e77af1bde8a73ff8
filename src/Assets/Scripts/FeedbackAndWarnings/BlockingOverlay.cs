/*
 * Shows a spinning busy icon, with an optional screen-blocking collider and shade, while work is
 * pending. StartSpinning starts an endless rotation and can start AutoStopSpinner, which runs the
 * caller's timeout action and then StopSpinning once the icon has stayed visible for
 * autoStopSeconds. An instance marked dontDestroy becomes the shared singletonOverlay and survives
 * scene loads.
 */
using UnityEngine;
using System;
using System.Collections;
using DG.Tweening;

public class BlockingOverlay : MonoBehaviour
{
    public static BlockingOverlay singletonOverlay;
    public bool dontDestroy;

    public GameObject spinningIcon, blockingCollider, shade;

    public float spinDuration = 1f;
    public bool isSpinning;

    Tween spinningTween;
    Action timeoutCallback;
    int autoStopSeconds = 35;

    void Awake()
    {
        // The first dontDestroy instance is kept across scenes; any later one is destroyed at once
        // and returns before hiding its own icon.
        if (dontDestroy)
        {
            if (singletonOverlay != null)
            {
                if (singletonOverlay != this)
                {
                    DestroyImmediate(gameObject);
                    return;
                }
            }
            else
            {
                singletonOverlay = this;
            }

            DontDestroyOnLoad(gameObject);
        }

        // initially hide the spinning icon
        spinningIcon.SetActive(false);
        shade.SetActive(false);
    }

    void Start ()
    {
        // With an aspect factor of 1 the spinner drops 1.5 units and grows to 1.15 times its size.
        float newSpinnerPos = spinningIcon.transform.position.y - 1.5f * GameStaticData.aspectAdjustNorm;
        spinningIcon.transform.position = new Vector2(spinningIcon.transform.position.x, newSpinnerPos);

        spinningIcon.transform.localScale = spinningIcon.transform.localScale * (1f + 0.15f * GameStaticData.aspectAdjustNorm);
    }

    public void StartSpinning (bool blockScreen = true, bool showShade = false, bool autoStopTimer = false, Action onTimeout = null, bool instant = false)
    {
        timeoutCallback = onTimeout;
        spinningIcon.transform.rotation = Quaternion.identity; // fix for bug of aligning incorrect axis at destroy
        spinningIcon.SetActive(true);
        // Each loop adds one full clockwise turn over spinDuration seconds, and Incremental
        // looping keeps it turning without snapping back.
        spinningTween = spinningIcon.transform.DORotate(new Vector3(0f, 0f, -360f), spinDuration, RotateMode.LocalAxisAdd).SetLoops(-1, LoopType.Incremental);
        blockingCollider.SetActive(blockScreen);
        shade.SetActive(showShade);
        isSpinning = true;
        if (autoStopTimer)
        {
            StartCoroutine("AutoStopSpinner");
        }
    }

    public void StopSpinning ()
    {
        // The icon is hidden only once a tween exists, that is after StartSpinning has run at
        // least once; DOKill removes every tween on its transform.
        if (spinningTween != null && spinningIcon != null)
        {
            spinningIcon.transform.DOKill();
            spinningIcon.SetActive(false);
        }
        if (blockingCollider != null)
        {
            blockingCollider.SetActive(false);
        }
        if (shade != null)
        {
            shade.SetActive(false);
        }

        isSpinning = false;

        // Unity treats a destroyed component as equal to null, so no coroutine is stopped on an
        // overlay that is gone; the name must match the one passed to StartCoroutine.
        if (this != null)
        {
            StopCoroutine("AutoStopSpinner");
        }
    }

    IEnumerator AutoStopSpinner ()
    {
        int i;
        // Checks once a second; if the icon has already been hidden, the spinner was stopped and
        // the timeout never fires.
        for (i = 0; i < autoStopSeconds; i++)
        {
            yield return new WaitForSeconds(1f);
            if (!spinningIcon.activeSelf)
            {
                yield break;
            }
        }

        Debug.Log("AutoStopSpinner by timeout");
        if (timeoutCallback != null)
        {
            // The callback is cleared before it is called, so it runs at most once.
            var cb = timeoutCallback;
            timeoutCallback = null;
            cb();
        }

        StopSpinning();
    }

    void OnMouseDown()
    {
        Debug.Log("Pressed on BlockingOverlay");
    }
}

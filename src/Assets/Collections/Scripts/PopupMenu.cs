/*
 * Animates a popup in and out with DOTween. OpenPopup places it at a start point at 1% scale,
 * fades in the optional Shade, plays a sound and tweens position and scale to openPos and
 * openScale; ClosePopup tweens back and then deactivates the object. Both coroutines first kill
 * any running tweens and share animFlag, which only the scale tween's OnComplete clears, through
 * FinishedAnim. lastOrderWasOpen lets a close that a later open overtakes skip its final
 * deactivation. OpenPopupWithoutAnim jumps straight to the open state, and subclasses can hook
 * OnOpened, which OpenPopup calls as its last step.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class PopupMenu : MonoBehaviour
{
    public Transform startPos;
    public Vector3 openScale = Vector3.one;
    public Shade shade;
    public Vector3 openPos;
    public PopupSound popupSound;
    public AudioSource audioSource;

    private Vector3 closedScale = Vector3.one * 0.01f;

    public TMPro.TextMeshPro[] textObjects;
    public TMPro.TextMeshProUGUI[] textUguiObjects;
    private bool animFlag;

    private bool lastOrderWasOpen;
    private bool _isOpen;

    private Tweener moveAnim;
    private Tweener scaleAnim;

    private Vector3 startPosition;

    /// <summary>
    /// Both conditions are required, so a popup deactivated elsewhere reads as closed even if
    /// _isOpen is still true.
    /// </summary>
    public bool isOpen
    {
        get
        {
			return this.gameObject.activeSelf && _isOpen;
        }
    }

	public IEnumerator OpenPopup(float timeToOpen = 0.3f, bool specialPrizeSound = false)
    {
        this.gameObject.SetActive(true);
        this.lastOrderWasOpen = true;

        if (this.moveAnim != null)
            this.moveAnim.Kill();
        if (this.scaleAnim != null)
            this.scaleAnim.Kill();

        this.transform.localScale = this.closedScale;

        if (startPos != null)
        {
            // startPos is a world-space anchor, so it is converted into the parent's local space
            // because the tweens move localPosition.
            this.startPosition = this.transform.parent != null ? this.transform.parent.InverseTransformPoint(this.startPos.position) : this.startPos.position;
        }
        else
        {
            this.startPosition = this.transform.localPosition;
        }
        this.transform.localPosition = this.startPosition;

        if (this.shade != null)
        {
            this.shade.gameObject.SetActive(true);
            this.shade.SwitchShade(false, false);
            this.shade.SwitchShade(true, true, timeToOpen);
        }

        if (this.audioSource != null && timeToOpen > 0f)
        {
            yield return null;

            // The prize flag overrides popupSound. An unmapped popupSound gives ButtonSounds.none,
            // and a null clip plays nothing.
            ButtonSounds popupSound = specialPrizeSound ? ButtonSounds.popupPrize : GetPopupSound();
            Debug.Log("Playing popupSound, specialPrizeSound? " + specialPrizeSound);

            SoundAsset clip = GameStaticData.GetStaticSound(popupSound);
            if(clip != null)
            {
                audioSource.PlayOneShot(clip.clip, clip.volume);
            }
        }
        
        this.moveAnim = this.transform.DOLocalMove(openPos, timeToOpen).SetEase(Ease.OutCubic);
        this.scaleAnim = this.transform.DOScale(openScale, timeToOpen).SetEase(Ease.OutCubic).OnComplete(FinishedAnim);

        // Only ClosePopup sets animFlag, so this loop waits only after an unfinished close was
        // killed above, and it ends when the new scale tween completes. Otherwise the loop is
        // skipped and the popup counts as open while it is still tweening.
        while (animFlag)
        {
            yield return new WaitForSeconds(0.1f);
        }


        this._isOpen = true;

        //reset all text
        if (textObjects != null)
        {
            // Each active text object is deactivated and reactivated so that its disable and
            // enable callbacks run again; inactive ones stay off.
            for (int i = 0; i < textObjects.Length; i++)
            {
                if (textObjects[i].gameObject.activeSelf)
                {
                    this.textObjects[i].gameObject.SetActive(false);
                    this.textObjects[i].gameObject.SetActive(true);
                }
            }
        }

        if (textUguiObjects != null)
        {
            for (int i = 0; i < textUguiObjects.Length; i++)
            {
                if (textUguiObjects[i].gameObject.activeSelf)
                {
                    this.textUguiObjects[i].gameObject.SetActive(false);
                    this.textUguiObjects[i].gameObject.SetActive(true);
                }
            }
        }

        OnOpened();
    }

    protected virtual void OnDisable()
    {
        //We noticed the "Match is ready" shade will block all buttons unless we close it here.
        if (this.shade != null)
        {
            this.shade.SwitchShade(false, false);
        }
    }

    /// <summary>
    /// startPosition is left as it is, so a later ClosePopup returns to the point stored by the
    /// last OpenPopup, or to the zero vector if none has run.
    /// </summary>
    public void OpenPopupWithoutAnim()
    {
        this.gameObject.SetActive(true);
        this._isOpen = true;
        this.transform.localScale = openScale;
        this.transform.localPosition = openPos;
        if (this.shade != null)
        {
            this.shade.gameObject.SetActive(true);
            this.shade.SwitchShade(true, false);
        }
    }
    
	public IEnumerator ClosePopup(float timeToClose = 0.3f)
    {
        this.lastOrderWasOpen = false;
        this._isOpen = false;
        if (this.moveAnim != null)
            this.moveAnim.Kill();
        if (this.scaleAnim != null)
            this.scaleAnim.Kill();
        animFlag = true;
        if (this.shade != null)
        {
            this.shade.SwitchShade(false, true, timeToClose);
        }

        this.moveAnim = this.transform.DOLocalMove(startPosition, timeToClose).SetEase(Ease.OutCubic);
        this.scaleAnim = this.transform.DOScale(closedScale, timeToClose).SetEase(Ease.OutCubic).OnComplete(FinishedAnim);
        while (animFlag)
            yield return null;

        // If OpenPopup ran during the wait, the popup stays active; otherwise it is hidden and its
        // scale is reset to openScale.
        if (!lastOrderWasOpen)
        {
            this.gameObject.SetActive(false);
            this.transform.localScale = openScale;
        }
    }

   private ButtonSounds GetPopupSound()
    {
        switch (popupSound)
        {
            case PopupSound.normal:
                return ButtonSounds.popupNormal;
            case PopupSound.prize:
                return ButtonSounds.popupPrize;
            case PopupSound.subtle:
                return ButtonSounds.popupSubtle;
			default:
				return ButtonSounds.none;
		}
    }
    
    private void FinishedAnim()
    {
        this.animFlag = false;
    }

    protected virtual void OnOpened()
    {
    }
}

/*
 * Popup that swaps a closed coffer image for an open one a second after it opens, then starts the
 * opening animation a tenth of a second later. Setup puts the three visuals back into the closed
 * state, so a reopened popup does not keep showing the open coffer.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TimedOfferPopup : PopupMenu
{
    [SerializeField] private Image closedCoffer = default;
    [SerializeField] private Image openCoffer = default;
    [SerializeField] private GameObject openCofferAnim = default;
    [SerializeField] private TMP_Text timeLeft = default;

    public void Setup()
    {
        closedCoffer.gameObject.SetActive(true);
        openCoffer.gameObject.SetActive(false);
        openCofferAnim.gameObject.SetActive(false);
    }

    protected override void OnOpened()
    {
        StartCoroutine(OpenCofferAnim());
    }

    private IEnumerator OpenCofferAnim()
    {
        yield return new WaitForSeconds(1);
        // The popup may have been closed or disabled during the one-second wait; in that case the
        // swap is skipped.
        if (gameObject != null && isActiveAndEnabled)
        {
            closedCoffer.gameObject.SetActive(false);
            openCoffer.gameObject.SetActive(true);
            yield return new WaitForSeconds(0.1f);
            openCofferAnim.gameObject.SetActive(true);
        }
    }
}

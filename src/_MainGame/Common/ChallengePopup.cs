/*
 * Shows an incoming or outgoing friend challenge with a countdown of secCountdown seconds (20 by
 * default). If the countdown is not stopped before it runs out, the manager cancels or rejects the
 * challenge. SetupMenu starts the coroutine by name so that StopCountdown can stop it by that same
 * name.
 */
using UnityEngine;
using TMPro;
using System.Collections;

public class ChallengePopup : PopupMenu
{
    public GameMenuManager manager;

    public TextMeshProUGUI messageText;
    public TextMeshProUGUI countdownText;

    public GameObject acceptButton;
    public GameObject rejectButton;
    public GameObject cancelButton;

    public AudioSource pingAudioSource;

    public int secCountdown = 20;

    public void SetupMenu(bool isChallenger, string challengerName)
    {
        // The sender sees a fixed localized line and only the cancel button. The receiver sees the
        // challenger's name followed by localized text, with accept and reject buttons.
        messageText.text = isChallenger ? I2.Loc.ScriptLocalization.Get("MainMenu/Friends/SendChallenge") : challengerName + " " + I2.Loc.ScriptLocalization.Get("MainMenu/Friends/ReceiveChallenge");

        acceptButton.gameObject.SetActive(!isChallenger);
        rejectButton.gameObject.SetActive(!isChallenger);
        cancelButton.gameObject.SetActive(isChallenger);

        countdownText.text = string.Empty;

        StartCoroutine("ChallengeCountdown", isChallenger);
    }

    public void StopCountdown()
    {
        Debug.Log("StopCountdown");

        StopCoroutine("ChallengeCountdown");
    }

    public void PlayChallengeSound()
    {
        if (GameStaticData.soundFxOn)
        {
            pingAudioSource.Play();
        }
        
    }
    private IEnumerator ChallengeCountdown(bool isChallenger)
    {
        Debug.Log("Start ChallengeCountdown");

        int secLeft = secCountdown;

        // With secCountdown at 20, the clock reads 0 : 20 down to 0 : 01, each shown for one
        // second, and a value of 9 shows as 0 : 09. The timeout action runs about 20 seconds after
        // setup.
        while (secLeft > 0)
        {

            // Write timeLeft to clock with extra zero for single number digits
            countdownText.text = secLeft >= 10 ? "0 : " + secLeft : "0 : 0" + secLeft;
            yield return new WaitForSeconds(1.0f);
            Debug.Log("Count down secLeft " + secLeft);
            secLeft -= 1;
        }

        //  When no reply after timer is complete, clean up challenge data
        // If user was challenger, treat it as cancel. Otherwise treat it as reject challenge
        if (isChallenger)
        {
            manager.ClickCancelChallenge();
        }
        else
        {
            manager.ClickRejectChallenge();
        }

    }
}

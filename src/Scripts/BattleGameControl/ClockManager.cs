/*
 * Runs the player's turn clock in stages. NextClockStep moves through the periods at fractions of
 * clockTimeLimit, then at clockCountdownSec before the end. From there the Countdown coroutine
 * counts down each second and ends the turn. Update advances stages only while the clock is
 * running, not paused and on the player's turn. Pausing shifts the schedule forward by the paused
 * time.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using I2.Loc;
using TMPro;

public class ClockManager : MonoBehaviour {
    public BattleManager manager;
    public SpriteRenderer clockButton;
    public GameObject clockPushed;
    public TextMeshPro clockText;
    public SpriteRenderer clockLight;

    public Sprite clockNonBlink;
    public Sprite clockBlink;

    float startTime;
    /// <summary>
    /// The game time at which NextClockStep next runs. StartTimer doesn't set it, so the first step
    /// runs as soon as Time.time passes whatever value it holds.
    /// </summary>
    float nextStep;
    bool clockRunningFlag;
    bool clockPausedFlag;
    float pauseStartTime;
    private enum PeriodCode { oClock, quarterPast, halfPast, quarterTo, inactive }
    PeriodCode currentPeriod;

    int vibration = 10;
    float punchScale = 0.2f;
    float punchDuration = 0.3f;
    float elasticity = 1;
    Vector3 initialScale;

    void Awake() {
        clockText.gameObject.SetActive(false);
        initialScale = transform.localScale;
    }

    public void StartTimer() {
        startTime = Time.time;
        clockRunningFlag = true;
        currentPeriod = PeriodCode.oClock;
        clockButton.sprite = clockNonBlink;
        clockLight.color = Color.yellow;
        clockText.gameObject.SetActive(false);
        clockPausedFlag = false;
    }

    /// <summary>
    /// Each stage sets the time to leave the next one. With a limit of 60, fractions of 0.25, 0.5
    /// and 0.75, and a countdown of 10 seconds, the stages end at 15, 30, 45 and 50 seconds. At
    /// that last point the clock stops stepping and the countdown begins.
    /// </summary>
    void NextClockStep() {
        switch (currentPeriod) {
            case PeriodCode.oClock:
                currentPeriod = PeriodCode.quarterPast;
                nextStep = startTime + manager.scenarioVariables.clockTimeLimit * manager.scenarioVariables.clockPeriod1Percentage;
                break;
            case PeriodCode.quarterPast:
                currentPeriod = PeriodCode.halfPast;
                nextStep = startTime + manager.scenarioVariables.clockTimeLimit * manager.scenarioVariables.clockPeriod2Percentage;
                break;
            case PeriodCode.halfPast:
                currentPeriod = PeriodCode.quarterTo;
                nextStep = startTime + manager.scenarioVariables.clockTimeLimit * manager.scenarioVariables.clockPeriod3Percentage;
                break;
            case PeriodCode.quarterTo:
                currentPeriod = PeriodCode.inactive;
                nextStep = startTime + manager.scenarioVariables.clockTimeLimit - manager.scenarioVariables.clockCountdownSec;
                break;
            case PeriodCode.inactive:
                clockRunningFlag = false;
                StartCoroutine("Countdown");
                break;
        }
    }

    /// <summary>
    /// Each tick waits twice for half a second and holds after each half while paused, so a tick
    /// lasts about a second plus any pause. After the last tick the turn ends as if the player had
    /// clicked.
    /// </summary>
    IEnumerator Countdown() {
        clockText.gameObject.SetActive(true);
        clockButton.sprite = clockBlink;
        clockLight.color = Color.red;
        int counter = manager.scenarioVariables.clockCountdownSec;
        while (counter > 0) {
            clockText.text = counter.ToString();
            manager.PlaySound(BattleSounds.TimerCountdown);
            transform.DOPunchScale(punchScale * Vector3.one, punchDuration, vibration, elasticity);
            yield return new WaitForSeconds(0.5f);
            while (clockPausedFlag)
                yield return new WaitForSeconds(0.1f);
            yield return new WaitForSeconds(0.5f);
            while (clockPausedFlag)
                yield return new WaitForSeconds(0.1f);
            counter--;
        }
        clockText.gameObject.SetActive(false);
        manager.PlaySound(BattleSounds.TimeFinished);
        EndTurnClick();
    }

    public void EndTurnClick() {
        clockText.gameObject.SetActive(false);
        manager.EndTurnClick();
    }

    public void StopClock() {
        // The coroutine was started by name, so it is stopped by name. The scale is reset because
        // a punch tween may be cut off mid-way.
        StopCoroutine("Countdown");
        transform.localScale = initialScale;
        clockRunningFlag = false;
        clockButton.sprite = clockNonBlink;
        clockLight.color = Color.yellow;
    }

    public void NoActionsLeft() {
        clockButton.sprite = clockBlink;
        clockLight.color = Color.red;
        clockText.gameObject.SetActive(true);
        clockText.text = ScriptLocalization.Get("Battle/HUD/EndTurn");
    }

    public void DisplayClockLight(bool lightOn) {
        clockLight.gameObject.SetActive(lightOn);
        clockPushed.SetActive(!lightOn);
    }

    public void PauseClock() {
        // Only the first of several pauses in a row records the start time.
        if (!clockPausedFlag)
            pauseStartTime = Time.time;
        clockPausedFlag = true;
    }

    public void UnpauseClock() {
        if (clockPausedFlag) {
            float pausedDuration = Time.time - pauseStartTime;
            // Moving both times forward postpones every remaining stage by the length of the
            // pause.
            startTime += pausedDuration;
            nextStep += pausedDuration;
        }
        clockPausedFlag = false;
    }

    void Update() {
        // Stages advance only during the player's turn.
        if (clockRunningFlag && !clockPausedFlag && manager.IsPlayerTurn()) {
            if (Time.time > nextStep) {
                NextClockStep();
            }
        }
    }
}

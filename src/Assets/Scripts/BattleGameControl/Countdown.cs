/*
 * Shows a turn countdown as m:ss and plays this object's AudioSource once, when fewer than five
 * seconds are displayed. Elapsed time is real time scaled by speedFactor and added to the time
 * already counted before the latest speed change. Stop freezes the count, and ChangeSpeed resumes
 * it from there.
 */
using UnityEngine;
using System;

public class Countdown : MonoBehaviour {
    TextMesh timerText;
    float speedFactor=1;
    DateTime lastStop;
    TimeSpan timeElapsedBeforeStop;
    TimeSpan speedAdjustedTimeElapsed;
    bool running;
    TimeSpan timeAvailable;

    bool soundPlayedFlag;
	
    public void Activate(float speed, int secondsDuration) {
        timerText = gameObject.GetComponent<TextMesh>();
        timeAvailable = new TimeSpan(0,0,secondsDuration);
        string textToShow = string.Format("{0:0}:{1:00}", timeAvailable.Minutes, timeAvailable.Seconds);
        timerText.text = textToShow;
        speedFactor = speed;
        lastStop = DateTime.Now;
        timeElapsedBeforeStop = TimeSpan.Zero;
        speedAdjustedTimeElapsed = TimeSpan.Zero;
        running = true;
        soundPlayedFlag = false;
    }

    public void ChangeSpeed(float newSpeed) {
        // The scaled time counted so far is banked, so a new speed applies only from this moment
        // onward.
        timeElapsedBeforeStop = speedAdjustedTimeElapsed;
        lastStop = DateTime.Now;
        speedFactor = newSpeed;
        running = true;
    }

    public void Stop() {
        running = false;
    }

	void Update () {
        if(running) {
            TimeSpan timeElapsedThisActivation = DateTime.Now.Subtract(lastStop);
            // With a speed of 2, ten real seconds count as twenty.
            speedAdjustedTimeElapsed = TimeSpan.FromTicks((long)(speedFactor * timeElapsedThisActivation.Ticks)).Add(timeElapsedBeforeStop);
            // One second is added to the display, so the last second reads 0:01 rather than 0:00.
            // With 90 seconds available and 20 elapsed, the display reads 1:11.
            var timeLeft = timeAvailable.Subtract(speedAdjustedTimeElapsed).Add(TimeSpan.FromSeconds(1));
            string textToShow = string.Format("{0:0}:{1:00}", timeLeft.Minutes, timeLeft.Seconds);
            timerText.text = textToShow;
            if (!soundPlayedFlag && timeLeft.TotalSeconds<5) {
                GetComponent<AudioSource>().Play();
                soundPlayedFlag = true;
            }
        }
	}

    /// <summary>
    /// This value excludes the display's extra second and can go negative.
    /// </summary>
    public double GetSecondsLeft() {
        return timeAvailable.Subtract(speedAdjustedTimeElapsed).TotalSeconds;
    }
}

// GooglePlayManager: the game's wrapper of Google Play Games sign-in and achievements; on this platform it is never signed in.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps Google Play Games state without calling any service. Sign-in reports failure through its
/// callback and signedIn is set false, so while it stays false both report methods only log.
/// </summary>
public class GooglePlayManager
{
    public bool initialized { get; private set; }
    public bool signedIn { get; private set; }
    public List<string> reportedAchievements = new List<string>();

    public void InitializeGPGS()
    {
        initialized = true;
        Debug.Log("GooglePlayManager: Google Play Games initialized (not available on this platform)");
    }

    /// <summary>
    /// The callback runs synchronously with false and a message before this method returns, so
    /// callers must not expect it later.
    /// </summary>
    public void SignInGPGS(Action<bool, string> callback)
    {
        signedIn = false;
        Debug.Log("GooglePlayManager: Google Play Games sign-in is not available");
        callback(false, "Google Play Games is not available");
    }

    public void SignOutGPGS()
    {
        signedIn = false;
    }

    public void ReportGPGSAchievementComplete(string achievementId)
    {
        if (!signedIn)
        {
            Debug.Log("GooglePlayManager: not signed in, achievement " + achievementId + " not reported");
            return;
        }
        reportedAchievements.Add(achievementId);
    }

    /// <summary>
    /// Has the same guard as the completion report; while not signed in, steps is only logged.
    /// </summary>
    public void ReportGPGSIncrementAchievement(string achievementId, int steps)
    {
        if (!signedIn)
        {
            Debug.Log("GooglePlayManager: not signed in, achievement " + achievementId + " +" + steps + " not reported");
            return;
        }
        reportedAchievements.Add(achievementId + ":" + steps);
    }
}

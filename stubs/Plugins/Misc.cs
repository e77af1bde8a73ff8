// Stand-in for UniAndroidPermission, ArabicSupport (ArabicFixer), Tayx.Graphy.Utils.NumString and GooglePlayDownloader: plain, recording.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public enum AndroidPermission
{
    WRITE_EXTERNAL_STORAGE
}

public static class UniAndroidPermission
{
    public static readonly List<AndroidPermission> RequestedPermissions = new List<AndroidPermission>();

    public static bool IsPermitted(AndroidPermission permission) { return false; }

    /// <summary>
    /// Unlike the plugin, no dialog is shown and nothing is granted: the request is recorded and
    /// only onDeny is posted.
    /// </summary>
    public static void RequestPermission(AndroidPermission permission, Action onAllow = null, Action onDeny = null, Action onDenyAndNeverAskAgain = null)
    {
        RequestedPermissions.Add(permission);
        if (onDeny != null) Engine.Post(onDeny);
    }

    public static void RequestPremission(AndroidPermission permission, Action onAllow = null, Action onDeny = null, Action onDenyAndNeverAskAgain = null)
    {
        RequestPermission(permission, onAllow, onDeny, onDenyAndNeverAskAgain);
    }
}

namespace ArabicSupport
{
    public static class ArabicFixer
    {
    }
}

namespace Tayx.Graphy.Utils.NumString
{
    public static class NumString
    {
    }
}

public static class GooglePlayDownloader
{
    public static string GetMainOBBPath(string expansionFilePath) { return null; }
}

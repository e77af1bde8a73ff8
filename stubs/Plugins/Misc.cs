// Stand-in for UniAndroidPermission, ArabicSupport (ArabicFixer), Tayx.Graphy.Utils.NumString and GooglePlayDownloader: plain, recording.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public enum AndroidPermission
{
    ACCESS_COARSE_LOCATION, ACCESS_FINE_LOCATION, ADD_VOICEMAIL, BODY_SENSORS, CALL_PHONE, CAMERA, GET_ACCOUNTS,
    PROCESS_OUTGOING_CALLS, READ_CALENDAR, READ_CALL_LOG, READ_CONTACTS, READ_EXTERNAL_STORAGE, READ_PHONE_STATE,
    READ_SMS, RECEIVE_MMS, RECEIVE_SMS, RECEIVE_WAP_PUSH, RECORD_AUDIO, SEND_SMS, USE_SIP, WRITE_CALENDAR,
    WRITE_CALL_LOG, WRITE_CONTACTS, WRITE_EXTERNAL_STORAGE
}

public static class UniAndroidPermission
{
    public static readonly List<AndroidPermission> RequestedPermissions = new List<AndroidPermission>();

    public static bool IsPermitted(AndroidPermission permission) { return false; }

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

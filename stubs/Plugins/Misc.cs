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

    public static void TestReset() { RequestedPermissions.Clear(); }
}

namespace ArabicSupport
{
    public static class ArabicFixer
    {
        public static string Fix(string str) { return str; }
        public static string Fix(string str, bool rtl) { return str; }
        public static string Fix(string str, bool showTashkeel, bool useHinduNumbers) { return str; }
        public static string Fix(string str, bool showTashkeel, bool combineTashkeel, bool useHinduNumbers) { return str; }
    }
}

namespace Tayx.Graphy.Utils.NumString
{
    public static class NumString
    {
        public static string ToStringNonAlloc(this int value) { return value.ToString(CultureInfo.InvariantCulture); }
        public static string ToStringNonAlloc(this float value) { return value.ToString(CultureInfo.InvariantCulture); }
        public static string ToStringNonAlloc(this float value, string format) { return value.ToString(format, CultureInfo.InvariantCulture); }
        public static int ToInt(this float f) { return (int)f; }
        public static float ToFloat(this int i) { return i; }
    }
}

public static class GooglePlayDownloader
{
    public static int FetchRequests { get; private set; }

    public static bool RunningOnAndroid() { return false; }
    public static string GetExpansionFilePath() { return null; }
    public static string GetMainOBBPath(string expansionFilePath) { return null; }
    public static string GetPatchOBBPath(string expansionFilePath) { return null; }
    public static void FetchOBB() { FetchRequests++; }
}

// Stand-in for UnityEngine platform services: Screen, Resolution, SystemInfo, Handheld, TouchScreenKeyboard, Social (+SocialPlatforms), Analytics, Profiling.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public struct Resolution
    {
        public int width;
        public int height;
        public int refreshRate;

        public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
    }

    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }

    public enum FullScreenMode { ExclusiveFullScreen = 0, FullScreenWindow = 1, MaximizedWindow = 2, Windowed = 3 }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        static int w = 1920;
        static int h = 1080;
        static int refresh = 60;

        public static int width { get { return w; } }
        public static int height { get { return h; } }
        public static float dpi { get { return 96f; } }
        public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
        public static int sleepTimeout = SleepTimeout.SystemSetting;
        public static bool fullScreen = true;
        public static FullScreenMode fullScreenMode = FullScreenMode.FullScreenWindow;
        public static bool autorotateToPortrait = true;
        public static bool autorotateToPortraitUpsideDown = true;
        public static bool autorotateToLandscapeLeft = true;
        public static bool autorotateToLandscapeRight = true;

        public static Resolution currentResolution { get { return new Resolution { width = w, height = h, refreshRate = refresh }; } }

        public static Resolution[] resolutions
        {
            get
            {
                return new[]
                {
                    new Resolution { width = 1280, height = 720, refreshRate = 60 },
                    new Resolution { width = 1920, height = 1080, refreshRate = 60 }
                };
            }
        }

        public static Rect safeArea { get { return new Rect(0f, 0f, w, h); } }

        public static void SetResolution(int width, int height, bool fullscreen) { SetResolution(width, height, fullscreen, 0); }

        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            if (width > 0) w = width;
            if (height > 0) h = height;
            if (preferredRefreshRate > 0) refresh = preferredRefreshRate;
            fullScreen = fullscreen;
        }

        public static void SetResolution(int width, int height, FullScreenMode mode)
        {
            SetResolution(width, height, mode != FullScreenMode.Windowed, 0);
            fullScreenMode = mode;
        }
    }

    public enum DeviceType { Unknown = 0, Handheld = 1, Console = 2, Desktop = 3 }

    public enum OperatingSystemFamily { Other = 0, MacOSX = 1, Windows = 2, Linux = 3 }

    public static class SystemInfo
    {
        public const string unsupportedIdentifier = "n/a";
        static string uniqueId;

        public static string deviceUniqueIdentifier
        {
            get
            {
                if (uniqueId != null) return uniqueId;
                string seed = null;
                foreach (var path in new[] { "/etc/machine-id", "/var/lib/dbus/machine-id" })
                {
                    try { if (File.Exists(path)) { seed = File.ReadAllText(path).Trim(); break; } }
                    catch (Exception) { }
                }
                if (string.IsNullOrEmpty(seed)) seed = Environment.MachineName + "/" + Environment.UserName;
                using (var sha = SHA1.Create())
                {
                    var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(seed));
                    var sb = new StringBuilder();
                    foreach (var b in hash) sb.Append(b.ToString("x2"));
                    uniqueId = sb.ToString();
                }
                return uniqueId;
            }
        }

        public static string deviceName { get { return Environment.MachineName; } }
        public static string deviceModel { get { return "PC"; } }
        public static DeviceType deviceType { get { return DeviceType.Desktop; } }
        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }

        public static OperatingSystemFamily operatingSystemFamily
        {
            get
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) return OperatingSystemFamily.Windows;
                if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX)) return OperatingSystemFamily.MacOSX;
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux)) return OperatingSystemFamily.Linux;
                return OperatingSystemFamily.Other;
            }
        }

        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static string processorType { get { return RuntimeInformation.ProcessArchitecture.ToString(); } }
        public static int processorFrequency { get { return 0; } }
        public static string graphicsDeviceName { get { return "Stand-in"; } }
        public static string graphicsDeviceVendor { get { return "Stand-in"; } }
        public static string graphicsDeviceVersion { get { return "Stand-in"; } }
        public static int graphicsMemorySize { get { return 0; } }
        public static int graphicsShaderLevel { get { return 0; } }
        public static int maxTextureSize { get { return 8192; } }
        public static bool supportsVibration { get { return false; } }
        public static bool supportsAccelerometer { get { return false; } }
        public static bool supportsGyroscope { get { return false; } }
        public static bool supportsLocationService { get { return false; } }
    }

    public static class Handheld
    {
        public static int vibrations;

        public static void Vibrate() { vibrations++; }

        public static void StartActivityIndicator() { }

        public static void StopActivityIndicator() { }
    }

    public enum TouchScreenKeyboardType { Default = 0, ASCIICapable = 1, NumbersAndPunctuation = 2, URL = 3, NumberPad = 4, PhonePad = 5, NamePhonePad = 6, EmailAddress = 7, Social = 9, Search = 10 }

    public static class Social
    {
        static ISocialPlatform active;

        public static ISocialPlatform Active
        {
            get { if (active == null) active = new UnityEngine.SocialPlatforms.Impl.Local(); return active; }
            set { active = value; }
        }

        public static ILocalUser localUser { get { return Active.localUser; } }

        public static void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback) { Active.LoadUsers(userIDs, callback); }
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
        public static void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback) { Active.LoadAchievementDescriptions(callback); }
        public static void LoadAchievements(Action<IAchievement[]> callback) { Active.LoadAchievements(callback); }
        public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
        public static void LoadScores(string leaderboardID, Action<IScore[]> callback) { Active.LoadScores(leaderboardID, callback); }
        public static ILeaderboard CreateLeaderboard() { return Active.CreateLeaderboard(); }
        public static IAchievement CreateAchievement() { return Active.CreateAchievement(); }
        public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
        public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public enum UserState { Online, OnlineAndAway, OnlineAndBusy, Offline, Playing }
    public enum UserScope { Global = 0, FriendsOnly = 1 }
    public enum TimeScope { Today = 0, Week = 1, AllTime = 2 }

    public struct Range
    {
        public int from;
        public int count;
        public Range(int fromValue, int valueCount) { from = fromValue; count = valueCount; }
    }

    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
        bool isFriend { get; }
        UserState state { get; }
        Texture2D image { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        void Authenticate(Action<bool, string> callback);
        void LoadFriends(Action<bool> callback);
        IUserProfile[] friends { get; }
        bool authenticated { get; }
        bool underage { get; }
    }

    public interface IAchievement
    {
        void ReportProgress(Action<bool> callback);
        string id { get; set; }
        double percentCompleted { get; set; }
        bool completed { get; }
        bool hidden { get; }
        DateTime lastReportedDate { get; }
    }

    public interface IAchievementDescription
    {
        string id { get; set; }
        string title { get; }
        Texture2D image { get; }
        string achievedDescription { get; }
        string unachievedDescription { get; }
        bool hidden { get; }
        int points { get; }
    }

    public interface IScore
    {
        void ReportScore(Action<bool> callback);
        string leaderboardID { get; set; }
        long value { get; set; }
        DateTime date { get; }
        string formattedValue { get; }
        string userID { get; }
        int rank { get; }
    }

    public interface ILeaderboard
    {
        void SetUserFilter(string[] userIDs);
        void LoadScores(Action<bool> callback);
        bool loading { get; }
        string id { get; set; }
        UserScope userScope { get; set; }
        Range range { get; set; }
        TimeScope timeScope { get; set; }
        IScore localUserScore { get; }
        uint maxRange { get; }
        IScore[] scores { get; }
        string title { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback);
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback);
        void LoadAchievements(Action<IAchievement[]> callback);
        IAchievement CreateAchievement();
        void ReportScore(long score, string board, Action<bool> callback);
        void LoadScores(string leaderboardID, Action<IScore[]> callback);
        ILeaderboard CreateLeaderboard();
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
        void Authenticate(ILocalUser user, Action<bool> callback);
        void Authenticate(ILocalUser user, Action<bool, string> callback);
        void LoadFriends(ILocalUser user, Action<bool> callback);
        void LoadScores(ILeaderboard board, Action<bool> callback);
        bool GetLoading(ILeaderboard board);
    }
}

namespace UnityEngine.SocialPlatforms.Impl
{
    public class UserProfile : IUserProfile
    {
        protected string m_UserName = "";
        protected string m_ID = "0";
        protected bool m_IsFriend;
        protected UserState m_State = UserState.Offline;
        protected Texture2D m_Image;

        public UserProfile() { }
        public UserProfile(string name, string id, bool friend) { m_UserName = name; m_ID = id; m_IsFriend = friend; }

        public string userName { get { return m_UserName; } }
        public string id { get { return m_ID; } }
        public bool isFriend { get { return m_IsFriend; } }
        public UserState state { get { return m_State; } }
        public Texture2D image { get { return m_Image; } }
        public void SetUserName(string name) { m_UserName = name; }
        public void SetUserID(string id) { m_ID = id; }
    }

    public class LocalUser : UserProfile, ILocalUser
    {
        bool m_Authenticated;
        IUserProfile[] m_Friends = new IUserProfile[0];

        public void Authenticate(Action<bool> callback) { Social.Active.Authenticate(this, callback); }
        public void Authenticate(Action<bool, string> callback) { Social.Active.Authenticate(this, callback); }
        public void LoadFriends(Action<bool> callback) { Social.Active.LoadFriends(this, callback); }
        public IUserProfile[] friends { get { return m_Friends; } }
        public bool authenticated { get { return m_Authenticated; } }
        public bool underage { get { return false; } }
        public void SetAuthenticated(bool value) { m_Authenticated = value; }
        public void SetFriends(IUserProfile[] friends) { m_Friends = friends ?? new IUserProfile[0]; }
    }

    public class Achievement : IAchievement
    {
        public string id { get; set; }
        public double percentCompleted { get; set; }
        public bool completed { get { return percentCompleted >= 100.0; } }
        public bool hidden { get { return false; } }
        public DateTime lastReportedDate { get; set; }
        public void ReportProgress(Action<bool> callback) { Social.ReportProgress(id, percentCompleted, callback); }
    }

    public class AchievementDescription : IAchievementDescription
    {
        public string id { get; set; }
        public string title { get; set; }
        public Texture2D image { get; set; }
        public string achievedDescription { get; set; }
        public string unachievedDescription { get; set; }
        public bool hidden { get; set; }
        public int points { get; set; }
    }

    public class Score : IScore
    {
        public string leaderboardID { get; set; }
        public long value { get; set; }
        public DateTime date { get; set; }
        public string formattedValue { get { return value.ToString(); } }
        public string userID { get; set; }
        public int rank { get; set; }
        public void ReportScore(Action<bool> callback) { Social.ReportScore(value, leaderboardID, callback); }
    }

    public class Leaderboard : ILeaderboard
    {
        public bool loading { get { return false; } }
        public string id { get; set; }
        public UserScope userScope { get; set; }
        public Range range { get; set; }
        public TimeScope timeScope { get; set; }
        public IScore localUserScore { get { return null; } }
        public uint maxRange { get { return 0; } }
        public IScore[] scores { get { return new IScore[0]; } }
        public string title { get { return id; } }
        public void SetUserFilter(string[] userIDs) { }
        public void LoadScores(Action<bool> callback) { Social.Active.LoadScores(this, callback); }
    }

    public class Local : ISocialPlatform
    {
        readonly LocalUser user = new LocalUser();
        public readonly List<string> requests = new List<string>();

        public ILocalUser localUser { get { return user; } }

        static void Later(Action a) { Engine.Post(a); }

        public void Authenticate(ILocalUser user, Action<bool> callback)
        {
            requests.Add("Authenticate");
            if (callback != null) Later(() => callback(false));
        }

        public void Authenticate(ILocalUser user, Action<bool, string> callback)
        {
            requests.Add("Authenticate");
            if (callback != null) Later(() => callback(false, "Not signed in"));
        }

        public void LoadFriends(ILocalUser user, Action<bool> callback) { if (callback != null) Later(() => callback(false)); }

        public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback) { if (callback != null) Later(() => callback(new IUserProfile[0])); }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            requests.Add("ReportProgress " + achievementID + " " + progress);
            if (callback != null) Later(() => callback(false));
        }

        public void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback) { if (callback != null) Later(() => callback(new IAchievementDescription[0])); }

        public void LoadAchievements(Action<IAchievement[]> callback) { if (callback != null) Later(() => callback(new IAchievement[0])); }

        public IAchievement CreateAchievement() { return new Achievement(); }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            requests.Add("ReportScore " + board + " " + score);
            if (callback != null) Later(() => callback(false));
        }

        public void LoadScores(string leaderboardID, Action<IScore[]> callback) { if (callback != null) Later(() => callback(new IScore[0])); }

        public ILeaderboard CreateLeaderboard() { return new Leaderboard(); }

        public void ShowAchievementsUI() { requests.Add("ShowAchievementsUI"); }

        public void ShowLeaderboardUI() { requests.Add("ShowLeaderboardUI"); }

        public void LoadScores(ILeaderboard board, Action<bool> callback) { if (callback != null) Later(() => callback(false)); }

        public bool GetLoading(ILeaderboard board) { return false; }
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    public class GameCenterPlatform : UnityEngine.SocialPlatforms.Impl.Local
    {
        public static void ShowDefaultAchievementCompletionBanner(bool value) { }

        public static void ResetAllAchievements(Action<bool> callback) { if (callback != null) Engine.Post(() => callback(false)); }

        public static void ShowLeaderboardUI(string leaderboardID, TimeScope timeScope) { }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok = 0, NotInitialized = 1, AnalyticsDisabled = 2, TooManyItems = 3, SizeLimitReached = 4, TooManyRequests = 5, InvalidData = 6, UnsupportedPlatform = 7 }

    public enum Gender { Male = 0, Female = 1, Unknown = 2 }

    public class AnalyticsEvent
    {
        public string name;
        public Dictionary<string, object> data;
    }

    public static class Analytics
    {
        public static bool enabled = true;
        public static bool limitUserTracking;
        public static bool deviceStatsEnabled = true;
        public static readonly List<AnalyticsEvent> recorded = new List<AnalyticsEvent>();

        static AnalyticsResult Record(string name, IDictionary<string, object> data)
        {
            if (!enabled) return AnalyticsResult.AnalyticsDisabled;
            if (string.IsNullOrEmpty(name)) return AnalyticsResult.InvalidData;
            recorded.Add(new AnalyticsEvent { name = name, data = data != null ? new Dictionary<string, object>(data) : new Dictionary<string, object>() });
            return AnalyticsResult.Ok;
        }

        public static AnalyticsResult CustomEvent(string customEventName) { return Record(customEventName, null); }

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData) { return Record(customEventName, eventData); }

        public static AnalyticsResult CustomEvent(string customEventName, Vector3 position)
        {
            return Record(customEventName, new Dictionary<string, object> { { "x", position.x }, { "y", position.y }, { "z", position.z } });
        }

        public static AnalyticsResult Transaction(string productId, decimal amount, string currency)
        {
            return Transaction(productId, amount, currency, null, null);
        }

        public static AnalyticsResult Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature)
        {
            return Record("transaction", new Dictionary<string, object> { { "productId", productId }, { "amount", amount }, { "currency", currency } });
        }

        public static AnalyticsResult SetUserId(string userId) { return Record("setUserId", new Dictionary<string, object> { { "userId", userId } }); }

        public static AnalyticsResult SetUserGender(Gender gender) { return Record("setUserGender", new Dictionary<string, object> { { "gender", gender } }); }

        public static AnalyticsResult SetUserBirthYear(int birthYear) { return Record("setUserBirthYear", new Dictionary<string, object> { { "birthYear", birthYear } }); }

        public static AnalyticsResult FlushEvents() { return AnalyticsResult.Ok; }
    }
}

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static bool enabled;

        public static void BeginSample(string name) { }

        public static void BeginSample(string name, Object targetObject) { }

        public static void EndSample() { }

        public static long GetTotalAllocatedMemoryLong() { return GC.GetTotalMemory(false); }

        public static long GetMonoUsedSizeLong() { return GC.GetTotalMemory(false); }

        public static long GetMonoHeapSizeLong() { return GC.GetGCMemoryInfo().HeapSizeBytes; }

        public static long GetTotalReservedMemoryLong() { return GC.GetGCMemoryInfo().TotalCommittedBytes; }
    }
}

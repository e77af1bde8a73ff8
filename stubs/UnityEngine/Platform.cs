// Stand-in for UnityEngine platform services: Screen, SleepTimeout, SystemInfo, Social (+SocialPlatforms), Analytics, Profiling.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        /// <summary>
        /// Width and height are fixed at 1920 by 1080 here; Unity reports the current screen or
        /// window size.
        /// </summary>
        static int w = 1920;
        static int h = 1080;

        public static int width { get { return w; } }
        public static int height { get { return h; } }
        public static int sleepTimeout = SleepTimeout.SystemSetting;
    }

    public static class SystemInfo
    {
        static string uniqueId;

        public static string deviceUniqueIdentifier
        {
            get
            {
                // Here the id is a SHA-1 hex of the machine-id file, or of machine and user name,
                // cached after the first read; Unity derives it from platform-specific device
                // data.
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
    }

    public static class Social
    {
        static ISocialPlatform active;

        public static ISocialPlatform Active
        {
            get { if (active == null) active = new UnityEngine.SocialPlatforms.Impl.Local(); return active; }
            set { active = value; }
        }

        public static ILocalUser localUser { get { return Active.localUser; } }
        public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ShowAchievementsUI();
    }
}

namespace UnityEngine.SocialPlatforms.Impl
{
    public class UserProfile : IUserProfile
    {
        protected string m_UserName = "";
        protected string m_ID = "0";

        public UserProfile() { }

        public string userName { get { return m_UserName; } }
        public string id { get { return m_ID; } }
    }

    public class LocalUser : UserProfile, ILocalUser
    {
        bool m_Authenticated;
        public bool authenticated { get { return m_Authenticated; } }
    }

    public class Local : ISocialPlatform
    {
        readonly LocalUser user = new LocalUser();
        public readonly List<string> requests = new List<string>();

        public ILocalUser localUser { get { return user; } }

        public void ShowAchievementsUI() { requests.Add("ShowAchievementsUI"); }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok = 0, AnalyticsDisabled = 2, InvalidData = 6 }

    public class AnalyticsEvent
    {
        public string name;
        public Dictionary<string, object> data;
    }

    public static class Analytics
    {
        public static bool enabled = true;
        public static readonly List<AnalyticsEvent> recorded = new List<AnalyticsEvent>();

        static AnalyticsResult Record(string name, IDictionary<string, object> data)
        {
            // Events are only appended to recorded here; Unity sends them to its analytics
            // service.
            if (!enabled) return AnalyticsResult.AnalyticsDisabled;
            if (string.IsNullOrEmpty(name)) return AnalyticsResult.InvalidData;
            recorded.Add(new AnalyticsEvent { name = name, data = data != null ? new Dictionary<string, object>(data) : new Dictionary<string, object>() });
            return AnalyticsResult.Ok;
        }

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData) { return Record(customEventName, eventData); }

        public static AnalyticsResult Transaction(string productId, decimal amount, string currency)
        {
            return Transaction(productId, amount, currency, null, null);
        }

        public static AnalyticsResult Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature)
        {
            // receiptPurchaseData and signature are ignored here, while Unity includes them with
            // the transaction.
            return Record("transaction", new Dictionary<string, object> { { "productId", productId }, { "amount", amount }, { "currency", currency } });
        }
    }
}

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
    }
}

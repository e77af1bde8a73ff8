// Stand-in for Google Play Games (GooglePlayGames, GooglePlayGames.BasicApi): never signed in; records achievement reports.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        public static readonly PlayGamesClientConfiguration DefaultConfiguration = new Builder().Build();

        public bool EnableSavedGames { get; private set; }
        public bool IsHidingPopups { get; private set; }
        public bool IsRequestingIdToken { get; private set; }
        public bool IsRequestingAuthCode { get; private set; }
        public string[] Scopes { get; private set; }

        public class Builder
        {
            private bool enableSavedGames;
            private bool hidePopups;
            private bool requestIdToken;
            private bool requestServerAuthCode;
            private readonly List<string> scopes = new List<string>();

            public Builder EnableSavedGames() { enableSavedGames = true; return this; }
            public Builder EnableHidePopups() { hidePopups = true; return this; }
            public Builder RequestIdToken() { requestIdToken = true; return this; }
            public Builder RequestEmail() { return this; }
            public Builder RequestServerAuthCode(bool forceRefresh) { requestServerAuthCode = true; return this; }
            public Builder AddOauthScope(string scope) { scopes.Add(scope); return this; }

            public PlayGamesClientConfiguration Build()
            {
                PlayGamesClientConfiguration c = new PlayGamesClientConfiguration();
                c.EnableSavedGames = enableSavedGames;
                c.IsHidingPopups = hidePopups;
                c.IsRequestingIdToken = requestIdToken;
                c.IsRequestingAuthCode = requestServerAuthCode;
                c.Scopes = scopes.ToArray();
                return c;
            }
        }
    }
}

namespace GooglePlayGames
{
    using GooglePlayGames.BasicApi;

    public class PlayGamesPlatform
    {
        private static PlayGamesPlatform instance;
        public static bool DebugLogEnabled;

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (instance == null) instance = new PlayGamesPlatform(PlayGamesClientConfiguration.DefaultConfiguration);
                return instance;
            }
        }

        public PlayGamesClientConfiguration Configuration { get; private set; }
        public bool Activated { get; private set; }
        public int AuthenticateRequests { get; private set; }
        public readonly List<KeyValuePair<string, double>> ReportedProgress = new List<KeyValuePair<string, double>>();
        public readonly List<KeyValuePair<string, int>> IncrementedAchievements = new List<KeyValuePair<string, int>>();
        public int SignOutCalls { get; private set; }
        public int AchievementsUIShown { get; private set; }

        public PlayGamesPlatform(PlayGamesClientConfiguration configuration) { Configuration = configuration; }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            instance = new PlayGamesPlatform(configuration);
        }

        public static PlayGamesPlatform Activate()
        {
            Instance.Activated = true;
            return Instance;
        }

        public void Authenticate(Action<bool> callback) { Authenticate(callback, false); }

        public void Authenticate(Action<bool> callback, bool silent)
        {
            AuthenticateRequests++;
            if (callback != null) Engine.Post(() => callback(false));
        }

        public void Authenticate(Action<bool, string> callback, bool silent)
        {
            AuthenticateRequests++;
            if (callback != null) Engine.Post(() => callback(false, "Not signed in"));
        }

        public bool IsAuthenticated() { return false; }

        public string GetUserId() { return "0"; }
        public string GetUserDisplayName() { return string.Empty; }
        public string GetIdToken() { return null; }
        public string GetServerAuthCode() { return null; }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            ReportedProgress.Add(new KeyValuePair<string, double>(achievementID, progress));
            if (callback != null) Engine.Post(() => callback(false));
        }

        public void UnlockAchievement(string achievementID, Action<bool> callback) { ReportProgress(achievementID, 100.0, callback); }

        public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
        {
            IncrementedAchievements.Add(new KeyValuePair<string, int>(achievementID, steps));
            if (callback != null) Engine.Post(() => callback(false));
        }

        public void ShowAchievementsUI() { AchievementsUIShown++; }

        public void SignOut() { SignOutCalls++; }

        public static void TestReset() { instance = null; DebugLogEnabled = false; }
    }
}

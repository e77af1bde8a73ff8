/*
 * Checks the main menu's popups by sending messages to GameMenuManager and its children, then
 * reading the printed screen, the PlayerDataManager and the account records the PlayFab server
 * keeps. AtMainMenu, Named and Registered build on each other to give an unnamed, named or
 * registered player at the main menu. Each clears the engine errors left by setup, so a test's
 * final Assert.Empty sees only its own. Features involving two players use FromAnotherDevice,
 * which copies the server state file into a second folder, plays another registered player there
 * under a different device id, and copies the file back, so the first player's next start sees the
 * request. Engine.DataPath and the device id are put back in finally blocks after being changed.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The main menu's popups, through GameMenuManager's own handlers.
public class MenuTests
{
    const string Menu = "GameMenuManager";

    // A new player at the main menu; in a given save folder (another device sharing that folder's server), a new player
    // given the first starter warlord and sent straight to the main menu, as NewPlayerAtMainMenu takes no folder.
    static Game AtMainMenu(string folder = null)
    {
        // Without a folder, the full new-player path through the tutorial is used. Engine.Errors
        // is then cleared so errors logged along the way do not fail the menu test's own checks.
        if (folder == null)
        {
            var player = Game.NewPlayerAtMainMenu();
            Engine.Errors.Clear();
            return player;
        }
        // With a folder, the first starter warlord is granted and the tutorial flag is set through
        // reflection on its property, then GameMenu is loaded directly. Each RunUntilIdle(5) lets
        // pending work finish before the next step.
        var game = new Game(folder);
        var pdm = GameObject.Find("PlayerDataManager").GetComponent<PlayerDataManager>();
        pdm.GrantWarlord(pdm.GetStarterHeroes()[0], true, (ok, err) => { });
        game.Runner.RunUntilIdle(5);
        typeof(PlayerDataManager).GetProperty("tutorialCompletedFlag").SetValue(pdm, true);
        SceneManager.LoadScene("GameMenu");
        game.Runner.RunUntilIdle(5);
        Engine.Errors.Clear();
        return game;
    }

    static Game Named(string name, string folder = null)
    {
        // Types the name into the choose-name popup and confirms it, on top of whichever
        // AtMainMenu variant the folder selects.
        return AtMainMenu(folder).Do("type " + Menu + "/chooseNamePopup/inputFieldUsername " + name, "click " + Menu + "/chooseNamePopup/okButton");
    }

    static Game Registered(string name, string folder = null)
    {
        // The email address is derived from the name, so each player registered in a shared server
        // state gets a distinct one.
        return Named(name, folder).Do("click " + Menu + "/registerButton", "type " + Menu + "/registerPopup/inputFieldPassword secret123",
            "type " + Menu + "/registerPopup/inputFieldEmail " + name + "@example.com", "click " + Menu + "/registerPopup/okButton");
    }

    // Another player on another device, sharing the server (the stand-in's state) of the save folder: registers, opens
    // the friends popup and asks the named player (a friend request, or a referral).
    static void FromAnotherDevice(string folder, string name, string field, string to, string ask)
    {
        // A new temporary folder for the other device, named the same way as the harness's save
        // folders.
        string other = Path.Combine(Path.GetTempPath(), "ffc-test-" + Guid.NewGuid().ToString("N"));
        string server = PlayFab.PlayFabStandIn.StateFileName;
        Directory.CreateDirectory(other);
        // Only the server state file is copied in, so the other device shares the accounts but
        // none of the first player's local save.
        File.Copy(Path.Combine(folder, server), Path.Combine(other, server));
        // SystemInfo's non-public static uniqueId is swapped through reflection so the second
        // player registers from a different device id. The previous value, kept in mine, is
        // restored in finally even when an assertion fails.
        var device = typeof(SystemInfo).GetField("uniqueId", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
        object mine = device.GetValue(null);
        device.SetValue(null, "device-of-" + name);
        try
        {
            // The string ask names the friendsPopup handler to call (InviteFriend or
            // SendReferralRequest), and field names the input it reads. The second game is
            // disposed at the end of the using block before the state is copied back.
            using (var game = Registered(name, other).Do("send " + Menu + " ClickFriends", "type " + Menu + "/friendsPopup/" + field + " " + to,
                "send " + Menu + "/friendsPopup " + ask))
                Assert.Contains("messagePopup/messageText: Friend request sent!", game.Screen());
        }
        finally { device.SetValue(null, mine); }
        // Copying back with overwrite hands the updated server state, including the new request,
        // to the first folder for its next start.
        File.Copy(Path.Combine(other, server), Path.Combine(folder, server), true);
    }

    static PlayerDataManager Data { get { return GameObject.Find("PlayerDataManager").GetComponent<PlayerDataManager>(); } }

    [Fact]
    public void ChooseNameRefusesAnEmptyNameThenRegisterShowsTheName()
    {
        using (var game = AtMainMenu())
        {
            // An OK with no name typed is refused with an error message. After a valid name, the
            // settings are opened and closed with Escape before registering, and the "Register to
            // get a rating" prompt is then gone.
            Assert.Contains("Please choose a name.", game.Screen());
            game.Do("click " + Menu + "/chooseNamePopup/okButton");
            Assert.Contains("chooseNameInstructionsText: That name is not valid.", game.Screen());
            game.Do("type " + Menu + "/chooseNamePopup/inputFieldUsername Bobby", "click " + Menu + "/chooseNamePopup/okButton",
                "click " + Menu + "/settingsButton", "key Escape", "click " + Menu + "/registerButton", "type " + Menu + "/registerPopup/inputFieldPassword secret123",
                "type " + Menu + "/registerPopup/inputFieldEmail bob@example.com", "click " + Menu + "/registerPopup/okButton");
            string screen = game.Screen();
            Assert.Contains(Menu + "/playerNameText: Bobby", screen);
            Assert.DoesNotContain("Register to get a rating", screen);
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void QuestsOfferedFromDataCountBoostersAndPayTheRewardOnReturn()
    {
        using (var game = Named("Erin"))
        {
            // questSlot2 counts opened boosters, starting at 0 / 1. Incrementing
            // openedBoostersCount and reloading the menu makes the quest complete, so the
            // finished-quest popup shows at load.
            game.Do("send " + Menu + " ClickQuest");
            string screen = game.Screen();
            Assert.Contains("questPopup/questSlot2/descText: Open 1 booster pack", screen);
            Assert.Contains("questPopup/questSlot2/progressText: 0 / 1", screen);
            game.Do("send " + Menu + " ClickCloseQuestPopup");
            Data.openedBoostersCount++;  // what opening a booster in the shop counts
            SceneManager.LoadScene("GameMenu");
            game.Do("wait 3");
            Assert.Contains("finishedQuestPopup/descText: Open 1 booster pack", game.Screen());
            game.Do("send " + Menu + " ClickCloseDisplayQuestPopup");
            Assert.Equal(25, Data.playerGems);  // the reward, paid by the server
            Assert.Empty(Engine.Errors);
        }
    }

    // The buttons that the scene wires: a quest's cancel button, the season and previous season leaderboard tabs, the AI toggle.
    [Fact]
    public void QuestCancelLeaderboardTabsAndAIToggleButtonsCallTheirHandlers()
    {
        using (var game = Registered("Quinn"))
        {
            // The registered account is the only one in the server state, so Single() finds it.
            // Its RatingB value is what the previous-season board shows, 1150, beside the current
            // board's 1000.
            PlayFab.PlayFabStandIn.Server.Accounts.Single().Statistics["RatingB"] = 1150;  // last season's rating
            // Cancelling the quest in questSlot1 asks for confirmation. After OK, "Win 2 ranked
            // matches" appears in questSlot3 and "Play 3 practice matches" is no longer listed.
            game.Do("send " + Menu + " ClickQuest", "click " + Menu + "/questPopup/questSlot1/cancelQuestButton");
            Assert.Contains("questManager/confirmationPopup/messageText: Replace this quest with a new one?", game.Screen());
            game.Do("click " + Menu + "/questManager/confirmationPopup/okButton", "wait 3");  // another quest of the data replaces it
            Assert.Contains("questPopup/questSlot3/descText: Win 2 ranked matches", game.Screen());
            Assert.DoesNotContain("Play 3 practice matches", game.Screen());
            game.Do("send " + Menu + " ClickCloseQuestPopup", "send " + Menu + " ClickAchievements", "click " + Menu + "/achievementsPopup/leaderboardToggle",
                "click " + Menu + "/achievementsPopup/previousLeaderboardToggle");
            string screen = game.Screen();
            Assert.Contains("leaderboardContainer/leaderBoardElementPrefab(Clone)/rankLabel: 1000", screen);
            Assert.Contains("previousLeaderboardContainer/leaderBoardElementPrefab(Clone)/rankLabel: 1150", screen);
            // Escape closes the achievements popup before the AI toggle is clicked. Both the
            // static AIBattle flag and the toggle's switchedState must end up set.
            game.Do("key Escape", "click " + Menu + "/toggleAIBattle");
            Assert.True(GameMenuManager.AIBattle && GameObject.Find(Menu).GetComponent<GameMenuManager>().toggleAIBattle.GetComponent<ClickButtonSwitchable>().switchedState);
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void AchievementsListAndRegisterOneIsClaimed()
    {
        using (var game = Registered("Alice"))
        {
            // The list shows Loyal Ally at 0 / 3. ClickClaim goes to the first achievement element
            // found at that path, and the claim shows as a gem count of 45.
            game.Do("send " + Menu + " ClickAchievements");
            string screen = game.Screen();
            Assert.Contains("nameLabel: Loyal Ally", screen);
            Assert.Contains("progressLabel: 0 / 3", screen);
            game.Do("send " + Menu + "/achievementsPopup/achievementsContainer/achievementElementPrefab(Clone) ClickClaim");
            Assert.Contains("gemCounterText: 45", game.Screen());
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void FriendRequestToAnUnknownNameGivesTheError()
    {
        using (var game = Registered("Carol"))
        {
            // A friend request to a name with no account brings up the Account not found message.
            game.Do("send " + Menu + " ClickFriends", "type " + Menu + "/friendsPopup/friendInputField Nobody",
                "send " + Menu + "/friendsPopup InviteFriend");
            Assert.Contains("messagePopup/messageText: Account not found.", game.Screen());
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void SettingsToggleSoundAndBackButtonClosesThenExits()
    {
        using (var game = Named("Dave"))
        {
            const string Settings = Menu + "/settingsPopup/";
            // Music, sound effects and notifications are all switched off. Each tab is then
            // checked to show its own group and hide the other.
            game.Do("click " + Menu + "/settingsButton", "click " + Settings + "SettingsGroup/musicButton", "click " + Settings + "SettingsGroup/soundFxButton",
                "click " + Settings + "SettingsGroup/notificationsButton");
            Assert.False(GameStaticData.musicOn || GameStaticData.soundFxOn || GameStaticData.notificationsOn);
            Assert.Contains("SettingsGroup/notificationsButton/buttonText: Off", game.Screen());
            var popup = GameObject.Find(Menu).GetComponent<GameMenuManager>().settingsPopup;
            game.Do("click " + Settings + "inboxTab");
            Assert.True(popup.InboxGroup.activeSelf && !popup.SettingsGroup.activeSelf);
            game.Do("click " + Settings + "settingsTab");
            Assert.True(popup.SettingsGroup.activeSelf && !popup.InboxGroup.activeSelf);
            var settings = popup.gameObject;
            // The first Escape closes the settings without quitting. The second, with no popup
            // left open, sets Application.QuitRequested.
            game.Do("key Escape");
            Assert.False(settings.activeSelf);
            Assert.False(Application.QuitRequested);
            game.Do("key Escape");
            Assert.True(Application.QuitRequested);
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void FriendRequestsAreAcceptedOrDeclinedAndAFriendRemoved()
    {
        string folder;
        // The first player's game is disposed straight away and only its folder is kept, so two
        // other devices can add friend requests to its server state before it starts again.
        using (var carol = Registered("Carol")) folder = carol.Folder;
        FromAnotherDevice(folder, "Dave", "friendInputField", "Carol", "InviteFriend");
        FromAnotherDevice(folder, "Erin", "friendInputField", "Carol", "InviteFriend");
        using (var game = new Game(folder))  // Carol starts the game again
        {
            const string Friends = Menu + "/friendsPopup/friendElementContainer/";
            // The wait lets the restarted menu load its requests, and the friends button then
            // counts 2. Both following actions target the first request element at that path: the
            // accept turns out to be Erin's, as the friend list shows, and the delete declines the
            // one left.
            game.Do("wait 1", "send " + Menu + " ClickFriends", "click " + Menu + "/friendsPopup/friendsTab");
            string screen = game.Screen();
            Assert.Contains(Menu + "/friendsButton/buttonText: 2", screen);
            Assert.Contains("friendRequestElementPrefab(Clone)/userLabel: Erin", screen);
            game.Do("send " + Friends + "friendRequestElementPrefab(Clone) OnClick");  // accepts the first request
            game.Do("send " + Friends + "friendRequestElementPrefab(Clone) OnClickDelete");  // declines the other
            screen = game.Screen();
            Assert.DoesNotContain("friendRequestElementPrefab", screen);
            Assert.Contains("friendElementPrefab(Clone)/userLabel: Erin", screen);
            Assert.Equal(new[] { "Erin" }, Data.friends.Select(f => f.Username));
            game.Do("send " + Friends + "friendElementPrefab(Clone) OnClick");  // a challenge, but Erin is not online
            Assert.Contains(Menu + "/messagePopup/messageText: The challenge could not be sent.", game.Screen());
            // Removing a friend asks for confirmation. After OnOkClick, the friend is gone from
            // the popup and from the account's Friends list on the server.
            game.Do("send " + Friends + "friendElementPrefab(Clone) OnClickDelete");
            Assert.Contains("confirmPopup/messageText: Remove this friend?", game.Screen());
            game.Do("send " + Menu + "/friendsPopup/confirmPopup OnOkClick");
            Assert.DoesNotContain("friendElementPrefab(Clone)", game.Screen());
            Assert.Empty(PlayFab.PlayFabStandIn.Server.Accounts.Single(a => a.Username == "Carol").Friends);
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void NewsAndBalanceChangesShowOnceAndStayInTheInbox()
    {
        // The game's data folder is copied to a temporary one so news.json can be replaced there.
        // Engine.DataPath is pointed at the copy and restored in finally.
        string data = Path.Combine(Path.GetTempPath(), "ffc-data-" + Guid.NewGuid().ToString("N")), original = Engine.DataPath;
        foreach (string f in Directory.GetFiles(original, "*", SearchOption.AllDirectories))
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(data, Path.GetRelativePath(original, f))));
            File.Copy(f, Path.Combine(data, Path.GetRelativePath(original, f)));
        }
        // Two general news items and one balance note with rising timestamps (100, 150, 200). The
        // second general item carries a Url, and its popup's OK opens that address.
        File.WriteAllText(Path.Combine(data, "titledata", "news.json"), @"{""NewsGeneral"": [{""MessageId"": ""s2"", ""Timestamp"": 100, ""Messages"": {""English"": ""Season two starts today!""}},
            {""MessageId"": ""v1"", ""Timestamp"": 150, ""Url"": ""https://example.com/vote"", ""Messages"": {""English"": ""Vote for the next card!""}}],
            ""NewsBalance"": [{""MessageId"": ""p1"", ""Timestamp"": 200, ""Messages"": {""English"": ""The squire was too strong.""},
            ""balanceChangeSeries"": [{""balanceChanges"": [{""ChangedCardId"": ""n_squire"", ""statsChanged"": [""attack""]}]}]}]}");
        Engine.DataPath = data;  // the title's news, published on the server
        try
        {
            using (var game = Registered("Nina"))
            {
                // The items appear one after another in timestamp order: the plain message, then
                // the confirmation for the Url, then the balance-changes popup showing the changed
                // card's attack.
                Assert.Contains("messagePopup/messageText: Season two starts today!", game.Screen());
                game.Do("click " + Menu + "/messagePopup/okButton", "wait 1");
                Assert.Contains("confirmationPopup/messageText: Vote for the next card!", game.Screen());
                game.Do("send " + Menu + "/confirmationPopup OnOkClick", "wait 1");
                Assert.Equal(new[] { "https://example.com/vote" }, Application.OpenedUrls);
                string screen = game.Screen();
                Assert.Contains("balanceChangesPopup/messageText: The squire was too strong.", screen);
                Assert.Contains("balanceChangesPopup/cardSlot0/changesText: Attack changed", screen);
                Assert.Contains("balanceChangesPopup/cardSlot0/attackText: 2", screen);
                // Once closed, the balance popup does not return. The inbox lists the two newest
                // items, newest first (200, then 150), and reading one reopens its popup and
                // stores LastMessageReadTime on the account.
                game.Do("click " + Menu + "/balanceChangesPopup/button", "click " + Menu + "/settingsButton", "send " + Menu + "/settingsPopup ClickInboxTab");
                screen = game.Screen();
                Assert.DoesNotContain("balanceChangesPopup", screen);
                Assert.Contains("inboxMessage0/messageText: The squire was too strong.", screen);
                Assert.Contains("inboxMessage1/messageText: Vote for the next card!", screen);  // the two newest
                game.Do("send " + Menu + "/settingsPopup/InboxGroup/inboxMessage1 ClickReadMessage", "wait 2");
                Assert.Contains("confirmationPopup/messageText: Vote for the next card!", game.Screen());
                Assert.NotNull(PlayFab.PlayFabStandIn.Server.Accounts.Single().ReadOnlyData["LastMessageReadTime"]);
                Assert.Empty(Engine.Errors);
            }
        }
        finally { Engine.DataPath = original; }
    }

    [Fact]
    public void FirstVisitShowsTheMenuTipAfterTheNameAndTheQuestTipOnce()
    {
        using (var game = AtMainMenu())
        {
            Assert.DoesNotContain("smirkilTip/tipText", game.Screen());  // waits for the name popup
            game.Do("type " + Menu + "/chooseNamePopup/inputFieldUsername Tina", "click " + Menu + "/chooseNamePopup/okButton");
            Assert.Contains("smirkilTip/tipText: Welcome to your camp, warlord!", game.Screen());
            Assert.True(GameObject.Find(Menu).GetComponent<GameMenuManager>().firstSessionAnim.gameObject.activeSelf);  // after the tip
            // The first visit to quests shows the quest tip and sets questsTipSeenFlag.
            game.Do("send " + Menu + " ClickQuest", "wait 1");
            Assert.Contains("smirkilTip/tipText: Finish quests to earn gems.", game.Screen());
            Assert.True(Data.questsTipSeenFlag);
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void LanguageChosenInTheMainMenuTranslatesIt()
    {
        using (var game = Named("Lena"))
        {
            // The main menu's language list offers Español as language1. Choosing it and closing
            // with Escape switches the localization to Spanish, so the quest popup opened
            // afterwards is translated.
            game.Do("click " + Menu + "/settingsButton", "click " + Menu + "/settingsPopup/SettingsGroup/languageButton");
            Assert.Contains("langPopupPrefab(Clone)/language1/buttonText: Español", game.Screen());
            game.Do("click langPopupPrefab(Clone)/language1", "key Escape", "send " + Menu + " ClickQuest");
            string screen = game.Screen();
            Assert.DoesNotContain("langPopupPrefab(Clone)", screen);
            Assert.Contains("questPopup/questSlot2/descText: Abre 1 sobre", screen);
            Assert.Equal("Spanish", I2.Loc.LocalizationManager.CurrentLanguage);
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void ChallengeFromAFriendIsRejectedOrRunsOut()
    {
        using (var game = Registered("Olga"))
        {
            var menu = GameObject.Find(Menu).GetComponent<GameMenuManager>();
            Assert.True(menu.menuAnimController.elfAnim.activeSelf);  // the elven warlord's menu animation
            // ReceiveChallenge is invoked as an RPC on the local player. The popup then offers the
            // reject button and hides cancel.
            menu.photonView.RPC("ReceiveChallenge", PhotonNetwork.player, "Pablo");  // what a friend's challenge sends
            game.Do("wait 1");
            Assert.False(menu.menuAnimController.elfAnim.activeSelf);
            string screen = game.Screen();
            Assert.Contains("challengePopup/messageText: Pablo challenges you to a match!", screen);
            Assert.True(menu.challengePopup.rejectButton.activeSelf && !menu.challengePopup.cancelButton.activeSelf);
            // Rejecting closes the popup and clears GameMenuManager.challenger. A second challenge
            // left unanswered shows a countdown, and after 20 seconds the popup has gone the same
            // way while the scene stays GameMenu.
            game.Do("send " + Menu + " ClickRejectChallenge");
            Assert.DoesNotContain("challengePopup", game.Screen());
            Assert.Null(GameMenuManager.challenger);
            menu.photonView.RPC("ReceiveChallenge", PhotonNetwork.player, "Pablo");  // again, left unanswered
            game.Do("wait 1");
            Assert.Contains("challengePopup/countdownText: 0 : ", game.Screen());
            game.Do("wait 20");  // the countdown rejects it
            Assert.DoesNotContain("challengePopup", game.Screen());
            Assert.Null(GameMenuManager.challenger);
            Assert.Equal("GameMenu", game.Scene);
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void TournamentLeaderboardsListTheServersScores()
    {
        using (var game = Registered("Lea"))
        {
            // This account is the only one with a TournamentArena score, so each of the three
            // boards lists this player with the rank label "3/10 (123)".
            PlayFab.PlayFabStandIn.Server.Accounts.Single().Statistics["TournamentArena"] = 40123;  // 3 victories, 123 points
            // ClickDungeonItem 0 on the Arena slot selects the tournament before its leaderboard
            // is opened.
            game.Do("send " + Menu + " ClickDungeons", "send " + Menu + "/eventsPopup/slotArena ClickDungeonItem 0",
                "send " + Menu + "/eventsPopup ClickShowTournamentLeaderboard");
            string screen = game.Screen();
            foreach (string board in new[] { "globalContainer", "friendsContainer", "topContainer" })
            {
                Assert.Contains("tournamentLeaderBoard/" + board + "/leaderBoardElementPrefab(Clone)/userLabel: Lea", screen);
                Assert.Contains("tournamentLeaderBoard/" + board + "/leaderBoardElementPrefab(Clone)/rankLabel: 3/10 (123)", screen);
            }
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void AReferralGivesBothPlayersABoosterPack()
    {
        string folder;
        using (var carol = Registered("Rita")) folder = carol.Folder;
        // The referral is sent from the other device, and that player's inventory then holds one
        // unused premium neutral booster.
        FromAnotherDevice(folder, "Sam", "sendReferralInputField", "Rita", "SendReferralRequest");
        var sam = PlayFab.PlayFabStandIn.Server.Accounts.Single(a => a.Username == "Sam");
        Assert.Equal(1, sam.Inventory.Single(i => i.ItemId == "Booster_PremiumBooster_Neutral").RemainingUses);
        using (var game = new Game(folder))  // Rita starts the game again
        {
            // On the restart, the pending referral is listed. OnClick takes the gift, which
            // removes it from the list, adds one unopened pack and leaves pendingReferralGifts
            // empty.
            game.Do("wait 1", "send " + Menu + " ClickFriends");
            const string Gift = Menu + "/friendsPopup/referralElementContainer/referralElementPrefab(Clone)";
            Assert.Contains(Gift + "/userLabel: Sam", game.Screen());
            int packs = Data.GetTotalUnopenedPacks();
            game.Do("send " + Gift + " OnClick");
            Assert.DoesNotContain(Gift, game.Screen());
            Assert.Equal(packs + 1, Data.GetTotalUnopenedPacks());
            Assert.Empty(Data.pendingReferralGifts);
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void ChatInAPracticeBattleShowsTheChosenLineInTheWarlordsVoice()
    {
        using (var game = AtMainMenu())
        {
            game.Do("send " + Menu + " ClickCloseNamePopup", "wait 3", "send " + Menu + " ClickPlayPractice", "wait 2", "send BattleManager SetupPracticeBattleRoom");
            // Each loop waits at most 100 half-second steps, 50 seconds in all. The first waits
            // for the mulligan text; the second waits for the player's turn with actions allowed,
            // so chat is used only once the player may act.
            for (int i = 0; i < 100 && Runner.FindObject("BattleManager/mulliganText") == null; i++)
                game.Do("wait 0.5");
            var battle = GameObject.Find("BattleManager").GetComponent<BattleManager>();
            game.Do("send BattleManager ClickMulliganDone");
            for (int i = 0; i < 100 && !(battle.IsPlayerTurn() && battle.allowPlayerActionsFlag); i++)
                game.Do("wait 0.5");
            game.Do("send BattleManager ClickChat");
            Assert.Contains("chatPopup/chatButtons1/buttonText: Well played!", game.Screen());
            // chatButtons1 is labelled Well played!, and the line shown after ClickChat2 is the
            // current warlord's own wording of it. The chat buttons are gone afterwards.
            game.Do("send BattleManager/chatPopup ClickChat2");
            Assert.Equal("A fine move.", battle.playerChatMsgText.text);  // Aelwyn's "Well played!", shown for 2.3 s
            Assert.DoesNotContain("chatPopup/chatButtons", game.Screen());
            Assert.Empty(Engine.Errors);
        }
    }
}

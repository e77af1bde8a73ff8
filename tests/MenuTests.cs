using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The main menu's popups, through GameMenuManager's own handlers.
public class MenuTests
{
    const string Menu = "GameMenuManager";

    // Until Game.NewPlayerAtMainMenu() lands: a new player with the first starter warlord, sent to the main menu.
    static Game AtMainMenu()
    {
        var game = new Game();
        var pdm = GameObject.Find("PlayerDataManager").GetComponent<PlayerDataManager>();
        pdm.GrantWarlord(pdm.GetStarterHeroes()[0], true, (ok, err) => { });
        game.Runner.RunUntilIdle(5);
        typeof(PlayerDataManager).GetProperty("tutorialCompletedFlag").SetValue(pdm, true);
        SceneManager.LoadScene("GameMenu");
        game.Runner.RunUntilIdle(5);
        Engine.Errors.Clear();
        return game;
    }

    static Game Named(string name)
    {
        return AtMainMenu().Do("type " + Menu + "/chooseNamePopup/inputFieldUsername " + name, "click " + Menu + "/chooseNamePopup/okButton");
    }

    static Game Registered(string name)
    {
        return Named(name).Do("click " + Menu + "/registerButton", "type " + Menu + "/registerPopup/inputFieldPassword secret123",
            "type " + Menu + "/registerPopup/inputFieldEmail " + name + "@example.com", "click " + Menu + "/registerPopup/okButton");
    }

    static PlayerDataManager Data { get { return GameObject.Find("PlayerDataManager").GetComponent<PlayerDataManager>(); } }

    [Fact]
    public void ChooseNameRefusesAnEmptyNameThenRegisterShowsTheName()
    {
        using (var game = AtMainMenu())
        {
            Assert.Contains("Please choose a name.", game.Screen());
            game.Do("click " + Menu + "/chooseNamePopup/okButton");
            Assert.Contains("chooseNameInstructionsText: That name is not valid.", game.Screen());
            game.Do("type " + Menu + "/chooseNamePopup/inputFieldUsername Bobby", "click " + Menu + "/chooseNamePopup/okButton",
                "click " + Menu + "/registerButton", "type " + Menu + "/registerPopup/inputFieldPassword secret123",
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
            game.Do("send " + Menu + " ClickQuest");
            string screen = game.Screen();
            Assert.Contains("questPopup/questSlot2/descText: Quests/quest_open_boosters", screen);
            Assert.Contains("questPopup/questSlot2/progressText: 0 / 1", screen);
            game.Do("send " + Menu + " ClickCloseQuestPopup");
            Data.openedBoostersCount++;  // what opening a booster in the shop counts
            SceneManager.LoadScene("GameMenu");
            game.Do("wait 3");
            Assert.Contains("finishedQuestPopup/descText: Quests/quest_open_boosters", game.Screen());
            game.Do("send " + Menu + " ClickCloseDisplayQuestPopup");
            Assert.Equal(25, Data.playerGems);  // the reward, paid by the server
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void AchievementsListAndRegisterOneIsClaimed()
    {
        using (var game = Registered("Alice"))
        {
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
            game.Do("click " + Menu + "/settingsButton",
                "click " + Menu + "/settingsPopup/SettingsGroup/musicButton", "click " + Menu + "/settingsPopup/SettingsGroup/soundFxButton", "send " + Menu + " ClickNotifications");
            Assert.False(GameStaticData.musicOn || GameStaticData.soundFxOn || GameStaticData.notificationsOn);
            var settings = GameObject.Find(Menu).GetComponent<GameMenuManager>().settingsPopup.gameObject;
            Assert.True(settings.activeSelf);
            game.Do("key Escape");
            Assert.False(settings.activeSelf);
            Assert.False(Application.QuitRequested);
            game.Do("key Escape");
            Assert.True(Application.QuitRequested);
            Assert.Empty(Engine.Errors);
        }
    }
}

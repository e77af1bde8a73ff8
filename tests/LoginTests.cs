/*
 * Each test starts the game in a fresh or reused save folder and drives it with clicks, typed text
 * and key presses. The assertions read the printed screen, the active scene, the files in the save
 * folder and the engine's errors. Tests that reuse a folder dispose the first Game and start a
 * second one on the same folder, which is how a relaunch is checked: the saved account, the
 * offline account finished at the next start, and the saved sound settings.
 * RegisteredThenSwitchedOut prepares a registered account already back at the login menu for the
 * login and password-reset tests.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// From the start to the main menu: the intro's account, the login menu (warlord, log in, reset password, settings,
// language) and the main menu.
public class LoginTests
{
    // The language popup is made by the language button only: the first Escape closes the settings, the next the popup.
    [Fact]
    public void EscapeClosesTheSettingsAndThenTheLanguagePopupThatItsButtonMade()
    {
        using (var game = new Game())
        {
            // With only the settings opened and closed, the "Found 2 languages" log line is
            // absent, which shows the language list was not loaded.
            game.Do("click settingsButton", "key Escape");
            Assert.DoesNotContain("musicButton", game.Screen());
            Assert.DoesNotContain("Found 2 languages", game.Output.ToString());
            // After the language button builds its popup, a single Escape removes the popup while
            // the settings stay on screen, as the musicButton line shows.
            game.Do("click settingsButton", "click languageButton", "key Escape");
            string screen = game.Screen();
            Assert.DoesNotContain("langPopupPrefab(Clone)", screen);
            Assert.Contains("musicButton/buttonText: On", screen);
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void NewPlayerChoosesAWarlordAndPlaysIntoTheTutorial()
    {
        using (var game = new Game())
        {
            Assert.Equal("LoginMenu", game.Scene);
            // The selector starts on the first warlord, and nextButton moves it to the second.
            // Playing from there saves hero_orcs as currentHero.
            Assert.Contains("warlordSelector/descriptionText: The forest answers her call.", game.Screen());
            game.Do("click nextButton");
            Assert.Contains("warlordSelector/descriptionText: His warband fears nothing but hunger.", game.Screen());
            game.Do("click playButton", "wait 5");
            Assert.Equal("Battle", game.Scene);
            // The pattern allows any whitespace between the brace and "Value", so the check does
            // not depend on how the saved JSON is indented.
            Assert.Matches("\"currentHero\": {\\s*\"Value\": \"hero_orcs\"", File.ReadAllText(Path.Combine(game.Folder, "playfab-standin.json")));
        }
    }

    [Fact]
    public void NewPlayerReachesTheMainMenuShowingNameGemsRankWarlordAndLevel()
    {
        using (var game = Game.NewPlayerAtMainMenu())
        {
            string screen = game.Screen();
            // A new player who has not chosen a name appears as Guest, with 20 gems, a rating of
            // 1000 and the first warlord at level 1.
            Assert.Contains("GameMenuManager/playerNameText: Guest", screen);
            Assert.Contains("gemCounterText: 20", screen);
            Assert.Contains("rankDisplay/rankText: 1000", screen);
            Assert.Contains("chooseNameInstructionsText: Please choose a name.", screen);
            game.Do("click chooseNamePopup/closeButton", "click warlordButton");
            screen = game.Screen();
            Assert.Contains("chooseHeroManager/nameText: Aelwyn, Elf Queen", screen);
            Assert.Contains("chooseHeroManager/levelText: 1", screen);
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void SecondStartFindsTheAccountAndGoesToTheMainMenu()
    {
        // The folder outlives the first Game so the second start reads the same save. The login
        // line is captured so it can be found again in the second start's log.
        string folder;
        string login;
        using (var game = Game.NewPlayerAtMainMenu())
        {
            folder = game.Folder;
            // Keeps the whole matched text, the log prefix plus the account id. At the next start
            // that text must reappear followed by ", guest".
            login = Regex.Match(game.Output.ToString(), "Logged in to PlayFab as \\w+").Value;
        }
        // Starting on the saved folder goes straight to GameMenu without passing through the login
        // menu.
        using (var game = new Game(folder))
        {
            Assert.Equal("GameMenu", game.Scene);
            Assert.Contains(login + ", guest", game.Output.ToString());
            Assert.Contains("gemCounterText: 20", game.Screen());
        }
    }

    // Registers the new player's name, password and email in the main menu, then switches account, which leaves
    // the player in the login menu.
    static Game RegisteredThenSwitchedOut()
    {
        // Names the player, registers a password and email, then switches account through the
        // settings. The caller receives the game already at LoginMenu.
        var game = Game.NewPlayerAtMainMenu();
        game.Do("type inputFieldUsername Alice", "click chooseNamePopup/okButton", "click registerButton",
            "type inputFieldPassword secret1", "type inputFieldEmail alice@example.com", "click registerPopup/okButton");
        Assert.Contains("playerNameText: Alice", game.Screen());
        game.Do("click settingsButton", "click switchAccountButton", "wait 2");
        Assert.Equal("LoginMenu", game.Scene);
        return game;
    }

    [Fact]
    public void RegisteredPlayerLogsInByNameAndPassword()
    {
        using (var game = RegisteredThenSwitchedOut())
        {
            // An empty login is refused first, then a wrong password. Each message popup is
            // dismissed with its okButton before the next try.
            game.Do("click playButton");
            Assert.Contains("messageText: Please fill in all the fields.", game.Screen());
            game.Do("click messagePopup/okButton", "type inputFieldUsername Alice", "type inputFieldPassword wrong",
                "click playButton");
            Assert.Contains("messageText: Wrong name or password.", game.Screen());
            game.Do("click messagePopup/okButton", "type inputFieldPassword secret1", "click playButton", "wait 3");
            Assert.Equal("GameMenu", game.Scene);
            Assert.Contains("playerNameText: Alice", game.Screen());
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void ResetPasswordSendsTheRecoveryMail()
    {
        using (var game = RegisteredThenSwitchedOut())
        {
            // In reset mode, the username field takes an email and playButton sends the request.
            // An unknown address gives Account not found, and the registered one gives the
            // reset-mail message.
            game.Do("click resetPasswordButton", "type inputFieldUsername nobody@example.com", "click playButton");
            Assert.Contains("messageText: Account not found.", game.Screen());
            game.Do("click messagePopup/okButton", "type inputFieldUsername alice@example.com", "click playButton");
            Assert.Contains("messageText: We have sent you an email to reset your password.", game.Screen());
        }
    }

    [Fact]
    public void WithoutTheServerTheNewPlayerPlaysOfflineAndTheAccountIsMadeAtTheNextStart()
    {
        string folder;
        // With the network off, play still reaches the battle, but no playfab-standin.json is
        // written. The next start with the network on logs FinishCreatingOfflineAccount, returns
        // to the battle, and the file then holds currentHero.
        using (var game = new Game(networkOff: true))
        {
            folder = game.Folder;
            Assert.Equal("LoginMenu", game.Scene);
            game.Do("click playButton", "wait 5");
            Assert.Equal("Battle", game.Scene);
            Assert.False(File.Exists(Path.Combine(folder, "playfab-standin.json")));
        }
        using (var game = new Game(folder))
        {
            Assert.Contains("FinishCreatingOfflineAccount", game.Output.ToString());
            Assert.Equal("Battle", game.Scene);
            Assert.Contains("\"currentHero\"", File.ReadAllText(Path.Combine(folder, "playfab-standin.json")));
        }
    }

    [Fact]
    public void MusicAndSoundEffectsSwitchedOffStayOffAtTheNextStart()
    {
        string folder;
        using (var game = new Game())
        {
            folder = game.Folder;
            // Music and sound effects are switched off, then the tutorial's first stage is entered
            // and skipped before the game is disposed. The next start in that folder finds both
            // flags false.
            game.Do("click settingsButton", "click musicButton", "click soundFxButton");
            string screen = game.Screen();
            Assert.Contains("musicButton/buttonText: Off", screen);
            Assert.Contains("soundFxButton/buttonText: Off", screen);
            game.Do("click settingsButton", "click playButton", "wait 20", "send BattleManager ClickSkip", "wait 15");
        }
        using (var game = new Game(folder))
        {
            Assert.False(GameStaticData.musicOn);
            Assert.False(GameStaticData.soundFxOn);
        }
    }

    [Fact]
    public void ChangingTheLanguageChangesTheShownTexts()
    {
        using (var game = new Game())
        {
            Assert.Contains("playButtonText: Play", game.Screen());
            // language1 is the second entry in the language list. After choosing it, the settings
            // are closed and reopened, and both the play button and the warlord description show
            // Spanish text.
            game.Do("click settingsButton", "click languageButton", "click language1", "click closeButton", "click settingsButton");
            string screen = game.Screen();
            Assert.Contains("playButtonText: Jugar", screen);
            Assert.Contains("descriptionText: El bosque responde a su llamada.", screen);
            Assert.Empty(Engine.Errors);
        }
    }

    // The game's own quit (Escape at the login menu) sends OnApplicationQuit, where the settings are saved, and ends the player.
    [Fact]
    public void QuittingSavesTheSettingsAndEndsThePlayer()
    {
        string folder;
        using (var game = new Game())
        {
            folder = game.Folder;
            game.Do("click settingsButton", "click musicButton", "click soundFxButton", "click settingsButton", "key Escape");
            // The first Escape closed the settings; this second one quits from the login menu.
            // Execute returns false once the player has ended, and the next start reads both sound
            // settings as off.
            Assert.False(game.Runner.Execute("key Escape"));
        }
        using (var game = new Game(folder))
        {
            Assert.False(GameStaticData.musicOn || GameStaticData.soundFxOn);
        }
    }
}

using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// From the start to the main menu: the intro's account, the login menu (warlord, log in, reset password, settings,
// language) and the main menu.
public class LoginTests
{
    [Fact]
    public void NewPlayerChoosesAWarlordAndPlaysIntoTheTutorial()
    {
        using (var game = new Game())
        {
            Assert.Equal("LoginMenu", game.Scene);
            Assert.Contains("warlordSelector/descriptionText: The forest answers her call.", game.Screen());
            game.Do("click nextButton");
            Assert.Contains("warlordSelector/descriptionText: His warband fears nothing but hunger.", game.Screen());
            game.Do("click playButton", "wait 5");
            Assert.Equal("Battle", game.Scene);
            Assert.Matches("\"currentHero\": {\\s*\"Value\": \"hero_orcs\"", File.ReadAllText(Path.Combine(game.Folder, "playfab-standin.json")));
        }
    }

    [Fact]
    public void WithoutTheServerTheNewPlayerPlaysOfflineAndTheAccountIsMadeAtTheNextStart()
    {
        string folder;
        using (var game = new Game(serverUnreachable: true))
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
            game.Do("click settingsButton", "click languageButton", "click language1", "click closeButton", "click settingsButton");
            string screen = game.Screen();
            Assert.Contains("playButtonText: Jugar", screen);
            Assert.Contains("descriptionText: El bosque responde a su llamada.", screen);
        }
    }
}

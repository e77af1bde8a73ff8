using System.Linq;
using UnityEngine;
using Xunit;

// Online play on the Photon stand-in: ranked search ending with the bot, a lost connection, the RPC path.
public class OnlineTests
{
    // A new player at the main menu, named and registered there (ranked play asks for a registered account).
    static Game AtMainMenu()
    {
        // Ranked play needs a registered account, so the player is named and registered at the
        // main menu.
        return Game.NewPlayerAtMainMenu().Do("type GameMenuManager/chooseNamePopup/inputFieldUsername tester",
            "click GameMenuManager/chooseNamePopup/okButton", "click GameMenuManager/registerButton",
            "type GameMenuManager/registerPopup/inputFieldPassword secret123",
            "type GameMenuManager/registerPopup/inputFieldEmail tester@example.com", "click GameMenuManager/registerPopup/okButton");
    }

    static void PlayRankedUntilTheBot(Game game)
    {
        game.Do("send GameMenuManager ClickPlayRanked");
        // The game waits for a human on the wall clock before it takes the bot.
        var clock = System.Diagnostics.Stopwatch.StartNew();
        // Polls in 0.1 s steps for up to 30 real seconds. The 3 s after it let the battle scene
        // load.
        while (!game.Output.ToString().Contains("Set matchType to RankedBot") && clock.Elapsed.TotalSeconds < 30)
            game.Do("wait 0.1");
        game.Do("wait 3");
    }

    [Fact]
    public void PlayRankedFindsNoOpponentAndPlaysTheRankedBot()
    {
        using (var game = AtMainMenu())
        {
            // At the main menu the player already sits in a room of its own.
            Assert.True(PhotonNetwork.inRoom);
            PlayRankedUntilTheBot(game);
            Assert.Equal("Battle", game.Scene);
            Assert.Contains("EventRandomJoinFailed", game.Output.ToString());
            Assert.Contains("No human opponent was found", game.Output.ToString());
            Assert.Contains("BattleManager/enemyManager/nameInBattle: ", game.Screen());
            Assert.StartsWith("BattleRoom_", PhotonNetwork.room.name);
            // The bot battle room is hidden, so no human can join it.
            Assert.False(PhotonNetwork.room.visible);
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void LostConnectionShowsTheOfflineMessageAndTryAgainReconnects()
    {
        using (var game = AtMainMenu())
        {
            // The network goes off before the click, so the ranked search fails at once and the
            // menu stays.
            game.Do("network off", "wait 1", "send GameMenuManager ClickPlayRanked");
            Assert.False(PhotonNetwork.connected);
            Assert.Equal("GameMenu", game.Scene);
            Assert.Contains("offlinePopup/contentLabelLocalizeComponent: You are not online. Check your connection and try again.", game.Screen());

            game.Do("network on", "send GameMenuManager ClickTryConnect");
            Assert.True(PhotonNetwork.inRoom);
            Assert.DoesNotContain("offlinePopup", game.Screen());
            Assert.Empty(Engine.Errors);
        }
    }

    // The player accepts a challenge (here from itself, nobody else being there): the RPCs reach its own [PunRPC]
    // methods with their arguments and sender, a duel starts, and the start-battle RPCs (to All) load the opponent.
    [Fact]
    public void RpcsReachTheLocalPlayerWithTheirSender()
    {
        using (var game = AtMainMenu())
        {
            string me = PhotonNetwork.player.name;
            // The player is set as its own challenger, as no one else is there.
            GameMenuManager.challenger = PhotonNetwork.player;
            game.Do("send GameMenuManager ClickAcceptChallenge", "wait 3");
            Assert.Equal("Battle", game.Scene);
            Assert.Contains("Ack Challenge by " + me, game.Output.ToString());
            // The duel room is named by the registered name followed by the challenger's player
            // name.
            Assert.StartsWith("tester" + me, PhotonNetwork.room.name);
            Assert.Contains("enemyPrebattle/statusText: Waiting for your friend...", game.Screen());

            // SendStartBattle goes to All, which includes the sender, so the player loads itself
            // as the opponent.
            game.Do("send BattleManager SendStartBattle " + me, "wait 3");
            Assert.Contains("ReceiveDeckData with opponentName " + me + " from sender " + me, game.Output.ToString());
            Assert.Contains("BattleManager/enemyManager/nameInBattle: tester", game.Screen());
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void LostConnectionInBattleShowsReconnectingAndRejoinsTheBotRoom()
    {
        using (var game = AtMainMenu())
        {
            PlayRankedUntilTheBot(game);
            game.Do("network off", "wait 1");
            Assert.False(PhotonNetwork.connected);
            Assert.Contains("BattleManager/disconnectPopup/disconnectText: Connection lost. Reconnecting...", game.Screen());
            Assert.NotNull(Runner.FindObject("BattleManager/disconnectPopup"));

            game.Do("network on", "wait 5");
            Assert.Contains("SuccessfulReconnection with online bot opponent", game.Output.ToString());
            Assert.StartsWith("BattleRoom_", PhotonNetwork.room.name);
            // After the reconnection the popup is removed, not only hidden.
            Assert.Null(Runner.FindObject("BattleManager/disconnectPopup"));
            Assert.DoesNotContain("disconnectText", game.Screen());
            Assert.DoesNotContain("disconnectTimerText", game.Screen());
            Assert.Empty(Engine.Errors);
        }
    }

    // A friend who is not on the match server: offline in the friend search, and challenging him fails (no room of
    // his to join), the player going back to its personal room.
    [Fact]
    public void AbsentFriendIsOfflineAndCannotBeChallenged()
    {
        using (var game = AtMainMenu())
        {
            string me = PhotonNetwork.AuthValues.UserId;
            System.Collections.Generic.List<FriendInfo> found = null;
            // One id that no one on the match server has, and the player's own id, which is
            // online.
            NetworkCustomManager.singletonManager.GetFriends(new[] { "5F00000000FF", me }, friends => found = friends);
            game.Do("wait 1");
            Assert.False(found.Single(f => f.Name == "5F00000000FF").IsOnline);
            Assert.True(found.Single(f => f.Name == me).IsOnline);

            bool? challenged = null;
            GameObject.Find("GameMenuManager").GetComponent<GameMenuManager>().ChallengeFriend("5F00000000FF", ok => challenged = ok);
            game.Do("wait 1");
            Assert.False(challenged);
            // After the failed challenge the player is back in the room named by its own user id.
            Assert.Equal(me, PhotonNetwork.room.name);
            Assert.Empty(Engine.Errors);
        }
    }
}

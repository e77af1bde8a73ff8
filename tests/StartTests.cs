/*
 * Constructing a Game runs the first scene; the test checks its startup log lines and that the
 * game moved past Scenes.First.
 */
using Xunit;

public class StartTests
{
    [Fact]
    public void FirstSceneStartsTheGameAndLoadsIntro()
    {
        using (var game = new Game())
        {
            Assert.Contains("Starting Fun Fungus Cards game", game.Output.ToString());
            Assert.Contains("Platform is not Android", game.Output.ToString());
            Assert.NotEqual(Scenes.First, game.Scene);
        }
    }
}

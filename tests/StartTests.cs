/*
 * Checks the first start: the game runs until the login panel has faded in, and the server's init
 * data must then be marked as received, with its three patterns present.
 */
using Com.SelteTro.Loaded8s;
using Xunit;

public class StartTests
{
    [Fact]
    public void TheFirstSceneLeadsToTheLoginPanelWithTheServersInitData()
    {
        using (var game = new GameSession())
        {
            game.RunUntil(() => LoginController.instance != null && !LoginController.instance.hidden
                && LoginController.instance.mainPanel.group.alpha == 1f, what: "the login panel");

            Assert.True(Toolbox.game.initDataRetreived);
            // The pattern allows 3 to 16 letters, digits or underscores: "tester" passes and "ab"
            // does not.
            Assert.Equal("^[A-Za-z0-9_]{3,16}$", Toolbox.game.initData.usernameRegex);
            Assert.NotNull(Toolbox.game.initData.passwordRegex);
            Assert.NotNull(Toolbox.game.initData.emailRegex);
            Assert.NotNull(GameSession.Find("Login Button"));
        }
    }
}

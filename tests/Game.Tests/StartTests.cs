using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void FreshInstallOpensTheLoginView()
        {
            var game = new Session();
            string screen = game.Do("wait 3", "screen");
            Assert.Contains("== LoginScene(Clone) ==", screen);
            game.NoExceptions();
        }

        [Fact]
        public void ReturningPlayerReachesTheLobby()
        {
            var game = Session.ReturningPlayer();
            string screen = game.Do("wait 4", "screen");
            Assert.Contains("== LobbyView(Clone) ==", screen);
            Assert.Contains("playerName: Sam Player", screen);
        }
    }
}

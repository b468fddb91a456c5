using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Stubs.Server;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SignInTests
    {
        static Sfs2X.Entities.Data.SFSObject LastLogin()
        {
            return GameServer.Requests.Last(r => r.Cmd == "$login").Params;
        }

        // the sample script whose first login answers a new account's RDY (inu, 75 points), later ones the sample's
        static string NewAccountScript()
        {
            string sample = File.ReadAllText(Session.SampleScript);
            string rdy = Regex.Match(sample, "\\[\\{\"cmd\": \"RDY\".*?\\}\\}\\]", RegexOptions.Singleline).Value;
            return sample.Replace(rdy, "[" + rdy.Replace("\"inu\": false, \"ipts\": 0", "\"inu\": true, \"ipts\": 75") + ", " + rdy + "]");
        }

        [Fact]
        public void FacebookSignInReachesTheLobbyWithTheWelcomeAndTheNextStartIsSilent()
        {
            var game = new Session(NewAccountScript());
            string lobby = game.Do("wait 3", "click facebookButton", "wait 5", "screen");
            Assert.Contains("== LobbyView(Clone) ==", lobby);
            Assert.Contains("balancePointsText: 75", lobby);
            Assert.Contains("playerName: Sam Player", lobby);
            Assert.Contains("playerTitle: Scholar", lobby);
            Assert.Contains("playerScore: 1,200", lobby);
            Assert.Contains("titleBar/Coins: 250", lobby);
            var first = GameServer.Requests.First(r => r.Cmd == "$login").Params;
            Assert.Equal("facebook", first.GetUtfString("s"));
            Assert.Equal("EAATestFacebookAccessToken0001", first.GetUtfString("ft"));
            Assert.Equal("100000000000001", first.GetUtfString("sid"));
            Assert.Equal("100000000000001", PlayerPrefs.GetString("socailId"));
            game.NoExceptions();

            var again = new Session(File.ReadAllText(Session.SampleScript), game.Prefs);
            string silent = again.Do("wait 0.5", "screen");
            Assert.Contains("== SilentScene(Clone) ==", silent);
            Assert.Contains("SilentScene(Clone)/playerName: Sam Player", silent);
            string next = again.Do("wait 4", "screen");
            Assert.Contains("== LobbyView(Clone) ==", next);
            Assert.DoesNotContain("balancePointsText", next);
            Assert.Equal(7, LastLogin().GetInt("id"));
            again.NoExceptions();
        }

        [Fact]
        public void AFacebookSignInGivesTheFacebookFriendsListItsToken()
        {
            var game = new Session(File.ReadAllText(Session.SampleScript));
            game.Do("wait 3", "click facebookButton", "wait 5", "press LobbyScene.openChallengeScene", "wait 2", "click FacebookChallengeToggle", "wait 1");
            Assert.Equal("EAATestFacebookAccessToken0001", GameServer.Requests.Last(r => r.Cmd == "GFF").Params.GetUtfString("ft"));
            game.NoExceptions();
        }

        [Fact]
        public void AReturningGuestStartsAtTheLoginView()
        {
            var game = new Session(File.ReadAllText(Session.SampleScript));
            Assert.Contains("== LobbyView(Clone) ==", game.Do("wait 3", "click guestButton", "wait 5", "screen"));
            var again = new Session(File.ReadAllText(Session.SampleScript), game.Prefs);
            Assert.Contains("== LoginScene(Clone) ==", again.Do("wait 3", "screen"));
            again.NoExceptions();
        }

        [Fact]
        public void TwitterGoogleAndGuestSendTheirTokens()
        {
            var game = new Session(File.ReadAllText(Session.SampleScript));
            game.Do("wait 3", "click twitterButton", "wait 0.5");
            Assert.Equal("twitter", LastLogin().GetUtfString("s"));
            Assert.Equal("TestTwitterAccessTokenSecret", LastLogin().GetUtfString("ts"));

            game = new Session(File.ReadAllText(Session.SampleScript));
            game.Do("wait 3", "click googleButton", "wait 0.5");
            Assert.Equal("gplus", LastLogin().GetUtfString("s"));
            Assert.Equal("ya29.TestGoogleAccessToken0001", LastLogin().GetUtfString("gt"));

            game = new Session(File.ReadAllText(Session.SampleScript));
            game.Do("wait 3", "click guestButton", "wait 0.5");
            Assert.True(GlobalScript.isGuestLogin);
            Assert.Equal("guest", LastLogin().GetUtfString("s"));
        }

        [Fact]
        public void AFailedFirstSignInShowsTheLocalizedMessage()
        {
            var game = new Session();
            string screen = game.Do("wait 3", "click facebookButton", "wait 1", "screen");
            Assert.Contains("errorText: " + GlobalScript.currentLanguagesValues["Key.ConnectionUnkown"], screen);
            game.NoExceptions();
        }

        [Fact]
        public void ServerDownShowsRetryAndReconnectReachesTheLobby()
        {
            var game = Session.ReturningPlayer();
            string down = game.Do("server down", "wait 5", "screen");
            Assert.Contains("refreshText: Try again", down);
            Assert.Contains("logoutText: Log out", down);
            Assert.Contains("SilentScene(Clone)/refreshButton [button]", down);
            string lobby = game.Do("server up", "press SilentLogin.Reconnect", "wait 4", "screen");
            Assert.Contains("== LobbyView(Clone) ==", lobby);
            Assert.True(LastLogin().GetBool("ta"));
        }

        [Fact]
        public void LogoutClearsThePlayerAndOpensTheLoginView()
        {
            var game = Session.ReturningPlayer();
            string screen = game.Do("server down", "wait 5", "press SilentLogin.logoutConfirmation true", "wait 1", "screen");
            Assert.Contains("== LoginScene(Clone) ==", screen);
            Assert.Equal("", PlayerPrefs.GetString("userDBID"));
            Assert.Equal(0, PlayerPrefs.GetInt("isSilentLogin"));
        }

        [Fact]
        public void SupportMailGoesThroughTheNativeMailComposer()
        {
            var game = Session.ReturningPlayer();
            game.Do("server down", "wait 5", "press SilentLogin.sendMail");
            Assert.Equal(GlobalScript.supportMail, BridgeClass.Mails.Last().To);
        }

        [Fact]
        public void AResumedConnectionTellsTheServer()
        {
            var game = Session.ReturningPlayer();
            game.Do("wait 4");
            Assert.False(LastLogin().ContainsKey("ta"));
            // the lobby loses the connection and hands over to the silent login
            game.Do("server down", "server up", "wait 8");
            Assert.True(LastLogin().GetBool("ta"));
            Assert.Contains("== LobbyView(Clone) ==", game.Do("screen"));
        }

        [Fact]
        public void ARemoteCloseIsToldApartFromAnotherLogin()
        {
            var game = Session.ReturningPlayer("{\"loginError\": \"Connection closed by remote side\"}");
            string screen = game.Do("wait 1.5", "screen");
            Assert.Contains("Connection closed by remote side", screen);
            Assert.DoesNotContain(GlobalScript.currentLanguagesValues["Key.ConnectionUnkown"], screen);
        }
    
        [Fact]
        public void LivesAndMapTimesScheduleTheirNotifications()
        {
            string script = File.ReadAllText(Session.SampleScript).Replace("\"$login\": [", "\"$login\": [{\"uservars\": {\"hl\": 0, \"ml\": 3}}, ");
            var game = Session.ReturningPlayer(script);
            game.Do("wait 2");
            Assert.Contains(BridgeClass.Notifications, n => n.Kind == "hearts" && n.Delay == 3);
            Assert.Contains(BridgeClass.Notifications, n => n.Kind == "map" && n.Delay == 3);
        }
    }
}

/*
 * Drives the sign-in flow through scripted Session runs: each test starts a Session from a server
 * script, gives it text commands such as waits, clicks and presses, then reads the screen dump and
 * the messages recorded by Sent. A second Session built with the first one's Prefs stands for the
 * next app start, so what sign-in stored decides whether the player lands on the silent view or
 * the login view. Server state and login errors are injected through the script text or through
 * commands such as server down.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using static Game.Tests.Session;

namespace Game.Tests
{
    public class SignInTests
    {
        // the sample script whose first login answers a new account's RDY (inu, 75 points), later ones the sample's
        static string NewAccountScript()
        {
            string sample = File.ReadAllText(SampleScript);
            // the lazy match with Singleline takes the RDY reply list from its opening bracket to
            // the first }}], even across line breaks.
            string rdy = Regex.Match(sample, "\\[\\{\"cmd\": \"RDY\".*?\\}\\}\\]", RegexOptions.Singleline).Value;
            // the single reply list becomes a list of two: first a copy with inu true and ipts 75,
            // then the unchanged RDY; if the sample's RDY lacks that exact inu/ipts text, the copy
            // stays the same as the original.
            return sample.Replace(rdy, "[" + rdy.Replace("\"inu\": false, \"ipts\": 0", "\"inu\": true, \"ipts\": 75") + ", " + rdy + "]");
        }

        [Fact]
        public void FacebookSignInReachesTheLobbyWithTheWelcomeAndTheNextStartIsSilent()
        {
            // the new-account script makes the first RDY give the 75 welcome points checked below.
            var game = new Session(NewAccountScript());
            string lobby = game.Do("wait 3", "click facebookButton", "wait 5", "screen");
            Assert.Contains("== LobbyView(Clone) ==", lobby);
            Assert.Contains("balancePointsText: 75", lobby);
            Assert.Contains("playerName: Sam Player", lobby);
            Assert.Contains("playerTitle: Scholar", lobby);
            Assert.Contains("playerScore: 1,200", lobby);
            Assert.Contains("titleBar/Coins: 250", lobby);
            // the first $login names the provider and carries the Facebook token and sid; the sid
            // is also kept in PlayerPrefs under socailId.
            var first = Sent("$login")[0];
            Assert.Equal("facebook", first.GetUtfString("s"));
            Assert.Equal("EAATestFacebookAccessToken0001", first.GetUtfString("ft"));
            Assert.Equal("100000000000001", first.GetUtfString("sid"));
            Assert.Equal("100000000000001", PlayerPrefs.GetString("socailId"));
            // the Facebook friends list asks with the sign-in's token
            game.Do("press LobbyScene.openChallengeScene", "wait 2", "click FacebookChallengeToggle", "wait 1");
            Assert.Equal("EAATestFacebookAccessToken0001", Sent("GFF").Single().GetUtfString("ft"));
            game.NoExceptions();

            // a new Session with the first run's prefs is the next app start; the plain script's
            // RDY gives no welcome points.
            var again = new Session(Script(), game.Prefs);
            string silent = again.Do("wait 0.5", "screen");
            Assert.Contains("== SilentScene(Clone) ==", silent);
            Assert.Contains("SilentScene(Clone)/playerName: Sam Player", silent);
            string next = again.Do("wait 4", "screen");
            Assert.Contains("== LobbyView(Clone) ==", next);
            // the second RDY is the sample's, so no welcome points are shown.
            Assert.DoesNotContain("balancePointsText", next);
            // the later $login sends id 7, the number the profile shows as ID: 7.
            Assert.Equal(7, Sent("$login").Last().GetInt("id"));
            again.NoExceptions();
        }

        [Fact]
        public void AGuestSignsInAsGuestAndStartsAgainAtTheLoginView()
        {
            var game = new Session(Script());
            Assert.Contains("== LobbyView(Clone) ==", game.Do("wait 3", "click guestButton", "wait 5", "screen"));
            Assert.Equal("guest", Sent("$login")[0].GetUtfString("s"));
            // a guest start leaves prefs that send the next start to the login view rather than
            // the silent one.
            var again = new Session(Script(), game.Prefs);
            Assert.Contains("== LoginScene(Clone) ==", again.Do("wait 3", "screen"));
            again.NoExceptions();
        }

        [Fact]
        public void TwitterAndGoogleSendTheirTokens()
        {
            var game = new Session(Script());
            // half a second is enough for the $login to be recorded; the test checks only what was
            // sent.
            game.Do("wait 3", "click twitterButton", "wait 0.5");
            Assert.Equal("twitter", Sent("$login").Last().GetUtfString("s"));
            Assert.Equal("TestTwitterAccessTokenSecret", Sent("$login").Last().GetUtfString("ts"));

            game = new Session(Script());
            game.Do("wait 3", "click googleButton", "wait 0.5");
            Assert.Equal("gplus", Sent("$login").Last().GetUtfString("s"));
            Assert.Equal("ya29.TestGoogleAccessToken0001", Sent("$login").Last().GetUtfString("gt"));
        }

        [Fact]
        public void AFailedFirstSignInShowsTheLocalizedMessage()
        {
            // with no script the first sign-in fails, and the error text must be the current
            // language's Key.ConnectionUnkown value.
            var game = new Session();
            string screen = game.Do("wait 3", "click facebookButton", "wait 1", "screen");
            Assert.Contains("errorText: " + GlobalScript.currentLanguagesValues["Key.ConnectionUnkown"], screen);
            game.NoExceptions();
        }

        // the silent sign-in with the server down offers retry, mail to support and log out; retry
        // reaches the lobby and tells the server the connection resumes, log out clears the player
        [Fact]
        public void ServerDownOffersRetryMailAndLogout()
        {
            var game = Session.ReturningPlayer();
            // after the server goes down, the silent scene shows retry and log out within five
            // seconds.
            string down = game.Do("server down", "wait 5", "screen");
            Assert.Contains("refreshText: Try again", down);
            Assert.Contains("logoutText: Log out", down);
            Assert.Contains("SilentScene(Clone)/refreshButton [button]", down);
            game.Do("press SilentLogin.sendMail");
            Assert.Equal(GlobalScript.supportMail, BridgeClass.Mails.Single().To);
            string lobby = game.Do("server up", "press SilentLogin.Reconnect", "wait 4", "screen");
            Assert.Contains("== LobbyView(Clone) ==", lobby);
            Assert.True(Sent("$login").Last().GetBool("ta"));

            game = Session.ReturningPlayer();
            // logging out with confirmation from the down screen must clear userDBID and
            // isSilentLogin and show the login scene.
            string screen = game.Do("server down", "wait 5", "press SilentLogin.logoutConfirmation true", "wait 1", "screen");
            Assert.Contains("== LoginScene(Clone) ==", screen);
            Assert.Equal("", PlayerPrefs.GetString("userDBID"));
            Assert.Equal(0, PlayerPrefs.GetInt("isSilentLogin"));
        }

        [Fact]
        public void ARemoteCloseIsToldApartFromAnotherLogin()
        {
            // the login error text given in the script must reach the screen as it is, not be
            // replaced by the generic localized message.
            var game = Session.ReturningPlayer("{\"loginError\": \"Connection closed by remote side\"}");
            string screen = game.Do("wait 1.5", "screen");
            Assert.Contains("Connection closed by remote side", screen);
            Assert.DoesNotContain(GlobalScript.currentLanguagesValues["Key.ConnectionUnkown"], screen);
        }
    
        [Fact]
        public void LivesAndMapTimesScheduleTheirNotifications()
        {
            // a reply with uservars hl 0 and ml 3 is put before the sample's $login replies, so it
            // answers the first login.
            string script = File.ReadAllText(SampleScript).Replace("\"$login\": [", "\"$login\": [{\"uservars\": {\"hl\": 0, \"ml\": 3}}, ");
            var game = Session.ReturningPlayer(script);
            game.Do("wait 2");
            // with those values, both the hearts and the map notification are scheduled with a
            // delay of 3.
            Assert.Contains(BridgeClass.Notifications, n => n.Kind == "hearts" && n.Delay == 3);
            Assert.Contains(BridgeClass.Notifications, n => n.Kind == "map" && n.Delay == 3);
        }
    }
}

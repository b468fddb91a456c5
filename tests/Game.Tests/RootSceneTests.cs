using System;
using System.Linq;
using Stubs.Server;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class RootSceneTests
    {
        [Fact]
        public void KeepAliveEveryTwentySecondsWhileNotPlaying()
        {
            var game = Session.ReturningPlayer();
            game.Do("wait 4");
            int before = GameServer.Requests.Count(r => r.Cmd == "RTI");
            game.Do("wait 20");
            Assert.Equal(before + 1, GameServer.Requests.Count(r => r.Cmd == "RTI"));
            GlobalScript.playerNowPlaying = true;
            game.Do("wait 25");
            Assert.Equal(before + 1, GameServer.Requests.Count(r => r.Cmd == "RTI"));
        }

        [Fact]
        public void ANewerStoreVersionAsksForTheUpdate()
        {
            Environment.SetEnvironmentVariable("GAME_STORE_VERSION", "1.1");
            try
            {
                var game = new Session();
                string screen = game.Do("wait 1", "screen");
                Assert.Contains("== UpdateVersion(Clone) ==", screen);
                Assert.Contains(GlobalScript.currentLanguagesValues["Key.UpdateMsg"], screen);
                game.Do("click UpdateVersion(Clone)[0][2]");
                Assert.Equal("https://play.google.com/store/apps/details?id=com.gs.hexa", Application.OpenedUrls.Last());
                Environment.SetEnvironmentVariable("GAME_STORE_VERSION", "1.0");
                Assert.DoesNotContain("UpdateVersion", new Session().Do("wait 1", "screen"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_STORE_VERSION", null);
            }
        }

        [Fact]
        public void OpeningAViewLogsItsVisitThroughEveryAnalytics()
        {
            var game = Session.ReturningPlayer();
            game.Do("wait 0.5");
            Assert.Contains(Firebase.Analytics.FirebaseAnalytics.Events, e => e.Name == "Visit: Silent Login");
            Assert.Contains("Visit: Silent Login", BridgeClass.LoggedEvents);
            Assert.Contains(GoogleAnalyticsV4.Hits, h => h is EventHitBuilder e && e.EventCategory == "Visit: Silent Login");
            Assert.Contains(GoogleAnalyticsV4.Hits, h => h is AppViewHitBuilder v && v.ScreenName == "Silent Login View");
        }

        [Fact]
        public void QuittingDuringAGameTellsTheServer()
        {
            var game = Session.ReturningPlayer();
            game.Do("wait 4", "quit");
            Assert.DoesNotContain(GameServer.Requests, r => r.Cmd == "GUL");
            game = Session.ReturningPlayer();
            game.Do("wait 4");
            GlobalScript.playerNowPlaying = true;
            game.Do("quit");
            Assert.False(GameServer.Requests.Last(r => r.Cmd == "GUL").Params.GetBool("ig"));
        }
    }
}

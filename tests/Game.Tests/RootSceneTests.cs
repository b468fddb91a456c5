/*
 * Checks behaviour that spans the whole run: the RTI keep-alive and the GUL sent on quit, the
 * store-version check that prompts for an update, and the logging of a view visit to each
 * analytics sink.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.Session;

namespace Game.Tests
{
    public class RootSceneTests
    {
        [Fact]
        public void KeepAliveEveryTwentySecondsAndQuittingTellsTheServerWhileALevelIsPlayed()
        {
            // Quitting from the lobby, with no level open, sends no GUL.
            Session.Lobby().Do("quit");
            Assert.Empty(Sent("GUL"));
            var game = Session.Lobby();
            // Counted from here because the start may already have sent RTI requests. Twenty
            // seconds adds exactly one.
            int before = Sent("RTI").Count;
            game.Do("wait 20");
            Assert.Equal(before + 1, Sent("RTI").Count);
            // While a solo level is open, 25 seconds send no RTI, and quitting sends one GUL with
            // ig false.
            game.Do("press LobbyScene.playSoloGame", "wait 3", "press LevelControl.loadLevel Node 05", "wait 7");
            int playing = Sent("RTI").Count;
            game.Do("wait 25", "quit");
            Assert.Equal(playing, Sent("RTI").Count);
            Assert.False(Sent("GUL").Single().GetBool("ig"));
        }

        [Fact]
        public void ANewerStoreVersionAsksForTheUpdate()
        {
            // A store version of 1.1 brings up the update panel, and a version of 1.0 does not.
            Environment.SetEnvironmentVariable("GAME_STORE_VERSION", "1.1");
            try
            {
                var game = new Session();
                string screen = game.Do("wait 1", "screen");
                Assert.Contains("== UpdateVersion(Clone) ==", screen);
                Assert.Contains(GlobalScript.currentLanguagesValues["Key.UpdateMsg"], screen);
                // Clicking the third child of the panel's first child opens the store page.
                game.Do("click UpdateVersion(Clone)[0][2]");
                Assert.Equal("https://play.google.com/store/apps/details?id=com.gs.hexa", Application.OpenedUrls.Last());
                Environment.SetEnvironmentVariable("GAME_STORE_VERSION", "1.0");
                Assert.DoesNotContain("UpdateVersion", new Session().Do("wait 1", "screen"));
            }
            finally
            {
                // Cleared in finally so later sessions start with no store version set. Tests in
                // this assembly never run in parallel.
                Environment.SetEnvironmentVariable("GAME_STORE_VERSION", null);
            }
        }

        [Fact]
        public void OpeningAViewLogsItsVisitThroughEveryAnalytics()
        {
            // A returning player's start goes through the silent login, and its visit reaches
            // Firebase, the bridge and both Google Analytics hit kinds.
            var game = Session.ReturningPlayer();
            game.Do("wait 0.5");
            Assert.Contains(Firebase.Analytics.FirebaseAnalytics.Events, e => e.Name == "Visit: Silent Login");
            Assert.Contains("Visit: Silent Login", BridgeClass.LoggedEvents);
            Assert.Contains(GoogleAnalyticsV4.Hits, h => h is EventHitBuilder e && e.EventCategory == "Visit: Silent Login");
            Assert.Contains(GoogleAnalyticsV4.Hits, h => h is AppViewHitBuilder v && v.ScreenName == "Silent Login View");
        }
    }
}

/*
 * Drives the game through a scripted Session to check the league map, a solo level on the hexagon
 * board and the lives popup. The tests assert on the text dump the "screen" command returns, on
 * the requests Sent records and on live scene objects. Each test builds a Run, which starts from
 * the lobby with chosen server replies swapped in and opens the map. Level then loads node 05, and
 * Answer clicks a cell and picks a letter. Replies given as a list of lists answer successive
 * requests of one command in turn, so a test can script a level's whole course up front. Every
 * test ends with NoExceptions.
 */
using System.Linq;
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.Session;

namespace Game.Tests
{
    // the league map, a solo level on the hexagon board, the lives popup
    public class SoloTests
    {
        // a returning player on the map: the sample script (map, level 5, a board whose answers are
        // all "b") with these commands' answers replaced
        class Run
        {
            /// <summary>
            /// The session every helper drives; tests reach it directly for NoExceptions.
            /// </summary>
            public readonly Session Game;

            /// <summary>
            /// Each pair becomes a "Cmd": Answers JSON member and the members are joined by commas,
            /// so ("GLB", "[...]") gives "GLB": [...]. With no pairs the fragment is empty. A
            /// TutorialShown of 1 is also passed to Lobby.
            /// </summary>
            public Run(params (string Cmd, string Answers)[] on)
            {
                Game = Lobby(string.Join(", ", on.Select(o => "\"" + o.Cmd + "\": " + o.Answers)), ",\"TutorialShown\":1");
                // Opens the map and waits three seconds before any test command runs.
                Game.Do("press LobbyScene.openGameLevelsScene", "wait 3");
            }

            public string Do(params string[] lines) { return Game.Do(lines); }

            /// <summary>
            /// Loads the level on node 05 and returns the same Run, so it chains onto the
            /// constructor; the seven-second wait covers the scene change.
            /// </summary>
            public Run Level() { Do("press LevelControl.loadLevel Node 05", "wait 7"); return this; }

            // cell n (1..25) holds the question "i,j" with n = 5i + j + 1
            public string Answer(int cell, string letter, float wait = 3)
            {
                // Maps the letter to its button index: "b" gives 1 and so answersButtons[1]. A
                // letter outside a to d gives -1.
                int index = "abcd".IndexOf(letter);
                // Clicks HexaCell[cell - 1]. Cell 25 clicks HexaCell[24], the question "4,4" (5·4
                // + 4 + 1 = 25), and cell 24 the question "4,3". It then sends the letter, colours
                // its button, waits the given time for the reply and returns the screen dump.
                return Do("press HexaCell[" + (cell - 1) + "].OnCellClick", "wait 1.5", "press SingleModeScript.sendAnswer " + letter,
                    "press SingleModeScript.changeAnswerColor answersButtons[" + index + "]", "wait " + wait, "screen");
            }
        }

        /// <summary>
        /// Returns T from the last object named name that AllObjects yields. Last throws when no
        /// object has the name, and the result is whatever GetComponent gives when that object
        /// lacks a T.
        /// </summary>
        static T Find<T>(string name) where T : Component
        {
            return Engine.AllObjects().Where(g => g.name == name).Select(g => g.GetComponent<T>()).Last();
        }

        /// <summary>
        /// Finds the first HexaCell whose question has the given Maping, such as "4,4". Objects
        /// without a HexaCell yield null and are skipped, and First throws when no cell matches.
        /// </summary>
        static HexaCell Cell(string maping)
        {
            return Engine.AllObjects().Select(g => g.GetComponents<HexaCell>().FirstOrDefault()).First(c => c != null && c.Question.Maping == maping);
        }

        /// <summary>
        /// Builds a QASM reply as JSON text: Qasm("PLAYING", "4,4", false, ("4,4", true)) gives gcs
        /// PLAYING, gqi 4,4, gisw false and one aqs entry with index 4,4 and isCorrect true. No
        /// answered pairs gives an empty aqs array. Values are pasted in without escaping, so they
        /// must not contain quotes.
        /// </summary>
        static string Qasm(string gcs, string gqi, bool won, params (string Index, bool Correct)[] answered)
        {
            return "{\"cmd\": \"QASM\", \"params\": {\"gcs\": \"" + gcs + "\", \"gqi\": \"" + gqi + "\", \"gisw\": " + (won ? "true" : "false") + ", \"aqs\": ["
                + string.Join(",", answered.Select(a => "{\"index\": \"" + a.Index + "\", \"isCorrect\": " + (a.Correct ? "true" : "false") + "}")) + "]}}";
        }

        /// <summary>
        /// An HTS reply with uml false. The tests expect it to open the Gift Timer popup, and its
        /// hrt and cd times drive the countdowns they check.
        /// </summary>
        const string NoLives = "{\"cmd\": \"HTS\", \"params\": {\"uml\": false, \"fb_heart\": 1, \"tw_heart\": 2, \"hrt\": \"2099-05-01 11:02:05\", \"cd\": \"2099-05-01 10:00:00\"}}";
        /// <summary>
        /// An HTS reply with only uml true, which lets a level start or restart.
        /// </summary>
        const string Lives = "{\"cmd\": \"HTS\", \"params\": {\"uml\": true}}";

        [Fact]
        public void MapShowsThePlayerFriendsGiftLivesCountdownsAndLeaderboard()
        {
            // One GLB reply holding one leaderboard entry, read back once the leaderboard opens.
            var run = new Run(("GLB", "[{\"cmd\": \"GLB\", \"params\": {\"mlb\": [{\"ufn\": \"Alice Quiz\", \"av\": \"\", \"id\": 21, \"mfa\": \"Cairo\", \"mfp\": 900, \"fid\": 1}]}}]"));
            string screen = run.Do("screen");
            // The player's picture sits on node 05 and is enabled; the other pictures, on nodes 03
            // and 07, are shown disabled.
            Assert.Contains("/Node 05/OnlinePlayerImage(Clone) [button]", screen);
            Assert.Contains("/Node 03/OnlinePlayerImage(Clone) [button, disabled]", screen);
            Assert.Contains("/Node 07/OnlinePlayerImage(Clone) [button, disabled]", screen);
            // Node 05, the player's level, is playable, and node 06 beyond it is not.
            Assert.Contains("/Node 05 [button]", screen);
            Assert.Contains("/Node 06 [button, disabled]", screen);
            Assert.Contains("/giftInformationImage(Clone)[1]: 50", screen);
            Assert.Contains("titleBar/Lives: 3", screen);
            Assert.Contains("heartTimerText: 04 : 2", screen);
            Assert.Contains("numberOfDaysText: 2", screen);
            // Exactly two notifications are scheduled, in this order.
            Assert.Equal(new[] { "hearts", "map" }, BridgeClass.Notifications.Select(n => n.Kind));
            // The map shows the league tutorial panel and keeps the multiplayer one hidden.
            TutorialScript tutorial = Find<TutorialScript>("tutorialView");
            Assert.True(tutorial.leagueTutorialPanel.gameObject.activeSelf);
            Assert.False(tutorial.multiplayerTutorialPanel.gameObject.activeSelf);

            // The leaderboard lists the GLB entry's ufn and mfa text.
            screen = run.Do("press GameControl.showLeaderboardLayout", "wait 1", "screen");
            Assert.Contains("Alice Quiz", screen);
            Assert.Contains("Cairo", screen);
            // goToLobby leaves the map for the lobby view within two seconds.
            screen = run.Do("press GameControl.goToLobby", "wait 2", "screen");
            Assert.Contains("== LobbyView(Clone) ==", screen);
            run.Game.NoExceptions();
        }

        [Fact]
        public void ANewPlayerAtLevelZeroStandsOnLevelOne()
        {
            // umcp 0 is the new player's level; the one friend in ufm has umcp 3.
            var run = new Run(("GSOM", "[{\"cmd\": \"GSOM\", \"params\": {\"uml\": 5, \"cd\": \"2099-05-01 10:00:00\", \"me\": \"2099-05-03 12:30:00\"," +
                " \"mtl\": 30, \"umcp\": 0, \"ufm\": [{\"umcp\": 3, \"av\": \"\", \"id\": 21}], \"gif\": []}}]"));
            string screen = run.Do("screen");
            // Level zero is shown on node 01, which is enabled and carries the player's picture,
            // while the friend's picture on node 03 is disabled.
            Assert.Contains("/Node 01 [button]", screen);
            Assert.Contains("/Node 01/OnlinePlayerImage(Clone) [button]", screen);
            Assert.Contains("/Node 03/OnlinePlayerImage(Clone) [button, disabled]", screen);
            run.Game.NoExceptions();
        }

        [Fact]
        public void MapHandlesFriendRequestsAndGifts()
        {
            var run = new Run();
            string screen = run.Do(
                "server {\"cmd\": \"REFR\", \"params\": {\"ufn\": \"Alice Quiz\", \"av\": \"\", \"msg\": \"Alice wants to be friends\", \"fid\": 1, \"id\": 5}}",
                "server {\"cmd\": \"RG\", \"params\": {\"ufn\": \"Bob Trivia\", \"av\": \"\", \"fid\": 2}}",
                "server {\"cmd\": \"QG\", \"params\": {\"ufn\": \"Bob Trivia\", \"av\": \"\", \"fid\": 2, \"oid\": 9}}",
                "server {\"cmd\": \"RFR\", \"params\": {\"fa\": true, \"msg\": \"Request accepted\"}}", "wait 0.5", "screen");
            Assert.Contains("Alice wants to be friends", screen);
            Assert.Contains("GiftRecieve - Panel (Clone)[3]: Bob Trivia", screen);
            Assert.Contains("Request accepted", screen);
            run.Do("click GiftRecievedAction - Panel[0]/acceptButton", "wait 1");
            Assert.Equal(9, Sent("SH").Single().GetInt("oid"));
            run.Game.NoExceptions();
        }

        [Fact]
        public void HeartRefillAsksOnceAndRestartsTheTimerFromTheNewEndTime()
        {
            // hrt lies five seconds after cd, so the refill falls due during the six-second wait.
            var run = new Run(("GSOM", "[{\"cmd\": \"GSOM\", \"params\": {\"uml\": 3, \"cd\": \"2099-05-01 10:00:00\", \"me\": \"2099-05-03 12:30:00\"," +
                " \"hrt\": \"2099-05-01 10:00:05\", \"mtl\": 30, \"umcp\": 5, \"ufm\": [], \"gif\": []}}]"));
            run.Do("wait 6");
            // One GRH request goes out when that time runs out.
            Assert.Single(Sent("GRH"));
            // The uservars update brings a fourth life and a hrt five minutes later than before.
            // The timer restarts from it, and no second GRH follows.
            string screen = run.Do("server {\"uservars\": {\"uml\": 4, \"hrt\": \"2099-05-01 10:05:05\", \"cd\": \"2099-05-01 10:00:05\"}}", "wait 2", "screen");
            Assert.Contains("titleBar/Lives: 4", screen);
            Assert.Contains("heartTimerText: 04 : 5", screen);
            Assert.Single(Sent("GRH"));
            run.Game.NoExceptions();
        }

        [Fact]
        public void LeaderboardHeadersComeBackAfterAnEmptyWeek()
        {
            // NLB answers the first view with an empty list; GLB, after the toggle, answers with
            // one entry.
            var run = new Run(("NLB", "[{\"cmd\": \"NLB\", \"params\": {\"mlb\": []}}]"), ("GLB", "[{\"cmd\": \"GLB\", \"params\": {\"mlb\": [{\"ufn\": \"Alice Quiz\", \"av\": \"\", \"id\": 21, \"mfp\": 900}]}}]"));
            string screen = run.Do("press GameControl.showLeaderboardLayout", "wait 1", "press GameControl.getLeaderboardData", "wait 0.5", "screen");
            // With no rows only noDataText shows, and the column headers are hidden.
            Assert.Contains("noDataText: ", screen);
            Assert.DoesNotContain("rankText: ", screen);
            screen = run.Do("click leaderboardSwitchToggle", "press GameControl.getLeaderboardData", "wait 0.5", "screen");
            // Switching to a non-empty list shows all three headers again.
            Assert.Contains("rankText: ", screen);
            Assert.Contains("levelsText: ", screen);
            Assert.Contains("infoText: ", screen);
            run.Game.NoExceptions();
        }

        [Fact]
        public void LostConnectionOnTheMapShowsOneToastAndGoesToTheReconnectView()
        {
            var run = new Run();
            // A lost message with reason idle drops the connection.
            string screen = run.Do("server {\"lost\": \"idle\"}", "wait 0.3", "screen");
            // Exactly one toast object is on screen, counted with a regex because Contains could
            // not tell one toast from several.
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(screen, "== Toast Image\\(Clone\\) =="));
            // Two seconds later the reconnect scene, SilentScene, is shown.
            Assert.Contains("== SilentScene(Clone) ==", run.Do("wait 2", "screen"));
            run.Game.NoExceptions();
        }

        [Fact]
        public void RightAndWrongAnswersScoreAsTheBoardSays()
        {
            // The first QASM request gets a PLAYING reply marking 4,4 right plus a uservars
            // update; the second gets one marking 4,4 right and 4,3 wrong.
            var run = new Run(("QASM", "[[" + Qasm("PLAYING", "4,4", false, ("4,4", true)) + ", {\"uservars\": {\"pt\": 270, \"scr\": 1230}}], ["
                + Qasm("PLAYING", "4,3", false, ("4,4", true), ("4,3", false)) + "]]")).Level();
            // Cell index 24 holds the question "4,4" on this board.
            Assert.Contains("QuestionText: Who wrote Hamlet?", run.Do("press HexaCell[24].OnCellClick", "wait 1.5", "screen"));
            string screen = run.Answer(25, "b");
            // The right answer reports gica true, the cell's gqi and its qi, and leaves yqa out.
            SFSObject right = Sent("QASM")[0];
            Assert.True(right.GetBool("gica"));
            Assert.Equal("4,4", right.GetUtfString("gqi"));
            Assert.Equal("124", right.GetUtfString("qi"));
            Assert.False(right.ContainsKey("yqa"));
            Assert.Contains("bounceScoreText: +30", screen);
            // A correct cell plays the RedSelectedCell animator state.
            Assert.Equal("RedSelectedCell", Cell("4,4").GetComponent<Animator>().CurrentState);

            // Cell 24 is "4,3", whose answer is b, so a is wrong.
            run.Answer(24, "a");
            SFSObject wrong = Sent("QASM")[1];
            Assert.False(wrong.GetBool("gica"));
            // A wrong answer carries the chosen letter as yqa, and its cell can't be clicked
            // again.
            Assert.Equal("a", wrong.GetUtfString("yqa"));
            Assert.False(Cell("4,3").GetComponent<Button>().interactable);
            run.Game.NoExceptions();
        }

        [Fact]
        public void WeaponsSpendACountOrOpenTheWeaponStore()
        {
            // The second QASM reply refuses with not_allowed, which the test expects to open the
            // weapon store.
            var run = new Run(("QASM", "[[" + Qasm("PLAYING", "4,4", false, ("4,4", false)) + "], [{\"cmd\": \"QASM\", \"params\": {\"rsp\": false, \"msg\": \"not_allowed\"}}]]")).Level();
            // Weapon 1 is sent as wp 1 on the next QASM request.
            string screen = run.Do("press HexaCell[24].OnCellClick", "wait 1.5", "press SingleModeScript.setWeapon 1", "wait 0.5", "screen");
            Assert.Equal(1, Sent("QASM")[0].GetInt("wp"));
            // After the remove-two weapon its counter reads 2, and exactly two of the four answer
            // buttons stay clickable.
            Assert.Contains("RemoveTwoText: 2", screen);
            Assert.Equal(2, Enumerable.Range(0, 4).Count(i => screen.Contains("answersButtons[" + i + "] [button]")));
            run.Do("press SingleModeScript.sendAnswer b", "press SingleModeScript.changeAnswerColor answersButtons[1]", "wait 3");

            // Cell 24 is "4,3"; the request for weapon 2 draws the refusal.
            run.Do("press HexaCell[23].OnCellClick", "wait 1.5", "press SingleModeScript.setWeapon 2", "wait 0.5");
            Assert.NotNull(Find<Image>("WeaponStore - Panel(Clone)"));
            // fromSceneId is 4 once the store has opened over the level.
            Assert.Equal(4, GlobalScript.fromSceneId);
            // Weapon 3 is tried while the store is up.
            run.Do("press SingleModeScript.setWeapon 3");
            // each weapon's own price is logged
            Assert.Equal(new[] { "20", "30", "40" }, Firebase.Analytics.FirebaseAnalytics.Events.Where(e => e.Name == "Weapon Used: Multi Game Mode")
                .Select(e => e.Parameters.Single(p => p.Name == "EventValue").Value));
            run.Game.NoExceptions();
        }

        [Fact]
        public void WinningShowsTheResultAndPlaysTheNextLevel()
        {
            // The two HTS replies let both level 5 and the next level start. The single QASM reply
            // carries the score, the unlock, the gift, the title and a FINISHED, won board.
            var run = new Run(("HTS", "[[" + Lives + "], [" + Lives + "]]"), ("QASM", "[[{\"cmd\": \"USI\", \"params\": {\"rscore\": 1260, \"rmin\": 0, \"rmax\": 2000, \"interval\": 100," +
                " \"bmin\": 1000, \"bmax\": 2000, \"bscore\": 1260, \"new_title\": false}}, {\"cmd\": \"ULC\", \"params\": {\"GGR\": \"Level 6 unlocked\"}}," +
                " {\"cmd\": \"GGR\", \"params\": {\"gv\": 50, \"gn\": \"Coins\"}}, {\"cmd\": \"CPU\", \"params\": {\"title\": \"update_title\", \"msg\": \"A new title\", \"type\": \"title\"}}, "
                + Qasm("FINISHED", "4,4", true, ("4,4", true)) + "]]")).Level();
            // The longer wait lets the result screen appear.
            string screen = run.Answer(25, "b", 3.5f);
            // The result names level 5 and shows the GGR gift value 50, the CPU title message and
            // the ULC text.
            Assert.Contains("finalResultText: You win!", screen);
            Assert.Contains("levelNumberText: Level 5", screen);
            Assert.DoesNotContain("goToMapText: Next level", screen);
            Assert.Contains("giftRewardValueText: 50", screen);
            Assert.Contains("bodyText: A new title", screen);
            Assert.Contains("Level 6 unlocked", screen);
            // Three seconds later the title bar's progress reads some value out of the rmax of
            // 2000.
            Assert.Matches("titleBar/progressBar: [0-9]+ / 2000", run.Do("wait 3", "screen"));

            string next = run.Do("press SingleModeScript.playNextLevel", "wait 7", "screen");
            // GSM goes out for level 5 and then for level 6.
            Assert.Equal(new[] { 5, 6 }, Sent("GSM").Select(o => o.GetInt("umcp")));
            // the gift popup closed on the lives the level began with
            Assert.Contains("SingleModeScene(Clone)/titleBar/Lives: 3", next);
            run.Game.NoExceptions();
        }

        [Fact]
        public void LosingCostsALifeAndReplaysOrOpensTheLivesPopup()
        {
            // The first two HTS replies let the level start and restart; the third, NoLives,
            // answers the second replay.
            var run = new Run(("HTS", "[[" + Lives + "], [" + Lives + "], [" + NoLives + "]]"),
                ("QASM", "[[" + Qasm("FINISHED", "4,4", false, ("4,4", false)) + "]]")).Level();
            // Cell 25 is "4,4"; a is answered and the FINISHED reply is lost.
            string screen = run.Answer(25, "a", 4);
            Assert.Contains("finalResultText: You lose", screen);
            Assert.Contains("goToNextLevelButton [button, disabled]", screen);
            // The loss takes the lives from 3 to 2 and disables the next-level button.
            Assert.Contains("titleBar/Lives: 2", screen);

            run.Do("press SingleModeScript.playAgain", "wait 7");
            // playAgain sends GSM for level 5 again, not 6.
            Assert.Equal(new[] { 5, 5 }, Sent("GSM").Select(o => o.GetInt("umcp")));
            run.Answer(25, "a", 4);
            // With the NoLives reply the replay opens the Gift Timer popup instead of the level.
            Assert.Contains("== Gift Timer - Panel(Clone) ==", run.Do("press SingleModeScript.playAgain", "wait 1", "screen"));
            run.Game.NoExceptions();
        }

        [Fact]
        public void ObstaclesAndTimeOuts()
        {
            var run = new Run().Level();
            // Cell "1,2" is cell 8 (5·1 + 2 + 1) and starts behind its obstacle button.
            HexaCell frozen = Cell("1,2");
            Assert.True(frozen.obstacleButton.gameObject.activeSelf);
            // GCC naming its gqi removes the obstacle.
            run.Do("server {\"cmd\": \"GCC\", \"params\": {\"gqi\": \"1,2\"}}", "wait 2");
            Assert.False(frozen.obstacleButton.gameObject.activeSelf);

            // GTT with gkl true for the open question "4,4" closes the question panel and locks
            // the cell.
            run.Do("press HexaCell[24].OnCellClick", "wait 1.5", "server {\"cmd\": \"GTT\", \"params\": {\"gqi\": \"4,4\", \"gkl\": true}}", "wait 0.5");
            Assert.False(Find<SingleModeScript>("SingleModeScene(Clone)").QuestionPanel.gameObject.activeSelf);
            Assert.False(Cell("4,4").GetComponent<Button>().interactable);

            // GKP shows the time-up warning.
            Assert.Contains("warningText: Time is up!", run.Do("server {\"cmd\": \"GKP\", \"params\": {}}", "wait 0.5", "screen"));
            run.Do("press SingleModeScript.confirmExit 1", "wait 0.5");
            // Confirming the exit sends a second HTS after the one sent when the level started.
            Assert.Equal(2, Sent("HTS").Count);
            run.Game.NoExceptions();
        }

        [Fact]
        public void RunningOutOfLivesMidLevelOpensThePopupUntilALifeComes()
        {
            // HTS first answers the level start with Lives, then answers with NoLives.
            var run = new Run(("HTS", "[[" + Lives + "], [" + NoLives + "]]")).Level();
            // usl 0 in uservars sends another HTS, whose NoLives reply opens the popup.
            string screen = run.Do("server {\"uservars\": {\"usl\": 0}}", "wait 1", "screen");
            Assert.Equal(2, Sent("HTS").Count);
            Assert.Contains("== Gift Timer - Panel(Clone) ==", screen);
            // usl 1 closes the popup and shows a reward of one.
            screen = run.Do("server {\"uservars\": {\"usl\": 1}}", "wait 1", "screen");
            Assert.DoesNotContain("Gift Timer", screen);
            Assert.Contains("giftRewardValueText: 1", screen);
            run.Game.NoExceptions();
        }

        [Fact]
        public void ExitGoesToTheLobbyOrBackToTheMap()
        {
            // An empty GUL reply serves both runs.
            string gul = "[{\"cmd\": \"GUL\", \"params\": {}}]";
            var run = new Run(("GUL", gul)).Level();
            run.Do("press SingleModeScript.goToLobby", "wait 2");
            // Leaving for the lobby sends GUL with grv false.
            Assert.False(Sent("GUL").Single().GetBool("grv"));
            Assert.Contains("== LobbyView(Clone) ==", run.Do("screen"));
            run.Game.NoExceptions();

            // A fresh Run is needed, since the first one ended in the lobby.
            run = new Run(("GUL", gul)).Level();
            // Going to the map asks for confirmation first; confirmExit 1 accepts it.
            Assert.Contains("warningText: Do you want to leave the game?", run.Do("press SingleModeScript.goToMapScene", "screen"));
            Assert.Contains("== MapScene(Clone) ==", run.Do("press SingleModeScript.confirmExit 1", "wait 4", "screen"));
            run.Game.NoExceptions();
        }

        [Fact]
        public void ShareQuestionFormAndSettings()
        {
            var run = new Run().Level();
            run.Do("press SingleModeScript.shareToFacebook", "wait 0.5", "press SingleModeScript.shareToTwitter", "wait 0.5");
            // The Facebook share carries level 5 in its photo URL, and the Twitter share makes one
            // tweet.
            Assert.Contains("level.php?l=5", Facebook.Unity.FacebookSettings.Shares.Single().PhotoUrl.ToString());
            Assert.Single(TwitterKit.Internal.TestAccountTwitter.Tweets);

            run.Do("press SingleModeScript.openQuestionForm", "wait 0.5");
            // The question form is linked back to the level's script.
            Assert.NotNull(Find<QuestionFormScript>("QuestionForm - Panel(Clone)").singleModeScipt);
            // with music and effects on, the effects play
            Assert.True(Camera.main.GetComponent<AudioSource>().enabled);
            // Each toggle is clicked before its handler is pressed. Both prefs then read 1, and
            // the camera's audio source is disabled.
            run.Do("click effectsToggle", "press SingleModeScript.muteEffects", "click musicToggle", "press SingleModeScript.muteMusic");
            Assert.Equal(1, PlayerPrefs.GetInt("effectSound"));
            Assert.Equal(1, PlayerPrefs.GetInt("musicSound"));
            Assert.False(Camera.main.GetComponent<AudioSource>().enabled);
            run.Game.NoExceptions();
        }

        [Fact]
        public void AnsweredCellMissingFromTheReplyTurnsWhite()
        {
            // The second reply lists only 4,3 and leaves out the 4,4 answered before it.
            var run = new Run(("QASM", "[[" + Qasm("PLAYING", "4,4", false, ("4,4", true)) + "], [" + Qasm("PLAYING", "4,3", false, ("4,3", false)) + "]]")).Level();
            run.Answer(25, "b");
            run.Answer(24, "a");
            // The cell missing from the reply loses its animator and takes the white sprite, while
            // the listed cell keeps animating.
            Assert.False(Cell("4,4").GetComponent<Animator>().enabled);
            Assert.Equal(Cell("4,4").whiteCellSprite, Cell("4,4").ColorImage.sprite);
            Assert.True(Cell("4,3").GetComponent<Animator>().enabled);
            run.Game.NoExceptions();
        }

        [Fact]
        public void CoinsThatArriveWhileTheResultShowsAreKept()
        {
            var run = new Run(("QASM", "[[" + Qasm("FINISHED", "4,4", true, ("4,4", true)) + "]]")).Level();
            // A one-second wait leaves the result showing when the coins update arrives.
            run.Answer(25, "b", 1);
            string screen = run.Do("server {\"uservars\": {\"pt\": 350}}", "wait 0.5", "screen");
            // The new total reaches the screen, the global field and PlayerPrefs.
            Assert.Contains("coinsCountText: 350", screen);
            Assert.Equal("350", GlobalScript.playerPoints);
            Assert.Equal("350", PlayerPrefs.GetString("playerPoints"));
            run.Game.NoExceptions();
        }

        [Fact]
        public void LivesPopupCountsDownWithHoursSharesForLivesAndOpensTheStore()
        {
            // a level node with no lives left opens the popup instead of the level
            var run = new Run(("HTS", "[" + NoLives + "]")).Level();
            string screen = run.Do("screen");
            // The popup counts down with an hours field, and no level scene is loaded.
            Assert.Contains("Gift Timer - Panel(Clone)/timerPopupHoursNumberText: 61 : 5", screen);
            Assert.DoesNotContain("SingleModeScene", screen);
            // Each share sends one soh request.
            run.Do("press HeartTimerScript.shareToFacebook", "wait 0.5");
            Assert.Single(Sent("soh"));
            run.Do("press HeartTimerScript.shareToTwitter", "wait 0.5");
            Assert.Equal(2, Sent("soh").Count);
            // The store opens with fromMap set.
            Assert.Contains("== newStore(Clone) ==", run.Do("press HeartTimerScript.goToStore", "wait 1", "screen"));
            Assert.True(HeartTimerScript.fromMap);
            run.Game.NoExceptions();

            // With uml 0 the map itself opens the popup. hrt lies three seconds after cd, so the
            // refill falls due within the four-second wait.
            run = new Run(("GSOM", "[{\"cmd\": \"GSOM\", \"params\": {\"uml\": 0, \"cd\": \"2099-05-01 10:00:00\", \"me\": \"2099-05-03 12:30:00\"," +
                " \"hrt\": \"2099-05-01 10:00:03\", \"mtl\": 30, \"umcp\": 5, \"ufm\": [], \"gif\": [], \"fb_heart\": 1, \"tw_heart\": 1}}]"));
            Assert.Contains("Gift Timer - Panel(Clone)/timerPopupNoLivesText", run.Do("screen"));
            run.Do("wait 4");
            // Two GRH requests are expected by then.
            Assert.Equal(2, Sent("GRH").Count);
            run.Game.NoExceptions();
        }
    }
}

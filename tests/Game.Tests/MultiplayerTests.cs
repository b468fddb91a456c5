/*
 * Drives the whole program through Session's console lines, from the lobby into the online mode,
 * and checks both the printed screen and the requests that reached the stub server. Server replies
 * are either scripted per command in the argument to Lobby or OnTheBoard, where a nested list
 * gives the nth reply to the nth request, or pushed mid-run with a "server" line. Sm and Qa build
 * the JSON for the match-start and answer messages, and OnTheBoard leaves a test on the board of a
 * found match. The wait lines decide which of the game's timers have run out before each check.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.Session;

namespace Game.Tests
{
    // the waiting room, the online match and its result, the invite view
    public class MultiplayerTests
    {
        /// <summary>
        /// Its only false is new_title, so Usi.Replace("false", "true") gives the same scores with
        /// a new title, as the win test uses. Its bscore of 1500 sits halfway between bmin 1000 and
        /// bmax 2000, which matches the 0.5 the win test reads back from PlayerPrefs.
        /// </summary>
        const string Usi = "{\"cmd\":\"USI\",\"params\":{\"rscore\":1250,\"rmin\":1000,\"rmax\":2000,\"interval\":100,\"bmin\":1000,\"bmax\":2000,\"bscore\":1500,\"new_title\":false}}";

        // SM: the opponent, 25 questions (cell n = i*5+j asks "Question n?", right answer "abcd"[n % 4]),
        // four weapons (Remove two costs 20, two uses left)
        static string Sm(int gcid = 1, bool imt = true, string more = "")
        {
            // Keys are "i,j" strings. For example, cell 7 is row 1, column 2, so its key is "1,2"
            // and its right answer is "abcd"[3], which is d.
            var cells = new List<string>();
            for (int i = 0; i < 5; i++)
                for (int j = 0; j < 5; j++)
                {
                    // The same n gives qi 100 + n and sci 1 to 3, so cell 0 carries qi 100 and
                    // right answer a, and cell 12 has right answer a.
                    int n = i * 5 + j;
                    cells.Add($"\"{i},{j}\":{{\"q\":\"Question {n}?\",\"a\":\"A{n}\",\"b\":\"B{n}\",\"c\":\"C{n}\",\"d\":\"D{n}\",\"ca\":\"{"abcd"[n % 4]}\","
                        + $"\"fl\":\"\",\"scs\":\"\",\"scn\":\"Science\",\"qi\":{100 + n},\"lid\":1,\"sci\":{1 + n % 3}}}");
                }
            // wpi is the index that setWeapon takes: setWeapon 1 picks Remove two and setWeapon 2
            // picks Pass. wppt is the cost logged to analytics, and wpti is the count shown on
            // each weapon's counter.
            string wps = "[{\"wpn\":\"Double time\",\"wpi\":0,\"wppt\":10,\"wpti\":1},{\"wpn\":\"Remove two\",\"wpi\":1,\"wppt\":20,\"wpti\":2},"
                + "{\"wpn\":\"Pass\",\"wpi\":2,\"wppt\":30,\"wpti\":1},{\"wpn\":\"Try twice\",\"wpi\":3,\"wppt\":40,\"wpti\":1}]";
            // The more text goes in raw inside params, so it must start with a comma. gcid becomes
            // the player's colour id, and the default imt true is what lets tests click a cell
            // right after OnTheBoard.
            return $"{{\"cmd\":\"SM\",\"params\":{{\"god\":{{\"ufn\":\"Alice Quiz\",\"ut\":\"Expert\",\"av\":\"\"}},\"gqm\":{{{string.Join(",", cells)}}},"
                + $"\"wps\":{wps},\"gcid\":{gcid},\"gqaw\":20,\"gcqw\":10,\"imt\":{(imt ? "true" : "false")}{more}}}}}";
        }

        /// <summary>
        /// gcs stays PLAYING unless a test passes FINISHED to end the match. The more text, such as
        /// the gisw and gisd flags, must begin with a comma.
        /// </summary>
        static string Qa(bool gica, bool imt, string gqi, string gcs = "PLAYING", string more = "")
        {
            return $"{{\"cmd\":\"QA\",\"params\":{{\"gica\":{(gica ? "true" : "false")},\"imt\":{(imt ? "true" : "false")},\"gcs\":\"{gcs}\",\"gqi\":\"{gqi}\"{more}}}}}";
        }

        // a returning player on the board of a match the search found
        static Session OnTheBoard(string on = "")
        {
            // The five seconds after the SM message let the waiting room close. The first test
            // still sees it half a second in and sees the board at five seconds.
            Session game = Lobby(on);
            game.Do("press LobbyScene.playGame", "wait 1", "server " + Sm(), "wait 5");
            return game;
        }

        [Fact]
        public void SearchFindsAMatchAndTheBoardShowsItsQuestions()
        {
            Session game = Lobby();
            game.Do("press LobbyScene.playGame", "wait 1");
            // Starting a search sends a single RM request, with ig false.
            Assert.False(Sent("RM").Single().GetBool("ig"));
            // The opponent's name and title show in the waiting room before the board opens.
            string waiting = game.Do("server " + Sm(gcid: 2), "wait 0.5", "screen");
            Assert.Contains("WaitingView(Clone)/player2Name: Alice Quiz", waiting);
            Assert.Contains("WaitingView(Clone)/player2Title: Expert", waiting);
            string board = game.Do("wait 4.5", "screen");
            Assert.DoesNotContain("== WaitingView", board);
            // One button per question, 5 × 5 = 25.
            Assert.Equal(25, Count(board, "cellsPanel/HexaCell-New(Clone) [button]"));
            Assert.Contains("player2Name: Alice Quiz", board);
            // gcid 2 from the SM message becomes the player's colour.
            Assert.Equal(2, GlobalScript.playerColorId);
            Assert.True(Camera.main.GetComponent<AudioSource>().enabled);
            // Cell 7 is row 1, column 2, so the GOS request carries gqi "1,2", and
            // answersTexts[3], the fourth answer, is D7.
            string question = game.Do("press HexaCell_NEW[7].OnCellClick", "wait 1.5", "screen");
            Assert.Equal("1,2", Sent("GOS").Single().GetUtfString("gqi"));
            Assert.Contains("questionPanel/QuestionText: Question 7?", question);
            Assert.Contains("questionPanel/answersTexts[3]: D7", question);
            game.NoExceptions();
        }

        [Fact]
        public void NoMatchInTenSecondsOffersTheOtherWaysAndRetrySearchesAgain()
        {
            Session game = Lobby();
            game.Do("press LobbyScene.playGame", "wait 5");
            // Five seconds into the search it has not yet given up.
            Assert.DoesNotContain("No players found", game.Screen());
            // By eleven seconds it has, and it sends exactly one GTW request.
            string timedOut = game.Do("wait 6", "screen");
            Assert.Single(Sent("GTW"));
            Assert.Contains("noPlayersFoundText: No players found", timedOut);
            Assert.Contains("WaitingView(Clone)/soloButton [button]", timedOut);
            Assert.Contains("refreshButtonText: Refresh", timedOut);
            Assert.Contains("inviteText: Invite", timedOut);
            Assert.Contains("challengeText: Challenge", timedOut);
            string again = game.Do("press WaitingScene.refreshSearch", "wait 1", "screen");
            // Refresh sends a second RM request and clears the message.
            Assert.Equal(2, Sent("RM").Count);
            Assert.DoesNotContain("No players found", again);
            game.NoExceptions();
        }

        [Fact]
        public void AnswersRightAndWrongPassTheTurnAndTheOpponentsTurnComesFromTheServer()
        {
            // The first GOS and QA requests get the replies for cell 0, a right answer that passes
            // the turn because imt is false. The second pair gets the replies for cell 2,2, a
            // wrong answer.
            Session game = OnTheBoard("\"GOS\": [[{\"cmd\":\"GOS\",\"params\":{\"gqi\":\"0,0\",\"imt\":true}}],[{\"cmd\":\"GOS\",\"params\":{\"gqi\":\"2,2\",\"imt\":true}}]],"
                + $"\"QA\": [[{Qa(true, false, "0,0")}],[{Qa(false, false, "2,2")}]]");
            // Cell 0's right answer is a, so this answer is the right one.
            string after = game.Do("press HexaCell_NEW[0].OnCellClick", "wait 1.5", "press GameSceneQuestionScript.sendAnswer a", "wait 2", "screen");
            var right = Sent("QA").Single();
            Assert.True(right.GetBool("gica"));
            Assert.Equal("0,0", right.GetUtfString("gqi"));
            // qi is read back as a string, "100", the 100 + n of cell 0.
            Assert.Equal("100", right.GetUtfString("qi"));
            Assert.DoesNotContain("questionPanel/", after);
            Assert.Contains("turnPopupPanel/turnBlockButton [button]", after);
            Assert.Contains("turnPopupPanel/turnText: Turn", after);

            // The opponent's turn is played out by pushes: a GOS with imt false, then a QA with
            // imt true that hands the turn back. Without the QA, the turn block would stay.
            string mine = game.Do("server {\"cmd\":\"GOS\",\"params\":{\"gqi\":\"1,1\",\"imt\":false}}", "wait 0.5",
                "server " + Qa(false, true, "1,1"), "wait 0.5", "screen");
            Assert.DoesNotContain("turnBlockButton", mine);
            // The player's own timer is running again, 00:09 half a second after the turn comes
            // back.
            Assert.Contains("turnPopupPanel/blueTimerText: 00:09", mine);

            // Cell 12's right answer is "abcd"[0], which is a, so b is wrong. The second scripted
            // QA reply passes the turn again.
            game.Do("press HexaCell_NEW[12].OnCellClick", "wait 1.5", "press GameSceneQuestionScript.sendAnswer b", "wait 2");
            Assert.False(Sent("QA")[1].GetBool("gica"));
            Assert.Contains("turnPopupPanel/turnBlockButton [button]", game.Screen());
            game.NoExceptions();
        }

        [Fact]
        public void RemoveTwoTakesTwoAnswersAndAUseAndIsLoggedAtItsOwnCost()
        {
            // The QA reply keeps imt true, so the turn and the question stay open after the
            // weapon.
            Session game = OnTheBoard($"\"QA\": [[{Qa(false, true, "0,0")}]]");
            string used = game.Do("press HexaCell_NEW[0].OnCellClick", "wait 1.5", "press GameSceneWeaponsScript.setWeapon 1", "wait 1", "screen");
            // The weapon goes out as a QA request whose wp is Remove two's wpi, 1.
            Assert.Equal(1, Sent("QA").Single().GetInt("wp"));
            // Two of the four answer buttons are left, and the first of them is one of the two.
            Assert.Equal(2, Count(used, "questionPanel/answersButtons["));
            Assert.Contains("answersButtons[0] [button]", used);
            // Remove two had two uses and now shows 1. Pass, untouched, shows its single use.
            Assert.Contains("questionPanel/RemoveTwoText: 1", used);
            Assert.Contains("questionPanel/PassQuestionText: 1", used);
            Assert.Contains("questionPanel/RemoveTwoButton [button, disabled]", used);
            var hit = GoogleAnalyticsV4.Hits.OfType<EventHitBuilder>().Last(h => h.EventCategory == "Weapon Used: Multi Game Mode");
            Assert.Equal("Remove two answers Clicked", hit.EventAction);
            // The label is Remove two's wppt, 20, not the cost of another weapon.
            Assert.Equal("20", hit.EventLabel);
            game.NoExceptions();
        }

        [Fact]
        public void AWeaponTheServerRefusesOpensTheWeaponStore()
        {
            // A not_allowed gcs reply, with no gqi, refuses the Pass weapon.
            Session game = OnTheBoard("\"QA\": [[{\"cmd\":\"QA\",\"params\":{\"gica\":false,\"imt\":true,\"gcs\":\"not_allowed\"}}]]");
            string refused = game.Do("press HexaCell_NEW[0].OnCellClick", "wait 1.5", "press GameSceneWeaponsScript.setWeapon 2", "wait 1", "screen");
            Assert.Contains("== WeaponStore - Panel(Clone) ==", refused);
            // Nothing is removed, so all four answers stay.
            Assert.Equal(4, Count(refused, "questionPanel/answersButtons["));
            game.NoExceptions();
        }

        // the win brings a new title: the bar fills again from empty
        [Fact]
        public void AWinShowsTheResultAndTheTitleBarAndPlayAgainSearchesAgain()
        {
            // The first QA reply ends the match with a right answer, gisw true, followed by a USI
            // with a new title. Later USI requests get the plain Usi.
            Session game = OnTheBoard($"\"QA\": [[{Qa(true, false, "0,0", "FINISHED", ",\"gisw\":true,\"gisd\":false")},{Usi.Replace("false", "true")}]], \"USI\": [{Usi}]");
            // Taken before the match ends, so the check after play again counts only the USI that
            // play again sends.
            int usi = Sent("USI").Count;
            string result = game.Do("press HexaCell_NEW[0].OnCellClick", "wait 1.5", "press GameSceneQuestionScript.sendAnswer a", "wait 0.5", "screen");
            Assert.Contains("resultPanel/finalResultText: You win!", result);
            Assert.Contains("resultPanel/playerNameText: Sam Player", result);
            Assert.Contains("resultPanel/player2NameText: Alice Quiz", result);
            Assert.DoesNotContain("questionPanel/", result);
            game.Do("wait 4");
            // The title bar is checked four seconds after the result, against bmax 2000.
            Assert.Contains(" / 2000", game.Screen().Split('\n').Single(l => l.Contains("titleBar/progressBar")));
            Assert.Equal(0.5f, PlayerPrefs.GetFloat("Current"));
            Assert.True(Object.FindObjectOfType<GameScenePlayScript>().titleBar.GetComponent<titleBarScript>().filling.gameObject.activeSelf);

            // Play again sends one more USI, a GUL with grv true and a second RM, and reopens the
            // waiting room.
            string waiting = game.Do("press GameSceneResultScript.playAgain", "wait 1", "screen");
            Assert.Equal(usi + 1, Sent("USI").Count);
            Assert.True(Sent("GUL").Single().GetBool("grv"));
            Assert.Contains("== WaitingView(Clone) ==", waiting);
            Assert.Equal(2, Sent("RM").Count);
            game.NoExceptions();
        }

        [Fact]
        public void ALossAndADrawShowTheirResultAndHomeLeadsToTheLobby()
        {
            // gisw false and gisd false make the result a loss.
            Session game = OnTheBoard($"\"QA\": [[{Qa(false, false, "0,0", "FINISHED", ",\"gisw\":false,\"gisd\":false")}]]");
            string lost = game.Do("press HexaCell_NEW[0].OnCellClick", "wait 1.5", "press GameSceneQuestionScript.sendAnswer b", "wait 0.5", "screen");
            Assert.Contains("resultPanel/finalResultText: You lose", lost);
            // Home closes the match scene and returns to the lobby.
            string lobby = game.Do("press GameSceneResultScript.goHome", "wait 1", "screen");
            Assert.Contains("== LobbyView(Clone) ==", lobby);
            Assert.DoesNotContain("MultiGameScene", lobby);
            game.NoExceptions();

            // A fresh session: with gisd true the result is a draw even after a right answer.
            game = OnTheBoard($"\"QA\": [[{Qa(true, false, "0,0", "FINISHED", ",\"gisw\":false,\"gisd\":true")}]]");
            string draw = game.Do("press HexaCell_NEW[0].OnCellClick", "wait 1.5", "press GameSceneQuestionScript.sendAnswer a", "wait 0.5", "screen");
            Assert.Contains("resultPanel/finalResultText: Draw", draw);
            game.NoExceptions();
        }

        [Fact]
        public void TheOpponentLeavingEndsTheMatchAsAWin()
        {
            Session game = OnTheBoard();
            // A GOHL push while a question is open ends the match as a win and closes the
            // question.
            string result = game.Do("press HexaCell_NEW[0].OnCellClick", "wait 1.5", "server {\"cmd\":\"GOHL\",\"params\":{}}", "wait 0.5", "screen");
            Assert.Contains("turnPopupPanel/turnText: Your opponent left the game", result);
            Assert.Contains("resultPanel/finalResultText: You win!", result);
            Assert.DoesNotContain("questionPanel/", result);
            game.NoExceptions();
        }

        [Fact]
        public void SettingsMuteAndLeaveTheMatchForTheLobby()
        {
            Session game = OnTheBoard();
            int usi = Sent("USI").Count;
            // Each toggle is clicked before its method is pressed. Both prefs then read 1, and the
            // match music object is turned off.
            game.Do("click effectsToggle", "press GameSceneSettingsScript.muteEffects", "click musicToggle", "press GameSceneSettingsScript.muteMusic");
            Assert.Equal(1, PlayerPrefs.GetInt("effectSound"));
            Assert.Equal(1, PlayerPrefs.GetInt("musicSound"));
            Assert.False(GlobalScript.gameSceneMusicObject.activeSelf);
            // home with the menu closed only asks first
            Assert.Contains("warningText: Do you want to leave the game?", game.Do("press GameSceneSettingsScript.goToLobby", "screen"));
            // This first press only asks, so no USI goes out.
            Assert.Equal(usi, Sent("USI").Count);
            // With the settings view open, the same press leaves the match, sending one USI and a
            // GUL with grv false.
            game.Do("press GameSceneSettingsScript.openSettingsView", "press GameSceneSettingsScript.goToLobby");
            Assert.Equal(usi + 1, Sent("USI").Count);
            Assert.False(Sent("GUL").Single().GetBool("grv"));
            string lobby = game.Do("wait 1", "screen");
            Assert.Contains("== LobbyView(Clone) ==", lobby);
            game.NoExceptions();
        }

        [Fact]
        public void AMatchWhoseOpponentAlreadyLeftTakesThePlayerBackToTheLobby()
        {
            // The GUL request is answered with rsp true.
            Session game = Lobby("\"GUL\": [{\"cmd\":\"GUL\",\"params\":{\"rsp\":true}}]");
            // An SM that carries rsp "left" never opens the board. Seven seconds on, the player is
            // back in the lobby after a GUL with grv false.
            string lobby = game.Do("press LobbyScene.playGame", "wait 1", "server " + Sm(more: ",\"rsp\":\"left\""), "wait 7", "screen");
            Assert.False(Sent("GUL").Single().GetBool("grv"));
            Assert.Contains("== LobbyView(Clone) ==", lobby);
            Assert.DoesNotContain("MultiGameScene", lobby);
            game.NoExceptions();
        }

        [Fact]
        public void WaitingRoomPushes()
        {
            Session game = Lobby();
            // A GCU push with two users sets the connected count to 2, and an RFR push shows its
            // message in the waiting room.
            string shown = game.Do("press LobbyScene.playGame", "wait 1", "server {\"cmd\":\"GCU\",\"params\":{\"scu\":[{\"id\":21},{\"id\":22}]}}",
                "server {\"cmd\":\"RFR\",\"params\":{\"fa\":true,\"msg\":\"Dan accepted your request\"}}", "wait 0.5", "screen");
            Assert.Equal(2, GlobalScript.connectedUsersCount);
            Assert.Contains("Dan accepted your request", shown);
            // the opponent is gone before the match opens: it opens on the result
            string result = game.Do("server {\"cmd\":\"GODS\",\"params\":{}}", "server " + Sm(), "wait 5", "screen");
            Assert.Contains("resultPanel/finalResultText: You win!", result);
            game.NoExceptions();

            game = Lobby();
            // A GOHL push during the search returns to the lobby with the message.
            string lobby = game.Do("press LobbyScene.playGame", "wait 1", "server {\"cmd\":\"GOHL\",\"params\":{}}", "wait 1", "screen");
            Assert.Contains("Your opponent left the game", lobby);
            Assert.Contains("== LobbyView(Clone) ==", lobby);
            // gone just before the found match opens: it does not open
            lobby = game.Do("press LobbyScene.playGame", "wait 1", "server " + Sm(), "wait 2.9", "server {\"cmd\":\"GOHL\",\"params\":{}}", "wait 2", "screen");
            Assert.Contains("== LobbyView(Clone) ==", lobby);
            Assert.DoesNotContain("MultiGameScene", lobby);
            game.NoExceptions();
        }

        [Fact]
        public void TheInviteViewInvitesFacebookFriendsAndShowsARefusedChallenge()
        {
            // The GIFF request is answered with a thank-you message and rsp true, which brings up
            // the reward panel.
            Session game = Lobby("\"GIFF\": [{\"cmd\":\"GIFF\",\"params\":{\"msg\":\"Thanks for inviting your friends\",\"rsp\":true}}]");
            string invited = game.Do("press LobbyScene.goToInviteView", "wait 1", "press InviteScene.loginFacebook", "wait 1", "screen");
            Assert.Single(Sent("GIFF"));
            Assert.Contains("Thanks for inviting your friends", invited);
            Assert.Contains("== Reward - Panel(Clone) ==", invited);
            // A CH push with rsp false shows that the friend is not available.
            string refused = game.Do("server {\"cmd\":\"CH\",\"params\":{\"rsp\":false,\"msg\":\"busy\"}}", "wait 0.5", "screen");
            Assert.Contains("is not available", refused);
            game.NoExceptions();
        }

        [Fact]
        public void OnTheInviteViewALifeRequestIsAnsweredAndAnAcceptedChallengeOpensTheMatch()
        {
            // The RCH request that accepting a challenge sends is answered with an SM, which
            // starts the match.
            Session game = Lobby("\"RCH\": [" + Sm() + "]");
            string asked = game.Do("press LobbyScene.goToInviteView", "wait 1",
                "server {\"cmd\":\"QG\",\"params\":{\"ufn\":\"Bob Trivia\",\"av\":\"\",\"fid\":2,\"oid\":9}}", "wait 0.5", "screen");
            Assert.Contains("GiftRecievedAction - Panel[0]/name: Bob Trivia", asked);
            game.Do("click GiftRecievedAction - Panel[0]/acceptButton", "wait 1");
            Assert.Equal(9, Sent("SH").Single().GetInt("oid"));
            Assert.DoesNotContain("GiftRecievedAction", game.Screen());

            // A CH push carrying the challenger's god data shows a challenge panel. Accepting it
            // sends RCH with sid 21 and ac 1, then goes through the waiting room to the match.
            string challenged = game.Do("server {\"cmd\":\"CH\",\"params\":{\"god\":{\"ufn\":\"Alice Quiz\",\"av\":\"http://img.example/alice.png\",\"sid\":21,\"fid\":1}}}",
                "wait 0.5", "screen");
            Assert.Contains("ChallengePanel[0]/name: Alice Quiz", challenged);
            string waiting = game.Do("click ChallengePanel[0]/acceptButton", "wait 1.5", "screen");
            Assert.Equal(21, Sent("RCH").Single().GetInt("sid"));
            Assert.Equal(1, Sent("RCH").Single().GetInt("ac"));
            Assert.Contains("Your challenge was accepted!", waiting);
            Assert.Contains("WaitingView(Clone)/player2Name: Alice Quiz", waiting);
            Assert.Contains("== MultiGameScene - Panel(Clone) ==", game.Do("wait 4", "screen"));
            game.NoExceptions();
        }

        [Fact]
        public void AnIdleKickClosesTheOpenQuestion()
        {
            Session game = OnTheBoard();
            // A GKP push while a question is open shows the idle message, sends a GUL with grv
            // false and closes the question.
            string kicked = game.Do("press HexaCell_NEW[0].OnCellClick", "wait 1.5", "server {\"cmd\":\"GKP\",\"params\":{}}", "wait 0.5", "screen");
            Assert.Contains("You left the game for too long.", kicked);
            Assert.False(Sent("GUL").Single().GetBool("grv"));
            Assert.DoesNotContain("questionPanel/", kicked);
            game.NoExceptions();
        }

        [Fact]
        public void AMatchFoundLateInTheSearchStopsTheTimeOut()
        {
            Session game = Lobby();
            // The SM arrives eight seconds into the search, after the point where the second test
            // has not yet timed out. Twelve seconds pass in all, yet no GTW goes out.
            game.Do("press LobbyScene.playGame", "wait 8", "server " + Sm(), "wait 4");
            Assert.Empty(Sent("GTW"));
            Assert.Contains("== MultiGameScene - Panel(Clone) ==", game.Screen());
            game.NoExceptions();
        }

        [Fact]
        public void WaitingForAChallengedFriendKeepsTheColourOfTheMatch()
        {
            // after a solo level (colour 1) the waiting room keeps the game's colour, not its own
            Session game = Lobby();
            // A solo level is played first, then the player goes back to the lobby.
            game.Do("press LobbyScene.playSoloGame", "wait 3", "press LevelControl.loadLevel Node 05", "wait 7", "press SingleModeScript.goToLobby", "wait 2");
            // A CH push with empty params on the invite view opens the waiting room in place of
            // the invite view.
            string waiting = game.Do("press LobbyScene.goToInviteView", "wait 1", "server {\"cmd\":\"CH\",\"params\":{}}", "wait 2", "screen");
            Assert.Contains("== WaitingView(Clone) ==", waiting);
            Assert.DoesNotContain("== inviteFriendsView", waiting);
            Assert.Equal(1, GlobalScript.playerColorId);
            Assert.Equal(1, WaitingScene.playerColorId);
            game.NoExceptions();
        }

        [Fact]
        public void TheTimersStopWhenTheOpponentIsGone()
        {
            Session game = OnTheBoard($"\"QA\": [[{Qa(true, false, "0,0")}]]");
            // The right answer passes the turn, then a GODS push arrives while the opponent is
            // playing.
            game.Do("press HexaCell_NEW[0].OnCellClick", "wait 1.5", "press GameSceneQuestionScript.sendAnswer a", "wait 2",
                "server {\"cmd\":\"GODS\",\"params\":{}}", "wait 0.5");
            // The timer line is captured half a second after the GODS and must be unchanged three
            // seconds later.
            string timer = game.Screen().Split('\n').Single(l => l.Contains("blueTimerText"));
            string later = game.Do("wait 3", "screen");
            Assert.Contains(timer, later);
            Assert.Contains("resultPanel/finalResultText: You win!", later);
            game.NoExceptions();
        }

        [Fact]
        public void HomeFromTheWaitingRoomKeepsTheLobbyItOpens()
        {
            Session game = Lobby();
            // Home from the waiting room sends one GTW, and the lobby it opens stays on screen.
            string lobby = game.Do("press LobbyScene.playGame", "wait 1", "press WaitingScene.goToLobby", "wait 2", "screen");
            Assert.Single(Sent("GTW"));
            Assert.Contains("== LobbyView(Clone) ==", lobby);
            Assert.DoesNotContain("== WaitingView", lobby);
            game.NoExceptions();
        }
    }
}

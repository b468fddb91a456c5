using System;
using System.IO;
using System.Linq;
using Stubs.Server;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // the lobby (LobbyView): header, online players, navigation, popups and pushes, tutorials,
    // social rewards, connection loss, run from the start as a returning player (or a guest)
    public class LobbyTests
    {
        // the sample's login and lobby room, the lobby's own replies, and the test's extra entries
        static string Script(string on = "")
        {
            return @"{
  ""login"": {""name"": ""7"", ""id"": 7, ""variables"": {""pt"": 250, ""scr"": 1200, ""usl"": 5, ""dbid"": 7, ""ufn"": ""Sam Player""}},
  ""rooms"": {""lobby"": [
    {""name"": ""21"", ""id"": 21, ""variables"": {""dbid"": 21, ""ufn"": ""Alice Quiz"", ""fid"": 1, ""av"": ""https://img.example/alice.png""}},
    {""name"": ""22"", ""id"": 22, ""variables"": {""dbid"": 22, ""un"": ""bob"", ""fid"": 2, ""av"": """"}}]},
  ""on"": {
    ""$login"": [{""cmd"": ""RDY"", ""params"": {""adf"": ""0"", ""adfi"": ""0"", ""ut"": ""Scholar"", ""scr"": 1200, ""pt"": 250, ""ufn"": ""Sam Player"",
      ""fid"": 1, ""lr"": 3, ""hr"": 12, ""fr"": 1, ""fb"": false, ""fbp"": 50, ""tw"": false, ""twp"": 50, ""inu"": false, ""ipts"": 0,
      ""em"": ""sam@example.com"", ""lg"": ""english"", ""id"": 7, ""suna"": 0, ""video"": 20, ""rn"": ""lobby"", ""ug"": ""m""}}],
    ""GS"": [{""cmd"": ""GS"", ""params"": {""g"": ""m"", ""ls"": [""english""], ""sa"": [""facebook""]}}],
    ""GNC"": [{""cmd"": ""GNC"", ""params"": {""nc"": 3}}],
    ""USI"": [{""cmd"": ""USI"", ""params"": {""rscore"": 1200, ""rmin"": 1000, ""rmax"": 2000, ""interval"": 100, ""bmin"": 1000, ""bmax"": 2000, ""bscore"": 1500, ""new_score"": false}}],
    ""GAP"": [{""cmd"": ""GAP"", ""params"": {""featured"": [], ""lives"": [], ""experience"": [{""pen"": ""SCORE_2X""}], ""coins"": [], ""ponts"": 0, ""hearts"": 0, ""score"": 0}}],
    " + on + @"
    ""RTI"": []
  }
}";
        }

        // a returning player in the lobby
        static Session Lobby(string on = "", string prefs = "")
        {
            var game = Session.ReturningPlayer(Script(on), ",\"shownfirsttime\":1" + prefs);
            game.Do("wait 4");
            return game;
        }

        // a fresh install signed in as a guest from the login view
        static Session Guest(string on = "")
        {
            var game = new Session(Script(on));
            game.Do("wait 4", "click guestButton", "wait 5");
            return game;
        }

        static int Sent(string cmd) { return GameServer.Requests.Count(r => r.Cmd == cmd); }
        static Sfs2X.Entities.Data.SFSObject Last(string cmd) { return GameServer.Requests.Last(r => r.Cmd == cmd).Params; }
        static int Count(string screen, string text) { return screen.Split('\n').Count(l => l.Contains(text)); }

        [Fact]
        public void HeaderShowsProfileBadgeAndBar()
        {
            var game = Lobby();
            string screen = game.Screen();
            Assert.Contains("/LobbyView(Clone)/playerName: Sam Player", screen);
            Assert.Contains("/playerTitle: Scholar", screen);
            Assert.Contains("/playerScore: 1,200", screen);
            Assert.Contains("/titleBar/Coins: 250", screen);
            Assert.Contains("/NotificaitonText: 3", screen);
            Assert.Contains("/titleBar/progressBar: 1500 / 2000", screen);
            Assert.Equal(0.5f, PlayerPrefs.GetFloat("Current"));
            Assert.Contains("== newStore(Clone) ==", game.Do("press titleBarScript.goToCoinsStore", "wait 1", "screen"));
            game.NoExceptions();
        }

        [Fact]
        public void OnlinePlayersAreListedAddedRemovedAndOpened()
        {
            var game = Lobby(@"""GSP"": [{""cmd"": ""GSP"", ""params"": {""sid"": 21, ""imf"": 0}}], ""SFR"": [{""cmd"": ""SFR"", ""params"": {""rsp"": true}}],");
            string screen = game.Screen();
            Assert.Contains("/gridLayout/Alice Quiz [button]", screen);
            Assert.Contains("/gridLayout/bob [button]", screen);
            Assert.Contains("/onlinePlayersCountText: 2", screen);
            screen = game.Do(@"server {""enter"": {""room"": ""lobby"", ""user"": {""name"": ""23"", ""id"": 23, ""variables"": {""dbid"": 23, ""ufn"": ""Carol""}}}}",
                @"server {""exit"": {""room"": ""lobby"", ""user"": ""22""}}", "wait 1", "screen");
            Assert.Contains("/gridLayout/Carol [button]", screen);
            Assert.DoesNotContain("/gridLayout/bob", screen);
            Assert.Contains("/onlinePlayersCountText: 2", screen);

            screen = game.Do("click Alice Quiz", "wait 1", "screen");
            Assert.Contains("/onlinePopupText: Alice Quiz", screen);
            Assert.Equal(21, Last("GSP").GetInt("oid"));
            game.Do("press LobbyScene.addOnlineFriend", "wait 2", "click Carol", "wait 1", "press LobbyScene.challengeOnlineFriend", "wait 2");
            Assert.Equal("21", Last("SFR").GetUtfString("oid"));
            Assert.Equal(23, Last("CH").GetInt("oid"));
            Assert.Equal(21, Last("CH").GetInt("sid"));
            game.NoExceptions();
        }

        [Theory]
        [InlineData("openChallengeScene", "ChallengeView")]
        [InlineData("openTopTenScene", "Top-10View")]
        [InlineData("goToProfile", "ProfileView")]
        [InlineData("goToSettings", "SettingsView")]
        [InlineData("openNotificaitonView", "NotificationView")]
        [InlineData("goToInviteView", "inviteFriendsView")]
        [InlineData("openStoreView", "newStore")]
        [InlineData("showcreateQuestionsPopup", "Free Coins - Panel")]
        [InlineData("openGameLevelsScene", "MapScene")]
        [InlineData("playSoloGame", "MapScene")]
        public void LobbyButtonsOpenTheirViews(string handler, string view)
        {
            var game = Lobby();
            string screen = game.Do("press LobbyScene." + handler, "wait 2", "screen");
            Assert.Contains("== " + view + "(Clone) ==", screen);
            Assert.DoesNotContain("== LobbyView(Clone) ==", screen);
            game.NoExceptions();
        }

        [Fact]
        public void SettingsGoBackToTheLobby()
        {
            var game = Lobby();
            Assert.Contains("== LobbyView(Clone) ==", game.Do("press LobbyScene.goToSettings", "wait 2", "click backButton", "wait 2", "screen"));
            game.NoExceptions();
        }

        [Fact]
        public void FirstPlayShowsTheMultiplayerTutorialThenWaits()
        {
            var game = Lobby();
            string screen = game.Do("press LobbyScene.playGame", "wait 1", "press TuroialsScript.drawNextTutorialItem", "press TuroialsScript.drawNextTutorialItem", "screen");
            Assert.Contains("/tutorialView/tutorialMessage: Challenge your friends or any player to a match.", screen);
            Assert.Contains("/tutorialView/backButton [button]", screen);
            Assert.Equal(1, PlayerPrefs.GetInt("MultiGameTutorial"));
            Assert.Contains("== WaitingView(Clone) ==", game.Do("press LobbyScene.playGame", "wait 1", "screen"));
            game.NoExceptions();
        }

        [Fact]
        public void GuestSignsInPicksALanguageAndGetsTheLoginPrompt()
        {
            var game = Guest(@"""GL"": [{""cmd"": ""GL"", ""params"": {""rsp"": [{""name"": ""english"", ""ic"": 1, ""id"": 1}, {""name"": ""arabic"", ""ic"": 0, ""id"": 2}]}}],
                ""UL"": [{""cmd"": ""UL"", ""params"": {}}], ""GPD"": [{""cmd"": ""GPD"", ""params"": {""un"": ""Guest#7""}}],");
            Assert.Contains("languageView/languageCellsPanel/LanguageCell(Clone)/Label: arabic", game.Screen());
            string screen = game.Do("click LanguageCell(Clone)", "wait 1", "screen");
            Assert.Equal("2", Last("UL").GetUtfString("nlid"));
            Assert.True(Last("UL").GetBool("ig"));
            Assert.Equal(1, Sent("GPD"));
            Assert.Contains("/guestPlayerNameText: Guest#7", screen);
            Assert.Equal("arabic", PlayerPrefs.GetString("lastSelectedLanguage"));
            Assert.DoesNotContain("titleBar", screen);
            Assert.DoesNotContain("languageView", screen);
            foreach (string handler in new[] { "openChallengeScene", "goToProfile", "openStoreView", "openGameLevelsScene", "showVideoSDK" })
            {
                Assert.Contains("GuestLogin(Clone)", game.Do("press LobbyScene." + handler, "wait 1", "screen"));
                Assert.DoesNotContain("GuestLogin(Clone)", game.Do("click GuestLogin(Clone)[0][4]", "wait 1", "screen"));
            }
            game.NoExceptions();
        }

        [Fact]
        public void IncomingChallengesAreAcceptedAndRejected()
        {
            var game = Lobby();
            string screen = game.Do(@"server {""cmd"": ""CH"", ""params"": {""god"": {""ufn"": ""Alice Quiz"", ""av"": """", ""sid"": 21, ""fid"": 1}}}", "wait 1", "screen");
            Assert.Contains("ChallengePanel[0]/name: Alice Quiz", screen);
            game.Do("click acceptButton", "wait 1");
            Assert.Equal(1, Last("RCH").GetInt("ac"));
            Assert.Equal(21, Last("RCH").GetInt("sid"));
            game.Do(@"server {""cmd"": ""SWS"", ""params"": {""god"": {""ufn"": ""Bob"", ""av"": """", ""sid"": 22, ""fid"": 2}}}", "wait 1", "click rejectButton", "wait 1");
            Assert.Equal(0, Last("RWS").GetInt("ac"));
            Assert.Equal(22, Last("RWS").GetInt("sid"));
            Assert.Contains("player is not available right now", game.Do(@"server {""cmd"": ""CH"", ""params"": {""rsp"": false, ""msg"": ""busy""}}", "wait 0.5", "screen"));
            game.NoExceptions();
        }

        [Fact]
        public void EmptyChallengeReplyGoesToTheWaitingView()
        {
            var game = Lobby();
            string screen = game.Do(@"server {""cmd"": ""CH"", ""params"": {}}", "wait 2", "screen");
            Assert.Contains("== WaitingView(Clone) ==", screen);
            Assert.Equal(1, Sent("$leave"));
            game.NoExceptions();
        }

        // slip: the opponent's avatar was fetched before player2Image took the match's "av"
        [Fact]
        public void MatchStartFetchesTheNewOpponentsAvatar()
        {
            var game = Lobby();
            game.Do(@"server {""cmd"": ""CH"", ""params"": {""god"": {""ufn"": ""Alice Quiz"", ""av"": ""https://img.example/a.png"", ""sid"": 21, ""fid"": 1}}}", "wait 1", "click acceptButton",
                @"server {""cmd"": ""SM"", ""params"": {""god"": {""ufn"": ""Alice Quiz"", ""av"": ""https://img.example/b.png"", ""ut"": ""Expert""}, ""wps"": [], ""gcid"": 1}}", "wait 0.5");
            Assert.Equal("https://img.example/b.png", GlobalScript.player2ImageSprite.texture.name);
            Assert.Contains("== WaitingView(Clone) ==", game.Do("wait 2", "screen"));
            game.NoExceptions();
        }

        [Fact]
        public void FriendRequestsAndGiftAsksAreAnswered()
        {
            var game = Lobby();
            game.Do(@"server {""cmd"": ""REFR"", ""params"": {""ufn"": ""Dan"", ""av"": """", ""msg"": ""Key.FriendRequest"", ""fid"": 1, ""id"": 31}}", "wait 1", "click acceptButton", "wait 1",
                @"server {""cmd"": ""REFR"", ""params"": {""ufn"": ""Eve"", ""av"": """", ""msg"": ""Key.FriendRequest"", ""fid"": 1, ""id"": 32}}", "wait 1", "click rejectButton", "wait 1");
            var rtn = GameServer.Requests.Where(r => r.Cmd == "RTN").Select(r => r.Params).ToList();
            Assert.Equal(new[] { 31, 32 }, rtn.Select(p => p.GetInt("id")));
            Assert.Equal(new[] { true, false }, rtn.Select(p => p.GetBool("nr")));
            game.Do(@"server {""cmd"": ""QG"", ""params"": {""ufn"": ""Dan"", ""av"": """", ""fid"": 1, ""oid"": 31}}", "wait 1", "click acceptButton", "wait 1",
                @"server {""cmd"": ""QG"", ""params"": {""ufn"": ""Eve"", ""av"": """", ""fid"": 2, ""oid"": 32}}", "wait 1", "click acceptButton", "wait 1");
            Assert.Equal(new[] { 31, 32 }, GameServer.Requests.Where(r => r.Cmd == "SH").Select(r => r.Params.GetInt("oid")));
            string screen = game.Do(@"server {""cmd"": ""RFR"", ""params"": {""fa"": true, ""msg"": ""Dan is your friend""}}", @"server {""cmd"": ""RG"", ""params"": {""ufn"": ""Dan"", ""av"": """", ""fid"": 1}}",
                @"server {""cmd"": ""FIS"", ""params"": {""ufn"": ""Eve"", ""av"": """", ""fid"": 2}}", "wait 0.5", "screen");
            Assert.Contains("Dan is your friend", screen);
            Assert.Contains("sent you a life!", screen);
            Assert.Contains("FriendOnline - Panel(Clone)[3]: Eve", screen);
            game.NoExceptions();
        }

        [Fact]
        public void ServerMessagesShowTheirPopups()
        {
            var game = Lobby();
            string screen = game.Do(@"server {""cmd"": ""CPU"", ""params"": {""title"": ""update_title"", ""msg"": ""You are now Expert"", ""type"": ""title""}}",
                @"server {""cmd"": ""NUL"", ""params"": {""type"": ""start"", ""msg"": ""League starts""}}", @"server {""admin"": ""Server restarts soon""}", "wait 0.5", "screen");
            Assert.Contains("/bodyText: You are now Expert", screen);
            Assert.Contains(": League starts", screen);
            Assert.Contains(": Server restarts soon", screen);
            game.NoExceptions();
        }

        [Fact]
        public void NoCoinsPopupLeadsToVideoStoreAndInvite()
        {
            const string Nce = @"server {""cmd"": ""NCE"", ""params"": {""invite"": 10, ""video"": 25, ""msg"": ""no coins""}}";
            var game = Lobby(@"""sos"": [{""uservars"": {""pt"": 275}}, {""cmd"": ""sos"", ""params"": {""msg"": ""Video watched""}}],");
            string screen = game.Do(Nce, "wait 0.5", "screen");
            Assert.Contains("noCoinPopup(Clone)[0][0]: You do not have enough coins.", screen);
            Assert.Contains("noCoinPopup(Clone)[0][6]: + 10", screen);
            Assert.Contains("noCoinPopup(Clone)[0][7]: + 25", screen);
            screen = game.Do("click noCoinPopup(Clone)[0][4]", "wait 1", "screen");
            Assert.Equal("watch_video", Last("sos").GetUtfString("type"));
            Assert.Contains("/rewardText: +20", screen);
            Assert.Contains("/titleBar/Coins: 275", screen);
            Assert.DoesNotContain("noCoinPopup", screen);
            Assert.Contains("== newStore(Clone) ==", game.Do(Nce, "wait 0.5", "click noCoinPopup(Clone)[0][5]", "wait 1", "screen"));
            screen = game.Do("press newStoreScript.goToLobby", "wait 2", Nce, "wait 0.5", "click noCoinPopup(Clone)[0][3]", "wait 1", "screen");
            Assert.Contains("== inviteFriendsView(Clone) ==", screen);
            Assert.DoesNotContain("noCoinPopup", screen);
            game.NoExceptions();
        }

        // slip: the branches tested whether pt existed, so the XP and hearts changes were never shown
        [Fact]
        public void CoinXpAndHeartChangesAreShown()
        {
            var game = Lobby();
            string screen = game.Do(@"server {""uservars"": {""pt"": 300}}", "wait 0.5", "screen");
            Assert.Contains("/titleBar/Coins: 300", screen);
            Assert.Equal("300", PlayerPrefs.GetString("playerPoints"));
            screen = game.Do(@"server {""uservars"": {""scr"": 1250}}", "wait 0.5", "screen");
            Assert.Contains("/rewardText: +50", screen);
            Assert.Equal("1250", GlobalScript.playerScore);
            // hearts: new minus old, and the title bar shows the new count
            screen = game.Do(@"server {""uservars"": {""usl"": 5}}", "wait 0.5", "screen");
            Assert.Contains("/rewardText: +5", screen);
            Assert.Contains("/titleBar/Lives: 5", screen);
            game.NoExceptions();
        }

        [Fact]
        public void RateAppPanelWhenDue()
        {
            var game = Session.ReturningPlayer(Script());
            RateAppHandler.RateAppDue = true;
            game.Do("wait 4");
            Assert.NotNull(GameObject.Find("Rate App - Panel(Clone)"));
            game.NoExceptions();
        }

        // slip: a challenge answered in the mail popup was only hidden, so later challenges were dropped
        [Fact]
        public void MailConfirmationSendsTheAddressAndPassesChallengesOn()
        {
            var game = Lobby(@"""GE"": [{""cmd"": ""GE"", ""params"": {""msg"": ""Check your mail""}}],",
                prefs: ",\"TutorialShown\":1,\"MailPopupNextDate\":\"" + DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss") + "\"");
            Assert.Contains("== Mail - Panel(Clone) ==", game.Do("wait 1", "screen"));
            game.Do(@"server {""cmd"": ""CH"", ""params"": {""god"": {""ufn"": ""Alice Quiz"", ""av"": """", ""sid"": 21, ""fid"": 1}}}", "wait 1", "click acceptButton", "wait 1");
            Assert.Equal(21, Last("RCH").GetInt("sid"));
            string screen = game.Do(@"server {""cmd"": ""CH"", ""params"": {""god"": {""ufn"": ""Bob"", ""av"": """", ""sid"": 22, ""fid"": 2}}}", "wait 1", "screen");
            Assert.Contains("ChallengePanel[0]/name: Bob", screen);

            game = Lobby(@"""GE"": [{""cmd"": ""GE"", ""params"": {""msg"": ""Check your mail""}}],",
                prefs: ",\"TutorialShown\":1,\"MailPopupNextDate\":\"" + DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss") + "\"");
            game.Do("wait 1", "type inputField sam.example", "press MailConfirmationScript.sendMailNotification", "wait 0.5");
            Assert.Equal(0, Sent("GE"));
            game.Do("type inputField sam@example.com", "press MailConfirmationScript.sendMailNotification", "wait 1");
            Assert.Equal("sam@example.com", Last("GE").GetUtfString("em"));
            Assert.DoesNotContain("mailInsertPanel", game.Screen());
            game.Do("wait 1", @"server {""cmd"": ""GNC"", ""params"": {""nc"": 9}}", "wait 0.5");
            Assert.Contains("/NotificaitonText: 9", game.Screen());
            // slip: the dismissed popup still handled a lost connection beside the lobby
            Assert.Equal(1, Count(game.Do(@"server {""lost"": ""idle""}", "wait 0.5", "screen"), ": Connection lost"));
            Assert.Equal(1, Count(game.Do("wait 6", "screen"), "== LobbyView(Clone) =="));
            Assert.Equal(2, Sent("$login"));
            game.NoExceptions();

            // slip: the next reminder date was saved in a form a later session could not read
            game = new Session(Script(), game.Prefs);
            game.Do("wait 8");
            game.NoExceptions();
        }

        [Fact]
        public void TutorialsPageAndClose()
        {
            var game = Lobby();
            Assert.Contains("/lobbyTutorialView/texts[0]: Play a match", game.Screen());
            Assert.Equal(1, PlayerPrefs.GetInt("TutorialShown"));
            game.Do("press PagerScript.closeTutorialView", "wait 0.5");
            Assert.DoesNotContain("lobbyTutorialView", game.Screen());

            game.Do("press LobbyScene.openTutorialGame", "wait 1", "click TutorialPanel(Clone)[0][3]", "wait 1");
            var league = UnityEngine.Object.FindObjectOfType<TutorialScript>();
            Assert.True(league.leagueTutorialPanel.gameObject.activeSelf && !league.multiplayerTutorialPanel.gameObject.activeSelf);
            game.Do("press TutorialScript.closeTutorial", "wait 0.5", "press LobbyScene.openTutorialGame", "wait 1", "click TutorialPanel(Clone)[0][2]", "wait 1");
            var multi = UnityEngine.Object.FindObjectOfType<TutorialScript>();
            Assert.True(multi.multiplayerTutorialPanel.gameObject.activeSelf && !multi.leagueTutorialPanel.gameObject.activeSelf);
            game.NoExceptions();
        }

        [Fact]
        public void NewFeaturesShowOnceAndPage()
        {
            var game = Session.ReturningPlayer(Script());
            string screen = game.Do("wait 4", "press pagerscriptfornewfeatures.drawNextPage", "screen");
            Assert.Contains("TutorialnewFeatures - Panel(Clone)/backButton [button]", screen);
            Assert.Equal(1, PlayerPrefs.GetInt("shownfirsttime"));
            Assert.DoesNotContain("TutorialnewFeatures", game.Do("press pagerscriptfornewfeatures.closeNewFeatures", "wait 0.5", "screen"));
            game.NoExceptions();
        }

        [Fact]
        public void SocialPagesAndVideoAreRewarded()
        {
            var game = Lobby(@"""LFP"": [{""cmd"": ""LFP"", ""params"": {""rsp"": true, ""msg"": ""Thanks for the like""}}],
                ""FTA"": [{""uservars"": {""pt"": 270}}, {""cmd"": ""FTA"", ""params"": {""rsp"": true, ""msg"": ""Thanks for following""}}],
                ""sos"": [{""uservars"": {""pt"": 290}}, {""cmd"": ""sos"", ""params"": {""msg"": ""Video watched""}}],");
            string screen = game.Do("press LobbyScene.openSocrialPage 1", "wait 2", "screen");
            Assert.Equal(1, Sent("LFP"));
            Assert.Contains("/rewardText: +20", screen);
            screen = game.Do("press LobbyScene.openSocrialPage 2", "wait 2", "screen");
            Assert.Equal(1, Sent("FTA"));
            Assert.Contains("/titleBar/Coins: 270", screen);
            screen = game.Do("press LobbyScene.showVideoSDK", "wait 5", "screen");
            Assert.Equal(1, Sent("sos"));
            Assert.Contains("/rewardText: +20", screen);
            Assert.Contains("/titleBar/Coins: 290", screen);
            game.NoExceptions();
        }

        // slip: OnConnectionLost left disconnected false, so FixedUpdate toasted and navigated again
        [Fact]
        public void ConnectionLossGoesToTheSilentSceneOnce()
        {
            var game = Lobby();
            string screen = game.Do(@"server {""lost"": ""idle""}", "wait 0.5", "screen");
            Assert.Equal(1, Count(screen, ": Connection lost"));
            Assert.Contains("== SilentScene(Clone) ==", game.Do("wait 1.5", "screen"));
            game.Do("wait 3");
            Assert.Equal(2, Sent("$login"));
            // slip: the old room was kept, so the lobby did not join its room again
            Assert.Equal(2, Sent("$join"));
            Assert.Contains("/gridLayout/Carol [button]", game.Do(@"server {""enter"": {""room"": ""lobby"", ""user"": {""name"": ""23"", ""id"": 23, ""variables"": {""dbid"": 23, ""ufn"": ""Carol""}}}}", "wait 0.5", "screen"));

            game = Guest();
            Assert.Contains("== LoginScene(Clone) ==", game.Do(@"server {""lost"": ""idle""}", "wait 2", "screen"));
            game.NoExceptions();
        }

        // slip: loading the in-app catalogue took sfs.Caller, so the lobby heard nothing after it
        [Fact]
        public void LobbyKeepsItsRepliesWhileTheCatalogueLoads()
        {
            var game = Lobby();
            Assert.Contains("SCORE_2X", UnityEngine.Object.FindObjectOfType<CompleteProject.Purchaser>().productsIDS);
            Assert.Contains("/gridLayout/Alice Quiz [button]", game.Screen());
            game.Do(@"server {""cmd"": ""NUL"", ""params"": {""type"": ""end"", ""msg"": ""League ends""}}", "wait 0.5");
            Assert.Contains(": League ends", game.Screen());
            game.NoExceptions();
        }

        // slips: an answer from a notification threw with no challenge popup open; the GPS fix was
        // saved under "locationLona"
        [Fact]
        public void NotificationAnswersAndGpsFixReachTheirKeys()
        {
            var game = Lobby();
            PlayerPrefs.SetInt("challengeResponse", 0);
            PlayerPrefs.SetInt("sid", 44);
            game.Do("wait 0.5");
            Assert.Equal(44, Last("RCH").GetInt("sid"));
            Assert.Equal(0, Last("RCH").GetInt("ac"));

            game.Do("press LobbyScene.getCurrentGPSLocation", "wait 0.5");
            Assert.Contains("GPS - Panel(Clone)", game.Screen());
            // the person turns location on in the settings page the plug-in opens
            LocationService.Setting = "30.5,31.25";
            game.Do("press GPSScript.openGPSWindow", "wait 0.5");
            Assert.Equal(1, BridgeClass.GpsSettingsOpened);
            Assert.DoesNotContain("GPS - Panel(Clone)", game.Screen());

            game.Do("press LobbyScene.getCurrentGPSLocation", "wait 0.5");
            Assert.Equal(31.25f.ToString(), PlayerPrefs.GetString("locationLon"));
            game.NoExceptions();
        }
    }
}

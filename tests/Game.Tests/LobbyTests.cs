/*
 * drives the game from a fresh start through scripted Session commands and checks what the lobby
 * shows, what it sends to the server and what it saves in PlayerPrefs. each test builds a session
 * with Lobby, ReturningPlayer or the local Guest helper, and may add script entries keyed by
 * command name. it then issues Do steps: wait some seconds, click an object, press a handler, type
 * into a field, push a server message or take a screen dump. assertions match lines of that dump,
 * read messages sent under a command through Sent, or read PlayerPrefs and static fields; most
 * tests end with NoExceptions.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.Session;

namespace Game.Tests
{
    // the lobby (LobbyView): header, online players, navigation, popups and pushes, tutorials,
    // social rewards, connection loss, run from the start as a returning player (or a guest)
    public class LobbyTests
    {
        // a fresh install signed in as a guest from the login view
        static Session Guest(string on = "")
        {
            // on goes straight to Script, so a guest test can add keyed reply entries the same way
            // Lobby's callers do
            var game = new Session(Script(on));
            // the first wait lets the login view come up before guestButton is clicked; the second
            // gives the guest sign-in time to settle before the caller starts asserting
            game.Do("wait 4", "click guestButton", "wait 5");
            return game;
        }

        [Fact]
        public void HeaderShowsProfileBadgeAndBar()
        {
            var game = Lobby();
            string screen = game.Screen();
            // the header labels hang under the LobbyView clone, so each line is matched by its
            // path suffix and value
            Assert.Contains("/LobbyView(Clone)/playerName: Sam Player", screen);
            Assert.Contains("/playerTitle: Scholar", screen);
            Assert.Contains("/playerScore: 1,200", screen);
            Assert.Contains("/titleBar/Coins: 250", screen);
            Assert.Contains("/NotificaitonText: 2", screen);
            Assert.Contains("/titleBar/progressBar: 1200 / 2000", screen);
            // the stored fraction under Current is checked on its own, apart from the bar's label
            // text
            Assert.Equal(0.2f, PlayerPrefs.GetFloat("Current"));
            // the title bar's coin handler swaps the lobby for the store view within a second
            Assert.Contains("== newStore(Clone) ==", game.Do("press titleBarScript.goToCoinsStore", "wait 1", "screen"));
            game.NoExceptions();
        }

        [Fact]
        public void OnlinePlayersAreListedAddedRemovedAndOpened()
        {
            // the scripted GSP reply carries sid 21, which later turns up as the oid of the GSP
            // request and as the sid of the challenge
            var game = Lobby(@"""GSP"": [{""cmd"": ""GSP"", ""params"": {""sid"": 21, ""imf"": 0}}]");
            string screen = game.Screen();
            Assert.Contains("/gridLayout/Alice Quiz [button]", screen);
            Assert.Contains("/gridLayout/Bob Trivia [button]", screen);
            // the default script lists two players, so the count starts at 2
            Assert.Contains("/onlinePlayersCountText: 2", screen);
            // a player without a full name is listed by user name
            screen = game.Do(@"server {""enter"": {""room"": ""lobby"", ""user"": {""name"": ""23"", ""id"": 23, ""variables"": {""dbid"": 23, ""un"": ""carol""}}}}",
                @"server {""exit"": {""room"": ""lobby"", ""user"": ""22""}}", "wait 1", "screen");
            // carol enters and the user named 22 leaves, so the count stays at 2: two listed, plus
            // one, minus one
            Assert.Contains("/gridLayout/carol [button]", screen);
            Assert.DoesNotContain("/gridLayout/Bob", screen);
            Assert.Contains("/onlinePlayersCountText: 2", screen);

            screen = game.Do("click Alice Quiz", "wait 1", "screen");
            Assert.Contains("/onlinePopupText: Alice Quiz", screen);
            // opening a player sends a GSP request for that player, and its oid is the sid from
            // the scripted reply
            Assert.Equal(21, Sent("GSP").Last().GetInt("oid"));
            // addOnlineFriend acts on the opened player; carol is then opened and challenged, so
            // the two requests target different players
            game.Do("press LobbyScene.addOnlineFriend", "wait 2", "click carol", "wait 1", "press LobbyScene.challengeOnlineFriend", "wait 2");
            // the friend request carries the id as a string, read with GetUtfString, while the
            // challenge's oid is read as an int
            Assert.Equal("21", Sent("SFR").Last().GetUtfString("oid"));
            // the challenge targets carol's dbid 23 and keeps sid 21 from the earlier GSP reply
            Assert.Equal(23, Sent("CH").Last().GetInt("oid"));
            Assert.Equal(21, Sent("CH").Last().GetInt("sid"));
            game.NoExceptions();
        }

        [Fact]
        public void SettingsOpenAndGoBackToTheLobby()
        {
            var game = Lobby();
            // goToSettings swaps the lobby for SettingsView, and its backButton brings LobbyView
            // back
            Assert.Contains("== SettingsView(Clone) ==", game.Do("press LobbyScene.goToSettings", "wait 2", "screen"));
            Assert.Contains("== LobbyView(Clone) ==", game.Do("click backButton", "wait 2", "screen"));
            game.NoExceptions();
        }

        [Fact]
        public void FirstPlayShowsTheMultiplayerTutorialThenWaits()
        {
            // shownfirsttime is preset to 1; NewFeaturesShowOnceAndPage sees that key set once the
            // new-features panel has shown
            var game = ReturningPlayer(Script(), ",\"shownfirsttime\":1");
            game.Do("wait 4");
            // playGame opens the multiplayer tutorial, and two next presses reach its third page,
            // which has a back button
            string screen = game.Do("press LobbyScene.playGame", "wait 1", "press TuroialsScript.drawNextTutorialItem", "press TuroialsScript.drawNextTutorialItem", "screen");
            Assert.Contains("/tutorialView/tutorialMessage: Challenge your friends or any player to a match.", screen);
            Assert.Contains("/tutorialView/backButton [button]", screen);
            // the fifth page is the last
            screen = game.Do("press TuroialsScript.drawNextTutorialItem", "press TuroialsScript.drawNextTutorialItem", "screen");
            Assert.Contains("/tutorialView/tutorialMessage: Get coins, lives and more in the store.", screen);
            Assert.DoesNotContain("/tutorialView/nextButton", screen);
            // finishing the pages stores MultiGameTutorial as 1, and the next playGame then opens
            // WaitingView with no tutorial in between
            Assert.Equal(1, PlayerPrefs.GetInt("MultiGameTutorial"));
            Assert.Contains("== WaitingView(Clone) ==", game.Do("press LobbyScene.playGame", "wait 1", "screen"));
            game.NoExceptions();
        }

        [Fact]
        public void GuestSignsInPicksALanguageAndGetsTheLoginPrompt()
        {
            // the language reply lists two languages with different ic values; only the arabic
            // cell's label is checked
            var game = Guest(@"""GL"": [{""cmd"": ""GL"", ""params"": {""rsp"": [{""name"": ""english"", ""ic"": 1, ""id"": 1}, {""name"": ""arabic"", ""ic"": 0, ""id"": 2}]}}],
                ""UL"": [{""cmd"": ""UL"", ""params"": {}}], ""GPD"": [{""cmd"": ""GPD"", ""params"": {""un"": ""Guest#7""}}],");
            Assert.Contains("languageView/languageCellsPanel/LanguageCell(Clone)/Label: arabic", game.Screen());
            string screen = game.Do("click LanguageCell(Clone)", "wait 1", "screen");
            // clicking LanguageCell(Clone) picks arabic, as the UL request's nlid of 2, arabic's
            // id, shows
            Assert.Equal("2", Sent("UL").Last().GetUtfString("nlid"));
            // ig is true on this request because the session signed in as a guest
            Assert.True(Sent("UL").Last().GetBool("ig"));
            // exactly one player-data request goes out, and the guest name from its reply appears
            // on screen
            Assert.Single(Sent("GPD"));
            Assert.Contains("/guestPlayerNameText: Guest#7", screen);
            Assert.Equal("arabic", PlayerPrefs.GetString("lastSelectedLanguage"));
            // with a guest signed in, neither the title bar nor the language view stays on screen
            Assert.DoesNotContain("titleBar", screen);
            Assert.DoesNotContain("languageView", screen);
            // each of these five handlers raises the GuestLogin prompt for a guest; clicking its
            // child [0][4] closes it, so the next handler starts from a clear lobby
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
            // a CH push with a god block is an incoming challenge and opens a ChallengePanel named
            // after the challenger
            string screen = game.Do(@"server {""cmd"": ""CH"", ""params"": {""god"": {""ufn"": ""Alice Quiz"", ""av"": """", ""sid"": 21, ""fid"": 1}}}", "wait 1", "screen");
            Assert.Contains("ChallengePanel[0]/name: Alice Quiz", screen);
            game.Do("click acceptButton", "wait 1");
            // accepting answers with RCH, ac 1 and the challenger's sid
            Assert.Equal(1, Sent("RCH").Last().GetInt("ac"));
            Assert.Equal(21, Sent("RCH").Last().GetInt("sid"));
            // an SWS push is answered through RWS; rejecting it sends ac 0 with that sid
            game.Do(@"server {""cmd"": ""SWS"", ""params"": {""god"": {""ufn"": ""Bob"", ""av"": """", ""sid"": 22, ""fid"": 2}}}", "wait 1", "click rejectButton", "wait 1");
            Assert.Equal(0, Sent("RWS").Last().GetInt("ac"));
            Assert.Equal(22, Sent("RWS").Last().GetInt("sid"));
            // a CH with rsp false shows the fixed not-available text, which is what the test
            // matches rather than msg
            Assert.Contains("player is not available right now", game.Do(@"server {""cmd"": ""CH"", ""params"": {""rsp"": false, ""msg"": ""busy""}}", "wait 0.5", "screen"));
            game.NoExceptions();
        }

        [Fact]
        public void EmptyChallengeReplyGoesToTheWaitingView()
        {
            var game = Lobby();
            // a CH whose params are empty sends the lobby to WaitingView
            string screen = game.Do(@"server {""cmd"": ""CH"", ""params"": {}}", "wait 2", "screen");
            Assert.Contains("== WaitingView(Clone) ==", screen);
            // leaving happens exactly once on that path
            Assert.Single(Sent("$leave"));
            game.NoExceptions();
        }

        // the opponent's avatar is the match's "av", not the challenge's
        [Fact]
        public void MatchStartFetchesTheNewOpponentsAvatar()
        {
            var game = Lobby();
            // the challenge brings one avatar address and the SM match start another; both are
            // pushed before the half-second wait
            game.Do(@"server {""cmd"": ""CH"", ""params"": {""god"": {""ufn"": ""Alice Quiz"", ""av"": ""https://img.example/a.png"", ""sid"": 21, ""fid"": 1}}}", "wait 1", "click acceptButton",
                @"server {""cmd"": ""SM"", ""params"": {""god"": {""ufn"": ""Alice Quiz"", ""av"": ""https://img.example/b.png"", ""ut"": ""Expert""}, ""wps"": [], ""gcid"": 1}}", "wait 0.5");
            // the sprite's texture name is compared with the SM avatar address, so the challenge's
            // avatar must have been replaced
            Assert.Equal("https://img.example/b.png", GlobalScript.player2ImageSprite.texture.name);
            // two more seconds take the match start on to WaitingView
            Assert.Contains("== WaitingView(Clone) ==", game.Do("wait 2", "screen"));
            game.NoExceptions();
        }

        [Fact]
        public void FriendRequestsAndGiftAsksAreAnswered()
        {
            var game = Lobby();
            // REFR requests are answered from their popups: the first accepted, the second
            // rejected
            game.Do(@"server {""cmd"": ""REFR"", ""params"": {""ufn"": ""Dan"", ""av"": """", ""msg"": ""Key.FriendRequest"", ""fid"": 1, ""id"": 31}}", "wait 1", "click acceptButton", "wait 1",
                @"server {""cmd"": ""REFR"", ""params"": {""ufn"": ""Eve"", ""av"": """", ""msg"": ""Key.FriendRequest"", ""fid"": 1, ""id"": 32}}", "wait 1", "click rejectButton", "wait 1");
            var rtn = Sent("RTN");
            // RTN replies keep push order, and each carries the request's id
            Assert.Equal(new[] { 31, 32 }, rtn.Select(p => p.GetInt("id")));
            // nr is true for the accepted request and false for the rejected one
            Assert.Equal(new[] { true, false }, rtn.Select(p => p.GetBool("nr")));
            // both gift asks are accepted, even with different fid values
            game.Do(@"server {""cmd"": ""QG"", ""params"": {""ufn"": ""Dan"", ""av"": """", ""fid"": 1, ""oid"": 31}}", "wait 1", "click acceptButton", "wait 1",
                @"server {""cmd"": ""QG"", ""params"": {""ufn"": ""Eve"", ""av"": """", ""fid"": 2, ""oid"": 32}}", "wait 1", "click acceptButton", "wait 1");
            // each accepted ask sends SH with the asker's oid, in push order
            Assert.Equal(new[] { 31, 32 }, Sent("SH").Select(p => p.GetInt("oid")));
            // the RFR, RG and FIS pushes all go out before one half-second wait, so their popups
            // show together
            string screen = game.Do(@"server {""cmd"": ""RFR"", ""params"": {""fa"": true, ""msg"": ""Dan is your friend""}}", @"server {""cmd"": ""RG"", ""params"": {""ufn"": ""Dan"", ""av"": """", ""fid"": 1}}",
                @"server {""cmd"": ""FIS"", ""params"": {""ufn"": ""Eve"", ""av"": """", ""fid"": 2}}", "wait 0.5", "screen");
            Assert.Contains("Dan is your friend", screen);
            Assert.Contains("sent you a life!", screen);
            // the FIS online panel is the fourth child matched and holds the friend's name
            Assert.Contains("FriendOnline - Panel(Clone)[3]: Eve", screen);
            game.NoExceptions();
        }

        [Fact]
        public void ServerMessagesShowTheirPopups()
        {
            var game = Lobby();
            // a CPU push, a NUL push and an admin message are sent back to back
            string screen = game.Do(@"server {""cmd"": ""CPU"", ""params"": {""title"": ""update_title"", ""msg"": ""You are now Expert"", ""type"": ""title""}}",
                @"server {""cmd"": ""NUL"", ""params"": {""type"": ""start"", ""msg"": ""League starts""}}", @"server {""admin"": ""Server restarts soon""}", "wait 0.5", "screen");
            Assert.Contains("/bodyText: You are now Expert", screen);
            // the NUL and admin lines are matched by value only, since their paths are not fixed
            // by the test
            Assert.Contains(": League starts", screen);
            Assert.Contains(": Server restarts soon", screen);
            game.NoExceptions();
        }

        [Fact]
        public void NoCoinsPopupLeadsToVideoStoreAndInvite()
        {
            // the same NCE push is reused three times, once for each of the popup's buttons
            const string Nce = @"server {""cmd"": ""NCE"", ""params"": {""invite"": 10, ""video"": 25, ""msg"": ""no coins""}}";
            // the sos entry first pushes a coin count of 275, then the reply
            var game = Lobby(@"""sos"": [{""uservars"": {""pt"": 275}}, {""cmd"": ""sos"", ""params"": {""msg"": ""Video watched""}}],");
            string screen = game.Do(Nce, "wait 0.5", "screen");
            Assert.Contains("noCoinPopup(Clone)[0][0]: You do not have enough coins.", screen);
            // the popup shows NCE's invite and video amounts as + 10 and + 25 on its children
            // [0][6] and [0][7]
            Assert.Contains("noCoinPopup(Clone)[0][6]: + 10", screen);
            Assert.Contains("noCoinPopup(Clone)[0][7]: + 25", screen);
            // child [0][4] starts a video, which sends sos with type watch_video
            screen = game.Do("click noCoinPopup(Clone)[0][4]", "wait 1", "screen");
            Assert.Equal("watch_video", Sent("sos").Last().GetUtfString("type"));
            // the reward line and the coin count set by the scripted uservars are checked on their
            // own, and the popup is gone
            Assert.Contains("/rewardText: +20", screen);
            Assert.Contains("/titleBar/Coins: 275", screen);
            Assert.DoesNotContain("noCoinPopup", screen);
            // child [0][5] opens the store
            Assert.Contains("== newStore(Clone) ==", game.Do(Nce, "wait 0.5", "click noCoinPopup(Clone)[0][5]", "wait 1", "screen"));
            // the lobby is restored from the store before the third NCE, and child [0][3] opens
            // the invite view and closes the popup
            screen = game.Do("press newStoreScript.goToLobby", "wait 2", Nce, "wait 0.5", "click noCoinPopup(Clone)[0][3]", "wait 1", "screen");
            Assert.Contains("== inviteFriendsView(Clone) ==", screen);
            Assert.DoesNotContain("noCoinPopup", screen);
            game.NoExceptions();
        }

        // coins, XP and lives each show their own change
        [Fact]
        public void CoinXpAndHeartChangesAreShown()
        {
            var game = Lobby();
            // a pt change updates the coin label and is saved as the string playerPoints
            string screen = game.Do(@"server {""uservars"": {""pt"": 300}}", "wait 0.5", "screen");
            Assert.Contains("/titleBar/Coins: 300", screen);
            Assert.Equal("300", PlayerPrefs.GetString("playerPoints"));
            screen = game.Do(@"server {""uservars"": {""scr"": 1250}}", "wait 0.5", "screen");
            // score goes from the header's 1,200 to 1250, so the reward line shows +50
            Assert.Contains("/rewardText: +50", screen);
            Assert.Equal("1250", GlobalScript.playerScore);
            // hearts: new minus old, and the title bar shows the new count
            screen = game.Do(@"server {""uservars"": {""usl"": 3}}", "wait 0.5", "screen");
            // new minus old is 3 while the new count is 3, so lives started at 0 in this session
            Assert.Contains("/rewardText: +3", screen);
            Assert.Contains("/titleBar/Lives: 3", screen);
            game.NoExceptions();
        }

        [Fact]
        public void RateAppPanelWhenDue()
        {
            var game = Session.ReturningPlayer(Script());
            // the flag is set after the session is built but before the waits, so it is in place
            // as the lobby opens
            RateAppHandler.RateAppDue = true;
            game.Do("wait 4");
            Assert.NotNull(GameObject.Find("Rate App - Panel(Clone)"));
            game.NoExceptions();
        }

        // over the mail popup a challenge is answered and the next one gets its own popup; a valid
        // address is sent
        [Fact]
        public void MailConfirmationSendsTheAddressAndPassesChallengesOn()
        {
            // TutorialShown is preset, and MailPopupNextDate is set to now so the mail popup is
            // due on the first lobby
            var game = Lobby(@"""GE"": [{""cmd"": ""GE"", ""params"": {""msg"": ""Check your mail""}}],",
                prefs: ",\"TutorialShown\":1,\"MailPopupNextDate\":\"" + DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss") + "\"");
            Assert.Contains("== Mail - Panel(Clone) ==", game.Do("wait 1", "screen"));
            game.Do(@"server {""cmd"": ""CH"", ""params"": {""god"": {""ufn"": ""Alice Quiz"", ""av"": """", ""sid"": 21, ""fid"": 1}}}", "wait 1", "click acceptButton", "wait 1");
            // a challenge answered while the mail popup is up still sends RCH with its sid
            Assert.Equal(21, Sent("RCH").Last().GetInt("sid"));
            string screen = game.Do(@"server {""cmd"": ""CH"", ""params"": {""god"": {""ufn"": ""Bob"", ""av"": """", ""sid"": 22, ""fid"": 2}}}", "wait 1", "screen");
            // the second challenge gets panel index 0 again, so the first one's panel no longer
            // stands before it
            Assert.Contains("ChallengePanel[0]/name: Bob", screen);

            // a fresh session brings the mail popup back for the address part
            game = Lobby(@"""GE"": [{""cmd"": ""GE"", ""params"": {""msg"": ""Check your mail""}}],",
                prefs: ",\"TutorialShown\":1,\"MailPopupNextDate\":\"" + DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss") + "\"");
            game.Do("wait 1", "type inputField sam.example", "press MailConfirmationScript.sendMailNotification", "wait 0.5");
            // an address with no @ sends no GE request
            Assert.Empty(Sent("GE"));
            game.Do("type inputField sam@example.info", "press MailConfirmationScript.sendMailNotification", "wait 1");
            // a valid address goes out as em and the insert panel closes
            Assert.Equal("sam@example.info", Sent("GE").Last().GetUtfString("em"));
            Assert.DoesNotContain("mailInsertPanel", game.Screen());
            game.Do("wait 1", @"server {""cmd"": ""GNC"", ""params"": {""nc"": 9}}", "wait 0.5");
            // a GNC push with nc 9 replaces the notification count
            Assert.Contains("/NotificaitonText: 9", game.Screen());
            // the dismissed popup leaves a lost connection to the lobby: one toast, one lobby after
            Assert.Equal(1, Count(game.Do(@"server {""lost"": ""idle""}", "wait 0.5", "screen"), ": Connection lost"));
            Assert.Equal(1, Count(game.Do("wait 6", "screen"), "== LobbyView(Clone) =="));
            // two sign-ins: the first at start and one after the connection loss
            Assert.Equal(2, Sent("$login").Count);
            game.NoExceptions();

            // the next start reads the reminder date saved
            game = new Session(Script(), game.Prefs);
            // eight seconds past the lobby, NoExceptions shows the saved date was read back with
            // no error
            game.Do("wait 8");
            game.NoExceptions();
        }

        // the reminder date is saved and read back alike on a device that puts the day first
        [Fact]
        public void TheMailReminderDateReadsBackUnderADayFirstCulture()
        {
            // the culture is restored in finally, so a failure here cannot leave other tests under
            // en-GB
            var saved = System.Globalization.CultureInfo.CurrentCulture;
            try
            {
                // en-GB puts the day before the month when parsing dates
                System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("en-GB");
                // the month Day % 12 + 1 always differs from Day: days 1 to 11 give the next
                // number, 12 gives 1, and 13 up exceed any month; a day of 15 gives month 4. each
                // result is a day that exists in that month, so a swapped day and month reads as a
                // different value or fails
                var next = new DateTime(2030, DateTime.Now.Day % 12 + 1, DateTime.Now.Day);
                // the date is written with InvariantCulture, so its text does not depend on the
                // current culture
                var game = Lobby(prefs: ",\"TutorialShown\":1,\"MailPopupNextDate\":\"" + next.ToString("MM/dd/yyyy hh:mm:ss", System.Globalization.CultureInfo.InvariantCulture) + "\"");
                // the mail popup still opens with the date read under en-GB
                Assert.Contains("== Mail - Panel(Clone) ==", game.Do("wait 1", "screen"));
                game.NoExceptions();
            }
            finally { System.Globalization.CultureInfo.CurrentCulture = saved; }
        }

        [Fact]
        public void TutorialsPageAndClose()
        {
            var game = Lobby();
            // a first lobby shows the lobby tutorial at its first text and stores TutorialShown as
            // 1
            Assert.Contains("/lobbyTutorialView/texts[0]: Play a match", game.Screen());
            Assert.Equal(1, PlayerPrefs.GetInt("TutorialShown"));
            // closeTutorialView removes the tutorial view from the screen
            game.Do("press PagerScript.closeTutorialView", "wait 0.5");
            Assert.DoesNotContain("lobbyTutorialView", game.Screen());

            // child [0][3] of TutorialPanel opens the league tutorial
            game.Do("press LobbyScene.openTutorialGame", "wait 1", "click TutorialPanel(Clone)[0][3]", "wait 1");
            var league = UnityEngine.Object.FindObjectOfType<TutorialScript>();
            // only the league panel is active; the multiplayer one stays off
            Assert.True(league.leagueTutorialPanel.gameObject.activeSelf && !league.multiplayerTutorialPanel.gameObject.activeSelf);
            // after closing, child [0][2] opens the multiplayer tutorial, and only that panel is
            // active
            game.Do("press TutorialScript.closeTutorial", "wait 0.5", "press LobbyScene.openTutorialGame", "wait 1", "click TutorialPanel(Clone)[0][2]", "wait 1");
            var multi = UnityEngine.Object.FindObjectOfType<TutorialScript>();
            Assert.True(multi.multiplayerTutorialPanel.gameObject.activeSelf && !multi.leagueTutorialPanel.gameObject.activeSelf);
            game.NoExceptions();
        }

        [Fact]
        public void NewFeaturesShowOnceAndPage()
        {
            var game = Session.ReturningPlayer(Script());
            // without shownfirsttime preset, the new-features panel comes up with the lobby, and
            // one page turn reaches a page with a back button
            string screen = game.Do("wait 4", "press pagerscriptfornewfeatures.drawNextPage", "screen");
            Assert.Contains("TutorialnewFeatures - Panel(Clone)/backButton [button]", screen);
            // showing the panel stores shownfirsttime as 1
            Assert.Equal(1, PlayerPrefs.GetInt("shownfirsttime"));
            // closeNewFeatures removes the panel
            Assert.DoesNotContain("TutorialnewFeatures", game.Do("press pagerscriptfornewfeatures.closeNewFeatures", "wait 0.5", "screen"));
            game.NoExceptions();
        }

        [Fact]
        public void SocialPagesAndVideoAreRewarded()
        {
            // the three scripted replies each succeed; FTA and sos first push coin counts of 270
            // and 290
            var game = Lobby(@"""LFP"": [{""cmd"": ""LFP"", ""params"": {""rsp"": true, ""msg"": ""Thanks for the like""}}],
                ""FTA"": [{""uservars"": {""pt"": 270}}, {""cmd"": ""FTA"", ""params"": {""rsp"": true, ""msg"": ""Thanks for following""}}],
                ""sos"": [{""uservars"": {""pt"": 290}}, {""cmd"": ""sos"", ""params"": {""msg"": ""Video watched""}}],");
            // page 1 sends exactly one LFP and shows the +20 reward
            string screen = game.Do("press LobbyScene.openSocrialPage 1", "wait 2", "screen");
            Assert.Single(Sent("LFP"));
            Assert.Contains("/rewardText: +20", screen);
            // page 2 sends exactly one FTA, and the coin label takes FTA's 270
            screen = game.Do("press LobbyScene.openSocrialPage 2", "wait 2", "screen");
            Assert.Single(Sent("FTA"));
            Assert.Contains("/titleBar/Coins: 270", screen);
            // five seconds cover the video; exactly one sos goes out and coins take its 290
            screen = game.Do("press LobbyScene.showVideoSDK", "wait 5", "screen");
            Assert.Single(Sent("sos"));
            Assert.Contains("/rewardText: +20", screen);
            Assert.Contains("/titleBar/Coins: 290", screen);
            // with no ad to show the loader hides all the same
            Environment.SetEnvironmentVariable("GAME_AD_FILL", "none");
            // the variable is cleared in finally, so later tests get ads again even if this step
            // throws
            try { game.Do("press LobbyScene.showVideoSDK", "wait 1"); } finally { Environment.SetEnvironmentVariable("GAME_AD_FILL", null); }
            Assert.Null(GameObject.Find("videoLoadingBar"));
            // with no ad shown, the loading bar is gone and no second sos is sent
            Assert.Single(Sent("sos"));
            game.NoExceptions();
        }

        // a lost connection is told once; the silent sign-in tells the server the connection resumes
        // and the lobby joins its room again; a guest goes back to the login view
        [Fact]
        public void ConnectionLossGoesToTheSilentSceneOnce()
        {
            var game = Lobby();
            string screen = game.Do(@"server {""lost"": ""idle""}", "wait 0.5", "screen");
            // the lost connection shows exactly one toast
            Assert.Equal(1, Count(screen, ": Connection lost"));
            // 1.5 more seconds take the lobby to SilentScene
            Assert.Contains("== SilentScene(Clone) ==", game.Do("wait 1.5", "screen"));
            game.Do("wait 3");
            // the first sign-in has no ta key; the silent one sends ta as true
            Assert.False(Sent("$login")[0].ContainsKey("ta"));
            Assert.True(Sent("$login")[1].GetBool("ta"));
            // the lobby room is joined twice, once at start and once after the silent sign-in
            Assert.Equal(2, Sent("$join").Count);
            // an enter push with ufn is listed by that name, so the rejoined room is heard again
            Assert.Contains("/gridLayout/Carol [button]", game.Do(@"server {""enter"": {""room"": ""lobby"", ""user"": {""name"": ""23"", ""id"": 23, ""variables"": {""dbid"": 23, ""ufn"": ""Carol""}}}}", "wait 0.5", "screen"));

            game = Guest();
            // a guest's lost connection goes to LoginScene instead of the silent sign-in
            Assert.Contains("== LoginScene(Clone) ==", game.Do(@"server {""lost"": ""idle""}", "wait 2", "screen"));
            game.NoExceptions();
        }

        // a view opened as the connection drops tells it once (beside the lobby's toast) and goes
        // to the silent sign-in
        [Fact]
        public void ViewsOpenedAsTheConnectionDropsGoToTheSilentSignIn()
        {
            // each of these six handlers is pressed on a fresh lobby just after the loss
            foreach (string open in new[] { "playGame", "goToInviteView", "openTopTenScene", "openChallengeScene", "openNotificaitonView", "goToProfile" })
            {
                var game = Lobby();
                // two toasts: one from the lobby and one from the opened view
                Assert.Equal(2, Count(game.Do(@"server {""lost"": ""idle""}", "press LobbyScene." + open, "wait 0.5", "screen"), ": Connection lost"));
                Assert.Contains("== SilentScene(Clone) ==", game.Do("wait 3", "screen"));
                // Engine.Exceptions is searched for any exception that mentions FixedUpdate
                Assert.DoesNotContain(Engine.Exceptions, e => e.Contains("FixedUpdate"));
            }
        }

        // the lobby still hears the server once the in-app catalogue has loaded
        [Fact]
        public void LobbyKeepsItsRepliesWhileTheCatalogueLoads()
        {
            var game = Lobby();
            // HEARTS_12 among the product ids shows the in-app catalogue has loaded
            Assert.Contains("HEARTS_12", UnityEngine.Object.FindObjectOfType<CompleteProject.Purchaser>().productsIDS);
            Assert.Contains("/gridLayout/Alice Quiz [button]", game.Screen());
            // a NUL push after the catalogue loaded still shows its message
            game.Do(@"server {""cmd"": ""NUL"", ""params"": {""type"": ""end"", ""msg"": ""League ends""}}", "wait 0.5");
            Assert.Contains(": League ends", game.Screen());
            game.NoExceptions();
        }

        // a challenge answered from a notification (the plug-in's saved answer) reaches the server
        // with no challenge popup open; the GPS fix is saved under locationLat and locationLon
        [Fact]
        public void NotificationAnswersAndGpsFixReachTheirKeys()
        {
            // the saved challengeResponse of 0 and sid of 44 are sent as an RCH at start, with no
            // popup involved
            var game = Lobby(prefs: ",\"challengeResponse\":0,\"sid\":44");
            Assert.Equal(44, Sent("RCH").Last().GetInt("sid"));
            Assert.Equal(0, Sent("RCH").Last().GetInt("ac"));

            game.Do("press LobbyScene.getCurrentGPSLocation", "wait 0.5");
            // with location off, the first GPS request opens the GPS panel
            Assert.Contains("GPS - Panel(Clone)", game.Screen());
            // the person turns location on in the settings page the plug-in opens
            LocationService.Setting = "30.5,31.25";
            game.Do("press GPSScript.openGPSWindow", "wait 0.5");
            // openGPSWindow opens the plug-in's settings page exactly once and closes the panel
            Assert.Equal(1, BridgeClass.GpsSettingsOpened);
            Assert.DoesNotContain("GPS - Panel(Clone)", game.Screen());

            game.Do("press LobbyScene.getCurrentGPSLocation", "wait 0.5");
            // the longitude is the second value of the setting and is compared with 31.25f
            // formatted in the current culture; the latitude is not checked
            Assert.Equal(31.25f.ToString(), PlayerPrefs.GetString("locationLon"));
            game.NoExceptions();
        }
    }
}

/*
 * Exercises the views opened from the lobby by running a Session started with Lobby, optionally
 * with extra scripted replies and prefs text, then pressing methods, clicking buttons and typing.
 * Player, Page, Note, Notes, Friend and Profile build the JSON reply text that those scripts and
 * server commands need. The tests expect successive requests for one command to take successive
 * scripted replies, which is how paging is exercised. Results are checked in three places: the
 * requests recorded by Sent, the text of the screen dump, and components found in the scene. Each
 * test ends with NoExceptions.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.Session;

namespace Game.Tests
{
    // the views opened from the lobby: ChallengeView, Top-10View, NotificationView, ProfileView
    public class SocialViewsTests
    {
        // a player row of the challenge lists
        static string Player(int id, string name, int imf = 0)
        {
            // id fills both id and sid, with sid as a string; imf defaults to 0 and the other
            // fields are fixed.
            return "{\"id\": " + id + ", \"imf\": " + imf + ", \"us\": \"1\", \"sid\": \"" + id + "\", \"im\": 0, \"fid\": \"1\", \"av\": \"\", \"ufn\": \"" + name
                + "\", \"un\": \"x\", \"ut\": \"Novice\", \"an\": \"\", \"wc\": \"0\"}";
        }

        static string Page(string cmd, bool next, params string[] rows)
        {
            // GFF replies carry their rows under friends, and every other command under rsp.
            string key = cmd == "GFF" ? "friends" : "rsp";
            // returns one reply list holding one message, for example Page("GOU", true, row) gives
            // [{"cmd": "GOU", "params": {"next": true, "rsp": [row]}}]; next true is what lets the
            // tests below click LoadMoreButton(Clone).
            return "[{\"cmd\": \"" + cmd + "\", \"params\": {\"next\": " + (next ? "true" : "false") + ", \"" + key + "\": [" + string.Join(", ", rows) + "]}}]";
        }

        // ---- ChallengeView ----

        [Fact]
        public void ChallengeViewListsPlayersAndItsRowsAddChallengeAndOpenAProfile()
        {
            // the lobby script's GOU reply fills the global list with Alice Quiz and Bob Trivia.
            var game = Lobby();
            string screen = game.Do("press LobbyScene.openChallengeScene", "wait 2", "screen");
            Assert.Single(Sent("GOU"));
            Assert.Contains("hexaPanel/playersCellDataButton(Clone)/name: Alice Quiz", screen);
            Assert.Contains("hexaPanel/playersCellDataButton(Clone)/name: Bob Trivia", screen);

            // the add button logs an added friend and the challenge button a challenge
            game.Do("click addButton");
            // the first add button belongs to the row with id 22; SFR carries it as the string
            // "22", while CH below sends oid and sid as ints.
            Assert.Equal("22", Sent("SFR").Last().GetUtfString("oid"));
            Assert.Contains("Challenge: Player Added", BridgeClass.LoggedEvents);
            // adding logs only the add event; the challenge event must not appear until the
            // challenge button is clicked.
            Assert.DoesNotContain("Challenge: Player Challenged", BridgeClass.LoggedEvents);
            game.Do("click challengeButton", "wait 1");
            Assert.Equal(22, Sent("CH").Last().GetInt("oid"));
            Assert.Equal(22, Sent("CH").Last().GetInt("sid"));
            Assert.Contains("Challenge sent", game.Screen());
            Assert.Equal("Challenge: Player Challenged", BridgeClass.LoggedEvents.Last());

            // clicking the row itself opens the profile and asks GPD for that player.
            screen = game.Do("click playersCellDataButton(Clone)", "wait 2", "screen");
            Assert.Contains("== ProfileView(Clone) ==", screen);
            Assert.Equal("22", Sent("GPD").Last().GetUtfString("oid"));
            game.NoExceptions();
        }

        [Fact]
        public void ChallengeViewTabsAskForFriendsNearbyAndFacebookPlayers()
        {
            // the prefs text is spliced into the stored prefs with a leading comma, so the nearby
            // tab can send the stored 48.5 and 2.25.
            var game = Lobby(prefs: ",\"locationLat\":\"48.5\",\"locationLon\":\"2.25\"");
            game.Do("press LobbyScene.openChallengeScene", "wait 2");

            string screen = game.Do("click FriendsToggle", "wait 1", "screen");
            Assert.Contains("friendsPanel/playersCellDataButton(Clone)/name: Carol Brain", screen);
            Assert.Contains("friendsPanel/playersCellDataButton(Clone)/name: Dan Facts", screen);

            screen = game.Do("click NearByToggle", "wait 1", "screen");
            // the stored strings reach GNBU as doubles.
            Assert.Equal(48.5, Sent("GNBU").Last().GetDouble("lat"));
            Assert.Equal(2.25, Sent("GNBU").Last().GetDouble("lon"));
            Assert.Contains("NearByPanel/playersCellDataButton(Clone)/name: Erin Near", screen);

            screen = game.Do("click FacebookChallengeToggle", "wait 1", "screen");
            Assert.Contains("FBPanel/playersCellDataButton(Clone)/name: Gina Book", screen);
            Assert.Contains("FBPanel/playersCellDataButton(Clone)/name: Hank Book", screen);

            // inviteFriends leaves the challenge view for the invite view.
            screen = game.Do("press ChallengeScene.inviteFriends", "wait 1", "screen");
            Assert.Contains("== inviteFriendsView(Clone) ==", screen);
            game.NoExceptions();
        }

        [Fact]
        public void NearbyPlayersComeFromTheDeviceLocationWhenNoneIsStored()
        {
            var game = Lobby();
            // LocationService.Setting is shared state, so it is saved here and restored in the
            // finally block whatever the test's outcome.
            string saved = LocationService.Setting;
            try
            {
                // with no device location, the nearby tab shows the prompt and sends no GNBU.
                LocationService.Setting = null;
                string screen = game.Do("press LobbyScene.openChallengeScene", "wait 2", "click NearByToggle", "wait 1", "screen");
                Assert.Contains("gpsEnableText: Turn on location", screen);
                Assert.Empty(Sent("GNBU"));

                // the person turns location on in the settings page the plug-in opens
                LocationService.Setting = "40.5,-3.75";
                // the settings page is opened once, and the new setting's 40.5 from the
                // "40.5,-3.75" text reaches GNBU.
                screen = game.Do("press ChallengeScene.enableGPS", "wait 1", "screen");
                Assert.Equal(1, BridgeClass.GpsSettingsOpened);
                Assert.Equal(40.5, Sent("GNBU").Last().GetDouble("lat"));
                Assert.Contains("NearByPanel/playersCellDataButton(Clone)/name: Fred Near", screen);
            }
            finally { LocationService.Setting = saved; }
            game.NoExceptions();
        }

        [Fact]
        public void SearchThroughTheNativeKeyboardFindsPlayersAndLoadMoreAppendsTheNextPage()
        {
            // two SU pages: the first, with next true, holds Alice Quiz and Alina Quest; the
            // second holds Alix Round.
            var game = Lobby("\"SU\": [" + Page("SU", true, Player(21, "Alice Quiz"), Player(29, "Alina Quest")) + ", "
                + Page("SU", false, Player(30, "Alix Round")) + "]");
            // the search goes through the native keyboard, which the bridge must record as open
            // before typing.
            game.Do("press LobbyScene.openChallengeScene", "wait 2", "press ChallengeScene.showSearchView", "press androidInputReshaper.ToggleKeyBoard");
            Assert.True(BridgeClass.KeyboardOpen);
            string screen = game.Do("type androidInputField ali", "wait 1", "screen");
            // the typed query starts at page 1.
            Assert.Equal("ali", Sent("SU").Last().GetUtfString("q"));
            Assert.Equal(1, Sent("SU").Last().GetInt("p"));
            Assert.Contains("FBPanel/playersCellDataButton(Clone)/name: Alina Quest", screen);

            // Load More repeats the same query with p 2 and appends, so all three names show; only
            // two SU requests are sent in all, one per page.
            screen = game.Do("click LoadMoreButton(Clone)", "wait 1", "screen");
            Assert.Equal(2, Sent("SU").Last().GetInt("p"));
            Assert.Equal("ali", Sent("SU").Last().GetUtfString("q"));
            Assert.Contains("name: Alice Quiz", screen);
            Assert.Contains("name: Alina Quest", screen);
            Assert.Contains("name: Alix Round", screen);
            Assert.Equal(2, Sent("SU").Count);
            game.NoExceptions();
        }

        [Fact]
        public void LoadMorePagesAppendAndTheFacebookPageKeepsItsToken()
        {
            // two pages each for GOU and GFF, plus a stored FBAccessToken that the Facebook pages
            // must send.
            var game = Lobby("\"GOU\": [" + Page("GOU", true, Player(21, "Alice Quiz")) + ", " + Page("GOU", false, Player(22, "Bob Trivia")) + "], "
                + "\"GFF\": [" + Page("GFF", true, Player(27, "Gina Book")) + ", " + Page("GFF", false, Player(28, "Hank Book")) + "]", ",\"FBAccessToken\":\"fb-token-2\"");
            string screen = game.Do("press LobbyScene.openChallengeScene", "wait 2", "click LoadMoreButton(Clone)", "wait 1", "screen");
            Assert.Equal(2, Sent("GOU").Last().GetInt("p"));
            Assert.Contains("name: Alice Quiz", screen);
            Assert.Contains("name: Bob Trivia", screen);

            game.Do("click FacebookChallengeToggle", "wait 1", "click LoadMoreButton(Clone)", "wait 1");
            Assert.Equal(2, Sent("GFF").Last().GetInt("p"));
            // the second Facebook page still sends the stored token.
            Assert.Equal("fb-token-2", Sent("GFF").Last().GetUtfString("ft"));
            game.NoExceptions();
        }

        [Fact]
        public void ALateFacebookReplyStaysOutOfTheFriendsListAndEachReplyEndsTheLoading()
        {
            // empty GFF and GFS entries leave those requests unanswered, so the test can hand in
            // replies itself with server commands, in any order.
            var game = Lobby("\"GFF\": [], \"GFS\": []");
            game.Do("press LobbyScene.openChallengeScene", "wait 2", "click FacebookChallengeToggle", "wait 1", "click FriendsToggle", "wait 1");
            var view = UnityEngine.Object.FindObjectOfType<ChallengeScene>();
            // choosing the friends tab hid the Facebook panel.
            Assert.False(view.FBPanel.gameObject.activeSelf);
            // the Facebook reply comes after the friends list was chosen, before the friends reply
            string screen = game.Do("server " + Page("GFF", false, Player(27, "Gina Book"))[1..^1],
                "server " + Page("GFS", false, Player(23, "Carol Brain"))[1..^1], "wait 1", "screen");
            Assert.Contains("friendsPanel/playersCellDataButton(Clone)/name: Carol Brain", screen);
            Assert.DoesNotContain("Gina Book", screen);

            // a Facebook reply that answers the current tab turns the loading indicator off, and
            // so does the search reply.
            game.Do("click FacebookChallengeToggle", "server " + Page("GFF", false, Player(27, "Gina Book"))[1..^1], "wait 1");
            Assert.False(view.LoadingObj.gameObject.activeSelf);
            game.Do("press ChallengeScene.showSearchView", "type androidInputField ali", "wait 1");
            Assert.False(view.LoadingObj.gameObject.activeSelf);
            game.NoExceptions();
        }

        [Fact]
        public void ClosingAFriendsSearchOrChoosingATabOverItOpensOneListOnce()
        {
            var game = Lobby();
            // the friends tab is opened, then a search for ali replaces it.
            game.Do("press LobbyScene.openChallengeScene", "wait 2", "click FriendsToggle", "wait 1", "press ChallengeScene.showSearchView", "type androidInputField ali", "wait 1");
            // dismissing the search after a second query returns to the friends list.
            string screen = game.Do("type androidInputField alix", "wait 1", "press ChallengeScene.dismissPanel", "wait 1", "screen");
            Assert.Contains("friendsPanel/playersCellDataButton(Clone)/name: Carol Brain", screen);

            game.Do("press ChallengeScene.showSearchView", "type androidInputField ali", "wait 1");
            screen = game.Do("click GlobaleToggle", "wait 1", "screen");
            // two GFS requests: one for the first friends tab and one on dismiss; choosing the
            // global tab over the search adds none.
            Assert.Equal(2, Sent("GFS").Count);
            // the global list holds Alice Quiz once, so rows are not added twice, and no friends
            // row is left in it.
            Assert.Equal(1, Count(screen, "hexaPanel/playersCellDataButton(Clone)/name: Alice Quiz"));
            Assert.DoesNotContain("Carol Brain", screen);
            game.NoExceptions();
        }

        [Fact]
        public void ALostConnectionInTheChallengeNotificationOrProfileViewSignsInAgainOnce()
        {
            // the lobby start sent the first $login.
            var game = Lobby();
            string[] views = { "openChallengeScene", "openNotificaitonView", "goToProfile" };
            for (int i = 0; i < views.Length; i++)
            {
                // each lost connection in a view must cause exactly one new login: after view i
                // the count is i + 2, so 2, 3 and then 4.
                game.Do("press LobbyScene." + views[i], "wait 2", "server {\"lost\": \"idle\"}", "wait 6");
                Assert.Equal(i + 2, Sent("$login").Count);
            }
            game.NoExceptions();
        }

        [Fact]
        public void ChallengeViewAnswersAChallengeAndGoesToTheMatch()
        {
            var game = Lobby();
            // a CH message from the server opens the incoming challenge popup for sid 21.
            game.Do("press LobbyScene.openChallengeScene", "wait 2",
                "server {\"cmd\":\"CH\",\"params\":{\"god\":{\"ufn\":\"Alice Quiz\",\"av\":\"\",\"sid\":21,\"fid\":1}}}", "wait 1");
            Assert.Contains("name: Alice Quiz", game.Screen());
            game.Do("click acceptButton", "wait 1");
            // accepting answers with RCH for that sid and ac 1.
            Assert.Equal(21, Sent("RCH").Last().GetInt("sid"));
            Assert.Equal(1, Sent("RCH").Last().GetInt("ac"));
            // the answered popup goes: no second answer
            Assert.Contains("no active button", game.Do("wait 2", "click acceptButton"));
            Assert.Single(Sent("RCH"));

            // an SM message then starts the match, and the waiting view shows the opponent as
            // player 2.
            string screen = game.Do("server {\"cmd\":\"SM\",\"params\":{\"god\":{\"ufn\":\"Alice Quiz\",\"ut\":\"Expert\",\"av\":\"\"},\"wps\":[],\"gcid\":2}}",
                "wait 3", "screen");
            Assert.Contains("== WaitingView(Clone) ==", screen);
            Assert.Contains("player2Name: Alice Quiz", screen);
            game.NoExceptions();
        }

        // ---- Top-10View ----

        [Fact]
        public void TopTenShowsTheLanguageGlobalAndFriendsBoards()
        {
            var game = Lobby();
            string screen = game.Do("press LobbyScene.openTopTenScene", "wait 2", "screen");
            // the Top-10 view opens on the language board, requested with ig false.
            Assert.False(Sent("GTL").Last().GetBool("ig"));
            Assert.Contains("name: Ivy Lang", screen);
            Assert.Contains("rank: 2", screen);

            screen = game.Do("click hexaToggle", "wait 1", "screen");
            Assert.Contains("hexaPanel/playersCellDataButton(Clone)/name: Kim Hexa", screen);
            // rows on the hexa board add and challenge like the challenge view's rows, here for id
            // 34.
            game.Do("click addButton", "click challengeButton", "wait 1");
            Assert.Equal("34", Sent("SFR").Last().GetUtfString("oid"));
            Assert.Equal(34, Sent("CH").Last().GetInt("oid"));

            screen = game.Do("click friendsToggle", "wait 1", "screen");
            Assert.Contains("friendsPanel/playersCellDataButton(Clone)/name: Carol Brain", screen);
            Assert.Contains("friendsPanel/playersCellDataButton(Clone)/title: Scholar", screen);

            game.Do("click playersCellDataButton(Clone)", "wait 2");
            Assert.Contains("== ProfileView(Clone) ==", game.Screen());
            // back from a profile opened on the Top-10 view returns to the Top-10 view.
            screen = game.Do("press ProfileSceneSript.goToLogin", "wait 2", "screen");
            Assert.Contains("== Top-10View(Clone) ==", screen);
            game.NoExceptions();
        }

        [Fact]
        public void ATopTenRowWithoutAFrameIdGetsTheFirstFrame()
        {
            // a single GTL row whose fid is null.
            var game = Lobby("\"GTL\": [{\"cmd\": \"GTL\", \"params\": {\"rsp\": [{\"id\": 31, \"ufn\": \"Ivy Lang\", \"ut\": \"Master\", \"sid\": \"31\", \"us\": \"1\","
                + " \"av\": \"\", \"wc\": \"0\", \"imf\": \"0\", \"im\": 0, \"fid\": null, \"scr\": 1690}]}}]");
            game.Do("press LobbyScene.openTopTenScene", "wait 2");
            var row = Engine.AllObjects().Single(g => g.name == "playersCellDataButton(Clone)");
            // the frame image is the row's fifth child; with fid null it gets the sprite named 1.
            Assert.Equal("1", row.transform.GetChild(4).GetComponent<UnityEngine.UI.Image>().sprite.name);
            game.NoExceptions();
        }

        [Fact]
        public void TopTenShowsEventsAndAdminMessages()
        {
            var game = Lobby();
            // an NUL start message and an admin message pushed while the Top-10 view is open both
            // show their text.
            string screen = game.Do("press LobbyScene.openTopTenScene", "wait 2",
                "server {\"cmd\":\"NUL\",\"params\":{\"type\":\"start\",\"msg\":\"The weekly event has started\"}}",
                "server {\"admin\":\"Server restart at noon\"}", "wait 1", "screen");
            Assert.Contains("The weekly event has started", screen);
            Assert.Contains("Server restart at noon", screen);
            game.NoExceptions();
        }

        // ---- NotificationView ----

        static string Note(int id, string name, string msg, string nt = "fr")
        {
            // id is sent as a string; nt defaults to fr.
            return "{\"id\": \"" + id + "\", \"isn\": \"false\", \"ufn\": \"" + name + "\", \"msg\": \"" + msg + "\", \"nt\": \"" + nt + "\", \"irp\": \"no\", \"av\": \"\"}";
        }

        static string Notes(string cmd, bool next, params string[] rows)
        {
            // notification rows go under untf, with next for paging as in Page.
            return "[{\"cmd\": \"" + cmd + "\", \"params\": {\"next\": " + (next ? "true" : "false") + ", \"untf\": [" + string.Join(", ", rows) + "]}}]";
        }

        [Fact]
        public void NotificationsListAnswerAndLoadMore()
        {
            // two GN pages of nt gh rows: 51 and 52 with next true, then 53.
            var game = Lobby("\"GN\": [" + Notes("GN", true, Note(51, "Alice Quiz", "Alice asks for a life", "gh"), Note(52, "Bob Trivia", "Bob asks for a life", "gh"))
                + ", " + Notes("GN", false, Note(53, "Carol Brain", "Carol asks for a life", "gh")) + "]");
            string screen = game.Do("press LobbyScene.openNotificaitonView", "wait 2", "screen");
            // opening asks GN for page 1 and sends MNAR once.
            Assert.Equal(1, Sent("GN").Last().GetInt("p"));
            Assert.Single(Sent("MNAR"));
            Assert.Contains("title: Alice asks for a life", screen);
            Assert.Contains("title: Bob asks for a life", screen);

            // Load More asks for page 2 and keeps the first page's rows.
            screen = game.Do("click LoadMoreButton(Clone)", "wait 1", "screen");
            Assert.Equal(2, Sent("GN").Last().GetInt("p"));
            Assert.Contains("title: Alice asks for a life", screen);
            Assert.Contains("title: Carol asks for a life", screen);

            // okButton here answers row 53 with nr true, and the row then reads Request sent.
            screen = game.Do("click okButton", "wait 1", "screen");
            Assert.Equal(53, Sent("RTN").Last().GetInt("id"));
            Assert.True(Sent("RTN").Last().GetBool("nr"));
            Assert.Contains("title: Request sent", screen);

            // the challenge tab's row comes from the lobby script; cancel answers id 56 with nr
            // false.
            screen = game.Do("click challengeToggleButton", "wait 1", "screen");
            Assert.Contains("title: Carol Brain challenged you", screen);
            game.Do("click cancelButton", "wait 1");
            Assert.Equal(56, Sent("RTN").Last().GetInt("id"));
            Assert.False(Sent("RTN").Last().GetBool("nr"));
            game.NoExceptions();
        }

        [Fact]
        public void AnsweringAFriendsPageAsksForTheNextFriendsPage()
        {
            var game = Lobby();
            // the friends tab has its own paging through GFN, starting at page 1.
            game.Do("press LobbyScene.openNotificaitonView", "wait 2", "click friendsToggleButton", "wait 1");
            Assert.Equal(1, Sent("GFN").Last().GetInt("p"));
            int systemPages = Sent("GN").Count;
            // two answers on the friends page bring the next GFN page (p 2) and no new GN request.
            game.Do("click okButton", "click okButton", "wait 1");
            Assert.Equal(2, Sent("RTN").Count);
            Assert.Equal(2, Sent("GFN").Last().GetInt("p"));
            Assert.Equal(systemPages, Sent("GN").Count);
            game.NoExceptions();
        }

        [Fact]
        public void AFriendsPageLoadedMoreIsSizedWithTheRowsAbove()
        {
            // six friend rows, ids 61 to 66, form the first GFN page with next true; Gus Late is
            // the second page.
            string[] rows = Enumerable.Range(61, 6).Select(i => Note(i, "Friend " + i, "Friend " + i + " wants to be your friend")).ToArray();
            var game = Lobby("\"GFN\": [" + Notes("GFN", true, rows) + ", " + Notes("GFN", false, Note(67, "Gus Late", "Gus wants to be your friend")) + "]");
            game.Do("press LobbyScene.openNotificaitonView", "wait 2", "click friendsToggleButton", "wait 1", "click LoadMoreButton(Clone)", "wait 1");
            var view = UnityEngine.Object.FindObjectOfType<NotificationsScript>();
            // after Load More the grid is sized for all seven rows at 180 each: 7 * 180 = 1260.
            Assert.Equal(7 * 180f, view.friendsNotificationGrid.GetComponent<RectTransform>().sizeDelta.y);
            game.NoExceptions();
        }

        [Fact]
        public void NotificationViewAnswersFriendAndHeartRequests()
        {
            var game = Lobby();
            // a pushed REFR shows the friend request popup; accepting sends RTN with its id 22 and
            // nr true.
            game.Do("press LobbyScene.openNotificaitonView", "wait 2",
                "server {\"cmd\":\"REFR\",\"params\":{\"ufn\":\"Bob Trivia\",\"av\":\"\",\"msg\":\"Bob Trivia wants to be your friend\",\"fid\":1,\"id\":22}}", "wait 1");
            Assert.Contains("message: Bob Trivia wants to be your friend", game.Screen());
            game.Do("click acceptButton", "wait 1");
            Assert.Equal(22, Sent("RTN").Last().GetInt("id"));
            Assert.True(Sent("RTN").Last().GetBool("nr"));

            // a pushed QG shows a popup for oid 24; accepting sends SH to that oid.
            game.Do("server {\"cmd\":\"QG\",\"params\":{\"ufn\":\"Dan Facts\",\"av\":\"\",\"fid\":1,\"oid\":24}}", "wait 1");
            Assert.Contains("name: Dan Facts", game.Screen());
            game.Do("click acceptButton", "wait 1");
            Assert.Equal(24, Sent("SH").Last().GetInt("oid"));
            game.NoExceptions();
        }

        // ---- ProfileView ----

        static string Friend(int id, string name, string title = "Novice")
        {
            // unlike Player, imf is a string and fid is 1; scr is fixed at 100.
            return "{\"id\": " + id + ", \"ufn\": \"" + name + "\", \"un\": \"x\", \"av\": \"\", \"im\": 0, \"imf\": \"0\", \"ut\": \"" + title
                + "\", \"fid\": 1, \"sid\": \"" + id + "\", \"us\": \"1\", \"scr\": 100, \"wc\": \"0\", \"an\": \"\"}";
        }

        static string Profile(int id, string name, string title)
        {
            // one GPD reply; id fills id and sid, and the statistics fields are fixed.
            return "{\"cmd\": \"GPD\", \"params\": {\"id\": " + id + ", \"sid\": " + id + ", \"ufn\": \"" + name + "\", \"pt\": 90, \"im\": false, \"imf\": 0, \"scr\": 700, "
                + "\"fid\": 1, \"av\": \"\", \"wc\": \"0\", \"hr\": 4, \"fr\": 2, \"lr\": 9, \"ut\": \"" + title + "\"}}";
        }

        [Fact]
        public void ProfileShowsFriendsRanksAndStatistics()
        {
            var game = Lobby();
            // the own profile shows the player's name and ID 7 and has no challenge button.
            string screen = game.Do("press LobbyScene.goToProfile", "wait 2", "screen");
            Assert.Contains("playerName: Sam Player", screen);
            Assert.Contains("playerIdText: ID: 7", screen);
            Assert.DoesNotContain("ProfileView(Clone)/challengeButton", screen);

            // panel 1 is friends, requested from page 0 with GMF; panel 2 is ranks, starting with
            // GLAR.
            screen = game.Do("press ProfileSceneSript.drawPanelUI 1", "wait 1", "screen");
            Assert.Equal(0, Sent("GMF").Last().GetInt("p"));
            Assert.Contains("friendsVerticalGroup/playersCellDataButton(Clone)/name: Carol Brain", screen);

            screen = game.Do("press ProfileSceneSript.drawPanelUI 2", "wait 1", "screen");
            Assert.Single(Sent("GLAR"));
            Assert.Contains("languageVerticalGroup/playersCellDataButton(Clone)/name: Ivy Lang", screen);
            // each rank toggle sends its own request once: GHAR and GFAR.
            game.Do("click rateHexaToggle", "wait 1", "click rateFriendToggle", "wait 1");
            Assert.Single(Sent("GHAR"));
            Assert.Single(Sent("GFAR"));

            // panel 3 is statistics, requested with GMS and n 3.
            screen = game.Do("press ProfileSceneSript.drawPanelUI 3", "wait 2", "screen");
            Assert.Equal(3, Sent("GMS").Last().GetInt("n"));
            Assert.Contains("Total random rounds : 4", screen);
            Assert.Contains("Won : 2", screen);
            Assert.Contains(": Alice Quiz", screen);
            // the rings fill to their share: 2 won of 4 random matches
            var rings = Engine.AllObjects().SelectMany(g => g.GetComponents<LifeBar>()).ToList();
            Assert.Equal(8, rings.Count);
            Assert.Contains(rings, r => r.to == 50 && r.GetComponent<UnityEngine.UI.Image>().fillAmount == 0.5f);
            game.NoExceptions();
        }

        [Fact]
        public void AnotherPlayersProfileOpensAndBackReturnsToYours()
        {
            // GPD replies in order: Carol Brain for the first viewed profile, then Sam Player for
            // the way back.
            var game = Lobby("\"GPD\": [[" + Profile(23, "Carol Brain", "Expert") + "], [" + Profile(7, "Sam Player", "Scholar") + "]]");
            game.Do("press LobbyScene.goToProfile", "wait 2", "press ProfileSceneSript.drawPanelUI 1", "wait 1");
            string screen = game.Do("click playersCellDataButton(Clone)", "wait 2", "screen");
            // the request names the clicked row's id, while the screen shows the scripted reply.
            Assert.Equal("24", Sent("GPD").Last().GetUtfString("oid"));
            Assert.Contains("playerName: Carol Brain", screen);
            Assert.Contains("playerTitle: Expert", screen);
            // a viewed player's title is not taken as yours
            Assert.Equal("Scholar", GlobalScript.playerTitle);

            // ChallangeFriend sends CH with the viewed profile's id 23, taken from the GPD reply.
            game.Do("press ProfileSceneSript.ChallangeFriend", "press ProfileSceneSript.AddFriend addButton", "wait 1");
            Assert.Equal(23, Sent("CH").Last().GetInt("oid"));

            screen = game.Do("press ProfileSceneSript.goToLogin", "wait 2", "screen");
            // back asks GPD without oid, that is, for the player's own profile.
            Assert.False(Sent("GPD").Last().ContainsKey("oid"));
            Assert.Contains("playerName: Sam Player", screen);
            Assert.Contains("playerIdText: ID: 7", screen);
            game.NoExceptions();
        }

        [Fact]
        public void BackFromAProfileOpenedTwiceReturnsToTheOneBelowIt()
        {
            // three GMF pages in request order: the own friends list (Carol, 23), Carol's (Finn,
            // 31), then Finn's (Carol, 23).
            var game = Lobby("\"GMF\": [" + Page("GMF", false, Friend(23, "Carol Brain")) + ", " + Page("GMF", false, Friend(31, "Finn Carol")) + ", "
                + Page("GMF", false, Friend(23, "Carol Brain")) + "]");
            game.Do("press LobbyScene.goToProfile", "wait 2");
            // three rounds open profiles own, Carol, Finn, Carol, so back must reopen Finn with
            // oid "31".
            for (int i = 0; i < 3; i++) game.Do("press ProfileSceneSript.drawPanelUI 1", "wait 1", "click playersCellDataButton(Clone)", "wait 2");
            game.Do("press ProfileSceneSript.goToLogin", "wait 2");
            Assert.Equal("31", Sent("GPD").Last().GetUtfString("oid"));
            game.NoExceptions();
        }

        [Fact]
        public void EachProfileAsksForItsOwnFriendsAndStatistics()
        {
            var game = Lobby("\"GMF\": [" + Page("GMF", false, Friend(23, "Carol Brain")) + ", " + Page("GMF", false, Friend(31, "Finn Carol")) + "]");
            // the friends request for the viewed profile carries her id 23, and its rows replace
            // the own list.
            game.Do("press LobbyScene.goToProfile", "wait 2", "press ProfileSceneSript.drawPanelUI 1", "wait 1", "click playersCellDataButton(Clone)", "wait 2");
            string screen = game.Do("press ProfileSceneSript.drawPanelUI 1", "wait 1", "screen");
            Assert.Equal("23", Sent("GMF").Last().GetUtfString("oid"));
            Assert.Contains("friendsVerticalGroup/playersCellDataButton(Clone)/name: Finn Carol", screen);
            Assert.DoesNotContain("friendsVerticalGroup/playersCellDataButton(Clone)/name: Carol Brain", screen);

            // statistics for Carol, back, then statistics for the own profile: two GMS requests,
            // the last without oid.
            game.Do("press ProfileSceneSript.drawPanelUI 3", "wait 2", "press ProfileSceneSript.goToLogin", "wait 2", "press ProfileSceneSript.drawPanelUI 3", "wait 2");
            Assert.Equal(2, Sent("GMS").Count);
            Assert.False(Sent("GMS").Last().ContainsKey("oid"));
            game.NoExceptions();
        }

        [Fact]
        public void ProfileListsKeepTheirOwnButtonsAndStartAtTheFirstPage()
        {
            // the first GMF page holds Friend A with next true, the second Friend B.
            var game = Lobby("\"GMF\": [[{\"cmd\": \"GMF\", \"params\": {\"next\": true, \"rsp\": [" + Friend(61, "Friend A") + "]}}], "
                + "[{\"cmd\": \"GMF\", \"params\": {\"next\": false, \"rsp\": [" + Friend(62, "Friend B") + "]}}]]");
            game.Do("press LobbyScene.goToProfile", "wait 2", "press ProfileSceneSript.drawPanelUI 1", "wait 1", "click LoadMoreButton(Clone)", "wait 1");
            // profile pages count from 0, so Load More asks for p 1.
            Assert.Equal(1, Sent("GMF").Last().GetInt("p"));
            var profile = Engine.AllObjects().Select(g => g.GetComponent<ProfileSceneSript>()).First(p => p != null);
            var ownAdd = profile.addButton;
            // the add button clicked is on Friend B's row, and the view's own addButton field must
            // still point to the same object.
            game.Do("click addButton", "wait 1");
            Assert.Equal("62", Sent("SFR").Last().GetUtfString("oid"));
            Assert.Same(ownAdd, profile.addButton);

            // the friends tab opened again asks for its first page
            game.Do("press ProfileSceneSript.drawPanelUI 3", "wait 1", "press ProfileSceneSript.drawPanelUI 1", "wait 1");
            Assert.Equal(0, Sent("GMF").Last().GetInt("p"));
            game.NoExceptions();
        }

        [Fact]
        public void ARecentMatchUnderAnHourShowsItsMinutes()
        {
            // ct is the local time five minutes ago.
            string fiveMinutesAgo = DateTime.Now.AddMinutes(-5).ToString("yyyy-MM-ddTHH:mm:ss");
            var game = Lobby("\"GMS\": [{\"cmd\": \"GMS\", \"params\": {\"rml\": 0, \"rmw\": 0, \"rmd\": 0, \"trm\": 0, \"cml\": 0, \"cmw\": 0, \"cmd\": 0, \"tcm\": 0, \"rm\": ["
                + "{\"id\": 21, \"fid\": 1, \"sid\": 21, \"ufn\": \"Alice Quiz\", \"un\": \"alice\", \"av\": \"\", \"gisw\": 1, \"gisd\": 0, \"win\": 5, \"los\": 3, \"drw\": 0, \"ct\": \""
                + fiveMinutesAgo + "\"}]}}]");
            string screen = game.Do("press LobbyScene.goToProfile", "wait 2", "press ProfileSceneSript.drawPanelUI 3", "wait 2", "screen");
            // either 4 or 5 minutes is accepted, so a minute boundary passed during the test does
            // not fail it.
            Assert.Matches(": [45] Minutes", screen);
            game.NoExceptions();
        }

        [Fact]
        public void LinkingGoogleTwitterAndFacebookSendsTheirTokensAndShowsTheReward()
        {
            // an account linked to none of the three
            var game = Lobby("\"GS\": [{\"cmd\": \"GS\", \"params\": {\"g\": \"m\", \"ls\": [\"english\"], \"sa\": []}}]");
            // linking Google sends ASN with the gplus token as t; the reward raises the points to
            // 300 and disables the Google button.
            string screen = game.Do("press LobbyScene.goToProfile", "wait 2", "press ProfileSceneSript.addGoogleAccount", "wait 1", "screen");
            Assert.Equal("gplus", Sent("ASN").Last().GetUtfString("s"));
            Assert.Equal("ya29.TestGoogleAccessToken0001", Sent("ASN").Last().GetUtfString("t"));
            Assert.Contains("playerPoints: 300", screen);
            Assert.Contains("rewadText: You got", screen);
            Assert.Contains("googleButton [button, disabled]", screen);
            // the shared GlobalScript.playerPoints is updated as well, as a string.
            Assert.Equal("300", GlobalScript.playerPoints);

            game.Do("press ProfileSceneSript.addTwitterAccount", "wait 1");
            Assert.Equal("twitter", Sent("ASN").Last().GetUtfString("s"));
            // the Twitter link sends an st field.
            Assert.True(Sent("ASN").Last().ContainsKey("st"));
            game.Do("press ProfileSceneSript.addFacebookAccount", "wait 2");
            Assert.Equal("facebook", Sent("ASN").Last().GetUtfString("s"));
            // three links give three ASN requests.
            Assert.Equal(3, Sent("ASN").Count);
            game.NoExceptions();
        }
    }

}

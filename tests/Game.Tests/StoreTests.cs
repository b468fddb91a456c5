/*
 * Runs the store, purchase, free-coins, question-form and weapon-store flows through a Session
 * started by Lobby, at times with replies for named commands spliced in. Each test keeps its
 * session in the game field and drives it with press, click, type and wait commands. It then
 * checks the screen dump, the requests Sent records, PlayerPrefs and static game fields. A store
 * purchase ends declined unless ApproveNextPurchaseForTest is called first, and native plug-in
 * answers are given by writing PlayerPrefs. Every test ends with NoExceptions.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using static Game.Tests.Session;

namespace Game.Tests
{
    // the store, its purchases, free coins, the question form and the weapon store
    public class StoreTests
    {
        const string Row = "StoreCoinsCell(Clone)[0]"; // a store row; click takes the tab's last one
        /// <summary>
        /// The promo panel's send button and text field, as PromoCode uses them.
        /// </summary>
        const string PromoSend = "doneButton";
        const string PromoField = "codeInputField";

        /// <summary>
        /// The session of the running test. xUnit makes a new instance for each test, so each test
        /// sets this field before use.
        /// </summary>
        Session game;

        /// <summary>
        /// Leaves the store and checks that the lobby view is active again.
        /// </summary>
        void BackToLobby()
        {
            game.Do("press newStoreScript.goToLobby", "wait 2");
            Assert.True(Shown("LobbyView(Clone)"));
        }

        static bool Shown(string name)
        {
            // True when any object with this name is active in the hierarchy; an inactive or
            // missing one gives false.
            return Engine.AllObjects().Any(g => g.name == name && g.activeInHierarchy);
        }

        // ---- the store ----

        [Fact]
        public void StoreShowsEachTabOfTheCatalogue()
        {
            game = Lobby();
            // The store opens on the featured tab.
            string featured = game.Do("press LobbyScene.openStoreView", "wait 1", "screen");
            Assert.Contains("== newStore(Clone) ==", featured);
            Assert.Contains("featurePanel/StoreCoinsCell(Clone)/" + Row + "/" + Row + "[1]: Starter pack", featured);
            Assert.Contains(Row + "[1]: Full hearts", featured);
            // Each toggle switches tab, and the dump is taken after a 0.2-second wait.
            string lives = game.Do("click liveToggle", "wait 0.2", "screen");
            Assert.Contains(Row + "[1]: Heart box", lives);
            // Lives of 5 and coins of 250 come from the lobby's player data.
            Assert.Contains("textVariableYouHave: Your lives: 5", lives);
            string experience = game.Do("click doubleToggle", "wait 0.2", "screen");
            Assert.Contains(Row + "[1]: Double XP", experience);
            Assert.Contains(Row + "[1]: Triple XP", experience);
            string coins = game.Do("click coinToggle", "wait 0.2", "screen");
            Assert.Contains(Row + "[1]: Coin bag", coins);
            Assert.Contains(Row + "[2]: 2500", coins);
            Assert.Contains(Row + "[3]/" + Row + "[3][0]: $4.99", coins); // the billing store's price
            Assert.Contains("textVariableYouHave: Your coins: 250", coins);
            Assert.False(Shown("LoadingObj")); // the coins tab is not left under the loading overlay
            game.NoExceptions();
        }

        [Fact]
        public void PurchaseEndsUnpaidWithItsMessage()
        {
            game = Lobby();
            // No purchase was approved, so billing declines with its reason and no PUR is sent.
            string screen = game.Do("press LobbyScene.openStoreView", "wait 1", "click coinToggle",
                "click " + Row, "wait 0.3", "screen");
            Assert.Contains("Error: points_2500 was not purchased (PaymentDeclined)", screen);
            Assert.Empty(Sent("PUR"));
            // billing's answers are not the console's to give
            game.Do("press newStoreScript.pluginCallBack T77,points_2500", "press newStoreScript.Purchased R1", "wait 0.5");
            // Calling the plug-in callback and Purchased by hand still sends no PUR and shows
            // neither the reward nor the loader.
            Assert.Empty(Sent("PUR"));
            Assert.False(Shown("rewardPanel"));
            Assert.False(Shown("LoadingObj"));
            game.NoExceptions();
        }

        // on a device whose culture writes a decimal comma
        [Fact]
        public void PaidPurchaseSendsPurAndShowsTheReward()
        {
            var culture = CultureInfo.CurrentCulture;
            // Sets a decimal-comma culture and restores the previous one in finally, so a failed
            // assertion can't leave it set for other tests.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try { PaidPurchase(); } finally { CultureInfo.CurrentCulture = culture; }
        }

        void PaidPurchase()
        {
            // PUR is answered with a uservars update to 2750 coins (250 plus the 2500 bought),
            // then with rsp true.
            game = Lobby("\"PUR\": [{\"uservars\": {\"pt\": 2750}}, {\"cmd\": \"PUR\", \"params\": {\"rsp\": true}}],");
            // Lets the next billing purchase succeed.
            UnityPurchasing.ApproveNextPurchaseForTest();
            string screen = game.Do("press LobbyScene.openStoreView", "wait 1", "click coinToggle",
                "click " + Row, "wait 0.5", "screen");
            var pur = Sent("PUR").Last();
            // The PUR carries prv 2, pid 2, the product id, type pr and a token starting with T.
            Assert.Equal(2, pur.GetInt("prv"));
            Assert.Equal(2, pur.GetInt("pid"));
            Assert.Equal("points_2500", pur.GetUtfString("sbid"));
            Assert.Equal("pr", pur.GetUtfString("sbty"));
            Assert.StartsWith("T", pur.GetUtfString("sbt"));
            Assert.Contains("rewardPanel/rewardText: +2500", screen);
            Assert.Contains("textVariableYouHave: Your coins: 2750", screen);
            Assert.Equal(string.Empty, PlayerPrefs.GetString("storeToken")); // accepted: nothing left to resend
            game.NoExceptions();
        }

        [Fact]
        public void EachLobbyVisitReplacesTheProductList()
        {
            game = Lobby();
            // One store visit, followed by a return to the lobby.
            game.Do("press LobbyScene.openStoreView", "wait 1");
            BackToLobby();
            var purchaser = GameObject.Find("InApp - Payment").GetComponent<CompleteProject.Purchaser>();
            // Two GAP requests were sent, yet the list holds 8 ids, so the second answer replaced
            // the first instead of adding to it.
            Assert.Equal(2, Sent("GAP").Count);
            Assert.Equal(8, purchaser.productsIDS.Count);
            game.NoExceptions();
        }

        [Fact]
        public void RefusedPurchaseIsResentWithItsTypeAndToken()
        {
            // PUR is refused, so the purchase stays pending.
            game = Lobby("\"PUR\": [{\"cmd\": \"PUR\", \"params\": {\"rsp\": false}}],");
            UnityPurchasing.ApproveNextPurchaseForTest();
            game.Do("press LobbyScene.openStoreView", "wait 1", "click coinToggle", "click " + Row, "wait 0.5");
            // Keeps the refused purchase's token for comparison.
            string token = Sent("PUR").Last().GetUtfString("sbt");
            BackToLobby();
            // sendOldInapp resends the pending purchase with the same id, type and token.
            game.Do("press LobbyScene.sendOldInapp", "wait 0.2");
            Assert.Equal(2, Sent("PUR").Count);
            var resent = Sent("PUR").Last();
            Assert.Equal("points_2500", resent.GetUtfString("sbid"));
            Assert.Equal("pr", resent.GetUtfString("sbty"));
            Assert.Equal(token, resent.GetUtfString("sbt"));
            game.NoExceptions();
        }

        // ---- purchases from a game: the native plug-in and the weapon store ----

        void InSoloGame()
        {
            game = Lobby();
            // Opens the map, loads level 5 and checks that the solo scene is showing.
            game.Do("press LobbyScene.playSoloGame", "wait 3", "press LevelControl.loadLevel Node 05", "wait 7");
            Assert.True(Shown("SingleModeScene(Clone)"));
        }

        [Fact]
        public void NativePurchaseReportsItsOwnPackageAndToken()
        {
            InSoloGame();
            // the plug-in's answer to a paid purchase
            PlayerPrefs.SetString("inappToken", "token-77");
            PlayerPrefs.SetString("inappSubsID", "points_1000");
            PlayerPrefs.SetString("inappDone", "1");
            // A short wait lets the game pick up inappDone.
            game.Do("wait 0.2");
            var pur = Sent("PUR").Last();
            Assert.Equal(2, pur.GetInt("prv"));
            Assert.Equal("points_1000", pur.GetUtfString("sbid"));
            Assert.Equal("token-77", pur.GetUtfString("sbt"));
            // inappDone is reset to -1 once the PUR goes out.
            Assert.Equal("-1", PlayerPrefs.GetString("inappDone"));
            game.NoExceptions();
        }

        [Fact]
        public void WeaponStorePaysWithCoinsOrGoesToBilling()
        {
            InSoloGame();
            // the store opens over the question that asked for a weapon
            string screen = game.Do("press HexaCell[24].OnCellClick", "wait 1.5", "server {\"cmd\":\"QASM\",\"params\":{\"rsp\":false,\"msg\":\"not_allowed\"}}", "wait 0.5", "screen");
            // The refusal opens the weapon store, headed by this text.
            Assert.Contains("WeaponStore - Panel(Clone)[0][0]: Get more power-ups", screen);
            // Row [0][3] starts a POINTS_400 native purchase.
            game.Do("click WeaponStore - Panel(Clone)[0][3]", "wait 0.2");
            Assert.Equal("POINTS_400", BridgeClass.Purchases.Last().Sku);
            Assert.Empty(Sent("PUR")); // billing answered unpaid
            // Row [0][2] leaves the game: it sends GUL with grv false, tells the lobby to open the
            // store and closes the panel.
            game.Do("click WeaponStore - Panel(Clone)[0][2]", "wait 0.2");
            Assert.False(Sent("GUL").Last().GetBool("grv"));
            Assert.True(LobbyScene.openStore);
            Assert.False(Shown("WeaponStore - Panel(Clone)"));
            game.NoExceptions();
        }

        // ---- free coins ----

        const string Pcr = "\"PCR\": [{\"uservars\": {\"pt\": 400}}, {\"cmd\": \"pcr\", \"params\": {\"msg\": \"Promo code accepted\", \"rsp\": true, \"cs\": 150, \"hts\": 0}}],";

        /// <summary>
        /// Opens the promo panel and presses send once on the empty field. It then types the code,
        /// sends it and returns the final screen.
        /// </summary>
        string PromoCode(string code)
        {
            return game.Do("press FreeCoinsScript.showPromotionCode", "wait 0.5", "click " + PromoSend, "wait 0.1",
                "type " + PromoField + " " + code, "click " + PromoSend, "wait 0.5", "screen");
        }

        [Fact]
        public void FreeCoinsShowsItsAmountsAndGrantsAPromoCode()
        {
            // Pcr answers PCR with 400 coins in uservars and an accepted reply granting 150.
            game = Lobby(Pcr);
            string screen = game.Do("press LobbyScene.showcreateQuestionsPopup", "wait 1", "screen");
            // The three reward amounts shown on the free-coins popup.
            Assert.Contains("addQuestionCoinsCountText: +30", screen);
            Assert.Contains("likeCoinsCountText: +25", screen);
            Assert.Contains("watchCoinsCountText: +20", screen);
            screen = PromoCode("SPRING");
            Assert.Contains("Please fill in the field.", screen); // the first Send, on an empty field
            // The typed code goes out as pc.
            Assert.Equal("SPRING", Sent("PCR").Last().GetUtfString("pc"));
            Assert.Contains("Promo code accepted", screen);
            Assert.Contains("Reward - Panel(Clone)/rewardText: +150", screen);
            Assert.Equal("400", GlobalScript.playerPoints);
            game.NoExceptions();
        }

        [Fact]
        public void LikeFollowAndShareAreRewarded()
        {
            // Replies for the like, for the follow (with a uservars update to 275 coins) and for
            // the share.
            game = Lobby("\"LFP\": [{\"cmd\": \"LFP\", \"params\": {\"rsp\": true, \"msg\": \"Thanks for the like\"}}]," +
                    "\"FTA\": [{\"uservars\": {\"pt\": 275}}, {\"cmd\": \"FTA\", \"params\": {\"rsp\": true, \"msg\": \"Thanks for following\"}}]," +
                    "\"sos\": [{\"cmd\": \"sos\", \"params\": {\"msg\": \"ok\"}}],");
            game.Do("press LobbyScene.showcreateQuestionsPopup", "wait 1");
            string like = game.Do("press FreeCoinsScript.likeSocialPage facebook", "wait 0.5", "screen");
            Assert.False(string.IsNullOrEmpty(Sent("LFP").Last().GetUtfString("ft"))); // sent on return from the page
            Assert.Contains("Thanks for the like", like);
            Assert.Contains("rewardText: +25", like);
            // The follow sends FTA with a ts value and sets the points to 275.
            string follow = game.Do("wait 4", "press FreeCoinsScript.likeSocialPage twitter", "wait 0.5", "screen");
            Assert.False(string.IsNullOrEmpty(Sent("FTA").Last().GetUtfString("ts")));
            Assert.Contains("Thanks for following", follow);
            Assert.Equal("275", GlobalScript.playerPoints);
            // Each of the two shares sends one sos and shows +20.
            string share = game.Do("wait 4", "press FreeCoinsScript.shareToSocial facebook", "wait 0.5", "screen");
            Assert.NotEmpty(Sent("sos"));
            Assert.Contains("rewardText: +20", share);
            share = game.Do("wait 4", "press FreeCoinsScript.shareToSocial twitter", "wait 1", "screen");
            Assert.Equal(2, Sent("sos").Count);
            Assert.Contains("rewardText: +20", share);
            game.NoExceptions();
        }

        [Fact]
        public void VideoLoaderHidesWhenTheAdCloses()
        {
            game = Lobby(); // the server gives no sos answer: only the ad's closing can hide the loader
            game.Do("press LobbyScene.showcreateQuestionsPopup", "wait 1");
            Assert.True(Shown("videoLoadingBar"));
            // The video sends sos with type watch_video and hides the loader.
            game.Do("press FreeCoinsScript.showVideoSDK", "wait 0.5");
            Assert.Equal("watch_video", Sent("sos").Last().GetUtfString("type"));
            Assert.False(Shown("videoLoadingBar"));
            game.NoExceptions();
        }

        // ---- the question form ----

        [Fact]
        public void QuestionFormRejectsAnEmptyFieldAndSubmitsAFilledOne()
        {
            game = Lobby("\"usq\": [{\"uservars\": {\"pt\": 280}}, {\"cmd\": \"usq\", \"params\": {\"msg\": \"Thanks, your question was sent\"}}],");
            // The form opens with Science on its category button.
            string screen = game.Do("press LobbyScene.showcreateQuestionsPopup", "wait 1", "press FreeCoinsScript.openAddQuestionView", "wait 1.5", "screen");
            Assert.Contains("showCategoryButton: Science", screen);
            // With only answer A typed, sending shows the error image and sends no usq.
            game.Do("type questionAnswerA Paris", "press QuestionFormScript.sendQuestionForm", "wait 0.2");
            Assert.True(Shown("questionErrorImage"));
            Assert.Empty(Sent("usq"));
            // Filling in the rest and picking the first category cell lets the form send.
            screen = game.Do("type questionTextInputField What is the capital of France?", "type questionAnswerB Lyon",
                "type questionAnswerC Nice", "type questionAnswerD Lille", "press QuestionFormScript.showCategoryList", "wait 0.2",
                "click Category Cell - Image(Clone)[0]", "wait 1", "press QuestionFormScript.sendQuestionForm", "wait 0.5", "screen");
            var usq = Sent("usq").Last();
            Assert.Equal("What is the capital of France?", usq.GetUtfString("qc"));
            Assert.Equal("Paris", usq.GetUtfString("aa"));
            Assert.Equal("Lille", usq.GetUtfString("ad"));
            // ra is A, the field where Paris was typed.
            Assert.Equal("A", usq.GetUtfString("ra"));
            Assert.Equal(5, usq.GetInt("sci")); // History, the category picked
            Assert.Contains("Thanks, your question was sent", screen);
            // The reward equals the +30 shown for adding a question, and the form closes.
            Assert.Contains("Reward - Panel(Clone)/rewardText: +30", screen);
            Assert.False(Shown("QuestionForm - Panel(Clone)"));
            game.NoExceptions();
        }

        [Fact]
        public void ClosedQuestionFormGivesFreeCoinsItsRepliesBack()
        {
            game = Lobby(Pcr);
            // Opens the question form and closes it again through goToLobby.
            game.Do("press LobbyScene.showcreateQuestionsPopup", "wait 1", "press FreeCoinsScript.openAddQuestionView", "wait 1.5",
                "press QuestionFormScript.goToLobby", "wait 0.2");
            Assert.False(Shown("QuestionForm - Panel(Clone)"));
            // The promo code's reply still reaches free coins and shows its +150.
            Assert.Contains("rewardText: +150", PromoCode("SPRING"));
            game.NoExceptions();
        }
    }
}

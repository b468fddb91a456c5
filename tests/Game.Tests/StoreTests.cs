using System.IO;
using System.Linq;
using Stubs.Server;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Game.Tests
{
    // the store, its purchases, free coins, the question form and the weapon store
    public class StoreTests
    {
        const string Row = "StoreCoinsCell(Clone)[0]"; // a store row; click takes the tab's last one
        const string PromoSend = "doneButton";
        const string PromoField = "codeInputField";

        Session game;

        // a returning player in the lobby, on the start's script with these commands added
        void InLobby(string commands = "")
        {
            game = Session.ReturningPlayer(File.ReadAllText(Session.SampleScript).Replace("\"on\": {", "\"on\": {" + commands));
            game.Do("wait 4");
        }

        void BackToLobby()
        {
            game.Do("press newStoreScript.goToLobby", "wait 2");
            Assert.True(Shown("LobbyView(Clone)"));
        }

        static bool Shown(string name)
        {
            return Engine.AllObjects().Any(g => g.name == name && g.activeInHierarchy);
        }

        static Sfs2X.Entities.Data.SFSObject Sent(string cmd)
        {
            return GameServer.Requests.LastOrDefault(r => r.Cmd == cmd).Params;
        }

        // ---- the store ----

        [Fact]
        public void StoreShowsEachTabOfTheCatalogue()
        {
            InLobby();
            string featured = game.Do("press LobbyScene.openStoreView", "wait 1", "screen");
            Assert.Contains("== newStore(Clone) ==", featured);
            Assert.Contains("featurePanel/StoreCoinsCell(Clone)/" + Row + "/" + Row + "[1]: Starter pack", featured);
            Assert.Contains(Row + "[1]: Full hearts", featured);
            string lives = game.Do("click liveToggle", "wait 0.2", "screen");
            Assert.Contains(Row + "[1]: Heart box", lives);
            Assert.Contains("textVariableYouHave: Your lives: 5", lives);
            string experience = game.Do("click doubleToggle", "wait 0.2", "screen");
            Assert.Contains(Row + "[1]: Double XP", experience);
            Assert.Contains(Row + "[1]: Triple XP", experience);
            string coins = game.Do("click coinToggle", "wait 0.2", "screen");
            Assert.Contains(Row + "[1]: Coin bag", coins);
            Assert.Contains(Row + "[2]: 2500", coins);
            Assert.Contains(Row + "[3]/" + Row + "[3][0]: $4.99", coins); // the billing store's price
            Assert.Contains("textVariableYouHave: Your coins: 250", coins);
            Assert.False(Shown("LoadingObj")); // the coins tab no longer stays under the loading overlay
            game.NoExceptions();
        }

        [Fact]
        public void PurchaseEndsUnpaidWithItsMessage()
        {
            InLobby();
            string screen = game.Do("press LobbyScene.openStoreView", "wait 1", "click coinToggle",
                "click " + Row, "wait 0.3", "screen");
            Assert.Contains("Error: points_2500 was not purchased (PaymentDeclined)", screen);
            Assert.Null(Sent("PUR"));
            // billing's answers are not the console's to give
            game.Do("press newStoreScript.pluginCallBack T77,points_2500", "press newStoreScript.Purchased R1", "wait 0.5");
            Assert.Null(Sent("PUR"));
            Assert.False(Shown("rewardPanel"));
            Assert.False(Shown("LoadingObj"));
            game.NoExceptions();
        }

        [Fact]
        public void PaidPurchaseSendsPurAndShowsTheReward()
        {
            InLobby("\"PUR\": [{\"uservars\": {\"pt\": 2750}}, {\"cmd\": \"PUR\", \"params\": {\"rsp\": true}}],");
            UnityPurchasing.ApproveNextPurchaseForTest();
            string screen = game.Do("press LobbyScene.openStoreView", "wait 1", "click coinToggle",
                "click " + Row, "wait 0.5", "screen");
            var pur = Sent("PUR");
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
            InLobby();
            game.Do("press LobbyScene.openStoreView", "wait 1");
            BackToLobby();
            var purchaser = GameObject.Find("InApp - Payment").GetComponent<CompleteProject.Purchaser>();
            Assert.Equal(2, GameServer.Requests.Count(r => r.Cmd == "GAP"));
            Assert.Equal(8, purchaser.productsIDS.Count);
            game.NoExceptions();
        }

        [Fact]
        public void RefusedPurchaseIsResentWithItsTypeAndToken()
        {
            InLobby("\"PUR\": [{\"cmd\": \"PUR\", \"params\": {\"rsp\": false}}],");
            UnityPurchasing.ApproveNextPurchaseForTest();
            game.Do("press LobbyScene.openStoreView", "wait 1", "click coinToggle", "click " + Row, "wait 0.5");
            string token = Sent("PUR").GetUtfString("sbt");
            BackToLobby();
            game.Do("press LobbyScene.sendOldInapp", "wait 0.2");
            Assert.Equal(2, GameServer.Requests.Count(r => r.Cmd == "PUR"));
            var resent = Sent("PUR");
            Assert.Equal("points_2500", resent.GetUtfString("sbid"));
            Assert.Equal("pr", resent.GetUtfString("sbty"));
            Assert.Equal(token, resent.GetUtfString("sbt"));
            game.NoExceptions();
        }

        // ---- purchases from a game: the native plug-in and the weapon store ----

        void InSoloGame()
        {
            InLobby();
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
            game.Do("wait 0.2");
            var pur = Sent("PUR");
            Assert.Equal(2, pur.GetInt("prv"));
            Assert.Equal("points_1000", pur.GetUtfString("sbid"));
            Assert.Equal("token-77", pur.GetUtfString("sbt"));
            Assert.Equal("-1", PlayerPrefs.GetString("inappDone"));
            game.NoExceptions();
        }

        [Fact]
        public void WeaponStorePaysWithCoinsOrGoesToBilling()
        {
            InSoloGame();
            // the store opens over the question that asked for a weapon
            string screen = game.Do("press HexaCell[24].OnCellClick", "wait 1.5", "server {\"cmd\":\"QASM\",\"params\":{\"rsp\":false,\"msg\":\"not_allowed\"}}", "wait 0.5", "screen");
            Assert.Contains("WeaponStore - Panel(Clone)[0][0]: Get more power-ups", screen);
            game.Do("click WeaponStore - Panel(Clone)[0][3]", "wait 0.2");
            Assert.Equal("POINTS_400", BridgeClass.Purchases.Last().Sku);
            Assert.Null(Sent("PUR")); // billing answered unpaid
            game.Do("click WeaponStore - Panel(Clone)[0][2]", "wait 0.2");
            Assert.False(Sent("GUL").GetBool("grv"));
            Assert.True(LobbyScene.openStore);
            Assert.False(Shown("WeaponStore - Panel(Clone)"));
            game.NoExceptions();
        }

        // ---- free coins ----

        const string Pcr = "\"PCR\": [{\"uservars\": {\"pt\": 400}}, {\"cmd\": \"pcr\", \"params\": {\"msg\": \"Promo code accepted\", \"rsp\": true, \"cs\": 150, \"hts\": 0}}],";

        string PromoCode(string code)
        {
            return game.Do("press FreeCoinsScript.showPromotionCode", "wait 0.5", "click " + PromoSend, "wait 0.1",
                "type " + PromoField + " " + code, "click " + PromoSend, "wait 0.5", "screen");
        }

        [Fact]
        public void FreeCoinsShowsItsAmountsAndGrantsAPromoCode()
        {
            InLobby(Pcr);
            string screen = game.Do("press LobbyScene.showcreateQuestionsPopup", "wait 1", "screen");
            Assert.Contains("addQuestionCoinsCountText: +30", screen);
            Assert.Contains("likeCoinsCountText: +25", screen);
            Assert.Contains("watchCoinsCountText: +20", screen);
            screen = PromoCode("SPRING");
            Assert.Contains("Please fill in the field.", screen); // the first Send, on an empty field
            Assert.Equal("SPRING", Sent("PCR").GetUtfString("pc"));
            Assert.Contains("Promo code accepted", screen);
            Assert.Contains("Reward - Panel(Clone)/rewardText: +150", screen);
            Assert.Equal("400", GlobalScript.playerPoints);
            game.NoExceptions();
        }

        [Fact]
        public void LikeFollowAndShareAreRewarded()
        {
            InLobby("\"LFP\": [{\"cmd\": \"LFP\", \"params\": {\"rsp\": true, \"msg\": \"Thanks for the like\"}}]," +
                    "\"FTA\": [{\"uservars\": {\"pt\": 275}}, {\"cmd\": \"FTA\", \"params\": {\"rsp\": true, \"msg\": \"Thanks for following\"}}]," +
                    "\"sos\": [{\"cmd\": \"sos\", \"params\": {\"msg\": \"ok\"}}],");
            game.Do("press LobbyScene.showcreateQuestionsPopup", "wait 1");
            string like = game.Do("press FreeCoinsScript.likeSocialPage facebook", "wait 0.5", "screen");
            Assert.False(string.IsNullOrEmpty(Sent("LFP").GetUtfString("ft"))); // sent on return from the page
            Assert.Contains("Thanks for the like", like);
            Assert.Contains("rewardText: +25", like);
            string follow = game.Do("wait 4", "press FreeCoinsScript.likeSocialPage twitter", "wait 0.5", "screen");
            Assert.False(string.IsNullOrEmpty(Sent("FTA").GetUtfString("ts")));
            Assert.Contains("Thanks for following", follow);
            Assert.Equal("275", GlobalScript.playerPoints);
            string share = game.Do("wait 4", "press FreeCoinsScript.shareToSocial facebook", "wait 0.5", "screen");
            Assert.NotNull(Sent("sos"));
            Assert.Contains("rewardText: +20", share);
            share = game.Do("wait 4", "press FreeCoinsScript.shareToSocial twitter", "wait 1", "screen");
            Assert.Equal(2, GameServer.Requests.Count(r => r.Cmd == "sos"));
            Assert.Contains("rewardText: +20", share);
            game.NoExceptions();
        }

        [Fact]
        public void VideoLoaderHidesWhenTheAdCloses()
        {
            InLobby(); // the server gives no sos answer: only the ad's closing can hide the loader
            game.Do("press LobbyScene.showcreateQuestionsPopup", "wait 1");
            Assert.True(Shown("videoLoadingBar"));
            game.Do("press FreeCoinsScript.showVideoSDK", "wait 0.5");
            Assert.Equal("watch_video", Sent("sos").GetUtfString("type"));
            Assert.False(Shown("videoLoadingBar"));
            game.NoExceptions();
        }

        // ---- the question form ----

        [Fact]
        public void QuestionFormRejectsAnEmptyFieldAndSubmitsAFilledOne()
        {
            InLobby("\"usq\": [{\"uservars\": {\"pt\": 280}}, {\"cmd\": \"usq\", \"params\": {\"msg\": \"Thanks, your question was sent\"}}],");
            string screen = game.Do("press LobbyScene.showcreateQuestionsPopup", "wait 1", "press FreeCoinsScript.openAddQuestionView", "wait 1.5", "screen");
            Assert.Contains("showCategoryButton: Science", screen);
            game.Do("type questionAnswerA Paris", "press QuestionFormScript.sendQuestionForm", "wait 0.2");
            Assert.True(Shown("questionErrorImage"));
            Assert.Null(Sent("usq"));
            screen = game.Do("type questionTextInputField What is the capital of France?", "type questionAnswerB Lyon",
                "type questionAnswerC Nice", "type questionAnswerD Lille", "press QuestionFormScript.showCategoryList", "wait 0.2",
                "click Category Cell - Image(Clone)[0]", "wait 1", "press QuestionFormScript.sendQuestionForm", "wait 0.5", "screen");
            var usq = Sent("usq");
            Assert.Equal("What is the capital of France?", usq.GetUtfString("qc"));
            Assert.Equal("Paris", usq.GetUtfString("aa"));
            Assert.Equal("Lille", usq.GetUtfString("ad"));
            Assert.Equal("A", usq.GetUtfString("ra"));
            Assert.Equal(5, usq.GetInt("sci")); // History, the category picked
            Assert.Contains("Thanks, your question was sent", screen);
            Assert.Contains("Reward - Panel(Clone)/rewardText: +30", screen);
            Assert.False(Shown("QuestionForm - Panel(Clone)"));
            game.NoExceptions();
        }

        [Fact]
        public void ClosedQuestionFormGivesFreeCoinsItsRepliesBack()
        {
            InLobby(Pcr);
            game.Do("press LobbyScene.showcreateQuestionsPopup", "wait 1", "press FreeCoinsScript.openAddQuestionView", "wait 1.5",
                "press QuestionFormScript.goToLobby", "wait 0.2");
            Assert.False(Shown("QuestionForm - Panel(Clone)"));
            Assert.Contains("rewardText: +150", PromoCode("SPRING"));
            game.NoExceptions();
        }
    }
}

/*
 * Runs one multiplayer match on the client, a board of hexa cells, each tied to a question. At
 * scene start it loads the weapon list and saved progress. After that it turns SmartFox extension
 * responses into changes to the board, the timer, the turn popup and the result panel. FixedUpdate
 * pumps network events. OnExtensionResponse only queues each response, and the ExecuteQueue
 * coroutine takes out one per fixed step and passes it to ExecuteEvent, which branches on the
 * "cmd" string. startGame and every event branch write shared fields such as myTurn, isGameEnded,
 * gqaw and gcqw, which the timer and hexa helpers then read. Leaving through connection loss,
 * pause or quit resets GlobalScript match state and switches scenes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Util;
using UnityEngine;
using System.Security.Cryptography;
using ArabicSupport;
using Sfs2X.Entities.Variables;
using Facebook.Unity;
using Firebase.Analytics;
using UnityEngine.UI;
using Firebase.RemoteConfig;
using UnityEngine.Purchasing;

public class GameScenePlayScript : MonoBehaviour
{
    /// <summary>
    /// Holds BaseEvents between OnExtensionResponse and ExecuteQueue in arrival order. It is a
    /// non-generic Queue, so each item is cast back to BaseEvent when it is dequeued.
    /// </summary>
    Queue GCQueue;//Instantiate your queue in Awake()

    /// <summary>
    /// Shared connection wrapper taken from GlobalScript.sfs in Start. FixedUpdate treats a null
    /// value as a lost connection.
    /// </summary>
    public SmartFoxConnection SFox;
    /// <summary>
    /// Latch that lets FixedUpdate show the connection-lost toast and start closeGame only once
    /// while SFox is null.
    /// </summary>
    private bool disconnected = false;

    /// <summary>
    /// Counts copied in setGameWeapons from weaponsTimes entries 1, 2 and 3. These are the same
    /// indices the QA branch uses as weaponNumber for remove-two, pass and try-twice.
    /// </summary>
    public int RemoveTwoTimes;
    public int PassQuestionTimes;
    public int TryTwiceTimes;
    /// <summary>
    /// Set by a FINISHED QA response and by GODS and GOHL. Once set, GCQT and GODS are ignored and
    /// GUL routing changes.
    /// </summary>
    public bool isGameEnded;

    /// <summary>
    /// Four parallel lists filled in server order by setGameWeapons, so index i in each list
    /// describes the same weapon.
    /// </summary>
    public List<String> weaponsName = new List<String>();
    public List<byte> weaponsId = new List<byte>();
    public List<byte> weaponsPoints = new List<byte>();
    public List<byte> weaponsTimes = new List<byte>();
    /// <summary>
    /// myTurn is overwritten from "imt" by most events. currentIsMyTurn is set only in startGame.
    /// </summary>
    public bool myTurn;
    public bool currentIsMyTurn;
    public bool toWaiting;
    /// <summary>
    /// Whole numbers read with GetInt in startGame and handed to the timer. The player who is not
    /// acting gets their sum, e.g. gcqw 20 and gqaw 15 give a 35 timer.
    /// </summary>
    public float gqaw;
    public float gcqw;
    /// <summary>
    /// Score before and after the last user-variable update. Their difference fills
    /// bounceScoreText.
    /// </summary>
    public float oldScore;
    public float newScore;
    int ID;
    public GameSceneHexas gameSceneHexas;
    public GameSceneWeaponsScript weaponsScript;
    GameSceneTurnScript gameTurnScript;
    public Image gameScenePanel;
    public Image questionPanel;
    public Image turnPopupPanel;
    public Image blockHexaButton;
    public Image resultPanel;
    public Image loadingView;
    public Text scoreText;
    public Text bounceScoreText;
    public Image titleBar;
    /// <summary>
    /// Static, so the values from the last USI response outlive this component for any code that
    /// reads them later.
    /// </summary>
    public static int barScore;
    public static int barMin;
    public static int barMax;
    public static bool isGuestBar;
    public static bool newTitle;
    public Image progressFilling;
    public Text progressText;
    /// <summary>
    /// Set when FixedUpdate finds the global SmartFox client null.
    /// </summary>
    bool leftGame;
    bool internetLost;
    public string[] answers = new string[4];
    bool internetIsValid = true;
    /// <summary>
    /// The "musicSound" preference set to 1 turns the game music off. Any other value, including an
    /// unset key (0), turns it on and leaves the camera's AudioSource (the sound effects) as the
    /// "effectSound" preference says.
    /// </summary>
    void Awake()
    {
        // Limits input to one touch, so a single finger drives hexa cells and buttons.
        Input.multiTouchEnabled = false;
        GCQueue = new Queue();
        if(PlayerPrefs.GetInt("musicSound") == 1){
            GlobalScript.gameSceneMusicObject.gameObject.SetActive(false);
            GlobalScript.gameSceneMusicObject.GetComponent<AudioSource>().enabled = false;
        }else{
            Camera.main.GetComponent<AudioSource>().enabled = PlayerPrefs.GetInt("effectSound") != 1;
            GlobalScript.gameSceneMusicObject.gameObject.SetActive(true);
            GlobalScript.gameSceneMusicObject.GetComponent<AudioSource>().enabled = true;
        }
    }
    /// <summary>
    /// The SmartFox client keeps its events until ProcessEvents is called, so every handler in this
    /// class runs from here on the main thread.
    /// </summary>
    private void FixedUpdate(){
        if(SFox != null){
            SFox.sfs.ProcessEvents();
        }else if(!disconnected && !GlobalScript.guestPopupAppeared){
            GlobalScript.showPopupToast(GlobalScript.currentLanguagesValues["Key.ConnectionLost"]);
            closeGame();
            disconnected = true;
        }else if(GlobalScript.sfs.sfs == null){
            leftGame = true;
            closeGame();
        }
    }
    /// <summary>
    /// Order matters here. SFox and the Caller link are set before the queue pump starts, and
    /// setGameWeapons fills the lists before any weapon logic reads the counts.
    /// </summary>
    void Start () {
        Debug.Log("currentValue" + PlayerPrefs.GetFloat("Current"));
        // fillAmount is clamped by Unity to 0–1. The text joins two saved floats, e.g. 120 and 400
        // give "120 / 400".
        progressFilling.transform.GetComponent<Image>().fillAmount = PlayerPrefs.GetFloat("Current");
        progressText.transform.GetComponent<Text>().text = PlayerPrefs.GetFloat("CurrentScore").ToString() + " / " + PlayerPrefs.GetFloat("MaxScore").ToString();
        SFox = GlobalScript.sfs;
        // Hands this component to the shared connection as its Caller.
        SFox.Caller = this;
        GlobalScript.playerNowPlaying = true;
        gameSceneHexas = GetComponent<GameSceneHexas>();
        gameTurnScript = turnPopupPanel.GetComponent<GameSceneTurnScript>();
        GlobalScript.sendAnalyticsLog(AnalyticsData.MULTI_GAME_VISIT,"","","Multi Game Scene");
        // Starts the pump here so that responses queued from the first FixedUpdate onward get
        // handled.
        StartCoroutine(ExecuteQueue());
        setGameWeapons();
        gameSceneHexas.animateHexas();
        // Flag left by an earlier scene. When set, it is cleared and the result view opens at once
        // as a win that is not a draw.
        if(GlobalScript.gameWasEnded){
            GlobalScript.gameWasEnded = false;
            GlobalScript.showPopupToast(GlobalScript.currentLanguagesValues["Key.OpponentOut"]);
            resultPanel.gameObject.SetActive(true);
            resultPanel.GetComponent<GameSceneResultScript>().showFinalResultView(true,false);
        }
    }

    /// <summary>
    /// Requires GlobalScript.weaponsArr to hold at least four entries; with fewer, weaponsTimes[3]
    /// throws. Each call appends, so a second call would duplicate entries, although indices 1–3
    /// would still read the first set.
    /// </summary>
    void setGameWeapons(){
            SFSArray weaponsArr = GlobalScript.weaponsArr;
            for (int i = 0; i < weaponsArr.Size(); i++)
            {
                SFSObject weaponObj = (SFSObject)weaponsArr.GetSFSObject(i);
                weaponsName.Add(weaponObj.GetUtfString("wpn"));
                weaponsId.Add(weaponObj.GetByte("wpi"));
                weaponsPoints.Add(weaponObj.GetByte("wppt"));
                weaponsTimes.Add(weaponObj.GetByte("wpti"));
            }

            // Turns the byte to text and parses it back, so the value is unchanged, e.g. byte 3
            // gives 3. Entry 0's count is not copied into a field.
            RemoveTwoTimes = int.Parse(weaponsTimes[1].ToString());
            PassQuestionTimes = int.Parse(weaponsTimes[2].ToString());
            TryTwiceTimes = int.Parse(weaponsTimes[3].ToString());
    }

    void Update () {
    }

    /// <summary>
    /// Each run handles at most one queued event, waits for the next fixed update, then starts a
    /// fresh instance of itself. The chain lasts as long as the coroutine host keeps running it.
    /// </summary>
    IEnumerator ExecuteQueue()
    {
        if (GCQueue.Count > 0)
        {
            BaseEvent e = (BaseEvent)GCQueue.Dequeue();
            ExecuteEvent(e);
            //Wait one frame before executing the next one
            yield return new WaitForFixedUpdate();
            StartCoroutine(ExecuteQueue());
        }else{
            yield return new WaitForFixedUpdate();
            StartCoroutine(ExecuteQueue());
        }
    }
    /// <summary>
    /// Resets the first cell whose question Maping equals map. If nothing matches, nothing happens.
    /// </summary>
    public void pendingCell(String map){
        for (int i = 0; i < gameSceneHexas.PlayerHexas.Count; i++)
        {
            if (gameSceneHexas.PlayerHexas[i].Question.Maping.Equals(map))
            {
                gameSceneHexas.PlayerHexas[i].idleHexaCell();
                break;
            }
        }
    }
    /// <summary>
    /// SmartFox handler. It logs the "reason" param, then takes the same delayed exit path as
    /// closeGame.
    /// </summary>
    void OnConnectionLost(BaseEvent e)
    {
        print("Connection LOST");
        print((string)e.Params["reason"]);
        GlobalScript.showPopupToast(GlobalScript.currentLanguagesValues["Key.ConnectionLost"]);
        StartCoroutine(goConnectionIsLost());
    }
    public void closeGame(){
        StartCoroutine(goConnectionIsLost());
    }
    /// <summary>
    /// Waits 2 seconds before the scene change. It then clears round and opponent data and sends
    /// guests to LoginScene and others to SilentScene.
    /// </summary>
    IEnumerator goConnectionIsLost(){
        yield return new WaitForSeconds(2f);
        GlobalScript.roundNo = 0;
        GlobalScript.gameSceneMusicObject.SetActive(false);
        GlobalScript.gameSceneMusicObject.gameObject.SetActive(false);
        GlobalScript.player2Title = string.Empty;
        GlobalScript.player2Name = string.Empty;
        if (GlobalScript.isGuestLogin)
        {
            GlobalScript.sceneManager.drawView("LoginScene", true);
        }else{
            GlobalScript.sceneManager.fadeViewIn(gameObject, GlobalScript.SceneNames.SilentScene.ToString());
        }
        
    }

    /// <summary>
    /// Only queues the event, so all command handling happens in ExecuteQueue, one event per fixed
    /// step, in arrival order.
    /// </summary>
    public void OnExtensionResponse(BaseEvent e)
    {
        print(e.Params["cmd"]+"");
        GCQueue.Enqueue(e);
    }
    /// <summary>
    /// Sets the durations, the turn flag and ID from "gcid". The player who acts gets gcqw and open
    /// controls. The other gets gcqw + gqaw, every cell locked, the block button on and the timer
    /// animation running.
    /// </summary>
    public void startGame(SFSObject Obj){
        print("start obj " + Obj.GetDump());
        gqaw = Obj.GetInt("gqaw");
        gcqw = Obj.GetInt("gcqw");
        myTurn = Obj.GetBool("imt");
        ID = Obj.GetInt("gcid");
            
        if(myTurn){
            GetComponent<GameSceneTimerScript>().setTimer(gcqw);
            turnPopupPanel.GetComponent<GameSceneTurnScript>().setBlockButton(false);
            gameScenePanel.GetComponent<Animator>().Play("RedTurnMainRight");
            currentIsMyTurn = true;
        }else{
            GetComponent<GameSceneTimerScript>().setTimer(gcqw+gqaw);
            currentIsMyTurn = false;
            gameScenePanel.GetComponent<Animator>().Play("BlueTurnLeftMain");
            for (int i = 0; i < gameSceneHexas.PlayerHexas.Count; i++)
            {
                gameSceneHexas.PlayerHexas[i].cellCanClicked = false;
            }
            print("start play ..");
            turnPopupPanel.GetComponent<GameSceneTurnScript>().setBlockButton(true);
            turnPopupPanel.GetComponent<GameSceneTurnScript>().startTimerAnimation();

        }

    }

    /// <summary>
    /// Each branch matches on "cmd". Only the QA test lowercases the string first, so "QA" and "qa"
    /// both match; commands that match no branch are ignored.
    /// </summary>
    private void ExecuteEvent(BaseEvent e)
    {
        if ( e.Params["cmd"].Equals("GOS") ) // Game Objective Successfully
        {
            SFSObject obj = (SFSObject) e.Params["params"];
            print("Hexa  GOS Obj is : " + obj.GetDump());
            string maping = obj.GetUtfString("gqi");
            // The loading view is hidden whatever the value of "imt". When it is true, nothing
            // else changes.
            loadingView.gameObject.SetActive(false);
            myTurn = obj.GetBool("imt");
            if(myTurn){
            }else{
                GetComponent<GameSceneTimerScript>().setTimer(gqaw);
                // Resets the cell named by "gqi" to idle while the opponent has gqaw to answer.
                pendingCell(maping);
                GetComponent<GameSceneTimerScript>().timerStarted = true;
                // Turning the object off and on around the text change fires its components'
                // OnDisable and OnEnable.
                gameTurnScript.turnText.gameObject.SetActive(false);
                gameTurnScript.turnText.text = GlobalScript.currentLanguagesValues["Key.Turn"];
                gameTurnScript.turnText.gameObject.SetActive(true);
            }

        }else if( e.Params["cmd"].ToString().ToLower().Equals("qa") ) // Quesstion Answered
        {
            SFSObject obj = (SFSObject) e.Params["params"];
            print("Hexa  QA Obj is : " + obj.GetDump());
            bool isCorrect = obj.GetBool("gica");
            myTurn = obj.GetBool("imt");

            // A "not_allowed" state opens the weapon store and resets the weapon choice, then
            // returns before any board or timer update. The value 10 lies outside 0–3, so no
            // weapon branch matches it.
            if(obj.ContainsKey("gcs") && obj.GetUtfString("gcs").Equals("not_allowed")){
                GlobalScript.fromSceneId = (int)GlobalScript.SceneNames.MultiGameModeScene;
                GlobalScript.sendAnalyticsLog(AnalyticsData.MULTI_GAME_400_VIEWED, "viewed", "400 points", "");
                GlobalScript.drawWeaponStoreView(GlobalScript.sceneManager.toastsPanel,gameObject.name,"Game Scene");
                weaponsScript.weaponNumber = 10;
                weaponsScript.weaponSelected = false;
                return;
            }else{
                // Applies the chosen weapon only after the server confirms. 0 doubles the answer
                // time with gqaw, 1 removes two answers, 2 passes the question, and 3 just resets
                // weaponNumber to 10.
                if(weaponsScript.weaponSelected || weaponsScript.tryTwiceSelected){
                    
                    questionPanel.GetComponent<GameSceneQuestionScript>().updateWeapons(weaponsScript.weaponNumber);

                    if(weaponsScript.weaponNumber == 0){
                        GetComponent<GameSceneTimerScript>().DoubleTime(gqaw);
                    }else if(weaponsScript.weaponNumber == 1){
                        questionPanel.GetComponent<GameSceneQuestionScript>().RemoveTwoAnswers();
                    }else if(weaponsScript.weaponNumber == 2){
                        questionPanel.GetComponent<GameSceneQuestionScript>().PassQuestion();
                    }else if(weaponsScript.weaponNumber == 3){
                        weaponsScript.weaponNumber = 10;
                    }
                }

                String gameState = obj.GetUtfString("gcs");
                // Analytics depend on the result and on playerColorId. For example, not a winner,
                // not a draw, and colour id 1 logs MULTI_GAME_RED_LOST; any colour id other than 1
                // logs the GREEN variants.
                if(gameState.Equals("FINISHED")){
                    isGameEnded = true;
                    questionPanel.gameObject.SetActive(false);
                    questionPanel.gameObject.SetActive(false);
                    gameTurnScript.blueTimerText.gameObject.SetActive(false);
                    bool isWinner = obj.GetBool("gisw");
                    bool isdraw = obj.GetBool("gisd");
                    if(isWinner){
                        if(GlobalScript.playerColorId == 1){
                            GlobalScript.sendAnalyticsLog(AnalyticsData.MULTI_GAME_RED_WON,"win","you win","Multi Game Scene Result View");
                        }else{
                            GlobalScript.sendAnalyticsLog(AnalyticsData.MULTI_GAME_GREEN_WON,"win","you win","Multi Game Scene Result View");
                        }
                    }else if(!isdraw){
                        if(GlobalScript.playerColorId == 1){
                            GlobalScript.sendAnalyticsLog(AnalyticsData.MULTI_GAME_RED_LOST,"lose","you lose","Multi Game Scene Result View");
                        }else{
                            GlobalScript.sendAnalyticsLog(AnalyticsData.MULTI_GAME_GREEN_LOST,"lose","you lose","Multi Game Scene Result View");
                        }
                    }else if(isdraw){
                        GlobalScript.sendAnalyticsLog(AnalyticsData.MULTI_GAME_DRAW,"draw","Draw","Multi Game Scene Result View");
                    }
                    resultPanel.gameObject.SetActive(true);
                    resultPanel.GetComponent<GameSceneResultScript>().showFinalResultView(isWinner,isdraw);
                }else if(myTurn){
                    for (int i = 0; i < gameSceneHexas.PlayerHexas.Count; i++)
                    {
                        gameSceneHexas.PlayerHexas[i].cellCanClicked = true;
                    }
                    GetComponent<GameSceneTimerScript>().setTimer(gcqw);
                    turnPopupPanel.GetComponent<GameSceneTurnScript>().setBlockButton(false);
                    gameTurnScript.switchAnimation(myTurn);
                    if(isCorrect){
                        selectHexaCell(obj.GetUtfString("gqi"), false);
                    }else{
                        killHexaCell(obj.GetUtfString("gqi"));
                    }

                }else{
                    // When the next turn is the opponent's, the timer gets gqaw + gcqw, any open
                    // question is closed and the board is blocked. A correct answer marks the cell
                    // with isMe true.
                    GetComponent<GameSceneTimerScript>().setTimer(gqaw+gcqw);
                    if(questionPanel.gameObject.activeSelf){
                        questionPanel.GetComponent<GameSceneQuestionScript>().closeQuestion();
                    }
                    turnPopupPanel.GetComponent<GameSceneTurnScript>().setBlockButton(true);
                    gameTurnScript.switchAnimation(myTurn);
                    if(isCorrect){
                        selectHexaCell(obj.GetUtfString("gqi"), true);
                    }else{
                        killHexaCell(obj.GetUtfString("gqi"));
                    }
                }
            }
             

        }else if( e.Params["cmd"].Equals("GCQT") ) // Game change Question Turn
        {
            // Ignored once the game has ended, so a late turn change cannot restart timers over
            // the result view.
            if(!isGameEnded){
                SFSObject obj = (SFSObject) e.Params["params"];
                print("Hexa  GCQT Obj is : " + obj.GetDump());
                myTurn = obj.GetBool("imt");
                
                //IF GAME IS NOT FINISHED
                if(myTurn){
                    GetComponent<GameSceneTimerScript>().setTimer(gcqw);
                    for (int i = 0; i < gameSceneHexas.PlayerHexas.Count; i++)
                    {
                        gameSceneHexas.PlayerHexas[i].cellCanClicked = true;
                    }
                    gameTurnScript.switchAnimation(true);
                }else{
                    GetComponent<GameSceneTimerScript>().setTimer(gcqw+gqaw);
                    gameTurnScript.switchAnimation(false);
                }
            }

        }else if( e.Params["cmd"].Equals("GODS") ) // Game Object Data Send
        {
            SFSObject obj = (SFSObject) e.Params["params"];
            print("Hexa  GODS Obj is : " + obj.GetDump());
            // Shows the opponent-out text and ends the game. A question still on screen is hidden.
            if(!isGameEnded){
                
                gameTurnScript.viewPanel.gameObject.SetActive(true);
                gameTurnScript.turnText.gameObject.SetActive(false);
                gameTurnScript.turnText.text = GlobalScript.currentLanguagesValues["Key.OpponentOut"];
                gameTurnScript.turnText.gameObject.SetActive(true);
                isGameEnded = true;
                if(questionPanel.gameObject.activeSelf){
                    questionPanel.gameObject.SetActive(false);
                }
                // Invoke looks the method up by name, so renaming showResultView without changing
                // this string stops the result view from appending.
                Invoke("showResultView", 2f);
            }
        }else if( e.Params["cmd"].Equals("GUL") )
        {
            SFSObject obj = (SFSObject) e.Params["params"];
            print("Hexa  GUL Obj is : " + obj.GetDump());
            GlobalScript.gameSceneMusicObject.gameObject.SetActive(false);
            GlobalScript.player2Title = string.Empty;
            GlobalScript.player2Name = string.Empty;

            // Cleared opponent data and this flag apply in every GUL case.
            GlobalScript.isDefaultWaitingScene = true;

            // When "rsp" is true, the round counter is reset and opponent-out is shown before
            // leaving. The destination is WaitingView when toWaiting is set, otherwise the store
            // if either tab flag is set, otherwise LobbyView.
            if(obj.GetBool("rsp")){
                GlobalScript.roundNo = 0;
                gameTurnScript.viewPanel.gameObject.SetActive(true);
                gameTurnScript.turnText.gameObject.SetActive(false);
                gameTurnScript.turnText.text = GlobalScript.currentLanguagesValues["Key.OpponentOut"];
                gameTurnScript.turnText.gameObject.SetActive(true);
                if (toWaiting)
                {
                    GlobalScript.sceneManager.drawView("WaitingView",true); 
                }else if(GlobalScript.shouldOpenCoinsTab || GlobalScript.shouldOpenHeartsTab){
                   GlobalScript.sceneManager.fadeViewIn(gameObject,"newStore");
                }else{
                    GlobalScript.sceneManager.drawView("LobbyView",true);
                }

            }else if(isGameEnded){
                if (toWaiting)
                {
                    GlobalScript.sceneManager.drawView("WaitingView",true);
                }else if(GlobalScript.shouldOpenCoinsTab || GlobalScript.shouldOpenHeartsTab){
                   GlobalScript.sceneManager.fadeViewIn(gameObject,"newStore");
                }else{
                    GlobalScript.sceneManager.drawView("LobbyView",true);
                }
            }else if (toWaiting)
            {
                GlobalScript.sceneManager.drawView("WaitingView",true);
            }else{
                GlobalScript.sceneManager.drawView("LobbyView",true);
            }
        }
        else if ( e.Params["cmd"].Equals("USI") ) // Update Score And Int
        {
            SFSObject obj = (SFSObject) e.Params["params"];
            print("USI res : " + obj.GetDump());
            // rscore, rmin, rmax and interval are only logged. Only the bar values and new_title
            // are kept in the static fields.
            int rscore = obj.GetInt("rscore");
            print("r score " + rscore);
            int rmin = obj.GetInt("rmin");
            print("r min " + rmin);
            int rmax = obj.GetInt("rmax");
            print("r max " + rmax);
            int interval = obj.GetInt("interval");
            print("r interval " + interval);
            int bmin = obj.GetInt("bmin");
            print("b min " + bmin);
            barMin = bmin;
            int bmax = obj.GetInt("bmax");
            print("b max " + bmax);
            barMax = bmax;
            int bscore = obj.GetInt("bscore");
            print("b score " + bscore);
            barScore = bscore;
            bool isNewTitle = obj.GetBool("new_title");
            newTitle = isNewTitle;
            print("new score " + isNewTitle);
            if(GlobalScript.isGuestLogin){
                titleBar.gameObject.SetActive(false);
            }else{
            }
        }
        else if(e.Params["cmd"].Equals("UUW") || e.Params["cmd"].Equals("GWP")) // Update User Weapons / Game Weapons
        {
            SFSObject obj = (SFSObject) e.Params["params"];
            Debug.Log("UUW/GWP res : " + obj.GetDump());
            // Both commands extend the opponent's timer using gqaw. The response payload is only
            // logged.
            GetComponent<GameSceneTimerScript>().doubleOpponentTime(gqaw);
        }else if(e.Params["cmd"].Equals("GKP")){// game kill player
            SFSObject obj = (SFSObject) e.Params["params"];
            print("Hexa  GKP Obj is : " + obj.GetDump());
            Image errorMsg;
            // Shows the server's "msg" if there is one, otherwise the localized idle-leave text.
            if(obj.ContainsKey("msg")){
                errorMsg = GlobalScript.showPopupToast(obj.GetUtfString("msg"));
            }else{
                errorMsg = GlobalScript.showPopupToast(GlobalScript.currentLanguagesValues["Key.IdleLeaveGame"]);
            }
            if(questionPanel.gameObject.activeSelf){
                questionPanel.gameObject.SetActive(false);
            }
            // Sends the same leave request as OnApplicationQuit: "grv" false, and "ig" set from
            // whether the login is a guest login.
            SFSObject leaveParams = new SFSObject();
            leaveParams.PutBool("grv", false);
            if (GlobalScript.isGuestLogin)
            {
                leaveParams.PutBool("ig", true);
            }
            else
            {
                leaveParams.PutBool("ig", false);
            }
            SFox.Send(new ExtensionRequest("GUL", leaveParams));
        }else if(e.Params["cmd"].Equals("GOHL")){
            SFSObject obj = (SFSObject) e.Params["params"];
            print("Hexa  GOHL Obj is : " + obj.GetDump());
            // Ends the game like GODS, but shows the result at once. It does not check isGameEnded
            // first.
            if(questionPanel.gameObject.activeSelf){
                questionPanel.gameObject.SetActive(false);
            }
            gameTurnScript.viewPanel.gameObject.SetActive(true);
            gameTurnScript.turnText.gameObject.SetActive(false);
            gameTurnScript.turnText.text = GlobalScript.currentLanguagesValues["Key.OpponentOut"];
            gameTurnScript.turnText.gameObject.SetActive(true);
            isGameEnded = true;
            showResultView();
        }
    }

    /// <summary>
    /// Always shows the result as a win that is not a draw. GODS calls it through Invoke by name,
    /// and GOHL calls it directly.
    /// </summary>
    void showResultView(){
        resultPanel.gameObject.SetActive(true);
        resultPanel.GetComponent<GameSceneResultScript>().showFinalResultView(true,false);
    }
    /// <summary>
    /// Searches only the first 25 cells. PlayerHexas must hold at least 25 entries or indexing
    /// throws, and cells beyond 25 are never matched; the same holds for killHexaCell and
    /// selectHexaCell.
    /// </summary>
    public void setQuestion(string map){
        for (int i = 0; i < 25; i++)
        {
            if (gameSceneHexas.PlayerHexas[i].Question.Maping.Equals(map))
            {
                questionPanel.gameObject.SetActive(true);
                
                questionPanel.GetComponent<GameSceneQuestionScript>().drawQuestion(gameSceneHexas.PlayerHexas[i].Question,map);
                break;
            }
        }
    }
    void killHexaCell(String map){
        for (int i = 0; i < 25; i++)
        {
            if (gameSceneHexas.PlayerHexas[i].Question.Maping.Equals(map))
            {
                // Passes myTurn, which the QA branch has already updated to the next turn before
                // calling this.
                gameSceneHexas.PlayerHexas[i].KillHexa(myTurn);
                break;
            }
        }
        
    }

    void selectHexaCell(String map, bool isMe){
        for (int i = 0; i < 25; i++)
        {
            if (gameSceneHexas.PlayerHexas[i].Question.Maping.Equals(map))
            {
                
                // isMe comes from the caller, and myTurn holds the value just read from "imt".
                gameSceneHexas.PlayerHexas[i].selectHexaCell(myTurn,isMe);
                break;
            }
        }
    }


     /// <summary>
     /// For non-guests, copies the "pt" and "ut" user variables into GlobalScript and PlayerPrefs
     /// and plays the coin animation; guests instead have the category image hidden. Then the new
     /// "scr" is compared with the old score to fill the bounce text.
     /// </summary>
     void OnUSER_VARIABLES_UPDATE(BaseEvent evt)
    {

        Debug.Log("Hexa ON USER VARIABLE UPDATE : " + (string) evt.Params["pt"]);
        print("before score " + GlobalScript.playerScore + " title " + GlobalScript.playerTitle + " points " + GlobalScript.playerPoints);
        if(!GlobalScript.isGuestLogin){
            var points = ""+ SFox.sfs.MySelf.GetVariable("pt").GetIntValue();
            questionPanel.GetComponent<GameSceneQuestionScript>().categoryIdImage.GetComponent<Animator>().Play("CoinsDecreaseAnimationClip");
            GlobalScript.playerPoints = points;
            questionPanel.GetComponent<GameSceneQuestionScript>().questionCoinsText.text = GlobalScript.formatString(points);


            GlobalScript.playerTitle = "" + SFox.sfs.MySelf.GetVariable("ut").GetStringValue();
            PlayerPrefs.SetString("playerPoints", GlobalScript.playerPoints);
            PlayerPrefs.SetString("playerTitle", GlobalScript.playerTitle);
            PlayerPrefs.Save();
        }else{
            questionPanel.GetComponent<GameSceneQuestionScript>().categoryIdImage.gameObject.SetActive(false);
        }
        
        // Requires GlobalScript.playerScore to be an integer string, or int.Parse throws. It is
        // read before being overwritten, so it holds the previous score.
        oldScore = int.Parse(GlobalScript.playerScore);
        scoreText.text = GlobalScript.formatString(oldScore.ToString());
        int score = 0;
        // Reads "scr" as an int first; if that throws, it reads it as a string and parses it.
        try{
            score = SFox.sfs.MySelf.GetVariable("scr").GetIntValue(); 
        }catch(Exception){
            score = int.Parse(SFox.sfs.MySelf.GetVariable("scr").GetStringValue());
        }
        GlobalScript.playerScore = score.ToString();
        if(!GlobalScript.isGuestLogin){
            PlayerPrefs.SetString("playerScore", GlobalScript.playerScore);
            PlayerPrefs.Save();
        }

        print("updated score " + score);
        newScore = score;

        // For example, going from 120 to 150 sets "+30". With no change, the bounce text keeps its
        // previous value.
        if(newScore - oldScore != 0){
            bounceScoreText.text = "+"+(newScore - oldScore);
            print("bounce score : " + bounceScoreText.text);
        }
        
    }

    void OnUserEnterRoom(BaseEvent evt)
    {
        print("OnUserEnterRoom event : "+evt.Params);
        User addedUser = (User) evt.Params["user"];
         GlobalScript.userList.Add(addedUser);
        // Distinct drops duplicates after the add, so a user reported twice is listed once.
        GlobalScript.userList = GlobalScript.userList.Distinct().ToList();
    }

    private void OnUSER_EXIT_ROOM(BaseEvent evt)
    {
        print("OnUSER_EXIT_ROOM event : "+evt.Params);
        User exitingUser = (User) evt.Params["user"]; 
        // Remove takes out only the first equal entry, which is enough because OnUserEnterRoom
        // keeps the list distinct.
        GlobalScript.userList.Remove(exitingUser);
    }


    void OnApplicationQuit() 
    {
        if(SFox != null)
        {
            print("ondestory not null");

            // Sends the leave request before listeners are removed and the client disconnects, so
            // it is queued while still connected.
            SFSObject leaveParams = new SFSObject();
            leaveParams.PutBool("grv", false);
            if (GlobalScript.isGuestLogin)
            {
                leaveParams.PutBool("ig", true);
            }
            else
            {
                leaveParams.PutBool("ig", false);
            }
            SFox.Send(new ExtensionRequest("GUL", leaveParams));
            
            SFox.sfs.RemoveAllEventListeners();
            if (SFox.sfs.IsConnected)
            {
                SFox.sfs.Disconnect();
            }
        }
        else
        {
            print("ondestory is null");
        }
    }
    /// <summary>
    /// Pausing takes the full quit path of leaving and disconnecting. Resuming clears round and
    /// opponent data and changes scene at once, without the 2-second wait of goConnectionIsLost.
    /// </summary>
    void  OnApplicationPause(bool paused)
     {
         if (paused)
         {
             print("Paued true");
             OnApplicationQuit();
         }
         else
         {
             print("paused false");
             GlobalScript.roundNo = 0;
            GlobalScript.gameSceneMusicObject.SetActive(false);
            GlobalScript.gameSceneMusicObject.gameObject.SetActive(false);
            GlobalScript.player2Title = string.Empty;
            GlobalScript.player2Name = string.Empty;
            if (GlobalScript.isGuestLogin)
            {
                GlobalScript.sceneManager.drawView("LoginScene", true);
            }
            else
            {
                GlobalScript.sceneManager.fadeViewIn(gameObject, GlobalScript.SceneNames.SilentScene.ToString());
            }
         }
     }
}

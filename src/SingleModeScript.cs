/*
 * Runs a single-player round on a 5×5 board of hexagon cells against a SmartFox extension server,
 * from building the board to the win or lose screen. Start leaves the current room and builds the
 * board with HexasDelay, while requestSoloGame asks the server for a game one second later. The
 * "SM" reply loads weapon counts through initSoloMode and asks for "GRSM", whose reply fills every
 * cell with question data and starts the countdown. A clicked cell opens drawQuestion, and
 * sendAnswer or setWeapon send "QASM"; the QASM reply reconciles answeredCells, applies confirmed
 * weapons and, on a finished status, runs WinnerLoserAnimation. Per-question state (maping,
 * correctAnswer, weaponNumber and the click and animation flags) is shared across drawQuestion,
 * sendAnswer, changeAnswerColor and waitForSeconds, which resets it when the panel closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using LitJson;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;
using Sfs2X.Util;
using SmartLocalization;
using TwitterKit.Unity;
using UnityEngine;
using UnityEngine.UI;

public class SingleModeScript : MonoBehaviour {
  public Text playerName;

  public Text playerTitle;

  public Image playerImage;

  public Image gameScenePanel;

  public Text QuestionText;

  public Image tutorialPanel;

  public Text tutorialText;

  public Image hexaButtonPanel;

  public Image QuestionPanel;

  public Image CategoryIdImage;

  public Text categoryName;

  public Text TimerText;

  public Image settingsView;

  public Text RemoveTwoText;

  public Text PassQuestionText;

  public Text TryTwiceText;

  public Text finalResultPlayer1Text;

  public Image finalResultPlayer1Image;

  public Text finalResultText;

  public Text warningText;

  public Image warningPanel;

  public Image resultPanel;

  public Text playagainText;

  public Image resultHolderImage;

  public Canvas tutorialCanvas;

  public Sprite correctAnswerSprite;

  public Sprite wrongAnswerSprite;

  public Sprite yellowCellSprite;

  public Sprite blockedHexa;

  public Sprite cellBlueImage;

  public Sprite cellRedImage;

  public Sprite redBgSprite;

  public Sprite blueBgSprite;

  public Sprite removeTwoOffSprite;

  public Sprite passQuestionOffSprite;

  public Sprite tryTwiceOffSprite;

  public Sprite RemoveTwoSprite;

  public Sprite PassQuestionSprite;

  public Sprite TryTwiceSprite;

  public Image removeTwoHolderImage;

  public Image passQuestionHolderImage;

  public Image doubleChanceHolderImage;

  public Image questionTextHolder;

  public Sprite winWhiteSprite;

  public Sprite loseBlackSprite;

  public Button okayButton;

  public Button cancelButton;

  public Button RemoveTwoButton;

  public Button PassQuestionButton;

  public Button TryTwiceButton;

  public string ApiQuery = string.Empty;

  public Toggle effectsToggle;

  public Toggle musicToggle;

  public Button shareFBButton;

  public Button shareTwitterButton;

  public AudioClip hexaClick;

  public AudioClip wrongeAnswer;

  public AudioClip closeSelect;

  public AudioClip correctAnswerClip;

  public AudioClip answerButtonClicked;

  public AudioClip gameSceneReveal;

  public Image loadingImage;

  public Image hexaClickTutorialImage;

  public Image timerSandImage;

  public Text[] answersTexts;

  public Button[] answersButtons;

  /// <summary>
  /// Four answer strings that drawQuestion and SetAnswers copy into answersTexts; drawQuestion then
  /// overwrites the texts with the question's own a to d.
  /// </summary>
  private readonly string[] answers = new string[4];

  /// <summary>
  /// Restored from secondsNumber each time waitForSeconds closes a question.
  /// </summary>
  private int questionSeconds = 10;

  private Queue GCQueue;

  public SmartFoxConnection SFox;

  /// <summary>
  /// Set once the lost-connection branch of FixedUpdate has run, so its toast and scene change
  /// happen only once.
  /// </summary>
  private bool disconnected;

  private string lastResponse = string.Empty;

  /// <summary>
  /// Question data in row-major "i,j" order; DrawButtonForPlayer hands entry k to the k-th child of
  /// hexaButtonPanel. It is appended to and never cleared, so only the first 25 entries reach the
  /// cells.
  /// </summary>
  private readonly List<GlobalScript.QuestionData> LettersList =
      new List<GlobalScript.QuestionData>();

  private Blur blurEffect;

  /// <summary>
  /// The 25 HexaCell components in shuffled order; every lookup by mapping searches this list
  /// linearly and stops at the first match.
  /// </summary>
  private List<HexaCell> PlayerHexas;

  private bool settingsOpened;

  /// <summary>
  /// Gates the countdown in Update; while it is false both timer texts read "00:00".
  /// </summary>
  private bool timerStarted;

  /// <summary>
  /// Result of the current question. It starts false in drawQuestion, is set by sendAnswer, and is
  /// forced true by the pass-question weapon so changeAnswerColor plays the correct-answer path.
  /// </summary>
  private bool isAnswerCorrect;

  /// <summary>
  /// Set when setWeapon sends a weapon request, so a second weapon is refused until drawQuestion or
  /// a correct answer clears it.
  /// </summary>
  private bool weaponSelected;

  private bool colorChanged;

  /// <summary>
  /// Set only after the server accepts try-twice (updateWeapons case 3); while true, sendAnswer
  /// allows two attempts and changeAnswerColor keeps the panel open after the first wrong pick.
  /// </summary>
  private bool tryTwiceCliced;

  /// <summary>
  /// Marks that a final answer was recorded for the open question; waitForSeconds clears it.
  /// </summary>
  private bool answerClicked;

  public bool wasOldQuestion;

  /// <summary>
  /// Set by the "GKP" timeout reply; it changes what Escape and confirmExit do.
  /// </summary>
  private bool timeIsOut;

  /// <summary>
  /// Countdown length in seconds from "gsma"; Update subtracts the seconds elapsed since
  /// serverTime.
  /// </summary>
  private int timer;

  /// <summary>
  /// Value of "gcid" from GRSM, passed to every cell in setSoloModeCellData.
  /// </summary>
  private int ID;

  /// <summary>
  /// Wrong picks made under try-twice for the current question; 0 (no try-twice) or 2 reveals the
  /// correct answer, and 1 lets the player pick again.
  /// </summary>
  private int TryTwiceTimesSelected;

  /// <summary>
  /// Selected weapon: 1 remove two, 2 pass question, 3 try twice, 0 none. 10 marks a weapon already
  /// handled or refused, and sendAnswer's normal branch leaves "wp" out for both 0 and 10.
  /// </summary>
  private int weaponNumber;

  private int secondsNumber;

  /// <summary>
  /// Remaining uses of each weapon, read from weaponsTimes entries 1, 2 and 3 and decremented in
  /// updateWeapons.
  /// </summary>
  private int RemoveTwoTimes;

  private int PassQuestionTimes;

  private int TryTwiceTimes;

  /// <summary>
  /// Letter of the correct answer ("a" to "d"), compared case-insensitively against answer ids and
  /// used to pick an index into answersButtons.
  /// </summary>
  private string correctAnswer;

  /// <summary>
  /// "row,column" mapping of the cell whose question is open; sent as "gqi" and used as the
  /// answeredCells key.
  /// </summary>
  private string maping;

  /// <summary>
  /// Game status string "gcs" from the last successful QASM reply; "FINISHED" or "RED_WINS" ends
  /// the round.
  /// </summary>
  private string stat;

  private string questionId;

  /// <summary>
  /// Four parallel lists filled in weapons-array order by initSoloMode; indexes 1 to 3 are read as
  /// remove-two, pass and try-twice, so the array must hold at least four entries.
  /// </summary>
  private readonly List<string> weaponsName = new List<string>();

  private readonly List<byte> weaponsId = new List<byte>();

  private readonly List<byte> weaponsPoints = new List<byte>();

  private readonly List<byte> weaponsTimes = new List<byte>();

  public Image loadingView;

  public Image settingsLoadingView;

  private string notificationMessage = string.Empty;

  public Text scoreText;

  /// <summary>
  /// Count-up pair for the score text: Update raises oldScore by 50 per second until it reaches
  /// newScore.
  /// </summary>
  private float oldScore;

  private float newScore;

  private bool scoreUpdated;

  public bool hexaCellClicble = true;

  public Text correctText;

  public Text weaponHintText;

  public Text weaponDoubleChanceText;

  public Text weaponRemoveTwoText;

  /// <summary>
  /// Grey used for the labels of disabled weapon buttons.
  /// </summary>
  private Color offColor;

  private string screenName = string.Empty;

  public Text questionTimerText;

  /// <summary>
  /// Local record of answered cells (mapping to correctness), written when an answer or weapon is
  /// sent and trimmed to what the server lists in each QASM "aqs" array.
  /// </summary>
  private readonly Dictionary<string, bool> answeredCells =
      new Dictionary<string, bool>();

  public Button settingsMapButton;

  public Canvas questionTutorialCanvas;

  public Image questionTutorialPanel;

  public Image questionTutorialImage;

  public Image weaponBombLayoutImage;

  public Image weaponHintLayoutImage;

  public Image weaponTryLayoutImage;

  public Text questionTutorialNameText;

  public Text questionTutorialDescriptionText;

  public Sprite questionTutorialBombSprite;

  public Sprite questionTutorialTimeSprite;

  public Sprite questionTutorialDoubleSprite;

  public Sprite questionTutorialHintSprite;

  private bool questionTutorialAppeared;

  private bool internetIsValid = true;

  /// <summary>
  /// Wrong answers given under try-twice; reaching 2 sends the final incorrect answer, and a
  /// correct answer resets it.
  /// </summary>
  private int sendAnswerTimes;

  private string selectedAnswer = string.Empty;

  /// <summary>
  /// Locks sendAnswer after one answer outside try-twice; only waitForSeconds clears it, not
  /// drawQuestion.
  /// </summary>
  private bool questionAnswerClicked;

  /// <summary>
  /// Same one-shot lock for changeAnswerColor, also cleared in waitForSeconds.
  /// </summary>
  private bool questionAnswerColorChanged;

  public Text resultPlayAgainText;

  public Text resultHomeText;

  public Text resultShareText;

  public Text bounceScoreText;

  public Text createQuestionLabelText;

  public Text toWinText;

  public Text levelLabelText;

  public Text levelNumberText;

  public Button goToMapButton;

  public Button goToNextLevelButton;

  public Button refreshButton;

  public Text goToMapText;

  public Text nextLevelText;

  public Text rateQuestionText;

  public Text leuageText;

  public Text heartsCountText;

  public Text extraHeartsCountText;

  public Text coinsCountText;

  public Image lightLinesImages;

  public Image quetionReviewPanel;

  public Image winnerLoserImage;

  public Image startsImages;

  public Image shareSocialPanel;

  public Image start1Image;

  public Image start2Image;

  public Image start3Image;

  public Image profileHeartImage;

  public Image titleBar;

  private bool endAnimationOfResult;

  public Sprite losePanel;

  public Canvas particalSystemCanvas;

  public Image giftRewardLayoutPanel;

  public Image giftRewardImage;

  public Text giftRewardTitleText;

  public Text giftRewardValueText;

  public Text settingsMusicText;

  public Text settingsSoundText;

  public Text settingsMapText;

  public Text settingsHomeText;

  public Text questionCurrentCoinsText;

  private Image heartPopup;

  private Image returnWeaponStoreView;

  private bool isWinner;

  /// <summary>
  /// Progress-bar values copied from the last "USI" reply and passed to detailsProgressBar at the
  /// end of WinnerLoserAnimation; they keep their defaults if USI has not arrived.
  /// </summary>
  public int barScore;

  public int barMin;

  public int barMax;

  public bool isGuestBar;

  public bool newTitle;

  public Image progressFilling;

  public Text progressText;

  private bool showQuesitonTutorial;

  private bool goToMapClicked;

  /// <summary>
  /// Local clock time at which the GRSM reply was handled, not a time sent by the server, so the
  /// countdown runs from arrival of that reply.
  /// </summary>
  private DateTime serverTime;

  /// <summary>
  /// Tells the HTS reply handler to advance currentPlayingLevel instead of replaying the same
  /// level.
  /// </summary>
  private bool nextLevelClicked;

  private int timerTemp;

  /// <summary>
  /// False while the question panel's opening animation runs; answers, colour changes and weapons
  /// are ignored until disbaleQuestionAnimation sets it.
  /// </summary>
  private bool questionAnimationDisabled;

  /// <summary>
  /// Starts as GlobalScript.heartsCount and follows the server's "usl" variable;
  /// showGiftRewardPopup copies it back into heartsCount.
  /// </summary>
  private int userLivesCount;

  /// <summary>
  /// Ensures the HTS request for the heart popup is sent only once when lives reach zero.
  /// </summary>
  private bool heartPopupCalled;

  private Texture2D lastResponseTexture;

  private bool isShareToTwitter;

  private string appLink = "http://links.example/hexa";

  private void Awake() {
    Application.targetFrameRate = 30;
    QualitySettings.vSyncCount = 0;
    Input.multiTouchEnabled = false;
    GCQueue = new Queue();
    // A stored "musicSound" of 1 means music is muted. The effects flag is applied here only when
    // music is on; initSoloMode applies both flags again later.
    if (PlayerPrefs.GetInt("musicSound") == 1) {
      GlobalScript.gameSceneMusicObject.gameObject.SetActive(false);
      GlobalScript.gameSceneMusicObject.GetComponent<AudioSource>().enabled =
          false;
    } else {
      Camera.main.GetComponent<AudioSource>().enabled =
          PlayerPrefs.GetInt("effectSound") != 1;
      GlobalScript.gameSceneMusicObject.gameObject.SetActive(true);
      GlobalScript.gameSceneMusicObject.GetComponent<AudioSource>().enabled =
          true;
    }

    // Lives are recalculated before heartsCount is copied, so userLivesCount starts from the
    // updated value.
    titleBar.gameObject.GetComponent<titleBarScript>().livesCalculations();
    userLivesCount = GlobalScript.heartsCount;
  }

  private void Start() {
    Debug.Log("currentValue" + PlayerPrefs.GetFloat("Current"));

    // Restores the progress bar from saved prefs: "Current" is the fill fraction, and the text
    // reads "CurrentScore / MaxScore".
    progressFilling.GetComponent<Image>().fillAmount =
        PlayerPrefs.GetFloat("Current");
    progressText.GetComponent<Text>().text =
        PlayerPrefs.GetFloat("CurrentScore").ToString() + " / " +
        PlayerPrefs.GetFloat("MaxScore").ToString();
    GlobalScript.sendAnalyticsLog(AnalyticsData.MAP_SCENE_VISIT, string.Empty,
                                  string.Empty, screenName);
    blurEffect = Camera.main.GetComponent<Blur>();
    GlobalScript.playerNowPlaying = true;

    // Takes the shared connection and registers this script as its Caller before any request is
    // sent.
    SFox = GlobalScript.sfs;
    SFox.Caller = this;

    // Leaves the room held from the previous scene and drops the global reference.
    SFox.Send(new LeaveRoomRequest(GlobalScript.room));
    GlobalScript.room = null;

    print("Solo mode started ");
    // The board is built in HexasDelay while requestSoloGame waits one second before asking the
    // server, so cells exist before question data can arrive.
    StartCoroutine(HexasDelay());
    StartCoroutine(requestSoloGame());
    settingsMusicText.text =
        GlobalScript.currentLanguagesValues["Key.Music"].ToString();
    settingsSoundText.text =
        GlobalScript.currentLanguagesValues["Key.SoundsEffects"].ToString();
    settingsMapText.text =
        GlobalScript.currentLanguagesValues["Key.GoToMap"].ToString();
    settingsHomeText.text =
        GlobalScript.currentLanguagesValues["Key.GoHome"].ToString();
  }

  /// <summary>
  /// Shows one weapon tutorial per call and advances the saved step: 0 shows hint and stores 1, 1
  /// shows bomb and stores 2, 2 shows double chance and stores 3. Step 3 or higher shows nothing
  /// and leaves showQuesitonTutorial unchanged.
  /// </summary>
  private void initQuestionTutorials() {
    var weaponType = PlayerPrefs.GetInt("soloQuestionWeaponTut");
    if (weaponType == 0) {
      weaponHintLayoutImage.gameObject.SetActive(true);
      questionTutorialNameText.text =
          GlobalScript.currentLanguagesValues["Key.WeaponHint"].ToString();
      questionTutorialDescriptionText.text =
          GlobalScript.currentLanguagesValues["Key.TutorialHintWeapon"]
              .ToString();
      questionTutorialImage.sprite = questionTutorialHintSprite;
      PlayerPrefs.SetInt("soloQuestionWeaponTut", 1);
      showQuesitonTutorial = true;
    } else if (weaponType == 1) {
      weaponBombLayoutImage.gameObject.SetActive(true);
      questionTutorialNameText.text =
          GlobalScript.currentLanguagesValues["Key.WeaponBomb"].ToString();
      questionTutorialDescriptionText.text =
          GlobalScript.currentLanguagesValues["Key.TutorialBombWeapon"]
              .ToString();
      questionTutorialImage.sprite = questionTutorialBombSprite;
      PlayerPrefs.SetInt("soloQuestionWeaponTut", 2);
      showQuesitonTutorial = true;
    } else if (weaponType == 2) {
      weaponTryLayoutImage.gameObject.SetActive(true);
      questionTutorialNameText.text =
          GlobalScript.currentLanguagesValues["Key.WeaponDoubleChance"]
              .ToString();
      questionTutorialDescriptionText.text =
          GlobalScript.currentLanguagesValues["Key.TutorialDoubleChanceWeapon"]
              .ToString();
      questionTutorialImage.sprite = questionTutorialDoubleSprite;
      PlayerPrefs.SetInt("soloQuestionWeaponTut", 3);
      showQuesitonTutorial = true;
    }

    PlayerPrefs.Save();
  }

  /// <summary>
  /// Fills the profile header, plays the reveal animation only on round 0, then creates the 25 cell
  /// buttons and shuffles their list.
  /// </summary>
  private IEnumerator HexasDelay() {
    playerName.text = GlobalScript.playerName;
    playerTitle.text = GlobalScript.playerTitle;
    if (GlobalScript.playerImage != null) {
      playerImage.sprite = GlobalScript.playerImage;
    } else {
      StartCoroutine(GlobalScript.coDownloadImage(playerImage, GlobalScript.playerImageString,
                                   1, GlobalScript.defaultImage));
    }

    yield return new WaitForSeconds(0.0f);
    if (GlobalScript.roundNo == 0) {
      Camera.main.GetComponent<AudioSource>().PlayOneShot(gameSceneReveal);
      gameScenePanel.GetComponent<Animator>().Play(
          "SingleMoodDefaultAnimation");
    }

    yield return new WaitForSeconds(0.0f);

    PlayerHexas = new List<HexaCell>();
    for (var i = 0; i < 5; i++) {
      for (var j = 0; j < 5; j++) {
        // Columns are 116 units apart and rows 130; odd columns start 65 units lower, which
        // staggers the honeycomb. For example, i=0,j=0 sits at (-232,-197), i=1,j=0 at
        // (-116,-262), and i=4,j=4 at (232,323).
        var width = -232 + (116 * i);

        int height;
        if (i % 2 == 0) {
          height = -197 + (j * 130);
        } else {
          height = -262 + (j * 130);
        }

        var cellButton = Instantiate(Resources.Load<Button>("HexaCell"));
        var cellComponentRect = cellButton.GetComponent<RectTransform>();
        // Assigning transform.parent keeps the world transform, so local scale and position are
        // set afterwards to place the cell in panel space.
        cellButton.transform.parent = hexaButtonPanel.transform;
        var monoCellButton = cellButton.GetComponent<HexaCell>();
        PlayerHexas.Add(monoCellButton);
        cellComponentRect.transform.localScale = new Vector3(1, 1, 1);
        cellComponentRect.transform.localPosition =
            new Vector3(width, height, 0);
      }
    }

    // Only the list order is shuffled, not the panel's child order, so data assignment by child
    // index is unaffected while scaleCells pops cells in a random order.
    shuffleCellsArray();
  }

  /// <summary>
  /// Fisher–Yates shuffle; the integer Random.Range excludes its upper bound, so i + 1 lets an
  /// element stay in place.
  /// </summary>
  private void shuffleCellsArray() {
    for (var i = PlayerHexas.Count - 1; i > 0; i--) {
      var index = UnityEngine.Random.Range(0, i + 1);
      var c = PlayerHexas[index];
      PlayerHexas[index] = PlayerHexas[i];
      PlayerHexas[i] = c;
    }
  }

  /// <summary>
  /// Needs GlobalScript.weaponsArr to be set first, which the "SM" handler does just before calling
  /// this.
  /// </summary>
  private void initSoloMode() {
    GlobalScript.playerColorId = 1;

    offColor = new Color(0.5764f, 0.5764f, 0.5764f, 1.0f);
    var weaponsSfs = GlobalScript.weaponsArr;
    for (var i = 0; i < weaponsSfs.Size(); i++) {
      var weaponObj = (SFSObject)weaponsSfs.GetSFSObject(i);
      weaponsName.Add(weaponObj.GetUtfString("wpn"));
      weaponsId.Add(weaponObj.GetByte("wpi"));
      weaponsPoints.Add(weaponObj.GetByte("wppt"));
      weaponsTimes.Add(weaponObj.GetByte("wpti"));
    }

    // Each byte is turned into text and parsed back, which yields the same number as a direct
    // cast.
    RemoveTwoTimes = int.Parse(weaponsTimes[1].ToString());
    PassQuestionTimes = int.Parse(weaponsTimes[2].ToString());
    TryTwiceTimes = int.Parse(weaponsTimes[3].ToString());
    RemoveTwoText.text = RemoveTwoTimes.ToString();
    PassQuestionText.text = PassQuestionTimes.ToString();
    TryTwiceText.text = TryTwiceTimes.ToString();
    GlobalScript.adsAppearanceCount++;
    // Re-applies the saved mute choices to the settings toggles and audio sources.
    if (PlayerPrefs.GetInt("effectSound") == 1) {
      effectsToggle.isOn = true;
      Camera.main.GetComponent<AudioSource>().enabled = false;
    }

    if (PlayerPrefs.GetInt("musicSound") == 1) {
      musicToggle.isOn = true;
      GlobalScript.gameSceneMusicObject.GetComponent<AudioSource>().enabled =
          false;
    }
  }

  /// <summary>
  /// Waits one second so HexasDelay has created the cells. A first solo game sends "GSM" with the
  /// guest flag and the level as "umcp"; otherwise it sends "GRSM" to resume.
  /// </summary>
  private IEnumerator requestSoloGame() {
    yield return new WaitForSeconds(1.0f);
    if (GlobalScript.isSoloMode) {
      print("Solo Mode for first time");
      var sfsObject = new SFSObject();
      if (GlobalScript.isGuestLogin) {
        sfsObject.PutBool("ig", true);
      } else {
        sfsObject.PutBool("ig", false);
      }

      settingsMapButton.gameObject.SetActive(true);
      print("GameLevelSingletonSctipt.Instance.currentLevelNumber " +
            GlobalScript.currentPlayingLevel);
      sfsObject.PutInt("umcp", GlobalScript.currentPlayingLevel);
      SFox.Send(new ExtensionRequest("GSM", sfsObject));
    } else {
      print("Solo Mode NOT FIRST TIME");
      SFox.Send(new ExtensionRequest("GRSM", new SFSObject()));
    }
  }

  /// <summary>
  /// Staggers the scale animation by 0.03 s per cell, about 0.75 s for all 25.
  /// </summary>
  private IEnumerator scaleCells() {
    for (var i = 0; i < PlayerHexas.Count; i++) {
      yield return new WaitForSeconds(0.03f);
      PlayerHexas[i].GetComponent<Animator>().Play("CellScaleAnimation");
    }
  }

  public void shakeCell(HexaCell hexaCell) { print("Shakce cell called "); }

  private void Update() {
    // Seconds left = timer minus whole seconds since serverTime. For example, timer 120 with 45 s
    // elapsed gives 75 and shows "01:15"; a negative value shows "00:00".
    var timeLeft = timer - (int)(DateTime.Now - serverTime).TotalSeconds;

    if (timerStarted && timeLeft >= 0) {
      if (!timeIsOut) {
        var textTime = string.Format("{0:00}:{1:00}",
                                     Mathf.Floor(timeLeft / 60),
                                     timeLeft % 60);
        // The last ten seconds turn both timer texts red. Nothing in this method sets the colour
        // back.
        if (timeLeft <= 10) {
          TimerText.color = Color.red;
          questionTimerText.color = Color.red;
        }

        TimerText.text = textTime.ToString();
        questionTimerText.text = textTime.ToString();
      } else {
        TimerText.text = "00:00";
        questionTimerText.text = "00:00";
      }
    } else {
      TimerText.text = "00:00";
      questionTimerText.text = "00:00";
    }

    // Escape leaves to the lobby on the results screen, exits directly after a timeout, and
    // otherwise asks for confirmation.
    if (Input.GetKeyDown(KeyCode.Escape)) {
      if (resultPanel.gameObject.activeSelf) {
        goToLobby();
      } else if (timeIsOut) {
        confirmExit(0);
      } else {
        showPlayAgainPopup();
      }
    }

    // Counts the score up at 50 points per second, showing the ceiling of the running value. For
    // example, from 100 to 130 takes 0.6 s before the exact value is shown and the animator stops.
    if (scoreUpdated) {
      scoreText.GetComponent<Animator>().Play("ScoreAnimationClip");
      oldScore += Time.deltaTime * 50;
      if (oldScore >= newScore) {
        scoreText.text = GlobalScript.formatString(newScore.ToString());
        scoreText.GetComponent<Animator>().enabled = false;
        scoreUpdated = false;
      } else {
        scoreText.text =
            GlobalScript.formatString(Mathf.CeilToInt(oldScore).ToString());
      }
    }

    // A non-empty "inappDone" other than "-1" marks a finished purchase. The flag is set to "-1"
    // and saved before sending, so later frames do not send the same purchase again.
    if (PlayerPrefs.GetString("inappDone") != null &&
        PlayerPrefs.GetString("inappDone").Length > 0 &&
        !PlayerPrefs.GetString("inappDone").Equals("-1") &&
        !PlayerPrefs.GetString("inappDone").Equals(string.Empty)) {
      print("UNITY INAPP");
      var token = PlayerPrefs.GetString("inappToken");
      var id = PlayerPrefs.GetString("inappSubsID");
      print("UNITY INAPP " + id);

      PlayerPrefs.SetString("inappDone", "-1");
      PlayerPrefs.Save();
      SFox.Caller = this;
      GlobalScript.sendStorePackage(2, 5, id, "pr", token, string.Empty);
    }

    // A pending hearts message from prefs is shown once and then cleared.
    if (!PlayerPrefs.GetString("heartsUpdated").Equals(string.Empty)) {
      var mes = PlayerPrefs.GetString("heartsUpdated");
      var msg =
          GlobalScript.drawAdminMessage(gameScenePanel, mes);
      GlobalScript.removeWarningPopup(msg);
      PlayerPrefs.SetString("heartsUpdated", string.Empty);
      PlayerPrefs.Save();
    }
  }

  /// <summary>
  /// Opens the warning panel with both buttons and the exit question; confirmExit handles the reply
  /// with timeIsOut false.
  /// </summary>
  public void showPlayAgainPopup() {
    warningPanel.gameObject.SetActive(true);
    okayButton.gameObject.SetActive(true);
    cancelButton.gameObject.SetActive(true);
    warningText.text =
        GlobalScript.currentLanguagesValues["Key.WantExit"].ToString();
  }

  public void goToMapScene() {
    GlobalScript.sendAnalyticsLog(
        "map league game:clicked", "league map", "clicked", "league");
    // Makes the later "GUL" reply send the player to the map instead of the lobby.
    goToMapClicked = true;
    showPlayAgainPopup();
  }

  /// <summary>
  /// Pumps queued SmartFox events on the main thread each fixed step, which is how
  /// OnExtensionResponse and the other handlers get called. Without a connection it shows the
  /// lost-connection toast once and leaves.
  /// </summary>
  private void FixedUpdate() {
    if (SFox != null) {
      SFox.sfs.ProcessEvents();
    } else {
      if (!disconnected && !GlobalScript.guestPopupAppeared) {
        print("max disconnected");
        if (SFox != null) {
          SFox.Caller = this;
          SFox.sfs.Disconnect();
        }

        var msgBoxes = GlobalScript.showPopupToast(
            GlobalScript.currentLanguagesValues["Key.ConnectionLost"]
                .ToString());
        GlobalScript.removeWarningPopup(msgBoxes);
        StartCoroutine(goConnectionIsLost());
        disconnected = true;
      }
    }
  }

  /// <summary>
  /// Shows a toast for 2 s, plays its closing animation, then destroys it 0.3 s later.
  /// </summary>
  private IEnumerator removePopup(Image popupToast) {
    yield return new WaitForSeconds(2.0f);
    popupToast.GetComponent<Animator>().Play("ReverseLikePopupShowing");
    Destroy(popupToast, 0.3f);
  }

  public void openQuestionReviewPopup() {
    quetionReviewPanel.gameObject.SetActive(true);
    quetionReviewPanel.gameObject.GetComponent<Animator>().Play(
        "LikePopupShowing");
  }

  public void setListner() {
    SFox = GlobalScript.sfs;
    SFox.Caller = this;
  }

  /// <summary>
  /// Builds the result screen half a second after the round ends. Map games get level text and
  /// next-level controls, with the next-level button disabled on the last level; losers get the
  /// lose art and lose a heart after 2 s.
  /// </summary>
  private IEnumerator WinnerLoserAnimation(bool isWinner) {
    timerStarted = false;
    yield return new WaitForSeconds(0.5f);
    titleBar.GetComponent<titleBarScript>().title.text =
        GlobalScript.playerTitle;
    resultPanel.gameObject.SetActive(true);

    coinsCountText.text =
        GlobalScript.formatString(GlobalScript.playerPoints);
    if (GlobalScript.isMapGame) {
      goToMapButton.gameObject.SetActive(true);
      goToMapText.gameObject.SetActive(true);
      levelNumberText.text =
          GlobalScript.currentLanguagesValues["Key.Level"].ToString() + " " +
          GlobalScript.currentPlayingLevel;
      if (isWinner) {
        if (GlobalScript.currentPlayingLevel ==
            GlobalScript.totalMapLevelsCount) {
          goToNextLevelButton.interactable = false;
        } else {
          goToNextLevelButton.gameObject.SetActive(true);
          nextLevelText.text = GlobalScript.currentLanguagesValues["Key.GoToNextLevel"];
        }

        resultPlayAgainText.text =
            GlobalScript.currentLanguagesValues["Key.PlayAgain"];
      } else {
        winnerLoserImage.sprite = losePanel;
        start1Image.gameObject.SetActive(false);
        start2Image.gameObject.SetActive(false);
        start3Image.gameObject.SetActive(false);
        startsImages.gameObject.SetActive(false);
        lightLinesImages.gameObject.SetActive(false);
        shareSocialPanel.gameObject.SetActive(false);
        goToNextLevelButton.interactable = false;
        resultPlayAgainText.text =
            GlobalScript.currentLanguagesValues["Key.PlayAgain"];
      }
    } else {
      resultPlayAgainText.text =
          GlobalScript.currentLanguagesValues["Key.PlayAgain"];
    }

    resultShareText.text =
        GlobalScript.currentLanguagesValues["Key.Share"].ToString();
    createQuestionLabelText.text =
        GlobalScript.currentLanguagesValues["Key.CreateQuestionLabel"]
            .ToString();

    // Sets the next-level label again for every mode, after the map-only branch above.
    nextLevelText.text =
        GlobalScript.currentLanguagesValues["Key.GoToNextLevel"];
    leuageText.text = GlobalScript.currentLanguagesValues["Key.MapText"];
    if (GlobalScript.playerImage != null) {
      finalResultPlayer1Image.sprite = GlobalScript.playerImage;
    } else {
      StartCoroutine(GlobalScript.coDownloadImage(finalResultPlayer1Image,
                                   GlobalScript.playerImageString, 1,
                                   GlobalScript.defaultImage));
    }

    finalResultPlayer1Text.text = playerName.text;

    if (isWinner) {
      print("Hexa You win animation played");
      lightLinesImages.gameObject.SetActive(true);
      resultHolderImage.sprite = winWhiteSprite;
      GlobalScript.setLocalizedText(finalResultText, "Key.YouWin",
                                    GlobalScript.currentLanguagesValues);
      particalSystemCanvas.gameObject.SetActive(true);
    } else if (!isWinner) {
      print("Hexa You lose animation played");
      lightLinesImages.gameObject.SetActive(false);
      resultHolderImage.sprite = loseBlackSprite;
      GlobalScript.setLocalizedText(finalResultText, "Key.YouLose",
                                    GlobalScript.currentLanguagesValues);
      yield return new WaitForSeconds(2.0f);

      profileHeartImage.GetComponent<Animator>()
          .Play("CoinsDecreaseAnimationClip");
      GlobalScript.heartsCount--;
      // Both branches play the same decrease animation whatever the remaining count.
      if (GlobalScript.heartsCount <= 5) {
        titleBar.gameObject.GetComponent<titleBarScript>()
            .HeartAnimationDecrease();
      } else {
        titleBar.gameObject.GetComponent<titleBarScript>()
            .HeartAnimationDecrease();
      }
    }

    // A message stored by the "ULC" reply is shown 2 s after the result screen appears.
    if (notificationMessage != null &&
        !notificationMessage.Equals(string.Empty)) {
      StartCoroutine(showNotificationMessage());
    }

    yield return new WaitForSeconds(1.5f);
    // Runs last, 1.5 s after the rest, using the bar values from the most recent "USI" reply.
    titleBar.GetComponent<titleBarScript>().detailsProgressBar(
        barMin, barMax, barScore, 0.0f, 1.0f, newTitle);
  }

  public void goToMapView() {
    GlobalScript.playerNowPlaying = false;
    GlobalScript.sceneManager.fadeViewIn(gameObject,
                                         GlobalScript.SceneNames.MapScene.ToString());
  }

  /// <summary>
  /// Shows the "+N" text and, after 1.5 s, lets Update start counting the score up.
  /// </summary>
  private IEnumerator animateScore() {
    yield return new WaitForSeconds(1.5f);
    bounceScoreText.gameObject.SetActive(true);

    scoreUpdated = true;
  }

  private IEnumerator showNotificationMessage() {
    yield return new WaitForSeconds(2.0f);
    var panel = GlobalScript.showPopupToast(notificationMessage);
    GlobalScript.removeWarningPopup(panel);
  }

  /// <summary>
  /// Plays the hand-tap hint for 1 s, then the red panel animation, and closes everything 4 s later
  /// through Invoke, which looks the method up by the name "DismissTutorial".
  /// </summary>
  private IEnumerator DrawTutorial() {
    tutorialCanvas.gameObject.SetActive(true);
    tutorialPanel.gameObject.SetActive(true);
    hexaClickTutorialImage.gameObject.SetActive(true);
    GlobalScript.setLocalizedText(tutorialText, "Key.TotHexaClick",
                                  GlobalScript.currentLanguagesValues);
    hexaClickTutorialImage.GetComponent<Animator>().Play(
        "HexaClickTutorialAnimation");
    yield return new WaitForSeconds(1.0f);
    hexaClickTutorialImage.gameObject.SetActive(false);
    tutorialPanel.GetComponent<Animator>().Play("RedTutorialAnimation");
    Invoke("DismissTutorial", 4.0f);
  }

  public void DismissTutorial() {
    tutorialCanvas.gameObject.SetActive(false);
    tutorialPanel.gameObject.SetActive(false);
    // The countdown display starts here, even though GRSM has already set the flag.
    timerStarted = true;
  }

  /// <summary>
  /// After a 2 s pause, guests return to the login scene; other players go through exitGame.
  /// </summary>
  private IEnumerator goConnectionIsLost() {
    yield return new WaitForSeconds(2.0f);
    GlobalScript.roundNo = 0;
    GlobalScript.gameSceneMusicObject.gameObject.SetActive(false);
    GlobalScript.playerNowPlaying = false;
    if (GlobalScript.isGuestLogin) {
      GlobalScript.sceneManager.fadeViewIn(
          gameObject, GlobalScript.SceneNames.LoginScene.ToString());
    } else {
      StartCoroutine(exitGame());
    }
  }

  /// <summary>
  /// If still connected, sends "GUL" and lets its reply choose the next scene; otherwise it fades
  /// straight to the silent scene.
  /// </summary>
  public IEnumerator exitGame() {
    GlobalScript.roundNo = 0;
    yield return new WaitForSeconds(1.0f);
    GlobalScript.gameSceneMusicObject.gameObject.SetActive(false);
    GlobalScript.playerNowPlaying = false;

    if (SFox.IsConnected()) {
      var sfsObject = new SFSObject();
      sfsObject.PutBool("grv", false);
      if (GlobalScript.isGuestLogin) {
        sfsObject.PutBool("ig", true);
      } else {
        sfsObject.PutBool("ig", false);
      }

      SFox.Send(new ExtensionRequest("GUL", sfsObject));
    } else {
      GlobalScript.sceneManager.fadeViewIn(
          gameObject, GlobalScript.SceneNames.SilentScene.ToString());
    }
  }

  public void openSettingsView() {
    GlobalScript.sendAnalyticsLog("shortcut:clicked on league game",
                                  "shortcut league game ", "clicked",
                                  "league game");
    // Alternates between the open and close animations on each call.
    if (!settingsOpened) {
      settingsOpened = true;
      settingsView.GetComponent<Animator>().Play("SettingScaleAnimationClip");
    } else {
      settingsOpened = false;
      settingsView.GetComponent<Animator>().Play(
          "SettingScaleOutAnimationClip");
    }
  }

  public void goToLobby() {
    SFox.Caller = this;
    GlobalScript.sendAnalyticsLog(AnalyticsData.MAP_GAME_EXIT_TO_LOBBY, string.Empty,
                                  string.Empty, string.Empty);
    StartCoroutine(exitGame());
  }

  /// <summary>
  /// Requests "HTS" with nextLevelClicked set, so a successful reply increments currentPlayingLevel
  /// before reloading the scene.
  /// </summary>
  public void playNextLevel() {
    nextLevelClicked = true;
    loadingView.gameObject.SetActive(true);
    var sfsObject = new SFSObject();
    GlobalScript.sfs.Send(new ExtensionRequest("HTS", sfsObject));
  }

  /// <summary>
  /// Same "HTS" request without the flag, so a successful reply reloads the same level.
  /// </summary>
  public void playAgain() {
    loadingView.gameObject.SetActive(true);
    var sfsObject = new SFSObject();
    GlobalScript.sfs.Send(new ExtensionRequest("HTS", sfsObject));
  }

  public void muteEffects() {
    GlobalScript.sendAnalyticsLog("soundeffect league game:clicked",
                                  "league soundeffects ", "clicked", "league");
    // A checked toggle means muted, stored as 1 in prefs, matching the reads in Awake and
    // initSoloMode.
    if (effectsToggle.isOn) {
      Camera.main.GetComponent<AudioSource>().enabled = false;
      PlayerPrefs.SetInt("effectSound", 1);
    } else {
      Camera.main.GetComponent<AudioSource>().enabled = true;
      PlayerPrefs.SetInt("effectSound", 0);
    }

    PlayerPrefs.Save();
  }

  public void muteMusic() {
    GlobalScript.sendAnalyticsLog("sound league game:clicked", "league sound",
                                  "clicked", "league");
    if (musicToggle.isOn) {
      GlobalScript.gameSceneMusicObject.gameObject.SetActive(false);
      GlobalScript.gameSceneMusicObject.GetComponent<AudioSource>().enabled =
          false;
      PlayerPrefs.SetInt("musicSound", 1);
    } else {
      GlobalScript.gameSceneMusicObject.gameObject.SetActive(true);
      GlobalScript.gameSceneMusicObject.GetComponent<AudioSource>().enabled =
          true;
      PlayerPrefs.SetInt("musicSound", 0);
    }

    PlayerPrefs.Save();
  }

  /// <summary>
  /// Reads the 25 question objects keyed "row,column" in row-major order and gives the k-th panel
  /// child entry k. For example, k=7 gets the data of "1,2". Each field call looks the same key up
  /// again in lettersObj.
  /// </summary>
  private void DrawButtonForPlayer(SFSObject lettersObj,
                                   SFSArray blockedCells) {
    for (var i = 0; i < 5; i++) {
      for (var j = 0; j < 5; j++) {
        var letter = new GlobalScript.QuestionData();
        letter.Maping = i + "," + j;
        letter.a = lettersObj.GetSFSObject(i + "," + j).GetUtfString("a");
        letter.b = lettersObj.GetSFSObject(i + "," + j).GetUtfString("b");
        letter.c = lettersObj.GetSFSObject(i + "," + j).GetUtfString("c");
        letter.d = lettersObj.GetSFSObject(i + "," + j).GetUtfString("d");
        letter.q = lettersObj.GetSFSObject(i + "," + j).GetUtfString("q");
        letter.qi = lettersObj.GetSFSObject(i + "," + j).GetInt("qi");
        letter.fl = lettersObj.GetSFSObject(i + "," + j).GetUtfString("fl");
        letter.ca = lettersObj.GetSFSObject(i + "," + j).GetUtfString("ca");
        letter.lid = lettersObj.GetSFSObject(i + "," + j).GetInt("lid");
        letter.scs = lettersObj.GetSFSObject(i + "," + j).GetUtfString("scs");
        letter.sci = lettersObj.GetSFSObject(i + "," + j).GetInt("sci");
        letter.scn = lettersObj.GetSFSObject(i + "," + j).GetUtfString("scn");
        LettersList.Add(letter);
      }
    }

    for (var k = 0; k < hexaButtonPanel.gameObject.transform.childCount; k++) {
      var button =
          hexaButtonPanel.gameObject.transform.GetChild(k).GetComponent<
              HexaCell>();
      // The cell receives its world position, the game id and this script, so it can call back
      // into drawQuestion and the other public methods.
      button.setSoloModeCellData(button.transform.position.x,
                                 button.transform.position.y, ID,
                                 LettersList[k], this);
    }

    loadingView.gameObject.SetActive(false);
    StartCoroutine(scaleCells());
    TimerText.gameObject.SetActive(true);
    timerSandImage.gameObject.SetActive(false);
  }

  /// <summary>
  /// Same assignment from a dictionary that is already parsed; each entry's Maping is filled from
  /// its key before it is appended.
  /// </summary>
  private void DrawButtonForPlayer(
      Dictionary<string, GlobalScript.QuestionData> LettersArray,
      SFSArray blockedCells) {
    for (var i = 0; i < 5; i++) {
      for (var j = 0; j < 5; j++) {
        LettersArray[i + "," + j].Maping = i + "," + j;
        LettersList.Add(LettersArray[i + "," + j]);
      }
    }

    for (var k = 0; k < hexaButtonPanel.gameObject.transform.childCount; k++) {
      var button =
          hexaButtonPanel.gameObject.transform.GetChild(k).GetComponent<
              HexaCell>();
      button.setSoloModeCellData(button.transform.position.x,
                                 button.transform.position.y, ID,
                                 LettersList[k], this);
    }

    loadingView.gameObject.SetActive(false);
    StartCoroutine(scaleCells());
    TimerText.gameObject.SetActive(true);
    timerSandImage.gameObject.SetActive(false);
  }

  /// <summary>
  /// Dispatches server replies by their "cmd" string; commands not listed here are ignored.
  /// </summary>
  public void OnExtensionResponse(BaseEvent e) {
    print("Hexa e " + e.Params["cmd"]);

    if (e.Params["cmd"].Equals("GRSM")) {
      var SFSObj = (SFSObject)e.Params["params"];
      print("Hexa GRSM Obj " + SFSObj.GetDump());

      var dataObj = (SFSObject)SFSObj.GetSFSObject("gqm");

      // "gcid" becomes ID for the cells, "gsma" is the countdown length, and serverTime is set to
      // the local arrival time.
      ID = SFSObj.GetInt("gcid");

      timer = SFSObj.GetInt("gsma");
      serverTime = DateTime.Now;
      timerStarted = true;
      timerSandImage.gameObject.SetActive(false);
      TimerText.gameObject.SetActive(true);
      print("Server Time : " + serverTime);
      print("Timer text : " + TimerText.text);
      print("Timer " + timer);

      DrawButtonForPlayer(dataObj, null);
      // The first solo game shows the cell tutorial once; the flag is saved before the coroutine
      // starts.
      if (PlayerPrefs.GetInt("soloTutorial", 0) == 0) {
        PlayerPrefs.SetInt("soloTutorial", 1);
        PlayerPrefs.Save();
        StartCoroutine(DrawTutorial());
        timerStarted = true;
      }
    } else if (e.Params["cmd"].Equals("GARR")) {
      var SFSObj = (SFSObject)e.Params["params"];
      print("Hexa  GARR Obj is : " + SFSObj.GetDump());

      if (PlayerPrefs.GetInt("soloTutorial", 0) == 0) {
        PlayerPrefs.SetInt("soloTutorial", 1);
        PlayerPrefs.Save();
        StartCoroutine(DrawTutorial());
        timerStarted = true;
      }
    } else if (e.Params["cmd"].Equals("GTT")) {
      var SFSObj = (SFSObject)e.Params["params"];
      print("Hexa  GTT Obj is : " + SFSObj.GetDump());

      // "GTT" closes the question view and, when "gkl" is true, removes the cell given by "gqi".
      var gqi = SFSObj.GetUtfString("gqi");

      blurEffect.enabled = false;
      disableBlurView();
      if (SFSObj.GetBool("gkl")) {
        KillHexaFromMap(gqi, true);
      }
    } else if (e.Params["cmd"].Equals("QASM")) {
      var SFSObj = (SFSObject)e.Params["params"];
      print("Hexa  QASM Obj is : " + SFSObj.GetDump());
      // A reply carrying "rsp" is a refusal. "not_allowed" opens the weapon store once and sets
      // weaponNumber to 10, so the refused weapon is not sent with a later answer.
      if (SFSObj.ContainsKey("rsp")) {
        if (!SFSObj.GetBool("rsp") &&
            SFSObj.GetUtfString("msg").Equals("not_allowed")) {
          if (GlobalScript.isMapGame) {
            GlobalScript.fromSceneId = (int)GlobalScript.SceneNames.MapGameModeScene;
          } else {
            GlobalScript.fromSceneId = 3;
          }

          GlobalScript.sendAnalyticsLog(
              AnalyticsData.MAP_GAME_400_VIEWED, "viewed", "400 points",
              string.Empty);

          if (returnWeaponStoreView == null) {
            returnWeaponStoreView = GlobalScript.drawWeaponStoreView(
                QuestionPanel, gameObject.name, "Map Game Scene");
          }

          weaponNumber = 10;
          weaponSelected = false;
        }
      } else {
        // On success, "aqs" lists the answered cells the server knows about; local entries missing
        // from it are cleared and their cells restored with retrieveCell.
        stat = SFSObj.GetUtfString("gcs");
        var data = (SFSArray)SFSObj.GetSFSArray("aqs");
        // Keys are collected and removed after the loop, because removing from a Dictionary while
        // it is being enumerated throws.
        List<string> keyToBeRemoved = new List<string>();
        foreach (KeyValuePair<string, bool> cell in answeredCells) {
          // For a key found in the dump, entries with another index are skipped and a matching
          // correctness ends the search. For a key not found, the first pass removes it and
          // breaks. An empty "aqs" runs no pass and removes nothing.
          for (var i = 0; i < data.Size(); i++) {
            var cellData = (SFSObject)data.GetSFSObject(i);
            print(cellData.GetUtfString("index") + " and " + cell.Key +
                  " conds " + answeredCells.Count + " cells " +
                  data.GetDump());
            // A previously answered cell is kept when its mapping text appears anywhere in the
            // dumped "aqs" array; its answer is compared with the entry of that index.
            if (data.GetDump().Contains(cell.Key)) {
              if (!cellData.GetUtfString("index").Equals(cell.Key)) continue;
              if (cellData.GetBool("isCorrect").ToString().ToLower().Equals(
                      cell.Value.ToString().ToLower())) {
                Debug.Log("cells are the same .. ");
                break;
              } else {
                Debug.Log("cells are NOT the same .. ");
              }
            } else {
              Debug.Log("cell not found should be white " + cell.Key +
                        " cells " + answeredCells);
              keyToBeRemoved.Add(cell.Key);

              for (var j = 0; j < PlayerHexas.Count; j++) {
                if (PlayerHexas[j].Question.Maping.Equals(cell.Key)) {
                  PlayerHexas[j].retrieveCell();
                  break;
                }
              }

              break;
            }
          }
        }

        for (int key = 0; key < keyToBeRemoved.Count; key++)
        {
          if(answeredCells.ContainsKey(keyToBeRemoved[key]))
          {
            print("key found");
            answeredCells.Remove(keyToBeRemoved[key]);
          } else

          {
            print("key NOT found");
          }
          
          Debug.Log("Answered after deleting " + answeredCells.Count);
        }

        print("weaponNumber " + weaponNumber);
        // Weapon effects are applied only here, after the server has accepted the request:
        // updateWeapons spends a use, then remove-two hides answers and pass-question answers
        // correctly.
        if (weaponSelected || tryTwiceCliced) {
          updateWeapons(weaponNumber);
          if (weaponNumber == 1) {
            RemoveTwoAnswers();
          } else if (weaponNumber == 2) {
            PassQuestion();
          } else if (weaponNumber == 3) {
            // Try-twice needs no immediate effect; 10 keeps a later plain answer from sending "wp"
            // again.
            weaponNumber = 10;
          }
        }

        if (stat != null) {
          // A finished or red-wins status stops the timer, disables every cell, reads "gisw" for
          // the outcome and starts the result sequence.
          if (stat.Equals("FINISHED") || stat.Equals("RED_WINS")) {
            timerStarted = false;
            for (var i = 0; i < PlayerHexas.Count; i++) {
              hexaCellClicble = false;
            }

            GlobalScript.sendAnalyticsLog(AnalyticsData.MAP_GAME_ROUND_COMPLETED,
                                          "Round", "Finished", string.Empty);

            isWinner = SFSObj.GetBool("gisw");
            if (isWinner) {
              GlobalScript.sendAnalyticsLog(AnalyticsData.MAP_GAME_WON,
                                            "win", "you win", string.Empty);
            } else if (!isWinner) {
              GlobalScript.sendAnalyticsLog(AnalyticsData.MAP_GAME_LOST,
                                            "lose", "you lose", string.Empty);
            }

            for (var i = 0; i < PlayerHexas.Count; i++) {
              PlayerHexas[i].clickable = false;
            }

            StartCoroutine(WinnerLoserAnimation(isWinner));
          }
        }

        // Cells stay unclickable after every successful QASM until waitForSeconds re-enables them.
        hexaCellClicble = false;
      }
    } else if (e.Params["cmd"].Equals("SM")) {
      var SFSObj = (SFSObject)e.Params["params"];
      print("Hexa  SM Obj is : " + SFSObj.GetDump());

      var god = (SFSObject)SFSObj.GetSFSObject("god");

      // Stores the weapon array and colour id first, because initSoloMode reads weaponsArr, and
      // then asks for the board with "GRSM".
      GlobalScript.weaponsArr = (SFSArray)SFSObj.GetSFSArray("wps");

      GlobalScript.playerColorId = SFSObj.GetInt("gcid");
      initSoloMode();
      SFox.Send(new ExtensionRequest("GRSM", new SFSObject()));
    } else if (e.Params["cmd"].Equals("GSM")) {
      var SFSObj = (SFSObject)e.Params["params"];
      print("Obj GSM  " + SFSObj.GetDump());
    } else if (e.Params["cmd"].Equals("GAST")) {
      var SFSObj = (SFSObject)e.Params["params"];
      print("Obj GAST  " + SFSObj.GetDump());
    } else if (e.Params["cmd"].Equals("GUL")) {
      var SFSObj = (SFSObject)e.Params["params"];
      print("Hexa  GUL Obj is : " + SFSObj.GetDump());

      GlobalScript.gameSceneMusicObject.gameObject.SetActive(false);
      GlobalScript.roundNo = 0;
      disableBlurView();
      GlobalScript.playerNowPlaying = false;
      // Exit ends here: goToMapClicked picks the map scene, otherwise the lobby.
      if (goToMapClicked) {
        GlobalScript.sceneManager.fadeViewIn(
            gameObject, GlobalScript.SceneNames.MapScene.ToString());
      } else {
        GlobalScript.sceneManager.fadeViewIn(
            gameObject, GlobalScript.SceneNames.LobbyView.ToString());
      }
    } else if (e.Params["cmd"].Equals("ULC")) {
      var SFSObj = (SFSObject)e.Params["params"];
      print("ULC Obj is : " + SFSObj.GetDump());
      notificationMessage = SFSObj.GetUtfString("GGR");
    } else if (e.Params["cmd"].Equals("GGR")) {
      var SFSObj = (SFSObject)e.Params["params"];
      print("GET_GIFT_REWARD " + SFSObj.GetDump());

      StartCoroutine(showGiftRewardPopup(SFSObj));
    } else if (e.Params["cmd"].Equals("PUR")) {
      var SFSObj = (SFSObject)e.Params["params"];
      print(" PUR Obj is : " + SFSObj.GetDump());
      loadingView.gameObject.SetActive(false);
      // A successful purchase reply logs a fixed item and price to analytics.
      if (SFSObj.GetBool("rsp")) {
        GoogleAnalyticsV4.instance.LogItem(
            new ItemHitBuilder()
                .SetTransactionID(string.Empty)
                .SetName("points_400")
                .SetSKU("points_400")
                .SetCategory("Hexa Item")
                .SetPrice(
                    double.Parse("1.99"))
                .SetQuantity(1)
                .SetCurrencyCode(string.Empty));
        GlobalScript.sendAnalyticsLog("400 Points Purchased - Map Game Mode",
                                      "points_400", "1.99".ToString(),
                                      string.Empty);
      }
    } else if (e.Params["cmd"].Equals("GCC")) {
      var SFSObj = (SFSObject)e.Params["params"];
      print(" GCC Obj is : " + SFSObj.GetDump());
      // Removes the obstacle from the first cell whose mapping matches "gqi".
      for (var j = 0; j < PlayerHexas.Count; j++) {
        if (PlayerHexas[j].Question.Maping.Equals(
                SFSObj.GetUtfString("gqi"))) {
          StartCoroutine(disableObstacleCell(PlayerHexas[j]));
          break;
        }
      }
    } else if (e.Params["cmd"].Equals("GKP")) {
      var SFSObj = (SFSObject)e.Params["params"];
      print("Hexa  GKP Obj is : " + SFSObj.GetDump());
      warningPanel.gameObject.SetActive(true);
      disableBlurView();
      GlobalScript.sendAnalyticsLog(AnalyticsData.MAP_GAME_TIMEOUT, 
          string.Empty, string.Empty, string.Empty);
      // Timeout: both flags are set and the warning panel offers a replay (confirmExit(1)) or
      // leaving.
      timeIsOut = true;
      GlobalScript.mapTimeIsOut = true;
      warningText.text =
          GlobalScript.currentLanguagesValues["Key.TimeIsOut"].ToString();
      okayButton.gameObject.SetActive(true);
      cancelButton.gameObject.SetActive(true);
    } else if (e.Params["cmd"].Equals("HTS")) {
      var SFSObj = (SFSObject)e.Params["params"];
      print(" HTS Obj is : " + SFSObj.GetDump());
      var uml = SFSObj.GetBool("uml");
      // "uml" false means no lives, so the heart timer popup is shown instead of reloading the
      // scene.
      if (!uml) {
        loadingView.gameObject.SetActive(false);
        heartPopup = GlobalScript.showHeartTimerPopup(
            GlobalScript.sceneManager.toastsPanel, SFSObj);
      } else {
        if (nextLevelClicked) {
          GlobalScript.sendAnalyticsLog(AnalyticsData.MAP_GAME_NEXT_LEVEL,
                                        "Next Level", "Play Next Level",
                                        string.Empty);

          GlobalScript.currentPlayingLevel++;
          print("GlobalScript.currentPlayingLevel " +
                GlobalScript.currentPlayingLevel);
        } else {
          GlobalScript.sendAnalyticsLog(
              AnalyticsData.MAP_GAME_REPLAY_LEVEL, "Play Again Map", "TRUE",
              string.Empty);
        }

        GlobalScript.sceneManager.fadeViewIn(
            gameObject, GlobalScript.SceneNames.SingleModeScene.ToString());
      }
    } else if (e.Params["cmd"].Equals("CPU")) {
      var SFSObj = (SFSObject)e.Params["params"];
      Debug.Log("PCR res : " + SFSObj.GetDump());
      GlobalScript.showCongratulationPopup(SFSObj);
    } else if (e.Params["cmd"].Equals("USI")) {
      var SFSObj = (SFSObject)e.Params["params"];
      Debug.Log("USI res : " + SFSObj.GetDump());
      var rscore = SFSObj.GetInt("rscore");
      Debug.Log("r score " + rscore);
      var rmin = SFSObj.GetInt("rmin");
      Debug.Log("r min " + rmin);
      var rmax = SFSObj.GetInt("rmax");
      Debug.Log("r max " + rmax);
      var interval = SFSObj.GetInt("interval");
      Debug.Log("r interval " + interval);

      var bmin = SFSObj.GetInt("bmin");
      Debug.Log("b min " + bmin);
      // Only the bar values and the title flag are kept; the other fields are just logged.
      barMin = bmin;
      var bmax = SFSObj.GetInt("bmax");
      Debug.Log("b max " + bmax);
      barMax = bmax;
      var bScore = SFSObj.GetInt("bscore");
      Debug.Log("b score " + bScore);
      barScore = bScore;
      var new_title = SFSObj.GetBool("new_title");
      newTitle = new_title;
      Debug.Log("new score " + new_title);

      if (GlobalScript.isGuestLogin) {
        titleBar.gameObject.SetActive(false);
      }
    }
  }

  /// <summary>
  /// Waits 1 s, plays the ice-hide animation for 0.5 s, then hides both the obstacle and its
  /// blocking button.
  /// </summary>
  private IEnumerator disableObstacleCell(HexaCell obstacleCell) {
    yield return new WaitForSeconds(1.0f);
    obstacleCell.obstacleButton.GetComponent<Animator>().Play(
        "IceHideAnimation");
    yield return new WaitForSeconds(0.5f);
    obstacleCell.obstacleButton.gameObject.SetActive(false);
    obstacleCell.blockCellButton.gameObject.SetActive(false);
  }

  /// <summary>
  /// Shows the reward for 3 s after a 2.5 s delay; the sprite is the resource named by the
  /// lower-cased "gn", and "gv" is the amount shown.
  /// </summary>
  private IEnumerator showGiftRewardPopup(SFSObject giftObj) {
    yield return new WaitForSeconds(2.5f);
    giftRewardLayoutPanel.gameObject.SetActive(true);
    giftRewardLayoutPanel.GetComponent<Animator>().Play("LikePopupShowing");
    giftRewardTitleText.text =
        GlobalScript.currentLanguagesValues["Key.YouGot"].ToString();
    giftRewardValueText.text = giftObj.GetInt("gv").ToString();

    var reward =
        Instantiate(Resources.Load<Sprite>(
            giftObj.GetUtfString("gn").ToLower().ToString()));
    giftRewardImage.GetComponent<Image>().sprite = reward;
    GlobalScript.sendAnalyticsLog(AnalyticsData.MAP_PRIZE_WON, "Prize",
                                  giftObj.GetUtfString("gn").ToString(),
                                  "Story Game Scene Result");
    yield return new WaitForSeconds(3.0f);
    giftRewardLayoutPanel.GetComponent<Animator>().Play(
        "ReverseLikePopupShowing");
    yield return new WaitForSeconds(0.5f);
    giftRewardLayoutPanel.gameObject.SetActive(false);
    // Hearts are synced to the last server "usl" value (or the lives the level began with) only
    // after the reward popup closes.
    GlobalScript.heartsCount = userLivesCount;
  }

  /// <summary>
  /// Local variant used for hearts and coins; the sprite name is passed in, and hearts are not
  /// resynced here.
  /// </summary>
  private IEnumerator showGiftRewardPopup(int coinsCount, string giftName) {
    yield return new WaitForSeconds(0.1f);
    giftRewardLayoutPanel.gameObject.SetActive(true);
    giftRewardLayoutPanel.GetComponent<Animator>().Play("LikePopupShowing");
    giftRewardTitleText.text =
        GlobalScript.currentLanguagesValues["Key.YouGot"].ToString();
    giftRewardValueText.text = coinsCount.ToString();

    var reward = Instantiate(Resources.Load<Sprite>(giftName));
    giftRewardImage.GetComponent<Image>().sprite = reward;
    yield return new WaitForSeconds(3.0f);
    giftRewardLayoutPanel.GetComponent<Animator>().Play(
        "ReverseLikePopupShowing");
    yield return new WaitForSeconds(0.5f);
    giftRewardLayoutPanel.gameObject.SetActive(false);
  }

  /// <summary>
  /// Only analytics depend on the number up to the guest check; 1 and any other value are logged as
  /// remove-two. Guests get the login prompt and nothing is sent.
  /// </summary>
  public void setWeapon(int weaponNo) {
    weaponNumber = weaponNo;
    switch (weaponNumber) {
      case 2:
        GlobalScript.sendAnalyticsLog("Weapon Used: Multi Game Mode",
                                      "Pass Question Clicked",
                                      weaponsPoints[2].ToString(),
                                      string.Empty);
        break;
      case 3:
        GlobalScript.sendAnalyticsLog("Weapon Used: Multi Game Mode",
                                      "Try Twice Clicked",
                                      weaponsPoints[3].ToString(),
                                      string.Empty);
        break;
      default:
        GlobalScript.sendAnalyticsLog("Weapon Used: Multi Game Mode",
                                      "Remove Two Weapon Clicked",
                                      weaponsPoints[1].ToString(),
                                      string.Empty);
        break;
    }
    print("GlobalScript.isGuestLogin : " + GlobalScript.isGuestLogin +
          " GlobalScript.guestPopupAppeared : " +
          GlobalScript.guestPopupAppeared);
    if (GlobalScript.isGuestLogin) {
      GlobalScript.drawGuestLogin(GlobalScript.sceneManager.toastsPanel);
    }

    else if (questionAnimationDisabled &&
             !questionTutorialCanvas.gameObject.activeSelf &&
             !weaponSelected) {
      weaponNumber = weaponNo;
      weaponSelected = true;
      var actPoints =
          SFox.sfs.MySelf.GetVariable("pt").GetIntValue().ToString();
      var points = GlobalScript.formatString(actPoints);

      var weaponObj = new SFSObject();
      // isAnswerCorrect is still false here unless an answer was already given, and the cell is
      // recorded locally with that value.
      weaponObj.PutBool("gica", isAnswerCorrect);
      print("Hexa WEAPONG MAPPING USED " + maping + " IS CORRECT ANSWER " +
            isAnswerCorrect);
      weaponObj.PutUtfString("gqi", maping);
      weaponObj.PutInt("wp", weaponNumber);
      weaponObj.PutUtfString("qi", questionId);
      if (GlobalScript.isGuestLogin) {
        weaponObj.PutBool("ig", true);
      } else {
        weaponObj.PutBool("ig", false);
      }

      SFox.Send(new ExtensionRequest("QASM", weaponObj));
      answeredCells[maping] = isAnswerCorrect;
    }
  }

  /// <summary>
  /// Spends one use of the confirmed weapon and disables all three weapon buttons, so only one
  /// weapon can be used per question. Pass-question also marks the answer correct before
  /// PassQuestion runs.
  /// </summary>
  private void updateWeapons(int weaponNo) {
    switch (weaponNo) {
      case 1:
        GlobalScript.sendAnalyticsLog(AnalyticsData.MAP_GAME_WEAPON_USED,
                                      "Remove two answers",
                                      weaponsPoints[1].ToString(), string.Empty);

        RemoveTwoTimes--;
        RemoveTwoText.text = RemoveTwoTimes.ToString();
        RemoveTwoButton.interactable = false;
        PassQuestionButton.interactable = false;
        TryTwiceButton.interactable = false;
        RemoveTwoButton.image.sprite = removeTwoOffSprite;
        PassQuestionButton.image.sprite = passQuestionOffSprite;
        TryTwiceButton.image.sprite = tryTwiceOffSprite;
        weaponRemoveTwoText.color = offColor;
        weaponHintText.color = offColor;
        weaponDoubleChanceText.color = offColor;
        break;
      case 2:
        GlobalScript.sendAnalyticsLog(AnalyticsData.MAP_GAME_WEAPON_USED, "Pass Question",
                                      weaponsPoints[2].ToString(), string.Empty);
        PassQuestionTimes--;
        PassQuestionText.text = PassQuestionTimes.ToString();
        isAnswerCorrect = true;
        PassQuestionButton.interactable = false;
        RemoveTwoButton.interactable = false;
        TryTwiceButton.interactable = false;
        PassQuestionButton.image.sprite = passQuestionOffSprite;
        RemoveTwoButton.image.sprite = removeTwoOffSprite;
        TryTwiceButton.image.sprite = tryTwiceOffSprite;
        weaponHintText.color = offColor;
        weaponDoubleChanceText.color = offColor;
        weaponRemoveTwoText.color = offColor;
        break;
      case 3:
        GlobalScript.sendAnalyticsLog(AnalyticsData.MAP_GAME_WEAPON_USED, "Try Twice",
                                      weaponsPoints[3].ToString(), string.Empty);
        for (var i = 0; i < answersButtons.Length; i++) {
          answersButtons[i].GetComponent<Animator>().Play("ShakeAnswerAnimation");
        }

        tryTwiceCliced = true;
        TryTwiceTimes--;
        TryTwiceText.text = TryTwiceTimes.ToString();
        TryTwiceButton.interactable = false;
        RemoveTwoButton.interactable = false;
        PassQuestionButton.interactable = false;
        TryTwiceButton.image.sprite = tryTwiceOffSprite;
        RemoveTwoButton.image.sprite = removeTwoOffSprite;
        PassQuestionButton.image.sprite = passQuestionOffSprite;
        weaponDoubleChanceText.color = offColor;
        weaponRemoveTwoText.color = offColor;
        weaponHintText.color = offColor;
        break;

      default:
        break;
    }

    // Fires the all-weapons analytics event once every count is exactly zero.
    if (TryTwiceTimes == 0 && PassQuestionTimes == 0 && RemoveTwoTimes == 0) {
      GlobalScript.sendAnalyticsLog("All Weapons Used: Map Game Mode",
                                    "All Weapons", "All Weapons Used",
                                    "Map Scene");
    }
  }

  private void RemoveTwoAnswers() {
    setInCorrectAnswers();
    weaponNumber = 0;
  }

  /// <summary>
  /// Picks the button of the correct letter, runs the correct-answer colour path on it and marks
  /// the cell answered with that letter.
  /// </summary>
  private void PassQuestion() {
    print("Hexa Correct Answer " + correctAnswer);

    Button selectedButton = null;
    if (correctAnswer.ToLower().Equals("a")) {
      selectedButton = answersButtons[0];
      selectedAnswer = "a";
    } else if (correctAnswer.ToLower().Equals("b")) {
      selectedButton = answersButtons[1];
      selectedAnswer = "b";
    } else if (correctAnswer.ToLower().Equals("c")) {
      selectedButton = answersButtons[2];
      selectedAnswer = "c";
    } else if (correctAnswer.ToLower().Equals("d")) {
      selectedButton = answersButtons[3];
      selectedAnswer = "d";
    }

    changeAnswerColor(selectedButton);

    for (var i = 0; i < PlayerHexas.Count; i++) {
      if (PlayerHexas[i].Question.Maping.Equals(maping)) {
        PlayerHexas[i].DidAnswerWith(correctAnswer);
        break;
      }
    }

    weaponNumber = 0;
  }

  /// <summary>
  /// Collects the three wrong buttons and hides random ones while the loop index stays below the
  /// shrinking count: i=0 with 3 left removes one, i=1 with 2 left removes another, and i=2 stops
  /// with 1 left. So two wrong answers go and one stays. Any letter other than a to d removes
  /// nothing.
  /// </summary>
  private void setInCorrectAnswers() {
    var tempArray = new List<Button>();
    if (correctAnswer.ToLower().Equals("a")) {
      tempArray.Add(answersButtons[1]);
      tempArray.Add(answersButtons[2]);
      tempArray.Add(answersButtons[3]);
    } else if (correctAnswer.ToLower().Equals("b")) {
      tempArray.Add(answersButtons[0]);
      tempArray.Add(answersButtons[2]);
      tempArray.Add(answersButtons[3]);
    } else if (correctAnswer.ToLower().Equals("c")) {
      tempArray.Add(answersButtons[1]);
      tempArray.Add(answersButtons[0]);
      tempArray.Add(answersButtons[3]);
    } else if (correctAnswer.ToLower().Equals("d")) {
      tempArray.Add(answersButtons[1]);
      tempArray.Add(answersButtons[2]);
      tempArray.Add(answersButtons[0]);
    }

    for (var i = 0; i < tempArray.Count; i++) {
      var index = UnityEngine.Random.Range(0, tempArray.Count);
      print("Hexa index " + index);
      tempArray[index].GetComponent<Animator>().Play("RemoveAnswer");
      tempArray[index].gameObject.SetActive(false);
      tempArray.Remove(tempArray[index]);
    }
  }

  /// <summary>
  /// Opens the question for one cell. It moves the panel under the blur panel with local layout
  /// kept, resets all per-question weapon and answer state, enables each weapon whose count is not
  /// zero, and fills the texts from the question data.
  /// </summary>
  public void drawQuestion(GlobalScript.QuestionData Question, string QMaping) {
    GlobalScript.sceneManager.blurCanvas.gameObject.SetActive(true);
    GlobalScript.sceneManager.blurPanel.gameObject.SetActive(true);
    QuestionPanel.transform.SetParent(
        GlobalScript.sceneManager.blurPanel.transform, false);
    GlobalScript.guestPopupAppeared = false;
    SFox.Caller = this;
    // Cells stay unclickable until waitForSeconds runs after the answer.
    hexaCellClicble = false;
    questionAnimationDisabled = false;
    questionCurrentCoinsText.text =
        GlobalScript.formatString(GlobalScript.playerPoints.ToString());
    isAnswerCorrect = false;
    for (var i = 0; i < answersButtons.Length; i++) {
      answersButtons[i].gameObject.SetActive(true);
      answersButtons[i].interactable = true;
      answersTexts[i].text = answers[i];
      answersTexts[i].color = Color.black;
      answersButtons[i].transform.GetChild(0).GetComponent<Image>().color =
          new Color(1, 1, 1, 0);
    }

    weaponHintText.text =
        GlobalScript.currentLanguagesValues["Key.WeaponHint"].ToString();
    weaponRemoveTwoText.text =
        GlobalScript.currentLanguagesValues["Key.WeaponBomb"].ToString();
    weaponDoubleChanceText.text =
        GlobalScript.currentLanguagesValues["Key.WeaponDoubleChance"].ToString();
    TryTwiceTimesSelected = 0;
    weaponNumber = 0;
    weaponSelected = false;
    correctAnswer = string.Empty;
    colorChanged = false;

    var actPoints = SFox.sfs.MySelf.GetVariable("pt").GetIntValue().ToString();
    var points = GlobalScript.formatString(actPoints);

    RemoveTwoButton.interactable = true;
    RemoveTwoButton.image.sprite = RemoveTwoSprite;
    weaponRemoveTwoText.color = Color.white;
    PassQuestionButton.interactable = true;
    PassQuestionButton.image.sprite = PassQuestionSprite;
    weaponHintText.color = Color.white;
    TryTwiceButton.interactable = true;
    TryTwiceButton.image.sprite = TryTwiceSprite;
    weaponDoubleChanceText.color = Color.white;
    RemoveTwoText.text = RemoveTwoTimes.ToString();
    PassQuestionText.text = PassQuestionTimes.ToString();
    TryTwiceText.text = TryTwiceTimes.ToString();
    if (RemoveTwoTimes == 0) {
      RemoveTwoButton.interactable = false;
      RemoveTwoButton.image.sprite = removeTwoOffSprite;
      RemoveTwoText.text = 0.ToString();
      weaponRemoveTwoText.color = offColor;
    } else {
      RemoveTwoButton.interactable = true;
      RemoveTwoButton.image.sprite = RemoveTwoSprite;
      weaponRemoveTwoText.color = Color.white;
    }

    if (PassQuestionTimes == 0) {
      PassQuestionButton.interactable = false;
      PassQuestionButton.image.sprite = passQuestionOffSprite;
      PassQuestionText.text = 0.ToString();
      weaponHintText.color = offColor;
    } else {
      PassQuestionButton.interactable = true;
      PassQuestionButton.image.sprite = PassQuestionSprite;
      weaponHintText.color = Color.white;
    }

    if (TryTwiceTimes == 0) {
      TryTwiceButton.interactable = false;
      TryTwiceButton.image.sprite = tryTwiceOffSprite;
      TryTwiceText.text = 0.ToString();
      weaponDoubleChanceText.color = offColor;
    } else {
      TryTwiceButton.interactable = true;
      TryTwiceButton.image.sprite = TryTwiceSprite;
      weaponDoubleChanceText.color = Color.white;
    }

    blurEffect.enabled = true;
    QuestionPanel.GetComponent<Animator>().enabled = true;
    QuestionPanel.gameObject.SetActive(true);
    QuestionPanel.GetComponent<Animator>().Play("QuestionViewAnimation");

    QuestionText.text = Question.q;
    QuestionText.GetComponent<FixGUITextCS>().ResetValues();
    // Test builds show the correct answer on screen.
    if (GlobalScript.isTesting) {
      correctText.gameObject.SetActive(true);
      correctText.text = Question.ca;
    }

    var a = Question.a;
    var b = Question.b;
    var c = Question.c;
    var d = Question.d;
    var categoryName = Question.scn;
    var categoryId = Question.sci;
    // The category icon is loaded from a resource named "category_" plus the "sci" number.
    var image = Instantiate(
        Resources.Load<Sprite>("category_" + categoryId.ToString()));

    print("Hexa Question " + a + " " + b + " " + c + " " + d +
          " Correct Answer : " + Question.ca);
    correctAnswer = Question.ca;
    questionId = Question.qi.ToString();
    print("Question.id " + questionId);
    maping = QMaping;
    this.categoryName.text = categoryName;
    answersTexts[0].text = a;
    answersTexts[1].text = b;
    answersTexts[2].text = c;
    answersTexts[3].text = d;
    answersTexts[0].color = Color.black;
    answersTexts[1].color = Color.black;
    answersTexts[2].color = Color.black;
    answersTexts[3].color = Color.black;

    // Answers and weapons are ignored until this fires, 0.967 s after the panel starts its
    // animation.
    Invoke("disbaleQuestionAnimation", 0.967f);
  }

  /// <summary>
  /// Stops the animator so later button animations do not reset the panel, hides child 7 of the
  /// panel, and opens input.
  /// </summary>
  private void disbaleQuestionAnimation() {
    QuestionPanel.GetComponent<Animator>().enabled = false;
    QuestionPanel.transform.GetChild(7).gameObject.SetActive(false);
    questionAnimationDisabled = true;
  }

  private void drawQuestionTutorial() {
    if (showQuesitonTutorial) {
      questionTutorialCanvas.gameObject.SetActive(true);
    }
  }

  public void closeQuestionTutorialView() {
    weaponBombLayoutImage.gameObject.SetActive(false);
    weaponHintLayoutImage.gameObject.SetActive(false);
    weaponTryLayoutImage.gameObject.SetActive(false);
    questionTutorialCanvas.gameObject.SetActive(false);
  }

  public void SetAnswers() {
    for (var i = 0; i < answersTexts.Length; i++) {
      answersTexts[i].text = answers[i];
      answersTexts[i].color = Color.black;
      answersButtons[i].transform.GetChild(0).GetComponent<Image>().color =
          new Color(0, 0, 0, 0);
    }
  }

  /// <summary>
  /// Outside try-twice, the first answer is final: it is judged against correctAnswer and sent as
  /// "QASM" with "wp" only for a pending weapon other than 0 or 10, plus "yqa" when wrong. Under
  /// try-twice, a correct answer ends the question, while a wrong one is held until the second.
  /// </summary>
  public void sendAnswer(string id) {
    SFox.Caller = this;
    selectedAnswer = id;

    QuestionPanel.GetComponent<Animator>().enabled = false;

    if (questionAnimationDisabled && !questionAnswerClicked) {
      if (!tryTwiceCliced) {
        questionAnswerClicked = true;
      }

      // Example under try-twice with answer "a": picking "b" only counts 1 and sends nothing;
      // picking "c" next reaches 2 and sends gica=false with "yqa" set to "c".
      if (tryTwiceCliced) {
        if (id.ToLower().Equals(correctAnswer.ToLower())) {
          print("Hexa Twice answer is correct " + correctAnswer);
          GlobalScript.sendAnalyticsLog(AnalyticsData.MAP_GAME_CORRECT_ANSWER,
                                        "correct", "correct", string.Empty);
          answerClicked = true;
          isAnswerCorrect = true;
          sendAnswerTimes = 0;
          if (weaponNumber != 0) {
            var weaponObj = new SFSObject();

            weaponObj.PutBool("gica", isAnswerCorrect);

            weaponObj.PutUtfString("gqi", maping);
            weaponObj.PutInt("wp", weaponNumber);
            weaponObj.PutUtfString("qi", questionId);
            if (GlobalScript.isGuestLogin) {
              weaponObj.PutBool("ig", true);
            } else {
              weaponObj.PutBool("ig", false);
            }

            if (!isAnswerCorrect) {
              weaponObj.PutUtfString("yqa", selectedAnswer);
            }

            SFox.Send(new ExtensionRequest("QASM", weaponObj));
            answeredCells[maping] = isAnswerCorrect;
          }

          for (var i = 0; i < PlayerHexas.Count; i++) {
            if (PlayerHexas[i].Question.Maping.Equals(maping)) {
              PlayerHexas[i].DidAnswerWith(id);
              break;
            }
          }
        } else {
          sendAnswerTimes++;
          print("Hexa Twice answer is NOT correct " + correctAnswer +
                " TIMES " + sendAnswerTimes + " weapon no. " + weaponNumber);
          if (sendAnswerTimes == 2) {
            answerClicked = true;
            wasOldQuestion = false;
            isAnswerCorrect = false;
            sendAnswerTimes = 0;
            GlobalScript.sendAnalyticsLog(AnalyticsData.MAP_GAME_INCORRECT_ANSWER,
                                          "Incorrect", "Incorrect",
                                          string.Empty);
            if (weaponNumber != 0) {
              var weaponObj = new SFSObject();
              weaponObj.PutBool("gica", isAnswerCorrect);
              weaponObj.PutUtfString("gqi", maping);
              weaponObj.PutInt("wp", weaponNumber);
              weaponObj.PutUtfString("qi", questionId);

              if (GlobalScript.isGuestLogin) {
                weaponObj.PutBool("ig", true);
              } else {
                weaponObj.PutBool("ig", false);
              }

              if (!isAnswerCorrect) {
                weaponObj.PutUtfString("yqa", selectedAnswer);
              }

              SFox.Send(new ExtensionRequest("QASM", weaponObj));
              answeredCells[maping] = isAnswerCorrect;
            }

            for (var i = 0; i < PlayerHexas.Count; i++) {
              if (PlayerHexas[i].Question.Maping.Equals(maping)) {
                PlayerHexas[i].DidAnswerWith(id);
                break;
              }
            }
          } else {
            print("Hexa Continue twice weapon !!");
          }
        }
      } else {
        if (!answerClicked && !tryTwiceCliced) {
          answerClicked = true;
          wasOldQuestion = false;
          Camera.main.GetComponent<AudioSource>().PlayOneShot(
              answerButtonClicked);

          if (id.ToLower().Equals(correctAnswer.ToLower())) {
            print("Hexa " + correctAnswer + " Is correct answer ");
            isAnswerCorrect = true;
            GlobalScript.sendAnalyticsLog(AnalyticsData.MAP_GAME_CORRECT_ANSWER,
                                          "correct", "correct", string.Empty);
          } else {
            print(correctAnswer + " Is NOT correct answer ");
            GlobalScript.sendAnalyticsLog(AnalyticsData.MAP_GAME_INCORRECT_ANSWER,
                                          "Incorrect", "Incorrect",
                                          string.Empty);
            isAnswerCorrect = false;
          }

          var obj = new SFSObject();
          obj.PutBool("gica", isAnswerCorrect);
          obj.PutUtfString("gqi", maping);

          if (weaponSelected || tryTwiceCliced) {
            if (weaponNumber != 10 && weaponNumber != 0) {
              obj.PutInt("wp", weaponNumber);
            }
          }

          if (GlobalScript.isGuestLogin) {
            obj.PutBool("ig", true);
          } else {
            obj.PutBool("ig", false);
          }

          obj.PutUtfString("qi", questionId);
          if (!isAnswerCorrect) {
            obj.PutUtfString("yqa", selectedAnswer);
          }
          SFox.Send(new ExtensionRequest("QASM", obj));
          // answeredCells is updated before the server confirms; the next QASM reply reconciles it
          // with "aqs".
          answeredCells[maping] = isAnswerCorrect;
          for (var i = 0; i < PlayerHexas.Count; i++) {
            if (PlayerHexas[i].Question.Maping.Equals(maping)) {
              PlayerHexas[i].DidAnswerWith(id);
              break;
            }
          }
        }
      }
    }
  }

  /// <summary>
  /// Hides every button that is neither the correct one nor the clicked one. For example, correct
  /// index 2 with button 0 clicked hides buttons 1 and 3.
  /// </summary>
  private void removeExtraAnswers(int correctIndex, Button clickedAnswer) {
    for (var i = 0; i < answersButtons.Length; i++) {
      if (correctIndex != i && clickedAnswer != answersButtons[i]) {
        answersButtons[i].gameObject.SetActive(false);
      }
    }
  }

  /// <summary>
  /// Shows the outcome of a pick. A correct pick animates the right button and clears weapon flags.
  /// A wrong pick vibrates if effects are on, plays the wrong animation and reveals the answer
  /// except after a first try-twice miss. The panel closes through waitForSeconds once try-twice is
  /// no longer pending.
  /// </summary>
  public void changeAnswerColor(Button bt) {
    if (questionAnimationDisabled && !questionAnswerColorChanged) {
      if (!tryTwiceCliced) {
        questionAnswerColorChanged = true;
      }

      bt.GetComponent<Animator>().Play("Pressed");
      print("Hexa CHANGE COLOR tryTwice " + tryTwiceCliced +
            " IS CORRECT ? " + isAnswerCorrect + " COLOR CHANGED " +
            colorChanged);
      if (isAnswerCorrect && !colorChanged) {
        weaponSelected = false;
        tryTwiceCliced = false;

        if (correctAnswer.ToLower().Equals("a")) {
          StartCoroutine(correctAnswerAnimation(answersButtons[0]));

          removeExtraAnswers(0, bt);
        }

        else if (correctAnswer.ToLower().Equals("b")) {
          StartCoroutine(correctAnswerAnimation(answersButtons[1]));

          removeExtraAnswers(1, bt);
        } else if (correctAnswer.ToLower().Equals("c")) {
          StartCoroutine(correctAnswerAnimation(answersButtons[2]));

          removeExtraAnswers(2, bt);
        } else if (correctAnswer.ToLower().Equals("d")) {
          StartCoroutine(correctAnswerAnimation(answersButtons[3]));

          removeExtraAnswers(3, bt);
        }
      }

      else if (!isAnswerCorrect && !colorChanged) {
        if (tryTwiceCliced) {
          TryTwiceTimesSelected++;
        }

        // A stored "effectSound" of 0 means effects are enabled, so vibration follows the effects
        // setting.
        if (PlayerPrefs.GetInt("effectSound") == 0) {
          print("viberation is enabled ");
          Handheld.Vibrate();
        }

        Camera.main.GetComponent<AudioSource>().PlayOneShot(wrongeAnswer);
        bt.GetComponent<Animator>().Play("IncorrectAnswerAnimation");

        // 0 means no try-twice was used and 2 means both tries failed; either way the correct
        // answer is revealed and try-twice ends.
        if (TryTwiceTimesSelected == 0 || TryTwiceTimesSelected == 2) {
          if (correctAnswer.ToLower().Equals("a")) {
            StartCoroutine(correctAnswerAnimation(answersButtons[0]));

            removeExtraAnswers(0, bt);
          } else if (correctAnswer.ToLower().Equals("b")) {
            StartCoroutine(correctAnswerAnimation(answersButtons[1]));

            removeExtraAnswers(1, bt);
          } else if (correctAnswer.ToLower().Equals("c")) {
            StartCoroutine(correctAnswerAnimation(answersButtons[2]));

            removeExtraAnswers(2, bt);
          } else if (correctAnswer.ToLower().Equals("d")) {
            StartCoroutine(correctAnswerAnimation(answersButtons[3]));

            removeExtraAnswers(3, bt);
          }

          tryTwiceCliced = false;
        } else if (TryTwiceTimesSelected == 1) {
          print("Hexa sam");
        }
      }

      print("Hexa TRY TWICE COUNT " + tryTwiceCliced);
      if (tryTwiceCliced) {
        if (TryTwiceTimesSelected == 2) {
          StartCoroutine(waitForSeconds());

          colorChanged = true;
          weaponNumber =
              0;
        }
      } else {
        StartCoroutine(waitForSeconds());
        colorChanged = true;
      }
    }
  }

  /// <summary>
  /// Delays the correct-answer sound and animation by 0.2 s after the pressed animation.
  /// </summary>
  private IEnumerator correctAnswerAnimation(Button bt) {
    print("Hexa CORRECT ANSWER ANIMATION ");
    yield return new WaitForSeconds(0.2f);
    Camera.main.GetComponent<AudioSource>().PlayOneShot(correctAnswerClip);
    bt.GetComponent<Animator>().Play("CorrectAnswer");
  }

  /// <summary>
  /// Undoes drawQuestion's reparenting, moving the panel back under gameScenePanel with local
  /// layout kept.
  /// </summary>
  private void disableBlurView() {
    blurEffect.enabled = false;

    QuestionPanel.gameObject.SetActive(false);
    GlobalScript.sceneManager.blurCanvas.gameObject.SetActive(false);
    GlobalScript.sceneManager.blurPanel.gameObject.SetActive(false);
    QuestionPanel.transform.SetParent(gameScenePanel.transform, false);
  }

  /// <summary>
  /// Closes the question 1 s after the outcome. Cells and the answer locks reopen only 0.2 s later,
  /// so taps in between are ignored.
  /// </summary>
  private IEnumerator waitForSeconds() {
    yield return new WaitForSeconds(1.0f);

    disableBlurView();

    questionSeconds = secondsNumber;

    answerClicked = false;
    colorChanged = false;

    yield return new WaitForSeconds(0.2f);
    hexaCellClicble = true;
    questionAnswerClicked = false;
    questionAnswerColorChanged = false;
    for (var i = 0; i < PlayerHexas.Count; i++) {
      PlayerHexas[i].clickable = true;
    }
  }

  public IEnumerator hexaSelectedSound() {
    yield return new WaitForSeconds(1.0f);
    Camera.main.GetComponent<AudioSource>().PlayOneShot(closeSelect);
  }

  /// <summary>
  /// Every branch shows the same connection-lost toast before returning to login or exiting.
  /// </summary>
  private void OnConnectionLost(BaseEvent e) {
    print("OnConnectionLost recieved in solo mode game scene");
    Image panel;
    if (QuestionPanel != null && QuestionPanel.gameObject.activeSelf) {
      panel = GlobalScript.showPopupToast(
          GlobalScript.currentLanguagesValues["Key.ConnectionLost"]
              .ToString());
    } else if (resultPanel != null && resultPanel.gameObject.activeSelf) {
      panel = GlobalScript.showPopupToast(
          GlobalScript.currentLanguagesValues["Key.ConnectionLost"]
              .ToString());
    } else {
      panel = GlobalScript.showPopupToast(
          GlobalScript.currentLanguagesValues["Key.ConnectionLost"]
              .ToString());
    }

    GlobalScript.removeWarningPopup(panel);

    StartCoroutine(goConnectionIsLost());
  }

  /// <summary>
  /// Acts on the first cell with that mapping; an unknown mapping does nothing.
  /// </summary>
  public void KillHexaFromMap(string Maping, bool myTurn) {
    for (var i = 0; i < PlayerHexas.Count; i++) {
      if (PlayerHexas[i].Question.Maping.Equals(Maping)) {
        PlayerHexas[i].KillHexa(myTurn);
        break;
      }
    }
  }

  public void blockHexa(string mapping) {
    for (var i = 0; i < PlayerHexas.Count; i++) {
      if (PlayerHexas[i].Question.Maping.Equals(mapping)) {
        PlayerHexas[i].BlockHexa();
        break;
      }
    }
  }

  /// <summary>
  /// After a timeout, 1 asks "HTS" to replay the level and anything else exits to the lobby.
  /// Otherwise 1 shows loading and exits, and 0 closes the dialog, turning the blur off only when
  /// no question is open.
  /// </summary>
  public void confirmExit(int okay) {
    if (timeIsOut) {
      if (okay == 1) {
        loadingView.gameObject.SetActive(true);
        var sfsObject = new SFSObject();
        GlobalScript.sfs.Send(new ExtensionRequest("HTS", sfsObject));
      } else {
        goToMapClicked = false;
        StartCoroutine(exitGame());
      }
    } else {
      if (okay == 1) {
        loadingImage.gameObject.SetActive(true);
        if (settingsOpened) {
          settingsLoadingView.gameObject.SetActive(true);
        }

        StartCoroutine(exitGame());
      } else {
        goToMapClicked = false;
        if (!QuestionPanel.gameObject.activeSelf) {
          blurEffect.enabled = false;
        }

        warningPanel.gameObject.SetActive(false);
        okayButton.gameObject.SetActive(false);
        cancelButton.gameObject.SetActive(false);
      }
    }
  }

  /// <summary>
  /// Syncs points, title, lives and score from the player's server variables. Points "pt" are
  /// compared as strings to play the coin animation, "usl" drives the heart popup, and "scr" starts
  /// the "+N" score count-up.
  /// </summary>
  private void OnUSER_VARIABLES_UPDATE(BaseEvent evt) {
    if (!GlobalScript.isGuestLogin) {
      var actPoints =
          SFox.sfs.MySelf.GetVariable("pt").GetIntValue().ToString();
      print(" old points " + GlobalScript.playerPoints);
      print("new points " + actPoints);

      if (SFox.sfs.MySelf.ContainsVariable("ut")) {
        Debug.Log("update contains title ..");
        var newTitle = SFox.sfs.MySelf.GetVariable("ut").GetStringValue()
                           .ToString();
        print("title " + newTitle);
        GlobalScript.playerTitle = newTitle;
        PlayerPrefs.SetString("playerTitle", GlobalScript.playerTitle);
      }

      // The comparison must run before playerPoints is overwritten, or the coin animation would
      // never play. The animation is skipped while results are shown.
      if (GlobalScript.playerPoints != actPoints &&
          !resultPanel.gameObject.activeSelf) {
        CategoryIdImage.GetComponent<Animator>().Play(
            "CoinsDecreaseAnimationClip");
      } else {
        print("coins is the same ..");
      }
      GlobalScript.playerPoints = actPoints;

      PlayerPrefs.SetString("playerPoints", GlobalScript.playerPoints);
      PlayerPrefs.Save();

      coinsCountText.text =
          GlobalScript.formatString(GlobalScript.playerPoints);

      if (QuestionPanel.gameObject.activeSelf) {
        questionCurrentCoinsText.text =
            GlobalScript.formatString(GlobalScript.playerPoints.ToString());
      }
    }

    if (GlobalScript.isMapGame) {
      Debug.Log("hereeeeeeee is the global" + GlobalScript.heartsCount);
      // Zero lives sends "HTS" once to get the heart timer popup. A later update while that popup
      // is open closes it, shows a one-heart reward and adds one to heartsCount.
      if (SFox.sfs.MySelf.ContainsVariable("usl")) {
        userLivesCount = SFox.sfs.MySelf.GetVariable("usl").GetIntValue();
        print("update hearts : " + userLivesCount);
        if (!heartPopupCalled && userLivesCount == 0) {
          print("heart called");
          heartPopupCalled = true;
          loadingView.gameObject.SetActive(true);
          var sfsObject = new SFSObject();
          GlobalScript.sfs.Send(new ExtensionRequest("HTS", sfsObject));
        } else {
          print("heart called here");
          if (heartPopup != null) {
            heartPopup.GetComponent<HeartTimerScript>().closeTimerPopup();
            StartCoroutine(showGiftRewardPopup(1, "hearts"));
            if (userLivesCount <= 5) {
              GlobalScript.heartsCount++;
              Debug.Log("hereeeeeeee 2 is the global" +
                        GlobalScript.heartsCount);
              titleBar.gameObject.GetComponent<titleBarScript>()
                  .HeartAnimationIncrease();
            } else if (userLivesCount > 5) {
              GlobalScript.heartsCount++;
              Debug.Log("hereeeeeeee 3 is the global" +
                        GlobalScript.heartsCount);
              titleBar.gameObject.GetComponent<titleBarScript>()
                  .HeartAnimationIncrease();
            }

            heartPopup = null;
          }
        }
      }
    }

    // The old score is taken from playerScore before it is overwritten.
    oldScore = int.Parse(GlobalScript.playerScore);
    scoreText.text = GlobalScript.playerScore;
    var newUserScore = 0;
    // "scr" may arrive as an int or as a string, so a failed int read falls back to parsing the
    // string.
    try {
      newUserScore = SFox.sfs.MySelf.GetVariable("scr").GetIntValue();
    } catch (Exception) {
      newUserScore =
          int.Parse(SFox.sfs.MySelf.GetVariable("scr").GetStringValue());
    }

    print("Updated score is : " + newUserScore);
    GlobalScript.playerScore = newUserScore.ToString();
    newScore = newUserScore;
    if (resultPanel.gameObject.activeSelf) {
      coinsCountText.text =
          GlobalScript.formatString(GlobalScript.playerPoints);
    }

    if (!GlobalScript.isGuestLogin) {
      PlayerPrefs.SetString("playerScore", GlobalScript.playerScore);
      PlayerPrefs.Save();
    }

    // For example, old 1200 and new 1250 show "+50" and start the count-up 1.5 s later.
    if (newScore - oldScore != 0) {
      bounceScoreText.text = "+" + (newScore - oldScore);
      print("bounce score : " + bounceScoreText.text);
      StartCoroutine(animateScore());
    }
  }

  private void OnADMIN_MESSAGE(BaseEvent evt) {
    var msgBox =
        GlobalScript.drawAdminMessage(
            gameScenePanel, (string)evt.Params["message"]);
    StartCoroutine(removeAdminMessage(msgBox));
  }

  /// <summary>
  /// Admin messages are destroyed after 3 s.
  /// </summary>
  private IEnumerator removeAdminMessage(Image messagePanel) {
    yield return new WaitForSeconds(3.0f);
    DestroyObject(messagePanel.gameObject);
  }

  /// <summary>
  /// Shares at once if the Facebook SDK is ready; otherwise init calls OnLoginComplete, which logs
  /// in with read permissions, and LoginCallback shares after a successful login.
  /// </summary>
  public void shareToFacebook() {
    print("GlobalScript.currentLanguageCode : " +
          GlobalScript.currentLanguageCode);
    SFox.Caller = this;
    if (FB.IsInitialized) {
      print("FB is Initialized");
      sendFeed();
    } else {
      // Initialize the Facebook SDK
      print("FB is NOT Initialized");
      FB.Init(OnLoginComplete, OnHideUnity);
    }
  }

  private void OnLoginComplete() {
    var perms = new List<string>();
    perms.Add("user_friends,email,public_profile");
    FB.LogInWithReadPermissions(perms, LoginCallback);
  }

  private void OnHideUnity(bool isGameShown) {}

  private void LoginCallback(ILoginResult result) {
    print("Hexa  facebook result is --> " + result.RawResult);
    if (result.Error == null) {
      if (FB.IsLoggedIn) {
        sendFeed();
      }
    }
  }

  /// <summary>
  /// Cancel or error hides the loading view; a returned post id is logged to analytics.
  /// </summary>
  private void Callback(IShareResult result) {
    if (result.Cancelled || !String.IsNullOrEmpty(result.Error)) {
      loadingView.gameObject.SetActive(false);
      Debug.Log("ShareLink Error: " + result.Error);
    } else if (!String.IsNullOrEmpty(result.PostId)) {
      GlobalScript.sendAnalyticsLog("Free Coins : Share Game, Facebook",
                                    "free coins", "Share facebook",
                                    "Free Coins");
    } else {
      // Share succeeded without postID
      Debug.Log("ShareLink success!");
    }
  }

  /// <summary>
  /// The share text and preview image both carry playerLastLevel, and the image also carries the
  /// language code.
  /// </summary>
  private void sendFeed() {
    var shareText = GlobalScript.currentLanguagesValues["Key.ShareLeagueBody1"] +
                    " " + GlobalScript.playerLastLevel + " " +
                    GlobalScript.currentLanguagesValues["Key.ShareLeagueBody2"];

    FB.ShareLink(new Uri(appLink),
                 GlobalScript.currentLanguagesValues["Key.ShareTitle"],
                 shareText,
                 new Uri("http://scores.example/image_scores/level.php?l=" +
                         GlobalScript.playerLastLevel + "&lang=" +
                         GlobalScript.currentLanguageCode),
                 Callback);
  }

  public void shareToTwitter() {
    SFox.Caller = this;
    var shareText =
        GlobalScript.currentLanguagesValues["Key.ShareLeagueBody1"] + " " +
        (GlobalScript.playerLastLevel + 1) + " " +
        GlobalScript.currentLanguagesValues["Key.ShareLeagueBody2"];

    // Login goes through Twitter, and ShareLoginComplete composes the tweet on success.
    isShareToTwitter = true;
    Twitter.Init();
    Twitter.LogIn(ShareLoginComplete,
                  (ApiError error) => {
                    Debug.Log("code=" + error.code + " msg=" + error.message);
                    LoginFailure(error);
                  });
    GlobalScript.sendAnalyticsLog(AnalyticsData.MAP_GAME_SOCIAL_SHARE, "twitter",
                                  "post on twitter", string.Empty);
  }

  /// <summary>
  /// Android attaches the remote score image; other platforms use a local image in streaming assets
  /// chosen by language, with English for any language not listed.
  /// </summary>
  public void ShareLoginComplete(TwitterSession session) {
    var image = "http://scores.example/image_scores/level.php?l=" +
                GlobalScript.playerLastLevel + "&lang=" +
                GlobalScript.currentLanguageCode;
    var defaultFilePathHEXALEAGUE = "";
    if (GlobalScript.currentLanguageCode.Equals("en")) {
      defaultFilePathHEXALEAGUE = "League-eng";
    } else if (GlobalScript.currentLanguageCode.Equals("ar")) {
      defaultFilePathHEXALEAGUE = "League-arb";
    } else if (GlobalScript.currentLanguageCode.Equals("es")) {
      defaultFilePathHEXALEAGUE = "League-span";
    } else if (GlobalScript.currentLanguageCode.Equals("fr")) {
      defaultFilePathHEXALEAGUE = "League-fre";
    } else {
      defaultFilePathHEXALEAGUE = "League-eng";
    }
    var image2 =
        System.IO.Path.Combine(Application.streamingAssetsPath,
                               defaultFilePathHEXALEAGUE);
    TwitterKit.Unity.Twitter.Compose(
        session,
        Application.platform == RuntimePlatform.Android
            ? image
            : image2,
        GlobalScript.currentLanguagesValues["Key.SharingLeagueResult"],
        new string[] {appLink}, (string tweetId) => {
          Debug.Log("Tweet Success, tweetId = " + tweetId);
        }, (ApiError error) => {
          Debug.Log("Tweet Failed " + error.message);
          GlobalScript.showPopupToast(error.message);
        }, () => { Debug.Log("Compose cancelled"); });
  }

  public void LoginFailure(ApiError error) {
    Debug.Log("code=" + error.code + " msg=" + error.message);
    GlobalScript.showPopupToast(error.message);
  }

  private void OnApplicationPause(bool paused) {}

  /// <summary>
  /// Guests get the login prompt; others get a question form placed on the result panel, with a
  /// reference back to this script.
  /// </summary>
  public void openQuestionForm() {
    if (GlobalScript.isGuestLogin) {
      GlobalScript.drawGuestLogin(GlobalScript.sceneManager.toastsPanel);
    } else {
      particalSystemCanvas.gameObject.SetActive(false);
      var questionForm =
          Instantiate(Resources.Load<Image>("QuestionForm - Panel"));
      questionForm.GetComponent<QuestionFormScript>().singleModeScipt = this;

      questionForm.transform.SetParent(resultPanel.transform, false);
    }
  }

  private void OnApplicationQuit() {
    print("Application quit");
    SFox.sfs.Disconnect();
    GoogleAnalyticsV4.instance.StopSession();
  }

  public void pushNotificationResponse(string response) {
    print("push notification response " + response);
    var msgBox =
        GlobalScript.drawAdminMessage(gameScenePanel, response);
    GlobalScript.removeWarningPopup(msgBox);
  }

  /// <summary>
  /// Adds the entering user, then Distinct drops duplicate entries by equality.
  /// </summary>
  private void OnUserEnterRoom(BaseEvent evt) {
    print("OnUserEnterRoom event : " + evt.Params);
    var newUser = (User)evt.Params["user"];
    GlobalScript.userList.Add(newUser);
    GlobalScript.userList =
        GlobalScript.userList.Distinct().ToList();  // removes duplicates
  }

  private void OnUSER_EXIT_ROOM(BaseEvent evt) {
    print("OnUSER_EXIT_ROOM event : " + evt.Params);
    var userLeft = (User)evt.Params["user"];
    GlobalScript.userList.Remove(userLeft);
  }

  /// <summary>
  /// Refreshes the coin text from playerPoints and shows the given amount in the coins reward
  /// popup.
  /// </summary>
  public void updateCoins(int points) {
    coinsCountText.text =
        GlobalScript.formatString(GlobalScript.playerPoints);
    StartCoroutine(showGiftRewardPopup(points, "coins"));
  }

  [Serializable]
  public class Question {
    public SFSObject qu;

    public string STAT = string.Empty;
  }
}

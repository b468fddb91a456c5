/*
 * Runs the level-map scene. On start it points the shared SmartFox connection's Caller at this
 * component and sends a "GSOM" request; the reply, handled in OnExtensionResponse, carries lives,
 * server time, map end time, level total, gifts, friends and the player's level, and drives the
 * whole build. drawMapLevels must run before drawGifts, drawMeOnMap and drawFriendsOnMap, because
 * they index into the nodesList it fills. Update counts down the heart and map timers each frame,
 * and FixedUpdate processes queued connection events each physics step. Leaderboard,
 * friend-request, gift and pre-level lives replies share the same dispatcher.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;
using Sfs2X.Requests;
using Sfs2X.Entities.Data;
using System.Linq;


public class GameControl : MonoBehaviour
{
    public Image titleBar;
    public ScrollRect mapScrollRect;
    public VerticalLayoutGroup grid;
    /// <summary>
    /// Viewport used as the reference height when centring both the map grid and the leaderboard
    /// list.
    /// </summary>
    public ScrollRect scroolRect;

    public Text hoursLabelText;
    public Text daysLabelText;
    public Text minutsLabelText;
    public Text playerPointText;
    public Text heartTimerText;
    public Text numberOfDaysText;
    public Text numberOfHoursText;
    public Text numberOfMinutesText;
    public Text livesCountText;
    public Text extraLivesCountText;

    public Text infoText;
    public Text levelsText;
    public Text rankText;
    public Text noDataText;

    public Text leaderboardViewNameText;
    public VerticalLayoutGroup leaderboardListPanel;
    public Image leaderboardLoading;
    public Toggle leaderboardSwitchToggle;
    public Text toggleSwitchText;
    public int currentLevel = 1;
    /// <summary>
    /// Set once a connection loss has been handled, so that FixedUpdate does not report it again.
    /// </summary>
    private bool disconnected;
    /// <summary>
    /// Makes the Escape key trigger goToLobby only once, even if it is pressed again during the
    /// fade.
    /// </summary>
    private bool androidBackButtonClicked;

    public SmartFoxConnection sfs;

    private bool gameTimerStarted;
    private float gameTimerSeconds;
    public Sprite currentLevelSprite;

    public Image infoPanel;
    public Image loadingView;
    public Image viewPanel;
    public Image profilePlayerImage;


    public Image leaderboardLayout;
    public Image askFriendsLayout;
    public Image scoreTimerViewPanel;
    public Image heartWinPanel;
    public Image profileHeartImage;
    public Sprite activatedNodeLevelSprite;

    /// <summary>
    /// These gate the two countdowns in Update. They are set when server times arrive and cleared
    /// when a countdown reaches its end.
    /// </summary>
    private bool heartTimerStarted;
    private bool mapTimerStarted;
    /// <summary>
    /// Server time from the "cd" value. Remaining durations are measured from this value, not from
    /// the device clock.
    /// </summary>
    DateTime currentDateTime;
    DateTime mapEndDateTime;
    DateTime heartEndDateTime;
    TimeSpan heartDuration;
    TimeSpan mapDuration;

    private bool internetIsValid = true;

    public Image tutorialView;
    public int levelToPlay;

    /// <summary>
    /// Remaining seconds as floats. Update subtracts Time.deltaTime from them every frame.
    /// </summary>
    float heartTimerCount;
    float mapTimerCount;

    /// <summary>
    /// The open heart-timer popup, or null when none is shown. It is kept so the popup can be
    /// closed when lives come back.
    /// </summary>
    public Image heartPopup;
    /// <summary>
    /// The "GSOM" payload that last opened the heart-timer popup.
    /// </summary>
    public SFSObject heartObj;
    void Start()
    {
        GlobalScript.isInMapScene = true;
        GlobalScript.sendAnalyticsLog(AnalyticsData.MAP_VIEW_VISIT, string.Empty, string.Empty, "Road Map View");
        this.sfs = GlobalScript.sfs;
        // The Caller is set before getWholeData sends the first request in this method.
        sfs.Caller = this;
        GameLevelSingletonSctipt.Instance.gameControl = this;
        GameLevelSingletonSctipt.Instance.viewPanel = this.viewPanel;
        // resetMap sets gameIsReset before reloading the scene, so a reset opens the leaderboard
        // and delays the info panel by 0.3 s. The flag is cleared so a later normal entry does not
        // reopen it.
        if (GlobalScript.gameIsReset)
        {
            showLeaderboardLayout();
            getWholeData(0.3f);
            GlobalScript.gameIsReset = false;
        }
        else
        {
            getWholeData(0);
        }

        // The heart animation is scheduled 2 s after entry, and the flag is cleared so it plays
        // only once per time-out.
        if (GlobalScript.mapTimeIsOut)
        {
            GlobalScript.mapTimeIsOut = false;
            Invoke("animateHeartsProfile", 2);
        }
    }

    /// <summary>
    /// Called by name through Invoke, so renaming it breaks the call in Start silently.
    /// </summary>
    void animateHeartsProfile()
    {
        profileHeartImage.GetComponent<Animator>().Play("CoinsDecreaseAnimationClip");
    }

    /// <summary>
    /// The header is filled synchronously from globals. The map request is answered later in
    /// OnExtensionResponse. The panel animation then runs after the given delay, which is 0 on a
    /// normal entry.
    /// </summary>
    void getWholeData(float seconds)
    {
        setPlayerData();
        getMapData();
        Invoke("animateInfoPanel", seconds);
    }

    /// <summary>
    /// Called by name through Invoke from getWholeData.
    /// </summary>
    void animateInfoPanel()
    {
        infoPanel.GetComponent<Animator>().Play("ViewAnimationClip");
    }

    void setPlayerData()
    {
        hoursLabelText.text = GlobalScript.currentLanguagesValues["Key.Hour"];
        daysLabelText.text = GlobalScript.currentLanguagesValues["Key.Day"];
        minutsLabelText.text = GlobalScript.currentLanguagesValues["Key.Minute"];
        playerPointText.text = GlobalScript.formatString(GlobalScript.playerPoints);
        profilePlayerImage.sprite = GlobalScript.playerImage;
    }

    public void getAskFriendsList()
    {
        askFriendsLayout.gameObject.SetActive(true);
        askFriendsLayout.GetComponent<Animator>().Play("LikePopupShowing");
    }

    /// <summary>
    /// Builds one prefab section for every ten levels, using integer division. For example, 30
    /// levels give 3 sections and a height of 3 × 788 = 2364. Any remainder is dropped: 25 levels
    /// give 2 sections, and fewer than 10 give none. The grid is never shorter than 1196, and only
    /// a taller grid is shifted by the difference of the half-heights of the viewport and the grid.
    /// </summary>
    void drawMapLevels()
    {
        int colmunsCount = GameLevelSingletonSctipt.Instance.totalLevelsCount / 10;

        float colmunHeight = colmunsCount * 788;

        if (colmunHeight < 1196)
        {
            grid.GetComponent<RectTransform>().sizeDelta = new Vector2(grid.GetComponent<RectTransform>().sizeDelta.x, 1196);
            colmunHeight = 1196;
        }
        else
        {
            grid.GetComponent<RectTransform>().sizeDelta = new Vector2(grid.GetComponent<RectTransform>().sizeDelta.x, colmunHeight);
            float posY = scroolRect.GetComponent<RectTransform>().rect.height / 2 - grid.GetComponent<RectTransform>().rect.height / 2;
            grid.transform.localPosition = new Vector3(grid.transform.localPosition.x, -posY, 0f);
        }


        // The vertical layout stacks children from the top. So the last section, at the bottom,
        // gets the start pattern, and the first, at the top, gets the end pattern. The last-index
        // test comes first, so a single section gets the start pattern. Middle sections alternate
        // between the two patterns.
        for (int i = 0; i < colmunsCount; i++)
        {
            GameObject m;
            if (i == (colmunsCount - 1))
            {
                m = Instantiate(GameLevelSingletonSctipt.Instance.LevelsStartPattern1);

            }
            else if (i == 0)
            {
                m = Instantiate(GameLevelSingletonSctipt.Instance.LevelsEndPattern2);
            }
            else if (i % 2 == 1)
            {
                m = Instantiate(GameLevelSingletonSctipt.Instance.LevelsPattern1);
            }
            else
            {
                m = Instantiate(GameLevelSingletonSctipt.Instance.LevelsPattern2);
            }

            m.transform.SetParent(grid.transform, false);

            LayoutElement l = m.GetComponent<LayoutElement>();

            // The top section is laid out 850 tall and all others 788. Every section is fixed at
            // 720 wide.
            if (i == 0)
            {
                l.preferredHeight = (850);
            }
            else
            {
                l.preferredHeight = (788);
            }
            l.preferredWidth = (720);
            l.minWidth = 720;
        }

        // Sections are walked from the top down, and each section's first child holds its node
        // buttons. This order makes nodesList run from the highest level to level 1.
        for (int i = 0; i < grid.transform.childCount; i++)
        {
            loadLevelsNodes(grid.transform.GetChild(i).GetChild(0).gameObject, i);
        }
    }

    /// <summary>
    /// The empty request is answered by the "GSOM" branch of OnExtensionResponse, which builds the
    /// map.
    /// </summary>
    void getMapData()
    {
        ExtensionRequest request = new ExtensionRequest("GSOM", new SFSObject());
        sfs.Send(request);
    }

    /// <summary>
    /// Runs 1.2 s after the heart win panel is shown, by name through Invoke. It refreshes the
    /// title bar hearts, then either hides the timer panel when "uml" is 5 or more, or restarts the
    /// heart countdown. The new count is "hrt" minus "cd": for example, 10:00:00 to 10:12:30 gives
    /// 750 s. Any open timer popup is then closed.
    /// </summary>
    void disableHeartWinPanel()
    {
        print("disableHeartWinPanel : caleed ");

        if (sfs.sfs.MySelf.ContainsVariable("uml"))
        {
            int userLevel = sfs.sfs.MySelf.GetVariable("uml").GetIntValue();
            if (userLevel <= 5)
            {
                titleBar.gameObject.GetComponent<titleBarScript>().livesCalculations();
                titleBar.GetComponent<titleBarScript>().HeartAnimationIncrease();
            }
            else
            {
                titleBar.gameObject.GetComponent<titleBarScript>().livesCalculations();
                titleBar.GetComponent<titleBarScript>().HeartAnimationIncrease();
            }
        }

        heartWinPanel.gameObject.SetActive(false);
        if(sfs.sfs.MySelf.GetVariable("uml").GetIntValue() >= 5)
        {
            scoreTimerViewPanel.gameObject.SetActive(false);
        }
        else
        {
            if (sfs.sfs.MySelf.ContainsVariable("hrt"))
            {
                string endTime = sfs.sfs.MySelf.GetVariable("hrt").GetStringValue();
                string currentTime = sfs.sfs.MySelf.GetVariable("cd").GetStringValue();
                // Convert.ToDateTime parses these strings with the current culture's date format.
                currentDateTime = Convert.ToDateTime(currentTime);
                heartEndDateTime = Convert.ToDateTime(endTime);
                heartTimerCount = (float)(heartEndDateTime - currentDateTime).TotalSeconds;
                heartTimerStarted = true;
                scoreTimerViewPanel.gameObject.SetActive(true);

                if (heartPopup != null)
                {
                    heartPopup.GetComponent<HeartTimerScript>().closeTimerPopup();
                    heartPopup = null;
                }
            }
        }
    }

    void Update()
    {
        if (heartTimerStarted)
        {
           
            // Both times are fixed when the server reply arrives, so this test only catches an end
            // time that had already passed. The countdown itself runs on heartTimerCount.
            if (heartEndDateTime > currentDateTime)
            {
                if (heartTimerCount > 1)
                {
                    heartTimerCount -= Time.deltaTime;

                    TimeSpan t = TimeSpan.FromSeconds(heartTimerCount);
                    // Minutes come from the truncated TotalMinutes, so 750 s shows "12 : 30", and
                    // values over an hour still show as minutes.
                    heartTimerText.text = string.Format("{0:00} : {1:00}", (int)t.TotalMinutes, t.Seconds);
                }
                else
                {
                    // At the end, the panel is hidden and the flag is cleared before "GRH" is
                    // sent, so the request goes out once per countdown.
                    heartTimerText.text = "00:00";
                    scoreTimerViewPanel.gameObject.SetActive(false);
                    heartTimerStarted = false;
                    ExtensionRequest request = new ExtensionRequest("GRH", new SFSObject());
                    sfs.Send(request);
                }
            }
            else
            {
                heartTimerText.text = "00:00";
                scoreTimerViewPanel.gameObject.SetActive(false);
                heartTimerStarted = false;
                ExtensionRequest request = new ExtensionRequest("GRH", new SFSObject());
                sfs.Send(request);
            }
        }

        if (mapTimerStarted)
        {
            // The end is compared with the device clock, while mapTimerCount was derived from
            // server time. Either check can stop the countdown.
            if (mapEndDateTime > DateTime.Now)
            {

                if (mapTimerCount > 0)
                {
                    mapTimerCount -= Time.deltaTime;

                    TimeSpan t = TimeSpan.FromSeconds(mapTimerCount);

                    // The remaining time is split into components: for example, 90061 s shows 1
                    // day, 1 hour and 1 minute.
                    numberOfDaysText.text = t.Days.ToString();
                    numberOfHoursText.text = t.Hours.ToString();
                    numberOfMinutesText.text = t.Minutes.ToString();
                    // Under a minute, the minutes field shows "1" so the display does not read
                    // zero while time is left.
                    if (mapTimerCount < 60)
                    {
                        numberOfMinutesText.text = "1";
                    }
                }
                else
                {
                    numberOfDaysText.text = "00";
                    numberOfHoursText.text = "00";
                    numberOfMinutesText.text = "00";
                    mapTimerStarted = false;
                }
            }
            else
            {
                numberOfDaysText.text = "00";
                numberOfHoursText.text = "00";
                numberOfMinutesText.text = "00";
                mapTimerStarted = false;
            }
        }

        // Unity reports the Android back button as KeyCode.Escape.
        if (!androidBackButtonClicked && Input.GetKeyDown(KeyCode.Escape))
        {
            androidBackButtonClicked = true;
            goToLobby();
        }
    }

    public void goToLobby()
    {
        // The map flag is cleared before the fade so other scenes do not see the map as active.
        GlobalScript.isInMapScene = false;
        GlobalScript.sceneManager.fadeViewIn(gameObject, GlobalScript.SceneNames.LobbyView.ToString());
    }

    public void resetMap()
    {
        // Reloads this scene. The flag makes the fresh Start open the leaderboard and clear the
        // flag again.
        GlobalScript.gameIsReset = true;
        Application.LoadLevel(Application.loadedLevel);
    }

    void FixedUpdate()
    {

        if (sfs != null)
        {

            // Queued SmartFox events, including the extension responses and user-variable updates
            // handled below, are processed here on the main thread.
            sfs.sfs.ProcessEvents();
        }
        else
        {
            // This branch handles a connection wrapper that is null without OnConnectionLost
            // having run: it shows a toast, sets the flag, and leaves for the silent scene after a
            // second.
            if (!disconnected)
            {
                if (sfs != null)
                {
                    sfs.sfs.Disconnect();
                }
                Image warningPopup = GlobalScript.showPopupToast(GlobalScript.currentLanguagesValues["Key.ConnectionLost"]);
                GlobalScript.removeWarningPopup(warningPopup);
                disconnected = true;
                StartCoroutine(goConnectionIsLost());
            }
        }
    }

    /// <summary>
    /// Unlocks every node up to the player's level. Walking i from Count down to 1, nodes with i ≤
    /// level become interactable with the activated sprite. For example, with 30 nodes and level 4,
    /// entries 26 to 29, which are levels 4 to 1, are unlocked. Because this runs after drawGifts,
    /// these sprites replace the prize sprite on any unlocked node.
    /// </summary>
    void drawMeOnMap(int currentLevel, SFSArray giftsArray)
    {
        Button onlinePlayerPlayer = Instantiate(GameLevelSingletonSctipt.Instance.OnlinePlayerImage);

        // The player's node is found with the same Count - level indexing. A level of 0 (a new
        // player) is placed on level 1, as for friends; a level above the node count would fall
        // outside the list.
        if (currentLevel == 0)
        {
            currentLevel = 1;
        }
        GameObject prevNode = GameLevelSingletonSctipt.Instance.nodesList[GameLevelSingletonSctipt.Instance.nodesList.Count - currentLevel];

        for (int i = GameLevelSingletonSctipt.Instance.nodesList.Count; i > 0; i--)
        {
            if (i <= currentLevel)
            {
                GameLevelSingletonSctipt.Instance.nodesList[GameLevelSingletonSctipt.Instance.nodesList.Count - i].GetComponent<Button>().interactable = true;
                GameLevelSingletonSctipt.Instance.nodesList[GameLevelSingletonSctipt.Instance.nodesList.Count - i].GetComponent<Image>().sprite = activatedNodeLevelSprite;
            }
            if (i == currentLevel)
            {
                onlinePlayerPlayer.image.sprite = currentLevelSprite;


                // The current node gets the current-level sprite after the activated sprite was
                // set in the same pass, so it ends up marked as current.
                prevNode.GetComponent<Image>().sprite = currentLevelSprite;
                if (GameLevelSingletonSctipt.Instance.giftsIndexs.Contains(currentLevel))
                {
                    Image giftInformationImage = Instantiate(GameLevelSingletonSctipt.Instance.giftInformationImage);
                    giftInformationImage.transform.SetParent(prevNode.transform, false);
                    giftInformationImage.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(180, 155);

                    // drawGifts appends to giftsIndexs in array order, so the position found here
                    // is also the gift's index in giftsArray. The caller must pass the same array.
                    int popIndex = GameLevelSingletonSctipt.Instance.giftsIndexs.FindIndex(index => index == currentLevel);
                    SFSObject giftdata = (SFSObject)giftsArray.GetSFSObject(popIndex);

                    giftInformationImage.transform.localPosition = new Vector3(prevNode.transform.position.x + 60, prevNode.transform.position.y + 270, 0f);

                    giftInformationImage.transform.GetChild(1).GetComponent<Text>().text = giftdata.GetInt("gv").ToString();

                    // The gift icon is loaded from Resources by the lower-cased "gn" name.
                    Sprite imageItem = Instantiate(Resources.Load<Sprite>(giftdata.GetUtfString("gn").ToLower() + ""));
                    giftInformationImage.transform.GetChild(2).GetComponent<Image>().sprite = imageItem;
                    // The icon is moved to the node's grandparent while keeping its world
                    // position, so it is no longer a child of the node.
                    giftInformationImage.transform.SetParent(prevNode.transform.parent.transform.parent, true);
                }
            }
        }

        onlinePlayerPlayer.transform.SetParent(prevNode.transform, false);
        onlinePlayerPlayer.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(150, 150);
        // The world position is copied first, then replaced by a local offset of (0, -12) under
        // the node.
        onlinePlayerPlayer.GetComponent<RectTransform>().position = new Vector3(prevNode.GetComponent<RectTransform>().position.x, prevNode.GetComponent<RectTransform>().position.y, prevNode.GetComponent<RectTransform>().position.z);
        onlinePlayerPlayer.transform.localPosition = new Vector3(0, -12, 0f);
        // Turning off raycasts lets taps pass through the avatar to the node button beneath it.
        onlinePlayerPlayer.GetComponent<Image>().raycastTarget = false;

        // The avatar image sits at child path 0/0/0 of the marker prefab, and the children hidden
        // below are found by position, so reordering the prefab breaks both.
        Image userImage = onlinePlayerPlayer.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>();
        userImage.sprite = GlobalScript.playerImage;

        onlinePlayerPlayer.transform.GetChild(3).GetComponent<Image>().gameObject.SetActive(false);
        onlinePlayerPlayer.transform.GetChild(4).GetComponent<Image>().gameObject.SetActive(false);
        onlinePlayerPlayer.transform.GetChild(2).GetComponent<Text>().gameObject.SetActive(false);
    }

    /// <summary>
    /// Numbers nodes downward from the top section. nodeId = (sections − partNo) × nodeCount − i,
    /// read from the last child backwards. For example, with 30 levels and 10 nodes per section,
    /// part 0 gives 30 to 21 and part 2 gives 10 to 1. nodesList therefore ends with level 1, and
    /// nodesList[Count − level] is the node for a level.
    /// </summary>
    private void loadLevelsNodes(GameObject levelNodeList, int partNo)
    {
        int nodeCount = levelNodeList.transform.childCount;

        for (int i = 0; i < nodeCount; i++)
        {
            Button n = levelNodeList.transform.GetChild(levelNodeList.transform.childCount - 1 - i).GetComponent<Button>();

            int nodeId = (GameLevelSingletonSctipt.Instance.totalLevelsCount / 10 - partNo) * nodeCount - i;

            string intNumber = string.Empty;
            // Single-digit ids get a leading zero, so 7 shows as "07" and the button is named
            // "Node 07".
            if (nodeId < 10)
            {
                intNumber = "0" + nodeId;
            }
            else
            {
                intNumber = nodeId + "";
            }

            n.transform.GetChild(0).GetComponent<Text>().text = intNumber + "";
            n.name = "Node " + n.transform.GetChild(0).GetComponent<Text>().text;
            GameLevelSingletonSctipt.Instance.nodesList.Add(n.gameObject);
        }
    }

    /// <summary>
    /// Each friend's "umcp" level picks a node, with 0 treated as 1. A level above the node count
    /// would fall outside nodesList.
    /// </summary>
    void drawFriendsOnMap(SFSArray friendsArr)
    {
        for (int i = 0; i < friendsArr.Size(); i++)
        {

            SFSObject friendObj = (SFSObject)friendsArr.GetSFSObject(i);

            int userLevel = friendObj.GetInt("umcp");

            if (userLevel == 0)
            {
                userLevel = 1;
            }

            // The friend marker is loaded from Resources rather than from the singleton prefab
            // used for the player.
            Button onlinePlayerPlayer = Instantiate(Resources.Load<Button>("OnlinePlayerImage"));


            GameObject prevNode = GameLevelSingletonSctipt.Instance.nodesList[GameLevelSingletonSctipt.Instance.nodesList.Count - userLevel];

            onlinePlayerPlayer.transform.SetParent(prevNode.transform, false);
            // Friend markers are 100×100, against 150 for the player. They sit at (-15, -32.5)
            // under the node and have their button disabled, so they take no taps.
            onlinePlayerPlayer.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 100);
            onlinePlayerPlayer.transform.GetComponent<Button>().enabled = false;
            onlinePlayerPlayer.transform.GetComponent<Image>().raycastTarget = false;
            onlinePlayerPlayer.GetComponent<RectTransform>().position = new Vector3(prevNode.GetComponent<RectTransform>().position.x, prevNode.GetComponent<RectTransform>().position.y, prevNode.GetComponent<RectTransform>().position.z);
            onlinePlayerPlayer.transform.localPosition = new Vector3(-15, -32.5f, 0);

            Image userImage = onlinePlayerPlayer.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>();

            // The avatar is downloaded from the "av" URL in a coroutine, with the default male
            // image as the fallback.
            StartCoroutine(GlobalScript.coDownloadImage(userImage, friendObj.GetUtfString("av"), 10, GlobalScript.defaultMaleImage));

            onlinePlayerPlayer.transform.GetChild(3).GetComponent<Image>().gameObject.SetActive(false);
            onlinePlayerPlayer.transform.GetChild(4).GetComponent<Image>().gameObject.SetActive(false);
            onlinePlayerPlayer.transform.GetChild(2).GetComponent<Text>().gameObject.SetActive(false);


            string profileID = friendObj.GetInt("id").ToString();
        }
    }

    /// <summary>
    /// The flags are set before drawing "ProfileView". Leaderboard rows call this after adding the
    /// chosen id to profilesIds.
    /// </summary>
    void goToProfile()
    {
        GlobalScript.fromMapScene = true;
        GlobalScript.isInMapScene = false;
        GlobalScript.sceneManager.drawView("ProfileView", true);
    }

    /// <summary>
    /// Each gift replaces its node's sprite with "prize" plus its "gi" index, on the node found by
    /// its "gic" level. The level is recorded in giftsIndexs, which drawMeOnMap searches.
    /// </summary>
    void drawGifts(SFSArray giftsArr)
    {
        for (int i = 0; i < giftsArr.Size(); i++)
        {
            SFSObject gift = (SFSObject)giftsArr.GetSFSObject(i);
            int level = gift.GetInt("gic");
            int index = gift.GetInt("gi");
            int giftPoints = gift.GetInt("gv");
            string giftName = gift.GetUtfString("gn");

            Sprite giftImage = Instantiate(Resources.Load<Sprite>("prize" + index));

            GameObject prevNode = GameLevelSingletonSctipt.Instance.nodesList[GameLevelSingletonSctipt.Instance.nodesList.Count - level];
            prevNode.GetComponent<Image>().sprite = giftImage;

            GameLevelSingletonSctipt.Instance.giftsIndexs.Add(level);
        }
    }

    /// <summary>
    /// Dispatches on the "cmd" parameter. Every branch reads its payload as an SFSObject from
    /// "params".
    /// </summary>
    public void OnExtensionResponse(Sfs2X.Core.BaseEvent e)
    {


        print("e " + e);
        if (e.Params["cmd"].Equals("GSOM"))
        {
            SFSObject obj = (SFSObject)e.Params["params"];
            print(" GSOM Obj is : " + obj.GetDump());

            // The raw "uml" count goes to both global heart counters before the title bar
            // recalculates. The clamp of negative values below changes only the local copy.
            int maxLives = obj.GetInt("uml");
            GameLevelSingletonSctipt.heartsCount = obj.GetInt("uml");
            GlobalScript.heartsCount = maxLives;
            titleBar.GetComponent<titleBarScript>().livesCalculations();

            if (maxLives >= 5)
            {
                scoreTimerViewPanel.gameObject.SetActive(false);
            }
            else if (maxLives < 0)
            {
                maxLives = 0;
            }

            string serverCurrentDate = obj.GetUtfString("cd");
            string mapDate = obj.GetUtfString("me");

            currentDateTime = Convert.ToDateTime(serverCurrentDate);
            DateTime dtMap = Convert.ToDateTime(mapDate);

            // Below five lives, the heart countdown starts from "hrt" minus "cd", and the timer
            // panel is shown.
            if (maxLives < 5)
            {
                scoreTimerViewPanel.gameObject.SetActive(true);
                string heartTime = obj.GetUtfString("hrt");
                DateTime dtHeart = Convert.ToDateTime(heartTime);
                print("map time " + dtMap + "  herat time " + dtHeart + " current " + currentDateTime);
                // Built from whole components, which drops fractions of a second: a gap of 1 day,
                // 2 h, 3 min and 4.5 s becomes 1.02:03:04.
                heartDuration = new TimeSpan((dtHeart - currentDateTime).Days, (dtHeart - currentDateTime).Hours, (dtHeart - currentDateTime).Minutes, (dtHeart - currentDateTime).Seconds);
                print("heartDuration " + heartDuration);
                heartEndDateTime = dtHeart;
                heartTimerCount = (float)((dtHeart - currentDateTime).TotalSeconds);
                print("heartDuration Seconds " + heartTimerCount);
                heartTimerStarted = true;
            }

            mapDuration = new TimeSpan((dtMap - currentDateTime).Days, (dtMap - currentDateTime).Hours, (dtMap - currentDateTime).Minutes, (dtMap - currentDateTime).Seconds);
            print("MapDuration " + mapDuration);
            mapEndDateTime = dtMap;
            // Map seconds come from the truncated mapDuration, so the map countdown starts on a
            // whole second.
            mapTimerCount = (float)mapDuration.TotalSeconds;
            print("mapTimerCount " + mapTimerCount);
            mapTimerStarted = true;

            // The total is stored before drawMapLevels, which reads it to size the map.
            GameLevelSingletonSctipt.Instance.totalLevelsCount = obj.GetInt("mtl");
            GlobalScript.totalMapLevelsCount = GameLevelSingletonSctipt.Instance.totalLevelsCount;
            loadingView.gameObject.SetActive(false);
            drawMapLevels();

            SFSArray uFriendsArr = (SFSArray)obj.GetSFSArray("ufm");
            int uLevel = obj.GetInt("umcp");

            GlobalScript.playerLastLevel = uLevel;


            if (maxLives <= 5)
            {
                titleBar.gameObject.GetComponent<titleBarScript>().livesCalculations();
            }
            else
            {
                titleBar.gameObject.GetComponent<titleBarScript>().livesCalculations();
            }

            // Remaining heart and map seconds are saved. With five or more lives, "hl" gets
            // whatever heartTimerCount already held, which is 0 on a fresh scene.
            PlayerPrefs.SetInt("hl", (int)heartTimerCount);
            PlayerPrefs.SetInt("ml", (int)mapDuration.TotalSeconds);
            PlayerPrefs.Save();

            // Outside test mode, local notifications are scheduled for the map end and, below five
            // lives, for the heart refill. The object name goes with each call.
            if (!GlobalScript.isTesting)
            {
                if (maxLives < 5)
                {
                    BridgeClass.setHeartLocalNotification((int)heartTimerCount, GlobalScript.currentLanguagesValues["Key.LivesRenwed"], this.gameObject.name);
                }
                BridgeClass.setMapLocalNotification((int)mapDuration.TotalSeconds, GlobalScript.currentLanguagesValues["Key.MapRenwed"], this.gameObject.name);
            }

            // Order matters: gifts must be recorded before drawMeOnMap looks them up, and the
            // player's sprites then override gift sprites on unlocked nodes.
            drawGifts((SFSArray)obj.GetSFSArray("gif"));
            drawMeOnMap(uLevel, (SFSArray)obj.GetSFSArray("gif"));
            drawFriendsOnMap(uFriendsArr);
            // With no lives left, the heart-timer popup opens with the full payload.
            if (maxLives <= 0)
            {
                showTimerPopup(obj);
            }

            // PlayerPrefs.GetInt returns 0 for a missing key, so the league tutorial shows only on
            // the first visit.
            if (PlayerPrefs.GetInt("LeagueTutorialInapp") == 0)
            {
                tutorialView.gameObject.SetActive(true);
                tutorialView.GetComponent<TutorialScript>().drawLeagueTutorial = true;
                PlayerPrefs.SetInt("LeagueTutorialInapp", 1);
                PlayerPrefs.Save();
            }

        }
        else if (e.Params["cmd"].Equals("GLB"))
        {
            SFSObject obj = (SFSObject)e.Params["params"];
            print(" GLB Obj is : " + obj.GetDump());

            SFSArray lbList = (SFSArray)obj.GetSFSArray("mlb");

            drawLeaderboardsList(lbList);
        }
        else if (e.Params["cmd"].Equals("NLB"))
        {
            SFSObject obj = (SFSObject)e.Params["params"];
            print(" NLB Obj is : " + obj.GetDump());

            SFSArray lbList = (SFSArray)obj.GetSFSArray("mlb");

            drawLeaderboardsList(lbList);
        }
        else if (e.Params["cmd"].Equals("REFR"))
        {
            SFSObject obj = (SFSObject)e.Params["params"];
            print(" REFR Obj is : " + obj.GetDump());

            string userName = obj.GetUtfString("ufn");
            string userImage = obj.GetUtfString("av");
            string message = obj.GetUtfString("msg");

            int userId = obj.GetInt("fid");
            int requestId = obj.GetInt("id");


            // The request popup is built first, and the sender's avatar, at child path 0/0/0/0, is
            // downloaded into it afterwards.
            Image requestLayout = GlobalScript.drawFriendRequestPopup(viewPanel, userName, requestId, userId, message);
            Image userImageObj = requestLayout.transform.GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>();

            StartCoroutine(GlobalScript.coDownloadImage(userImageObj, userImage, 2, GlobalScript.defaultMaleImage));

        }
        else if (e.Params["cmd"].Equals("RFR"))
        {
            SFSObject obj = (SFSObject)e.Params["params"];
            print(" RFR Obj is : " + obj.GetDump());

            bool accept = obj.GetBool("fa");
            string message = obj.GetUtfString("msg");

            // The reply's message is shown as a toast.
            Image warningPopup = GlobalScript.showPopupToast(message);
            GlobalScript.removeWarningPopup(warningPopup);


        }
        else if (e.Params["cmd"].Equals("RG"))
        {
            SFSObject obj = (SFSObject)e.Params["params"];
            print(" RG Obj is : " + obj.GetDump());

            // The panel may come back null, in which case no avatar download is started.
            Image recGiftImage = GlobalScript.drawGiftReceivedPanel(viewPanel, obj);

            if (recGiftImage != null)
            {
                Image recGiftProfileImage = recGiftImage.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>();
                StartCoroutine(GlobalScript.coDownloadImage(recGiftProfileImage, obj.GetUtfString("av"), 3, GlobalScript.defaultMaleImage));
            }

        }
        else if (e.Params["cmd"].Equals("QG"))
        {
            SFSObject obj = (SFSObject)e.Params["params"];
            print(" QG Obj is : " + obj.GetDump());

            Image recGiftImage = GlobalScript.drawGiftReceivedAction(viewPanel, obj);

            Image recGiftProfileImage = recGiftImage.transform.GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>();
            StartCoroutine(GlobalScript.coDownloadImage(recGiftProfileImage, obj.GetUtfString("av"), 3, GlobalScript.defaultMaleImage));
        }
        else if (e.Params["cmd"].Equals("SH"))
        {
            SFSObject obj = (SFSObject)e.Params["params"];
            print(" Sh Obj is : " + obj.GetDump());
        }
        else if (e.Params["cmd"].Equals("HTS"))
        {
            SFSObject obj = (SFSObject)e.Params["params"];
            print(" HTS Obj is : " + obj.GetDump());
            // Here "uml" is read as a bool, unlike the integer in the "GSOM" reply. False shows
            // the heart-timer popup, and true starts a solo map game at levelToPlay.
            bool hasHearts = obj.GetBool("uml");

            if (!hasHearts)
            {
                loadingView.gameObject.SetActive(false);
                heartPopup = GlobalScript.showHeartTimerPopup(viewPanel, obj);
            }
            else
            {
                GlobalScript.currentPlayingLevel = levelToPlay;
                GlobalScript.isSoloMode = true;
                GlobalScript.isMapGame = true;
                GlobalScript.isInMapScene = false;
                GlobalScript.sceneManager.fadeViewIn(this.gameObject, GlobalScript.SceneNames.SingleModeScene.ToString());
            }
        }
    }

    /// <summary>
    /// Waits four seconds, then removes the given popup.
    /// </summary>
    IEnumerator removeOnlinePopup(Image onlinePlayerPopup)
    {
        yield return new WaitForSeconds(4);
        GlobalScript.removeOnlinePopup(onlinePlayerPopup);
    }

    /// <summary>
    /// Keeps the payload and the popup reference so the popup can be closed later, when lives come
    /// back.
    /// </summary>
    void showTimerPopup(SFSObject obj)
    {
        heartObj = obj;

        heartPopup = GlobalScript.showHeartTimerPopup(viewPanel, obj);
    }

    /// <summary>
    /// Opens the panel with localized headers. The first list request, "GLB", is sent 0.3 s later
    /// by name through Invoke.
    /// </summary>
    public void showLeaderboardLayout()
    {
        //Analytics
        GlobalScript.sendAnalyticsLog(AnalyticsData.MAP_LEADERBOARD_VISIT, string.Empty, string.Empty, "Leaderboard");

        leaderboardLayout.gameObject.SetActive(true);
        noDataText.gameObject.SetActive(false);
        leaderboardLayout.GetComponent<Animator>().Play("LikePopupShowing");
        infoText.text = GlobalScript.currentLanguagesValues["Key.Info"];
        levelsText.text = GlobalScript.currentLanguagesValues["Key.Levels"];
        rankText.text = GlobalScript.currentLanguagesValues["Key.Ranks"];
        leaderboardViewNameText.text = GlobalScript.currentLanguagesValues["Key.ComptList"];
        toggleSwitchText.text = GlobalScript.currentLanguagesValues["Key.LastWeek"];
        Invoke("GetLoeaderboardData", 0.3f);
    }

    void GetLoeaderboardData()
    {
        ExtensionRequest request = new ExtensionRequest("GLB", new SFSObject());
        sfs.Send(request);
    }

    /// <summary>
    /// Shows the spinner and clears the old rows before requesting. A toggle that is on asks for
    /// "GLB", and one that is off asks for "NLB".
    /// </summary>
    public void getLeaderboardData()
    {
        print("getLeaderboardData " + leaderboardSwitchToggle.isOn);
        leaderboardLoading.gameObject.SetActive(true);
        noDataText.gameObject.SetActive(false);
        RemoveListViewItems();
        if (leaderboardSwitchToggle.isOn)
        {
            toggleSwitchText.text = GlobalScript.currentLanguagesValues["Key.LastWeek"];
            ExtensionRequest request = new ExtensionRequest("GLB", new SFSObject());
            sfs.Send(request);
        }
        else
        {
            toggleSwitchText.text = GlobalScript.currentLanguagesValues["Key.CurrentWeek"];
            ExtensionRequest request = new ExtensionRequest("NLB", new SFSObject());
            sfs.Send(request);
        }

    }

    /// <summary>
    /// Each row takes 160 units and the list is at least 944 tall: 10 rows give 1600. A taller list
    /// is repositioned in world space at a z of 10.
    /// </summary>
    void drawLeaderboardsList(SFSArray playerList)
    {
        RemoveListViewItems();
        int listCount = playerList.Size();
        float gridHeight = listCount * 160;

        if (gridHeight < 944)
        {
            leaderboardListPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(leaderboardListPanel.GetComponent<RectTransform>().sizeDelta.x, 944);

            gridHeight = 944;
        }
        else
        {
            leaderboardListPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(leaderboardListPanel.GetComponent<RectTransform>().sizeDelta.x, gridHeight);
            float posY = scroolRect.GetComponent<RectTransform>().rect.height / 2 - leaderboardListPanel.GetComponent<RectTransform>().rect.height / 2;
            leaderboardListPanel.transform.position = new Vector3(leaderboardListPanel.transform.position.x, posY, 10);
        }

        leaderboardLoading.gameObject.SetActive(false);

        // An empty list hides the column headers and shows a message instead.
        infoText.gameObject.SetActive(listCount != 0);
        levelsText.gameObject.SetActive(listCount != 0);
        rankText.gameObject.SetActive(listCount != 0);
        if (listCount == 0)
        {
            noDataText.gameObject.SetActive(true);
            noDataText.text = GlobalScript.currentLanguagesValues["Key.NoLeaderboardData"];
        }

        for (int i = 0; i < listCount; i++)
        {
            Button leaderboardCellItem = Instantiate(GameLevelSingletonSctipt.Instance.LeaderboardCellButton);
            leaderboardCellItem.transform.localScale = new Vector3(1, 1, 1);
            leaderboardCellItem.transform.SetParent(leaderboardListPanel.transform, false);

            SFSObject leaderboardUser = (SFSObject)playerList.GetSFSObject(i);

            string userName = leaderboardUser.GetUtfString("ufn");
            string imageUrl = leaderboardUser.GetUtfString("av");
            string country = string.Empty;
            string profileId = leaderboardUser.GetInt("id").ToString();
            // A "mfa" value of "null" leaves the location empty. An ArgumentException while
            // reading it is ignored.
            if (leaderboardUser.ContainsKey("mfa"))
            {
                try
                {
                    if (!leaderboardUser.GetUtfString("mfa").Equals("null"))
                    {
                        country = leaderboardUser.GetUtfString("mfa");
                    }
                }
                catch (ArgumentException)
                {
                }
            }

            string points = leaderboardUser.GetInt("mfp").ToString();
            int barId = 0;
            if (leaderboardUser.ContainsKey("fid"))
            {
                try
                {
                    barId = leaderboardUser.GetInt("fid");

                    // The badge sprite is named by the "fid" number. Instantiate throws
                    // ArgumentException when Resources.Load finds nothing, and a non-int value
                    // throws InvalidCastException; either one hides the badge.
                    Sprite cl = Instantiate(Resources.Load<Sprite>("" + barId));
                    leaderboardCellItem.transform.GetChild(3).GetComponent<Image>().sprite = cl;
                }
                catch (ArgumentException)
                {
                    leaderboardCellItem.transform.GetChild(3).GetComponent<Image>().gameObject.SetActive(false);
                }
                catch (InvalidCastException)
                {
                    leaderboardCellItem.transform.GetChild(3).GetComponent<Image>().gameObject.SetActive(false);
                }
            }

            Text usernameText = leaderboardCellItem.transform.GetChild(1).GetComponent<Text>();
            Text locationText = leaderboardCellItem.transform.GetChild(2).GetComponent<Text>();
            Text pointsEarnText = leaderboardCellItem.transform.GetChild(6).GetComponent<Text>();
            Text positionText = leaderboardCellItem.transform.GetChild(7).GetChild(0).GetComponent<Text>();
            Image leaderboardProfileImage = leaderboardCellItem.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>();
            Image medalImage = leaderboardCellItem.transform.GetChild(7).GetComponent<Image>();

            // The first three rows get "medal_0" to "medal_2". Rank is the row position plus one,
            // so the list is expected in rank order.
            if (i < 3)
            {
                medalImage.sprite = Instantiate(Resources.Load<Sprite>("medal_" + i));
            }
            else
            {
                medalImage.enabled = false;
            }

            usernameText.text = userName;
            locationText.text = country;


            positionText.text = (i + 1).ToString();
            pointsEarnText.text = points;

            StartCoroutine(GlobalScript.coDownloadImage(leaderboardProfileImage, imageUrl, 10, GlobalScript.defaultImage));

            // profileId is declared inside the loop, so each row's listener captures its own id.
            leaderboardCellItem.onClick.AddListener(() =>
            {
                GlobalScript.profilesIds.Add(profileId);
                goToProfile();
            });
        }
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so childCount does not shrink during the loop
    /// and every child is reached. Old rows still exist until then.
    /// </summary>
    void RemoveListViewItems()
    {
        for (int i = 0; i < leaderboardListPanel.gameObject.transform.childCount; i++)
        {
            Destroy(leaderboardListPanel.transform.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// The rows are destroyed at once, while the panel is deactivated 0.5 s later, after the
    /// reverse animation, by name through Invoke.
    /// </summary>
    public void removeLeaderboardLayout()
    {
        leaderboardLayout.GetComponent<Animator>().Play("ReverseLikePopupShowing");
        Invoke("disableLeaderboardLayout", 0.5f);
        RemoveListViewItems();
    }

    void disableLeaderboardLayout()
    {
        leaderboardLayout.gameObject.SetActive(false);
    }

    /// <summary>
    /// The one-second wait leaves the toast visible before the fade to the silent scene. The
    /// isOldConnection flag is set first.
    /// </summary>
    IEnumerator goConnectionIsLost()
    {
        yield return new WaitForSeconds(1);
        GlobalScript.isOldConnection = true;
        GlobalScript.isInMapScene = false;
        GlobalScript.sceneManager.fadeViewIn(gameObject, GlobalScript.SceneNames.SilentScene.ToString());
    }

    /// <summary>
    /// Shows the "message" event parameter as a toast.
    /// </summary>
    void OnADMIN_MESSAGE(Sfs2X.Core.BaseEvent evt)
    {
        Debug.Log("ON ADMIN MESSAGE : " + (string)evt.Params["message"]);
        Image warningPopup = GlobalScript.showPopupToast((string)evt.Params["message"]);
        GlobalScript.removeWarningPopup(warningPopup);
    }

    void OnUserEnterRoom(Sfs2X.Core.BaseEvent evt)
    {
        print("OnUserEnterRoom event : " + evt.Params);
        Sfs2X.Entities.User user = (Sfs2X.Entities.User)evt.Params["user"];

        // The user is appended and the list is rebuilt with Distinct, so a repeated entry event
        // leaves one copy.
        GlobalScript.userList.Add(user);
        GlobalScript.userList = GlobalScript.userList.Distinct().ToList();
    }

    void OnUSER_EXIT_ROOM(Sfs2X.Core.BaseEvent evt)
    {
        print("OnUSER_EXIT_ROOM event : " + evt.Params);
        Sfs2X.Entities.User user = (Sfs2X.Entities.User)evt.Params["user"];

        GlobalScript.userList.Remove(user);
    }

    /// <summary>
    /// The connection is cleared on this object and on the globals after the flag is set, so later
    /// code sees a null connection.
    /// </summary>
    void OnConnectionLost(Sfs2X.Core.BaseEvent e)
    {
        print("guestPopupAppeared IN LOBBY " + GlobalScript.guestPopupAppeared);
        // The flag stops FixedUpdate's null-connection branch from showing the loss a second time
        // once the fields below are cleared.
        disconnected = true;
        print("connection lost " + (string)e.Params["reason"]);
        GlobalScript.sfs.Caller = null;
        GlobalScript.sfs = null;
        this.sfs = null;
        GlobalScript.showPopupToast(GlobalScript.currentLanguagesValues["Key.ConnectionLost"]);
        StartCoroutine(goConnectionIsLost());


    }

    /// <summary>
    /// Lives are read from the player's "uml" user variable, not from the event. Any positive count
    /// shows the win panel, closes the timer popup, and after 1.2 s runs disableHeartWinPanel to
    /// refresh the timers.
    /// </summary>
    void OnUSER_VARIABLES_UPDATE(Sfs2X.Core.BaseEvent evt)
    {
        Debug.Log("Hexa ON USER VARIABLE UPDATE : " + (string)evt.Params["uml"]);
        if (sfs.sfs.MySelf.ContainsVariable("uml"))
        {
            int livesCount = sfs.sfs.MySelf.GetVariable("uml").GetIntValue();
            GameLevelSingletonSctipt.heartsCount = livesCount;
            GlobalScript.heartsCount = livesCount;
            if (livesCount > 0)
            {
                GlobalScript.sendAnalyticsLog(AnalyticsData.LIVES_REFILLED, "Hearts", "Refill", string.Empty);
                heartWinPanel.gameObject.SetActive(true);
                GameLevelSingletonSctipt.heartsCount = livesCount;
                GlobalScript.heartsCount = livesCount;
                print("updated lives " + livesCount);
                print("updated lives " + GameLevelSingletonSctipt.heartsCount);
                if (heartPopup != null)
                {
                    heartPopup.GetComponent<HeartTimerScript>().closeTimerPopup();
                    heartPopup = null;
                }
                else
                {
                    print("957 i null ");
                }
                Invoke("disableHeartWinPanel", 1.2f);
            }
        }
    }

    /// <summary>
    /// Shows the win panel with the same 1.2 s follow-up, hides the timer, and writes the lives as
    /// a count out of 5.
    /// </summary>
    public void pushNotificationResponse(string response)
    {
        print("push notification response " + response);

        heartWinPanel.gameObject.SetActive(true);
        Invoke("disableHeartWinPanel", 1.2f);
        scoreTimerViewPanel.gameObject.SetActive(false);
        livesCountText.text = sfs.sfs.MySelf.GetVariable("uml").GetIntValue() + "/5";
        titleBar.gameObject.GetComponent<titleBarScript>().livesCalculations();
    }
}

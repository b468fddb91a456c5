/*
 * Runs the in-game store: it asks the game server for the package list with GAP, draws one grid
 * cell per package and asks the native bridge for store prices, which arrive through
 * pricesResponse or recieve_product and are matched to cells by package id. Tapping a cell records
 * the chosen package in GlobalScript and starts a native purchase. The purchase proof comes back
 * through Purchased or pluginCallBack and goes to the server as PUR, and a true reply shows the
 * reward popup. While the screen is open, OnExtensionResponse also handles challenge, friend, gift
 * and match-start commands. Update polls static flags and PlayerPrefs keys set elsewhere, and
 * FixedUpdate pumps the SmartFox event queue, leaving for the silent scene once the connection
 * drops.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Firebase.Analytics;
using Sfs2X.Entities.Data;
using Sfs2X.Util;
using Sfs2X.Requests;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Variables;
using UnityEngine;
using UnityEngine.UI;
using ArabicSupport;

public class Store : MonoBehaviour {
    /// <summary>
    /// panel is the parent passed to every popup drawn here. loadingView covers the store while the
    /// package list or a purchase is pending.
    /// </summary>
    public Image panel, loadingView;
    /// <summary>
    /// Grid that holds one cell per package. Its child order matches serverIds, and both price
    /// callbacks depend on that match.
    /// </summary>
    public GridLayoutGroup Panel;
    /// <summary>
    /// Shared connection taken from GlobalScript in Start. FixedUpdate pumps its events each
    /// physics step.
    /// </summary>
    SmartFoxConnection sfsFox;
    /// <summary>
    /// Name and server price of the last tapped package, written by that cell's click handler.
    /// </summary>
    string bkName;
    double bkPrice;
    /// <summary>
    /// This field is never read.
    /// </summary>
    string stringd = "PURCHASE_TOKEN_PLACEHOLDER";
    /// <summary>
    /// Static flags raised outside this component. Update handles each one once, with the shared
    /// responseState, and then lowers it.
    /// </summary>
    public static bool isUpdatedTransactions, isRemovedTransactions, inAppFinished;
    public ScrollRect scrollRect;
    public static string responseState = string.Empty;
    public Sprite defaultMaleImage;
    public Text pointsText;
    /// <summary>
    /// Package array from the last GAP reply. initproduct draws it, and goToLobby clears it.
    /// </summary>
    SFSArray arr;
    int pckId;
    public Sprite defaultImage;
    /// <summary>
    /// Keeps a held Escape key from calling goToLobby more than once.
    /// </summary>
    bool androidBackButtonClicked;
    public Image rewardPanel;
    public Text rewadText;
    /// <summary>
    /// Set once a connection loss is handled, so FixedUpdate stops pumping events and does not
    /// repeat the loss handling.
    /// </summary>
    bool disconnected;
    /// <summary>
    /// internetIsValid is set here but never read.
    /// </summary>
    bool internetIsValid = true;

    void Awake()
    {
    }

    // Use this for initialization
    void Start() {
        sfsFox = GlobalScript.sfs;
        // This component becomes the shared connection's Caller before the GAP request is sent.
        sfsFox.Caller = this;
        pointsText.text = GlobalScript.playerPoints;
        // The loading view stays up until initproduct hides it after the GAP reply, or until
        // OnError hides it.
        loadingView.gameObject.SetActive(true);
        string fromSceneStr = string.Empty;
        // Picks the analytics event from the scene the player came from. Any other scene logs with
        // an empty event name.
        switch (GlobalScript.fromSceneId)
        {
            case (int)GlobalScript.SceneNames.LobbyScene:
                fromSceneStr = AnalyticsData.STORE_VISIT;
                break;
            case (int)GlobalScript.SceneNames.MultiGameModeScene:
                fromSceneStr = AnalyticsData.STORE_VISIT_FROM_MULTI_GAME_SCENE;
                break;
            case (int)GlobalScript.SceneNames.MapGameModeScene:
                fromSceneStr = AnalyticsData.STORE_VISIT_FROM_MAP_GAME_SCENE;
                break;
            case (int)GlobalScript.SceneNames.MapScene:
                fromSceneStr = AnalyticsData.STORE_VISIT_FROM_MAP_VIEW;
                break;
            default:
                break;
        }
        print("fromSceneStr : " + fromSceneStr);
        GlobalScript.sendAnalyticsLog(fromSceneStr, string.Empty, string.Empty, "Store View");

        StartCoroutine(getStoreData());
    }

    /// <summary>
    /// Waits at least one frame, then sends an empty GAP request. OnExtensionResponse handles the
    /// reply.
    /// </summary>
    IEnumerator getStoreData()
    {
        yield return new WaitForSeconds(0);
        SFSObject inObj = new SFSObject();        
        ExtensionRequest request = new ExtensionRequest("GAP", inObj);
        sfsFox.Send(request);
    }

    /// <summary>
    /// Called with the comma-joined package ids from the GAP reply. It hides loading, draws a cell
    /// for each package in arr, then asks the bridge for the store prices of those ids and passes
    /// along this object's name.
    /// </summary>
    public void initproduct(string packagesIdentifers)
    {
        if(loadingView != null)
        {
            loadingView.gameObject.SetActive(false);
        }
        
        print("All identifiers list : " + packagesIdentifers);
        DrawListItems(arr);
        BridgeClass.getPricesList(packagesIdentifers, gameObject.name);
    }

    /// <summary>
    /// Logs the selection and starts the native purchase with the package id as the product and
    /// "inapp" as the type.
    /// </summary>
    public void buyProduct(string pckName, double pckPrice, string identifier, string objectName, string screenName)
    {
        GlobalScript.sendAnalyticsLog("Store Item Selected", pckName, pckPrice.ToString(), string.Empty);
        BridgeClass.sendInapp(pckName, "inapp", objectName, "Store");
    }
    
    /// <summary>
    /// Removes the given toast two seconds after it is shown.
    /// </summary>
    IEnumerator destroyImage(Image toast)
    {
        yield return new WaitForSeconds(2);
        GlobalScript.removePopupToast(toast);
    }

    /// <summary>
    /// Collects store products one at a time as "name,price" into nameList and priceList at the
    /// same index. A final "finish" puts each collected price on the cell whose server id matches
    /// the name, ignoring case. For example, "coins_1,$0.99" followed by "finish" writes "$0.99" on
    /// the cell whose pen is "Coins_1".
    /// </summary>
    public void recieve_product(string product_info)
    {
        Console.WriteLine("product_info: " + product_info);
        if (product_info.Equals("finish"))
        {
            Console.WriteLine("product_info: " + product_info);
            loadingView.gameObject.SetActive(false);
            GlobalScript.packaegsCompleted = true;
            // Child i of Panel was built from serverIds[i] in DrawListItems, so one index picks
            // both the cell and its id.
            for (int i = 0; i < Panel.transform.childCount; i++)
            {                
                string sid = serverIds[i].ToLower() + "";
                for (int a = 0; a < nameList.Count; a++)
                {
                    string prName = nameList[a].ToLower();
                    if (sid.Equals(prName))
                    {
                        // Child 3 of the cell's first child is the price badge. It is switched on
                        // here, so it shows only on cells that got a store price.
                        Image keyImg = Panel.transform.GetChild(i).GetChild(0).GetChild(3).GetComponent<Image>();
                        keyImg.gameObject.SetActive(true);
                        Text keyText = Panel.transform.GetChild(i).GetChild(0).GetChild(3).GetChild(0).GetComponent<Text>();
                        keyText.text = priceList[a];
                        print("priceList[i] " + priceList[a]);
                        // The first matching name wins; later duplicates of the same name are not
                        // used.
                        break;
                    }
                }
            }
        }
        else
        {
            // Only the first comma ends the name, so a price written with a comma stays whole.
            string[] data = product_info.Split(new char[] { ',' }, 2);
            Console.WriteLine("productunity name: " + data[0]);
            nameList.Add(data[0]);
            priceList.Add(data[1]);

            for(int i = 0; i < GlobalScript.productsSFSArray.Size(); i++)
            {
                SFSObject obj1 = (SFSObject)GlobalScript.productsSFSArray.GetSFSObject(i);
                string pen = obj1.GetUtfString("pen");
                if (pen.ToLower().Equals(data[0]))
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Logs the error and hides the loading view.
    /// </summary>
    public void OnError(string error)
    {
        print(string.Empty + error);
        loadingView.gameObject.SetActive(false);
    }    

    /// <summary>
    /// Pumps queued events only while the wrapper, the client and the disconnected flag all agree
    /// the link is up. On the first failure it disconnects, shows the lost-connection toast and
    /// leaves for the silent scene after two seconds.
    /// </summary>
    void FixedUpdate()
    {
        if (sfsFox != null && sfsFox.IsConnected() && sfsFox.sfs.IsConnected && !disconnected)
        {
            sfsFox.sfs.ProcessEvents();
        }
        else
        {
            if (!disconnected)
            {
                sfsFox.sfs.Disconnect();
                Image toastImg = GlobalScript.showPopupToast(GlobalScript.currentLanguagesValues["ConnectionLost"]);
                GlobalScript.removeWarningPopup(toastImg);
                StartCoroutine(goConnectionIsLost());
                disconnected = true;
            }
        }
    }

    /// <summary>
    /// packagesIdentifers is built in the GAP handler. serverIds holds each package's pen in the
    /// order the cells are drawn. nameList and priceList hold the store replies from
    /// recieve_product in arrival order, paired by index.
    /// </summary>
    string packagesIdentifers = string.Empty;
    string productsList = string.Empty;
    List<string> serverIds = new List<string>(),
        priceList = new List<string>(),
        nameList = new List<string>();

    // Update is called once per frame
    void Update() {

        // A one-shot signal, cleared here so loading is hidden once per signal.
        if (GlobalScript.inappFinishLoad)
        {
            GlobalScript.inappFinishLoad = false;
            loadingView.gameObject.SetActive(false);
        }

        // Removed is handled before updated. Both read the same responseState, so if both flags
        // are raised in one frame, each handler gets the same state string.
        if (isRemovedTransactions)
        {
            removedTransactions(responseState);
            isRemovedTransactions = false;
        }

        if (isUpdatedTransactions)
        {
            updatedTransactions(responseState);
            isUpdatedTransactions = false;
        }

        // An in-app result under inappDone is consumed once. The key is set to "-1" and saved so
        // later frames skip it, and the connection's Caller is set back to this component.
        if (PlayerPrefs.GetString("inappDone") != null && PlayerPrefs.GetString("inappDone").Length > 0 && !PlayerPrefs.GetString("inappDone").Equals("-1") && !PlayerPrefs.GetString("inappDone").Equals(string.Empty))
        {
            string orderToken = PlayerPrefs.GetString("inappToken");
            string subID = PlayerPrefs.GetString("inappSubsID");
            string orderID = PlayerPrefs.GetString("orderId");
            string price = PlayerPrefs.GetString("prodcutPrice");
            string oldScrName = PlayerPrefs.GetString("screenName");
            string productName = PlayerPrefs.GetString("productName");
            string productId = PlayerPrefs.GetString("productId");
            print("UNITY INAPP " + subID);
            PlayerPrefs.SetString("inappDone", "-1");
            PlayerPrefs.Save();
            sfsFox.Caller = this;
        }

        // In Unity, KeyCode.Escape also reports the Android back button.
        if (!androidBackButtonClicked && Input.GetKeyDown(KeyCode.Escape))
        {
            androidBackButtonClicked = true;
            goToLobby();
        }

        // A heartsUpdated message is shown as an admin popup and then cleared and saved, so it
        // appears only once.
        if (!PlayerPrefs.GetString("heartsUpdated").Equals(string.Empty))
        {
            string response = PlayerPrefs.GetString("heartsUpdated");
            Image img = GlobalScript.drawAdminMessage(panel, response);
            GlobalScript.removeWarningPopup(img);
            PlayerPrefs.SetString("heartsUpdated", string.Empty);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Sizes the grid to the package count and builds one cell per package, each with a click
    /// handler that starts the purchase.
    /// </summary>
    void DrawListItems(SFSArray arr)
    {
        int arrSize = arr.Size();
        print("ArrSize " + arrSize);
        // Each item is 338 units tall, with a floor of 514. One item gives 338, which is raised to
        // 514, and the grid position is left as it is.
        float height = arrSize * 338;
        if (height < 514)
        {
            Panel.GetComponent<RectTransform>().sizeDelta = new Vector2(Panel.GetComponent<RectTransform>().sizeDelta.x, 514);
            height = 514;
        }
        else
        {
            // Centres the taller grid. Three items give a height of 1014, so the y position is 371
            // - 507 = -136.
            float checkHeight = 371 - (height / 2);
            Panel.GetComponent<RectTransform>().sizeDelta = new Vector2(Panel.GetComponent<RectTransform>().sizeDelta.x, height);
            Panel.transform.localPosition = new Vector3(Panel.transform.localPosition.x, checkHeight, 0);
        }
        for (int i = 0; i < arrSize; i++)
        {
            SFSObject obj1 = (SFSObject)arr.GetSFSObject(i);
            int id = obj1.GetInt("id");
            string packageName = string.Empty;
            // pn may come as a string or an int. When the string read fails, the int is used as
            // text.
            try
            {
                packageName = obj1.GetUtfString("pn");
            }
            catch(Exception e)
            {
                packageName = obj1.GetInt("pn").ToString();
            }
            double packagePrice = obj1.GetDouble("pr");
            string coins = obj1.GetUtfString("pd");
            string uri = obj1.GetUtfString("piu");
            string packagdeEnum = obj1.GetUtfString("pen");
            // Added for every package, even when Panel is missing, so index i of serverIds stays
            // paired with cell i.
            serverIds.Add(packagdeEnum);
            print("item name " + packagdeEnum);
            if (Panel != null)
            {
                Image Obj = Instantiate(GlobalScript.sceneManager.StoreCoinsCell);
                // Parented with worldPositionStays false and the scale reset to 1, so the grid
                // layout alone places and sizes the cell.
                Obj.transform.SetParent(Panel.transform, false);
                Obj.transform.localScale = new Vector3(1, 1, 1);
                Text nameText = Obj.transform.GetChild(0).GetChild(1).GetComponent<Text>();
                Text coinsText = Obj.transform.GetChild(0).GetChild(2).GetComponent<Text>();
                nameText.text = packageName;
                coinsText.text = ("" + coins);
                StartCoroutine(GlobalScript.coDownloadImage(Obj.transform.GetChild(0).GetChild(0).GetComponent<Image>(), uri, 0, GlobalScript.defaultMaleImage));
                // The captured variables are declared inside the loop body, so each listener keeps
                // its own package's id, name, price, pen and cell.
                Obj.transform.GetChild(0).GetComponent<Button>().onClick.AddListener(delegate
                {
                    bkName = packageName;
                    bkPrice = packagePrice;
                    GlobalScript.selectedPackageName = bkName;
                    // Once a store currency has been reported, the price shown on the cell is used
                    // instead of the server price.
                    if (!GlobalScript.selectedPackageCurrency.Equals(string.Empty))
                    {
                        string strResut = Obj.transform.GetChild(0).GetChild(3).GetChild(0).GetComponent<Text>().text;
                        string newPackagePrice = string.Empty;
                        // Only digits, dots and commas are kept and read in the device's culture, as
                        // the store writes the price. For example "$4.99" becomes "4.99", which
                        // parses to 4.99. A cell whose price never came keeps the server price.
                        for (int j = 0; j < strResut.Length; j++)
                        {
                            if (Char.IsDigit(strResut[j]) || strResut[j].ToString().Trim().Equals(".") || strResut[j].ToString().Trim().Equals(",")) { newPackagePrice += strResut[j]; }
                        }
                        double newPrice = newPackagePrice.Equals(string.Empty) ? bkPrice : double.Parse(newPackagePrice);
                        GlobalScript.selectedPackagePrice = newPrice;
                    }
                    else
                    {
                        GlobalScript.selectedPackagePrice = bkPrice;
                    }
                    // Purchased and pluginCallBack read packId when the purchase result returns,
                    // so it is set before buyProduct runs.
                    GlobalScript.packId = id;
                    print("selected package id " + id + " " + GlobalScript.selectedPackagePrice + " " + packagdeEnum);
                    // Stays 1 until a PUR reply sets it back to 0.
                    PlayerPrefs.SetInt("hasOldStorePackage", 1);
                    PlayerPrefs.Save();
                    buyProduct(packagdeEnum, GlobalScript.selectedPackagePrice, packagdeEnum, gameObject.name, "Store");
                });
            }
        }
    }

    /// <summary>
    /// Leaves the store. Coming from the map, it returns to the map and keeps the product array.
    /// Otherwise it clears that array, destroys the Store component on the width canvas and fades
    /// to the lobby.
    /// </summary>
    public void goToLobby()
    {
        arr = null;
        if (HeartTimerScript.fromMap)
        {
            HeartTimerScript.fromMap = false;
            GlobalScript.sceneManager.fadeViewIn(gameObject, GlobalScript.SceneNames.MapScene.ToString());
        }
        else
        {
            GlobalScript.productsSFSArray = null;
            Destroy(GlobalScript.sceneManager.widthCanvas.transform.GetComponent<Store>());
            GlobalScript.sceneManager.fadeViewIn(gameObject, GlobalScript.SceneNames.LobbyView.ToString());
        }
    }

    /// <summary>
    /// Sends PUR with the provider and package id plus the store proof: provider 1 sends the
    /// receipt as rd, and any other provider sends sbid, sbty and sbt. The same values go to
    /// PlayerPrefs first and are cleared only when the server answers true, so after a false reply
    /// or no reply they remain on the device.
    /// </summary>
    void sendBuyToServer(int provider, int pckId, string subId, string subType, string subToken, string ReceiptData)
    {
        print(provider + " pcd id " + pckId + " sub id " + subId + " type " + subType);
        PlayerPrefs.SetInt("storeProvider", provider);
        PlayerPrefs.SetInt("storePckId", pckId);
        SFSObject obj1 = new SFSObject();
        obj1.PutInt("prv", provider);
        obj1.PutInt("pid", pckId);
        if (provider == 1)//apple
        {
            print("storeData received");
            PlayerPrefs.SetString("storeData", ReceiptData);
            obj1.PutUtfString("rd", ReceiptData);
        }
        else//android
        {
            obj1.PutUtfString("sbid", subId);
            obj1.PutUtfString("sbty", subType);
            obj1.PutUtfString("sbt", subToken);
            PlayerPrefs.SetString("storeSubId", subId);
            PlayerPrefs.SetString("storeSubType", subType);
            PlayerPrefs.SetString("storeToken", subToken);
        }
        PlayerPrefs.Save();
        ExtensionRequest request = new ExtensionRequest("PUR", obj1);
        sfsFox.Send(request);
    }

    /// <summary>
    /// Handles every extension reply by its cmd string. A cmd with no branch here is ignored.
    /// </summary>
    public void OnExtensionResponse(BaseEvent e)
    {
        if (e.Params["cmd"].Equals("GAP"))
        {
            SFSObject _responseParams = (SFSObject)e.Params["params"];
            print(" GAP Obj is : " + _responseParams.GetDump());
            // The array is kept both here and in GlobalScript. Each package's pen is joined with
            // commas, so A, B and C give "A,B,C".
            arr = (SFSArray)_responseParams.GetSFSArray("rsp");
            GlobalScript.productsSFSArray = arr;
            for (int i = 0; i < arr.Size(); i++)
            {
                SFSObject obj1 = (SFSObject)arr.GetSFSObject(i);
                string pen = obj1.GetUtfString("pen");
                if (packagesIdentifers.Equals(string.Empty))
                {
                    packagesIdentifers = pen;
                }
                else
                {
                    packagesIdentifers += "," + pen;
                }
                print(" identifies " + packagesIdentifers);
            }
            initproduct(packagesIdentifers);
        }
        else if (e.Params["cmd"].Equals("PUR"))
        {
            SFSObject _responseParams = (SFSObject)e.Params["params"];
            print(" PUR Obj is : " + _responseParams.GetDump());
            loadingView.gameObject.SetActive(false);
            // Loading is hidden on any PUR reply. Stored purchase data is cleared and the reward
            // is shown only when rsp is true, while hasOldStorePackage goes back to 0 either way.
            if (_responseParams.GetBool("rsp"))
            {
                print("selecteeeeed " + GlobalScript.selectedPackageName + " PRICE " + GlobalScript.selectedPackagePrice);

                GlobalScript.sendAnalyticsLog("Store Item Purchased", GlobalScript.selectedPackageName, GlobalScript.selectedPackagePrice.ToString(), "Store View");

                string price = GlobalScript.selectedPackagePrice.ToString(System.Globalization.CultureInfo.InvariantCulture);
                int newPrice = int.Parse(price.Replace(".", string.Empty));
                PlayerPrefs.SetInt("storeProvider", 0);
                PlayerPrefs.SetInt("storePckId", 0);
                PlayerPrefs.SetString("storeData", string.Empty);
                PlayerPrefs.SetString("storeSubId", string.Empty);
                PlayerPrefs.SetString("storeSubType", string.Empty);
                PlayerPrefs.SetString("storeToken", string.Empty);
                PlayerPrefs.Save();
                rewardPanel.gameObject.SetActive(true);
                StartCoroutine(showGiftRewardPopup());
            }
            PlayerPrefs.SetInt("hasOldStorePackage", 0);
            PlayerPrefs.Save();
        }
        else if (e.Params["cmd"].Equals("CH") || e.Params["cmd"].Equals("SWS"))
        {
            SFSObject _responseParams = (SFSObject)e.Params["params"];
            if (_responseParams.Size() != 0)
            {
                string sentCmd = string.Empty, messageKey = string.Empty;
                if (e.Params["cmd"].Equals("CH"))
                {
                    sentCmd = "RCH";
                    messageKey = "Key.ChallengeYou";
                }
                else if (e.Params["cmd"].Equals("SWS"))
                {
                    sentCmd = "RWS";
                    messageKey = "Key.ChallengeToWaiting";
                }
                print(e.Params["cmd"] + " Obj is : " + _responseParams.GetDump());
                if (!_responseParams.ContainsKey("rsp"))
                {
                    SFSObject data = (SFSObject)_responseParams.GetSFSObject("god");
                    string playerName = data.GetUtfString("ufn");
                    string playerImage = data.GetUtfString("av");
                    int id = data.GetInt("sid");
                    int flagId = data.GetInt("fid");
                    // Only one challenge panel is shown at a time, so a challenge that arrives
                    // while one is open is dropped. The panel is removed after 30 seconds, or 2
                    // seconds after a button press.
                    if (GlobalScript.challengePanel == null)
                    {
                        Button[] buttons = GlobalScript.DrawChallengeViewPanel(panel, playerName, playerImage, defaultImage, id, flagId, messageKey);
                        StartCoroutine(GlobalScript.coDownloadImage(GlobalScript.challengerImage, data.GetUtfString("av"), 2, defaultImage));
                        StartCoroutine(destroyToastChallenge(GlobalScript.challengePanel));
                        Button bAccept = buttons[0];
                        Button bReject = buttons[1];
                        // Accept answers 1 and reject answers 0, both with the chosen reply
                        // command and the sender's id.
                        bAccept.onClick.AddListener(delegate
                        {
                            GlobalScript.acceptChallenge(sentCmd, id, 1);
                            StartCoroutine(destroyToast(GlobalScript.challengePanel));
                        });
                        bReject.onClick.AddListener(delegate
                        {
                            GlobalScript.acceptChallenge(sentCmd, id, 0);
                            StartCoroutine(destroyToast(GlobalScript.challengePanel));
                        });
                    }
                }
                else
                {
                    // A reply with rsp and msg means the challenged player could not take the
                    // challenge, which is shown as a toast.
                    if (_responseParams.ContainsKey("msg"))
                    {
                        Image toastImg = GlobalScript.showPopupToast(GlobalScript.currentLanguagesValues["PlayerNoAvailable"]);
                        GlobalScript.removeWarningPopup(toastImg);
                    }
                }
            }
            else
            {
                GlobalScript.isDefaultWaitingScene = false;
                GlobalScript.isWaitingForAccept = true;
                StartCoroutine(goToGameScene(0.2f));
            }
        }
        else if (e.Params["cmd"].Equals("SM"))
        {
            // Keeps the match data, weapons and opponent details in GlobalScript for the game
            // view, then leaves the room after one second.
            SFSObject _responseParams = (SFSObject)e.Params["params"];
            print("Obj SM  " + _responseParams.GetDump());
            GlobalScript.gameSceneSFSobject = _responseParams;
            SFSObject data = (SFSObject)_responseParams.GetSFSObject("god");
            GlobalScript.weaponsArr = (SFSArray)_responseParams.GetSFSArray("wps");
            GlobalScript.player2Name = data.GetUtfString("ufn");
            GlobalScript.player2Title = data.GetUtfString("ut");
            GlobalScript.playerColorId = _responseParams.GetInt("gcid");
            // Only colour id 1 shows the accepted toast.
            if(GlobalScript.playerColorId == 1)
            {
                Image toastImg = GlobalScript.showPopupToast(GlobalScript.currentLanguagesValues["Key.ChallengeAccepted"]);
                GlobalScript.removeWarningPopup(toastImg);
            }
            GlobalScript.player2Image = data.GetUtfString("av");
            StartCoroutine(GlobalScript.coDownloadImage(GlobalScript.challengerImage, GlobalScript.player2Image, 2, defaultImage));
            StartCoroutine(goToGameScene(1));
        }
        else if (e.Params["cmd"].Equals("GCU"))
        {
            SFSObject _responseParams = (SFSObject)e.Params["params"];
            print(" GCU Obj is : " + _responseParams.GetDump());
            // Replaces the connected player list and its count.
            GlobalScript.connectedPlayers = (SFSArray)_responseParams.GetSFSArray("scu");
            GlobalScript.connectedUsersCount = GlobalScript.connectedPlayers.Size();
        }
        else if (e.Params["cmd"].Equals("FIS"))
        {
            // Shows the player popup with its avatar and removes it after four seconds.
            SFSObject _responseParams = (SFSObject)e.Params["params"];
            print(" FIS Obj is : " + _responseParams.GetDump());
            Image onlinePopup = GlobalScript.showOnlinePopup(panel, _responseParams);
            Image userImg = onlinePopup.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>();
            StartCoroutine(GlobalScript.coDownloadImage(userImg, _responseParams.GetUtfString("av") , 2, defaultImage));
            StartCoroutine(removeOnlinePopup(onlinePopup));
        }
        else if (e.Params["cmd"].Equals("REFR"))
        {
            // Shows a friend request popup with the sender's name, flag, message and avatar.
            SFSObject _responseParams = (SFSObject)e.Params["params"];
            print(" REFR Obj is : " + _responseParams.GetDump());
            string playerName = _responseParams.GetUtfString("ufn");
            string playerImage = _responseParams.GetUtfString("av");
            string playerMessage = _responseParams.GetUtfString("msg");
            int flagId = _responseParams.GetInt("fid");
            int senderId = _responseParams.GetInt("id");
            Image addPanel = GlobalScript.drawFriendRequestPopup(panel, playerName, senderId, flagId, playerMessage);
            Image playerImg = addPanel.transform.GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>();
            StartCoroutine(GlobalScript.coDownloadImage(playerImg, playerImage, 2, GlobalScript.defaultMaleImage));
        }
        else if (e.Params["cmd"].Equals("RFR"))
        {
            // Shows the server's message as a toast.
            SFSObject _responseParams = (SFSObject)e.Params["params"];
            print(" RFR Obj is : " + _responseParams.GetDump());
            bool fullFriend = _responseParams.GetBool("fa");
            string message = _responseParams.GetUtfString("msg");
            Image toastImg = GlobalScript.showPopupToast(message);
            GlobalScript.removeWarningPopup(toastImg);
        }
        else if (e.Params["cmd"].Equals("RG"))
        {
            SFSObject _responseParams = (SFSObject)e.Params["params"];
            print(" RG Obj is : " + _responseParams.GetDump());

            // This can return null, and then no avatar is loaded.
            Image giftPanel = GlobalScript.drawGiftReceivedPanel(panel, _responseParams);
            if (giftPanel != null)
            {
                Image PlayerImg = giftPanel.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>();
                StartCoroutine(GlobalScript.coDownloadImage(PlayerImg, _responseParams.GetUtfString("av"), 3, GlobalScript.defaultMaleImage));
            }
        }
        else if (e.Params["cmd"].Equals("QG"))
        {
            SFSObject _responseParams = (SFSObject)e.Params["params"];
            print(" QG Obj is : " + _responseParams.GetDump());

            // Shows the gift action popup and loads the sender's avatar into it.
            Image giftPanel = GlobalScript.drawGiftReceivedAction(panel, _responseParams);
            Image PlayerImg = giftPanel.transform.GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>();
            StartCoroutine(GlobalScript.coDownloadImage(PlayerImg, _responseParams.GetUtfString("av"), 3, GlobalScript.defaultMaleImage));
        }
        else if (e.Params["cmd"].Equals("SH"))
        {
            // SH replies are only logged.
            SFSObject _responseParams = (SFSObject)e.Params["params"];
            print(" Sh Obj is : " + _responseParams.GetDump());
        }
        else if (e.Params["cmd"].Equals("RCH"))
        {
            // Shows whether the other player accepted and hides any open challenge panel.
            SFSObject _responseParams = (SFSObject)e.Params["params"];
            print(" RCH Obj is : " + _responseParams.GetDump());
            bool accepted = _responseParams.GetBool("cha");
            Image toastImg = null;
            if (!accepted)
            {
                toastImg = GlobalScript.showPopupToast(GlobalScript.currentLanguagesValues["Key.ChallengeRejected"]);
            }
            else
            {
                toastImg = GlobalScript.showPopupToast(GlobalScript.currentLanguagesValues["Key.ChallengeAccepted"]);
            }
            if(toastImg != null)
            {
                GlobalScript.removeWarningPopup(toastImg);
            }
            print(" RCH Obj is : " + _responseParams.GetDump());
            if (GlobalScript.challengePanel != null)
            {
                GlobalScript.challengePanel.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Removes the online player popup after four seconds.
    /// </summary>
    IEnumerator removeOnlinePopup(Image onlinePlayerPopup)
    {
        yield return new WaitForSeconds(4);
        GlobalScript.removeOnlinePopup(onlinePlayerPopup);
    }

    /// <summary>
    /// Shows the reward popup after 0.1 seconds, holds it for 5, plays the reverse animation and
    /// hides it 0.5 seconds later, about 5.6 seconds in all.
    /// </summary>
    IEnumerator showGiftRewardPopup()
    {
        yield return new WaitForSeconds(.1f);
        rewardPanel.gameObject.SetActive(true);
        rewardPanel.GetComponent<Animator>().Play("LikePopupShowing");
        rewadText.text = GlobalScript.currentLanguagesValues["Key.YouGot"];
        yield return new WaitForSeconds(5f);
        rewardPanel.GetComponent<Animator>().Play("ReverseLikePopupShowing");
        yield return new WaitForSeconds(.5f);
        rewardPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Leaves the current room after the delay, draws the WaitingView and then starts removing the
    /// old view.
    /// </summary>
    IEnumerator goToGameScene(float seconds)
    {
        GlobalScript.isDefaultWaitingScene = false;
        yield return new WaitForSeconds(seconds);
        sfsFox.Send(new LeaveRoomRequest(GlobalScript.room));
        GlobalScript.sceneManager.drawViewAsParent("WaitingView");
        StartCoroutine(removePrent());
    }

    /// <summary>
    /// 1.3 seconds after the WaitingView is drawn, destroys the parent panel's first child.
    /// </summary>
    IEnumerator removePrent()
    {
        yield return new WaitForSeconds(1.3f);
        Destroy(GlobalScript.sceneManager.parentPanel.transform.GetChild(0).gameObject);
    }

    /// <summary>
    /// Only the "Purchasing" state shows the loading view; other states are just logged.
    /// </summary>
    public void updatedTransactions(string state)
    {
        print(state);
        if (state.Equals("Purchasing"))
        {
            loadingView.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Provider 1 purchase result: the transaction text is sent to the server as the receipt.
    /// </summary>
    public void Purchased(string trans)
    {
        sendBuyToServer(1, GlobalScript.packId, string.Empty, string.Empty, string.Empty, trans);
    }

    /// <summary>
    /// Logs the state and hides the loading view, whatever the state is.
    /// </summary>
    public void removedTransactions(string state)
    {
        print(state);
        loadingView.gameObject.SetActive(false);
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so childCount stays the same while this loop
    /// runs.
    /// </summary>
    void removeAllItems()
    {
        for (int i = 0; i < Panel.gameObject.transform.childCount; i++)
        {
            Destroy(Panel.gameObject.transform.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Removes the given toast two seconds after it is shown.
    /// </summary>
    IEnumerator destroyToast(Image toastObj)
    {
        yield return new WaitForSeconds(2);
        GlobalScript.removePopupToast(toastObj);
    }

    /// <summary>
    /// Removes the challenge panel after 30 seconds if no button has removed it.
    /// </summary>
    IEnumerator destroyToastChallenge(Image toastObj)
    {
        yield return new WaitForSeconds(30);
        GlobalScript.removePopupToast(toastObj);
    }

    /// <summary>
    /// Reads the points, score and title variables of the local user into GlobalScript, saves them
    /// to PlayerPrefs and updates the points label. Appending "" turns a null title into an empty
    /// string.
    /// </summary>
    void OnUSER_VARIABLES_UPDATE(BaseEvent evt)
    {
        Debug.Log("Hexa ON USER VARIABLE UPDATE : " + (string)evt.Params["pt"]);
        print("before score " + GlobalScript.playerScore + " title " + GlobalScript.playerTitle + "points " + GlobalScript.playerPoints);
        string updatedPoints = sfsFox.sfs.MySelf.GetVariable("pt").GetIntValue().ToString();
        GlobalScript.playerPoints = updatedPoints;
        string updatedScore = sfsFox.sfs.MySelf.GetVariable("scr").GetIntValue().ToString();
        GlobalScript.playerScore = updatedScore;
        string updatedTitle = sfsFox.sfs.MySelf.GetVariable("ut").GetStringValue() + "";
        GlobalScript.playerTitle = updatedTitle;
        print("updated score " + updatedScore + " title " + updatedTitle + " points " + updatedPoints);
        PlayerPrefs.SetString("playerScore", GlobalScript.playerScore);
        PlayerPrefs.SetString("playerPoints", GlobalScript.playerPoints);
        PlayerPrefs.SetString("playerTitle", GlobalScript.playerTitle);
        PlayerPrefs.Save();
        pointsText.text = GlobalScript.playerPoints;
    }

    /// <summary>
    /// Shows the server's reason, marks the connection as lost so FixedUpdate stops pumping, and
    /// leaves after two seconds.
    /// </summary>
    void OnConnectionLost(BaseEvent e)
    {
        print((string)e.Params["reason"]);
        Image toastImg = GlobalScript.showPopupToast(string.Empty + (string)e.Params["reason"]);
        GlobalScript.removeWarningPopup(toastImg);
        StartCoroutine(goConnectionIsLost());
        disconnected = true;
    }

    IEnumerator goConnectionIsLost()
    {
        yield return new WaitForSeconds(2);
        GlobalScript.isOldConnection = true;
        GlobalScript.sceneManager.fadeViewIn(gameObject, GlobalScript.SceneNames.SilentScene.ToString());
    }

    /// <summary>
    /// Event listeners are removed before the disconnect, and then the analytics session is
    /// stopped.
    /// </summary>
    void OnApplicationQuit()
    {
        sfsFox.sfs.RemoveAllEventListeners();
        if (sfsFox.sfs.IsConnected)
        {
            sfsFox.sfs.Disconnect();
        }
        GoogleAnalyticsV4.instance.StopSession();
    }

    /// <summary>
    /// A response containing "error" in any case is shown as a toast. Anything else is read as
    /// "token,subId" and sent as provider 2 with sub type "pr".
    /// </summary>
    public void pluginCallBack(string response)
    {
        print("pluginCallBack store response : " + response);
        if (response.ToLower().Contains("error"))
        {
            Image toastImg = GlobalScript.showPopupToast(response);
            GlobalScript.removeWarningPopup(toastImg);
        }
        else
        {
            sfsFox.Caller = this;
            string[] split = response.Split(',');
            sendBuyToServer(2, GlobalScript.packId, split[1], "pr", split[0], string.Empty);
        }
    }

    /// <summary>
    /// Expects "sku,orderId,price,countryCode,packageName" and logs one item for the analytics
    /// tracker. The price is parsed in the device's culture, and the currency code is sent empty.
    /// </summary>
    public void inappCallback(string reponse)
    {
        if (!reponse.Equals(string.Empty))
        {
            string[] split = reponse.Split(',');
            string sku = split[0];
            string orderID = split[1];
            string price = split[2];
            string countryCode = split[3];
            string packageName = split[4];
            print("UNITY " + sku + " " + orderID + " " + price + " " + packageName);
            GoogleAnalyticsV4.instance.LogItem(new ItemHitBuilder()
                            .SetTransactionID(orderID)
                            .SetName(packageName)
                            .SetSKU(sku)
                            .SetCategory("Hexa Item")
                            .SetPrice(double.Parse(price))
                            .SetQuantity(1)
                            .SetCurrencyCode(string.Empty));
        }


    }

    /// <summary>
    /// Shows the notification text as an admin message popup.
    /// </summary>
    public void pushNotificationResponse(string response)
    {
        print("push notification response " + response);
        Image panelObj = GlobalScript.drawAdminMessage(panel, response);
        GlobalScript.removeWarningPopup(panelObj);
    }

    /// <summary>
    /// Expects "skus AND prices", with each side split on '/' and paired by index. For example,
    /// "a/b AND $1/$2" puts "$1" on the cell whose id is "a" and "$2" on the one with "b", ignoring
    /// case.
    /// </summary>
    public void pricesResponse(string response)
    {
        print("PricesResponce " + response);
        print("PricesResponce After " + response);
        string[] splitResponse = response.Split(new string[] { " AND " }, StringSplitOptions.None);
        string skus = splitResponse[0];
        string prices = splitResponse[1];
        string[] splitSkus = skus.Split('/');
        string[] productPrices = prices.Split('/');
        for (int i = 0; i < Panel.transform.childCount; i++)
        {
            string mainProductSku = serverIds[i].ToLower() + "";
            for (int j = 0; j < splitSkus.Length; j++)
            {
                string currentSku = splitSkus[j].ToLower();
                if (mainProductSku.Equals(currentSku))
                {
                    Image keyImg = Panel.transform.GetChild(i).GetChild(0).GetChild(3).GetComponent<Image>();
                    keyImg.gameObject.SetActive(true);
                    Text keyText = Panel.transform.GetChild(i).GetChild(0).GetChild(3).GetChild(0).GetComponent<Text>();
                    keyText.text = productPrices[j];
                    print("priceList[i] " + productPrices[j]);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// An empty currency is ignored. A non-empty one makes cell clicks read the shown store price.
    /// </summary>
    public void pricesResponseCurrency(string response)
    {
        print("Product currency " + response);
        if (!response.Equals(string.Empty))
        {
            GlobalScript.selectedPackageCurrency = response;
        }
    }

    /// <summary>
    /// Shows the admin message as a toast.
    /// </summary>
    void OnADMIN_MESSAGE(BaseEvent evt)
    {
        Debug.Log("ON ADMIN MESSAGE : " + (string)evt.Params["message"]);
        Image toastImg = GlobalScript.showPopupToast(((string)evt.Params["message"]));
        GlobalScript.removeWarningPopup(toastImg);
    }

    /// <summary>
    /// Adds the user, then rebuilds the list without duplicates, which replaces the list object.
    /// </summary>
    void OnUserEnterRoom(BaseEvent evt)
    {
        print("OnUserEnterRoom event : " + evt.Params);
        User user = (User)evt.Params["user"];

        GlobalScript.userList.Add(user);
        GlobalScript.userList = GlobalScript.userList.Distinct().ToList();
    }

    /// <summary>
    /// Removes the first matching user from the shared list.
    /// </summary>
    void OnUSER_EXIT_ROOM(BaseEvent evt)
    {
        print("OnUSER_EXIT_ROOM event : " + evt.Params);
        User user = (User)evt.Params["user"];
        GlobalScript.userList.Remove(user);
    }
}

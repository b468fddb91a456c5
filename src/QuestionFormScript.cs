/*
 * Lets the player write a question with four answers, pick a category and submit it over the
 * SmartFox connection. Start takes over the shared connection's Caller so that server replies
 * reach OnExtensionResponse, and it requests the category list with "uaq". FixedUpdate pumps the
 * event queue. The category reply preselects the first entry. showCategoryList builds toggle cells
 * from the same array, and picking a cell stores categoryId and categoryName for sendQuestionForm.
 * After the "usq" reply the fields are cleared, difCoins (set by the points-variable handler) is
 * passed to whichever opener script is set, and the form destroys itself.
 */
using ArabicSupport;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Util;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class QuestionFormScript : MonoBehaviour
{
    /// <summary>
    /// Shared connection taken from GlobalScript in Start; whichever script its Caller holds is the
    /// one that gets server replies.
    /// </summary>
    SmartFoxConnection sfs;
    public Image loadingObj;
    public Image categoryListPanel;
    public Image viewPanel;
    public Button showCategoryButton;
    public VerticalLayoutGroup listLayoutGroup;
    public ToggleGroup toggleGroup;
    public InputField questionTextInputField;
    public InputField questionAnswerA;
    public InputField questionAnswerB;
    public InputField questionAnswerC;
    public InputField questionAnswerD;
    public Image answer1ErrorImage;
    public Image answer2ErrorImage;
    public Image answer3ErrorImage;
    public Image answer4ErrorImage;
    public Image questionErrorImage;
    public Image categoriesErrorImage;
    public Image categoryButtonImage;
    public Text questionLabelText;
    public Text correctAnswerLabelText;
    public Text worngAnswer2LabelText;
    public Text worngAnswer3LabelText;
    public Text worngAnswer4LabelText;
    public Text categoriesLabelText;
    public Text agreeButtonText;


    /// <summary>
    /// Which of these opener references is set decides how the form exits: goToLobby hides the form
    /// when lobbyScene is set, and the "usq" reply checks single mode, free coins and game scene in
    /// that order.
    /// </summary>
    public LobbyScene lobbyScene;
    public SingleModeScript singleModeScipt;
    public FreeCoinsScript freeCoinsScipt;
    public GameScene gcScipt;
    /// <summary>
    /// Stays null until the "uaq" reply arrives; showCategoryList reads it to build the cells.
    /// </summary>
    SFSArray categoryListArray;
    /// <summary>
    /// sendQuestionForm treats 0 as "no category chosen".
    /// </summary>
    int categoryId;
    string categoryName;
    string answerSelected = string.Empty;

    bool androidBackButtonClicked;
    private bool pointsUpdated;
    Room room;
    /// <summary>
    /// Change in points from the most recent points update; it stays 0 if no update arrived before
    /// the question was submitted.
    /// </summary>
    int difCoins;

    private void Start()
    {
        GlobalScript.sendAnalyticsLog(AnalyticsData.QUESTION_ADD_VISIT, string.Empty, string.Empty, "Add Question View");
        sfs = GlobalScript.sfs;
        // Caller is set before getCategoriesList sends its request, so the "uaq" reply is routed
        // to this form.
        sfs.Caller = this;
        getCategoriesList();
        setLabelsData();
        // The question field is focused one second after start rather than at once.
        Invoke("enableInputField", 1);
    }

    private void enableInputField()
    {
        questionTextInputField.Select();
        questionTextInputField.ActivateInputField();
    }

    private void setLabelsData()
    {
        questionLabelText.text = GlobalScript.currentLanguagesValues["Key.CreateOwnQuestion"];
        correctAnswerLabelText.text = GlobalScript.currentLanguagesValues["Key.CorrectAnswer"];
        // All three wrong-answer labels use the same language key.
        worngAnswer2LabelText.text = GlobalScript.currentLanguagesValues["Key.WrongAnswer"];
        worngAnswer3LabelText.text = GlobalScript.currentLanguagesValues["Key.WrongAnswer"];
        worngAnswer4LabelText.text = GlobalScript.currentLanguagesValues["Key.WrongAnswer"];
        categoriesLabelText.text = GlobalScript.currentLanguagesValues["Key.Categories"];
        agreeButtonText.text = GlobalScript.currentLanguagesValues["Key.Send"];
        showCategoryButton.GetComponentInChildren<Text>().text = GlobalScript.currentLanguagesValues["Key.Categories"];
    }

    void Update()
    {
        // The "heartsUpdated" preference works as a one-slot message box and is checked every
        // frame: a non-empty string is shown as an admin message, then cleared and saved so the
        // same message appears only once.
        if (!PlayerPrefs.GetString("heartsUpdated").Equals(string.Empty))
        {
            string message = PlayerPrefs.GetString("heartsUpdated");
            Image warningObj = GlobalScript.drawAdminMessage(viewPanel, message);
            GlobalScript.removeWarningPopup(warningObj);
            PlayerPrefs.SetString("heartsUpdated", string.Empty);
            PlayerPrefs.Save();
        }

        // The flag makes goToLobby run once, even if Escape is pressed again on later frames.
        if (!androidBackButtonClicked && Input.GetKeyDown(KeyCode.Escape))
        {
            androidBackButtonClicked = true;
            goToLobby();
        }
    }

    private void FixedUpdate()
    {
        // Both the wrapper and the inner client must report a connection. ProcessEvents dispatches
        // queued SmartFox events on the main thread, here at the fixed time step rather than every
        // frame.
        if (sfs != null && sfs.IsConnected() && sfs.sfs.IsConnected)
        {
            sfs.sfs.ProcessEvents();
        }
    }

    public void goToLobby()
    {
        // When opened over the lobby, the form is hidden and the lobby gets Caller back, so lobby
        // responses go to it again. Without a lobby the form is destroyed and its opener gets
        // Caller back.
        if (lobbyScene != null)
        {
            lobbyScene.sfsFox = GlobalScript.sfs;
            lobbyScene.sfsFox.Caller = lobbyScene;
            this.gameObject.SetActive(false);
            // The camera blur and the blur canvas and panel are switched off together with the
            // form.
            Camera.main.GetComponent<Blur>().enabled = false;
            GlobalScript.sceneManager.blurCanvas.gameObject.SetActive(false);
            GlobalScript.sceneManager.blurPanel.gameObject.SetActive(false);
        }
        else
        {
            giveCallerBack();
            Destroy(gameObject);
           
        }
    }

    private void giveCallerBack()
    {
        // Single mode is checked before free coins; if neither is set, Caller is left unchanged.
        if (singleModeScipt != null)
        {
            sfs.Caller = singleModeScipt;
        }
        else if (freeCoinsScipt != null)
        {
            sfs.Caller = freeCoinsScipt;
        }
    }

    private void getCategoriesList()
    {
        // The request carries an empty object; its reply is handled in the "uaq" branch of
        // OnExtensionResponse.
        sfs.Send(new ExtensionRequest("uaq", new SFSObject()));

    }


    public void showCategoryList()
    {

        this.categoryListPanel.gameObject.SetActive(true);
        // The panel is re-centred each time it opens.
        this.categoryListPanel.transform.localPosition = new Vector3(0, 0, 0);
        // Cells are built only on the first opening; later openings reuse them, toggle state
        // included.
        if (this.listLayoutGroup.transform.childCount == 0)
        {
            for (int i = 0; i < this.categoryListArray.Size(); i++)
            {
                SFSObject categoryObj = (SFSObject)this.categoryListArray.GetSFSObject(i);
                // Each cell prefab has its toggle at child 0, its label at child 1 and its icon at
                // child 2; the icon sprite is loaded by id, e.g. id 7 loads "category_7".
                Image categoryCell = Instantiate(Resources.Load<Image>("Category Cell - Image"));
                Toggle toggleObj = categoryCell.transform.GetChild(0).GetComponent<Toggle>();
                categoryCell.transform.SetParent(listLayoutGroup.transform, false);
                // Registering every toggle in one group makes switching one on turn the others
                // off.
                toggleGroup.RegisterToggle(toggleObj);
                toggleObj.group = toggleGroup;
                string categoryName = categoryObj.GetUtfString("scn");
                int id = categoryObj.GetInt("sci");
                Sprite categSprite = Instantiate(Resources.Load<Sprite>("category_" + id));
                categoryCell.transform.GetChild(2).GetComponent<Image>().sprite = categSprite;
                categoryCell.transform.GetChild(1).GetComponent<Text>().text = categoryName;
                // The listener runs on every value change. It uses the categoryName, id and sprite
                // captured for this iteration, because those are declared inside the loop body.
                toggleObj.GetComponent<Toggle>().onValueChanged.AddListener((bool a) =>
                {
                    onCheckBoxClick(categoryName, toggleObj.isOn, id, categSprite);
                });
            }
        }

    }

    private void onCheckBoxClick(string categoryName, bool isOn, int id, Sprite categSprite)
    {

        print(categoryName + " " + id);
        // The choice is stored at once, but the panel closes and the button text changes half a
        // second later in removeListPanel.
        this.categoryId = id;
        this.categoryName = categoryName;
        categoryButtonImage.sprite = categSprite;
        Invoke("removeListPanel",0.5f);


    }
    public void removeListPanel()
    {
        // Writes the stored category name onto the button and hides the category error.
        showCategoryButton.GetComponentInChildren<Text>().text = this.categoryName;
        categoriesErrorImage.gameObject.SetActive(false);
        this.categoryListPanel.gameObject.SetActive(false);
    }


    /// <summary>
    /// Fields are checked in a fixed order, and only the first empty one shows its error; nothing
    /// is sent until all pass. For example, with answers B and D empty, only answer2ErrorImage
    /// appears. Only emptiness is checked, so whitespace passes.
    /// </summary>
    public void sendQuestionForm()
    {
        if (questionTextInputField.text.Equals(string.Empty))
        {
            questionErrorImage.gameObject.SetActive(true);
        }
        else if (questionAnswerA.text.Equals(string.Empty))
        {
            answer1ErrorImage.gameObject.SetActive(true);
        }
        else if (questionAnswerB.text.Equals(string.Empty))
        {
            answer2ErrorImage.gameObject.SetActive(true);
        }
        else if (questionAnswerC.text.Equals(string.Empty))
        {
            answer3ErrorImage.gameObject.SetActive(true);
        }
        else if (questionAnswerD.text.Equals(string.Empty))
        {
            answer4ErrorImage.gameObject.SetActive(true);
        }
        else if (this.categoryId == 0)
        {
            categoriesErrorImage.gameObject.SetActive(true);
        }
        else
        {
            // The loading indicator stays on until the "usq" reply hides it.
            loadingObj.gameObject.SetActive(true);
            ISFSObject param = new SFSObject();
            param.PutUtfString("qc", questionTextInputField.text);
            param.PutUtfString("aa", questionAnswerA.text);
            param.PutUtfString("ab", questionAnswerB.text);
            param.PutUtfString("ac", questionAnswerC.text);
            param.PutUtfString("ad", questionAnswerD.text);
            // "ra" is always "A", so the text in field A, labelled as the correct answer, is sent
            // as the correct answer.
            param.PutUtfString("ra", "A");
            param.PutInt("sci", this.categoryId);
            sfs.Send(new ExtensionRequest("usq", param));
        }

    }

    public void OnExtensionResponse(BaseEvent e)
    {

        // Replies are told apart by "cmd"; any other command is ignored.
        if (e.Params["cmd"].Equals("uaq"))
        {
            SFSObject resObj = (SFSObject)e.Params["params"];
            print("uaq is " + resObj.GetDump());
            loadingObj.gameObject.SetActive(false);
            categoryListArray = (SFSArray)resObj.GetSFSArray("rsp");

            // The first category becomes the default selection, so a submission made without
            // opening the list uses it. Element 0 is read, so the array must hold at least one
            // entry.
            this.showCategoryButton.GetComponentInChildren<Text>().text = this.categoryListArray.GetSFSObject(0).GetUtfString("scn");
            Sprite picture = Instantiate(Resources.Load<Sprite>("category_" + this.categoryListArray.GetSFSObject(0).GetInt("sci")));
            this.categoryId = this.categoryListArray.GetSFSObject(0).GetInt("sci");
            this.categoryName = this.categoryListArray.GetSFSObject(0).GetUtfString("scn");
            this.categoryButtonImage.sprite = picture;
        }
        else if (e.Params["cmd"].Equals("usq"))
        {
            SFSObject resObj = (SFSObject)e.Params["params"];
            print("usq is " + resObj.GetDump());
            loadingObj.gameObject.SetActive(false);
            // The server's "msg" text is shown as a toast, which is then handed to
            // removeWarningPopup.
            Image warningObj = GlobalScript.showPopupToast(resObj.GetUtfString("msg"));
            GlobalScript.removeWarningPopup(warningObj);
            questionTextInputField.text = string.Empty;
            questionAnswerA.text = string.Empty;
            questionAnswerB.text = string.Empty;
            questionAnswerC.text = string.Empty;
            questionAnswerD.text = string.Empty;
            // The opener gets difCoins and, for single mode and free coins, Caller back. When only
            // lobbyScene is set, no branch runs and the form stays open with emptied fields.
            if (singleModeScipt != null)
            {
                singleModeScipt.updateCoins(difCoins);
                giveCallerBack();
                Destroy(this.gameObject);
            }
            else if (freeCoinsScipt != null)
            {
                freeCoinsScipt.updateCoins(difCoins);
                giveCallerBack();
                Destroy(this.gameObject);
            }
            else if (gcScipt != null)
            {
                gcScipt.updateCoins(difCoins);
                Destroy(this.gameObject);
            }
        }
        else if (e.Params["cmd"].Equals("REFR"))
        {
            SFSObject res = (SFSObject)e.Params["params"];
            print(" REFR Obj is : " + res.GetDump());
            string userName = res.GetUtfString("ufn");
            string playerImage = res.GetUtfString("av");
            string message = res.GetUtfString("msg");
            int flagId = res.GetInt("fid");
            int friendId = res.GetInt("id");
            // The popup is drawn on viewPanel. The avatar Image sits four levels down through
            // child 0 and is filled by a coroutine from the "av" URL, with the default male image
            // also passed.
            Image friendWarningObj = GlobalScript.drawFriendRequestPopup(viewPanel, userName, friendId, flagId, message);
            Image friendWarningPicture = friendWarningObj.transform.GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>();
            StartCoroutine(GlobalScript.coDownloadImage(friendWarningPicture, playerImage, 2, GlobalScript.defaultMaleImage));


        }
        else if (e.Params["cmd"].Equals("RFR"))
        {
            SFSObject res = (SFSObject)e.Params["params"];
            print(" RFR Obj is : " + res.GetDump());
            bool isSuccess = res.GetBool("fa");
            string message = res.GetUtfString("msg");
            Image warningObj = GlobalScript.showPopupToast(message);
            GlobalScript.removeWarningPopup(warningObj);
        }
    }



    /// <summary>
    /// An empty question shows the error, and a single character shows a toast while leaving the
    /// error image as it is. Two or more characters hide the error; for example, "a" gives the
    /// toast and "ab" clears the error.
    /// </summary>
    public void validateQuestionField()
    {
        if (questionTextInputField.text.Equals(string.Empty))
        {
            questionErrorImage.gameObject.SetActive(true);
        }
        else if (questionTextInputField.text.Length < 2)
        {
            Image warningObj = GlobalScript.showPopupToast(GlobalScript.currentLanguagesValues["Key.OneLetterNeeded"]);
            GlobalScript.removeWarningPopup(warningObj);
        }
        else
        {
            questionErrorImage.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Each answer validator turns its own error image on or off by emptiness alone;
    /// sendQuestionForm only turns these images on, so these handlers are what hide them again.
    /// </summary>
    public void validateAnswer1()
    {
        if (questionAnswerA.text.Equals(string.Empty))
        {
            answer1ErrorImage.gameObject.SetActive(true);
        }
        else
        {

            answer1ErrorImage.gameObject.SetActive(false);

        }
    }
    public void validateAnswer2()
    {
        if (questionAnswerB.text.Equals(string.Empty))
        {
            answer2ErrorImage.gameObject.SetActive(true);
        }
        else
        {
            answer2ErrorImage.gameObject.SetActive(false);

        }
    }
    public void validateAnswer3()
    {
        if (questionAnswerC.text.Equals(string.Empty))
        {
            answer3ErrorImage.gameObject.SetActive(true);
        }
        else
        {
            answer3ErrorImage.gameObject.SetActive(false);
        }
    }
    public void validateAnswer4()
    {
        if (questionAnswerD.text.Equals(string.Empty))
        {
            answer4ErrorImage.gameObject.SetActive(true);
        }
        else
        {

            answer4ErrorImage.gameObject.SetActive(false);

        }
    }


    void onRoomJoin(BaseEvent evnt)
    {
        print("event : " + evnt.Params["room"]);
        // Stores the joined room and its users globally and fills the lobby list, so lobbyScene
        // must be set here.
        this.room = (Room)evnt.Params["room"];
        GlobalScript.room = this.room;
        GlobalScript.userList = this.room.UserList;
        lobbyScene.dyanamicScroll.InitializeList(this.room.UserList);


    }

    private void OnUserEnterRoom(BaseEvent evt)
    {
        print("OnUserEnterRoom event : " + evt.Params);
        User user = (User)evt.Params["user"];
        // The user is added to both the list and the scroll view first. Distinct then drops a
        // duplicate entry if the user was already listed and replaces the global list with a new
        // List.
        GlobalScript.userList.Add(user);
        lobbyScene.dyanamicScroll.AddNewElement(user);
        GlobalScript.userList = GlobalScript.userList.Distinct().ToList();

    }
    private void OnUSER_EXIT_ROOM(BaseEvent evt)
    {
        print("OnUSER_EXIT_ROOM event : " + evt.Params);
        User user = (User)evt.Params["user"];
        // Remove deletes only the first matching entry and does nothing if the user is absent.
        GlobalScript.userList.Remove(user);
        lobbyScene.dyanamicScroll.RemoveElementFromList(user);

    }

    public void pushNotificationResponse(string response)
    {
        print("push notification response " + response);
        Image warningObj = GlobalScript.drawAdminMessage(viewPanel, response);
        GlobalScript.removeWarningPopup(warningObj);
    }

    private void OnUSER_VARIABLES_UPDATE(BaseEvent evt)
    {
        // Acts only when the player's own user carries the "pt" variable.
        if (sfs.sfs.MySelf.ContainsVariable("pt"))
        {

            string pointsString = sfs.sfs.MySelf.GetVariable("pt").GetIntValue().ToString();
            print("The updated poinst " + pointsString);
            pointsUpdated = true;
            // Example: stored points "120" and a new value of 150 give difCoins = 30, and "150"
            // becomes playerPoints and is saved to preferences.
            difCoins = int.Parse(pointsString) - int.Parse(GlobalScript.playerPoints);
            GlobalScript.playerPoints = pointsString;
            PlayerPrefs.SetString("playerPoints", GlobalScript.playerPoints);
            PlayerPrefs.Save();
            // The lobby gets no direct update here; in single mode the coin text shows the new
            // total.
            if (lobbyScene != null) { }
            else if (singleModeScipt != null)
            {
                singleModeScipt.coinsCountText.text = pointsString.ToString();
            }
        }
    }

}

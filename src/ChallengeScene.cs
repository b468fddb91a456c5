/*
 * Builds a scrollable list of players to challenge. The list can be global, friends, nearby or
 * Facebook friends, or the result of a name search, and each is filled from SmartFox extension
 * replies. Each tab opener, and the search, clears its panel, points Panel and the scroll view at
 * it, records its command in lastCMD and sends that command. OnExtensionResponse routes each reply
 * by its command name to drawListItems, which draws one cell per row and, when the server reports
 * more rows, a load-more button that resends lastCMD with the next page. lastCMD, cmdBeforeSearch,
 * Panel, cellsList and searchPageNo are the state shared between requests and replies. The same
 * handler also reacts to incoming challenges, match start, friend requests, gifts and notices,
 * while FixedUpdate pumps SmartFox events and leaves the scene once the connection drops.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using UnityEngine;
using UnityEngine.UI;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Util;

/// <summary>
/// Start registers this instance as chatInput's submit listener, so a submit there reaches
/// didSubmit and starts a name search.
/// </summary>
public class ChallengeScene : MonoBehaviour, InputFieldSimulator.OnSubmitListener {

	/// <summary>
	/// Panel is the list currently shown; each tab opener and the search reassign it to one of the
	/// four layout groups, and it is also passed to drawListItems.
	/// </summary>
	public VerticalLayoutGroup Panel, FBPanel, friendsPanel, hexaPanel,NearByPanel;
	public Image FBChallengeLoading, viewPanel,searchTabPanel;
	public Toggle GlobaleToggle, FriendsToggle, NearByToggle, FacebookChallengeToggle;


	public Sprite defaultMaleImage,challengeClickedSprite,pendingImage;


	public ScrollRect scrollRect;
	SmartFoxConnection sfs;
	public Image LoadingObj, searchPanel;
	public Button inviteFriendsButton, searchButton;
	private Button loadMoreButton;

	public Text searchText,noFriendsText, inviteButtonText;
	/// <summary>
	/// Page sent with load-more requests; openers and removeListItems reset it to 1, and each
	/// load-more click raises it before sending, so the first extra request asks for page 2.
	/// </summary>
	private int searchPageNo = 1;

	public AudioClip popupClip;

	private float loadMoreButtonY;
	/// <summary>
	/// Cells already drawn for the current list; drawListItems re-parents them and counts them when
	/// sizing the panel, and every opener clears it so a new list starts empty.
	/// </summary>
	private List<Button> cellsList = new List<Button>();
	/// <summary>
	/// lastCMD is the command of the list on screen ("GOU", "GFS", "GNBU", "GFF" or "SU"); load
	/// more resends it and replies check it. cmdBeforeSearch is the list dismissPanel reopens, and
	/// when it is empty none is reopened.
	/// </summary>
	private string lastCMD = "GOU", cmdBeforeSearch= string.Empty;
	private bool internetIsValid = true;

	public InputFieldSimulator chatInput;
	public InputField androidInputField;
	/// <summary>
	/// Id of the row whose add-friend button was pressed last.
	/// </summary>
	private string clickedId;

	/// <summary>
	/// Set once Escape has been handled, so goToLobby runs only for the first press.
	/// </summary>
	private bool androidBackButtonClicked;
	public Text viewNameText, hexaText, friendsText, nearbyText, facebookText, gpsEnableText;
	public GameObject gpsViewGameObject;
	public Text androidText, iosText;
	/// <summary>
	/// Query of the current name search, resent by load more while lastCMD is "SU".
	/// </summary>
	private string searchName;
	public Text inputFieldText;

	void Start ()
	{
		
        LoadingObj.gameObject.SetActive (true);	        
        chatInput.onSubmit = (InputFieldSimulator.OnSubmitListener)this;

        // PlayerPrefs.GetInt returns 0 for a missing key, so sound stays on unless effectSound was
        // saved as 1.
        if (PlayerPrefs.GetInt("effectSound") == 1) {
             GetComponent<AudioSource>().enabled = false;
             } else {
             GetComponent<AudioSource>().enabled = true;
             }
       
		print(GlobalScript.currentLanguagesValues.ToString());
		GlobalScript.setLocalizedText(noFriendsText,"Key.NoFriends",GlobalScript.currentLanguagesValues);
        GlobalScript.setLocalizedText(hexaText,"Key.Hexa",GlobalScript.currentLanguagesValues);
        GlobalScript.setLocalizedText(nearbyText,"key.NearBy",GlobalScript.currentLanguagesValues);
        GlobalScript.setLocalizedText(facebookText,"Key.Facebook",GlobalScript.currentLanguagesValues);
        GlobalScript.setLocalizedText(friendsText,"Key.Friends",GlobalScript.currentLanguagesValues);
        gpsEnableText.text = GlobalScript.currentLanguagesValues["GPSMessage"];
       
        // The shared connection is taken and its Caller set before any request in this scene is
        // sent.
        sfs = GlobalScript.sfs;
		sfs.Caller = this;


		viewNameText.text = GlobalScript.currentLanguagesValues["Key.Challenge"];
		GlobalScript.sendAnalyticsLog(AnalyticsData.LOBBY_SELECT_CHALLENGE,"Challenge","Challenge","Challenge View");
		// cmdBeforeSearch is still empty here, so this only clears FBPanel, hides the loading
		// image and closes the search panel without opening a list.
		dismissPanel ();

	
		// Switching the toggle off and then on forces a value change, so anything bound to its
		// change event runs even if the toggle was already on.
		GlobaleToggle.isOn = false;
		GlobaleToggle.isOn = true;
		GlobaleToggle.interactable = true;
        androidInputField.gameObject.SetActive(true);

	}

	/// <summary>
	/// Asks for the global list with an empty parameter object; unlike OpenGlobaleList it resets no
	/// panel, page or lastCMD state.
	/// </summary>
	private void getLChallengeList ()
	{		
		ISFSObject objOut = new SFSObject ();
		sfs.Send (new ExtensionRequest ("GOU", objOut));
	}

	/// <summary>
	/// Unity's Destroy only takes effect at the end of the frame, so childCount stays fixed during
	/// the loop and GetChild(i) reaches every child.
	/// </summary>
	private void removeListItems ()
	{
		searchPageNo = 1;
		cellsList.Clear ();
		for (int i = 0; i < Panel.gameObject.transform.childCount; i++) {
			Destroy (Panel.gameObject.transform.GetChild (i).gameObject);			
		}
	}

	/// <summary>
	/// Takes the query from androidInputReshaper.inputString, not from the simulator, and hands it
	/// to searchForFriend.
	/// </summary>
	void InputFieldSimulator.OnSubmitListener.didSubmit()
	{
		Debug.Log ("Interface Is working fine");
	string txt = string.Empty;
    txt = androidInputReshaper.inputString;

		print ("searching for " + txt);

		searchForFriend (txt);
	}
    /// <summary>
    /// onEndEdit is replaced by a fresh event, so earlier listeners are dropped and ending an edit
    /// calls searchForFriend with the field's text.
    /// </summary>
    public void showSearchView()
    {
        androidInputField.gameObject.SetActive(true);
		InputField.SubmitEvent se = new InputField.SubmitEvent();
		se.AddListener(searchForFriend);
		androidInputField.onEndEdit = se;
        searchTabPanel.gameObject.SetActive(true);
		print(lastCMD);
         // Turns back on the toggle of the list under the search panel; when lastCMD is "SU" no
         // toggle is changed. All four are then made interactable, so picking any tab empties
         // cmdBeforeSearch and opens that tab.
         if (lastCMD.Equals("GOU"))
        {
            GlobaleToggle.isOn = true;
        }
        else if (lastCMD.Equals("GFS"))
        {
            FriendsToggle.isOn = true;
        }
        else if (lastCMD.Equals("GNBU"))
        {
           NearByToggle.isOn = true;
        }
        else if (lastCMD.Equals("GFF"))
        {
            FacebookChallengeToggle.isOn = true;
        }
		GlobaleToggle.interactable = true;
        FriendsToggle.interactable = true;
        NearByToggle.interactable = true;
        FacebookChallengeToggle.interactable = true;
    }

	/// <summary>
	/// Empties the search panel, hides it and reopens the list saved in cmdBeforeSearch. If cmdBeforeSearch is
	/// still empty, no list is reopened; the tab openers empty it first, so a tab chosen over the
	/// search panel opens its own list.
	/// </summary>
	public void dismissPanel ()
	{

		// Search results are drawn into FBPanel, so its rows are removed here; a Facebook list
		// shown before the search goes too and is requested again by the "GFF" branch below.
		for (int i = 0; i < FBPanel.gameObject.transform.childCount; i++) {
			Destroy (FBPanel.gameObject.transform.GetChild (i).gameObject);
		}
		cellsList.Clear ();
        LoadingObj.gameObject.SetActive(false);
		searchTabPanel.gameObject.SetActive (false);

		print(lastCMD + " temp " + cmdBeforeSearch);
		// cmdBeforeSearch holds the list that was shown before a name search started, so closing the
		// search panel reopens that list.
		if (cmdBeforeSearch.Equals("GOU")) {
			// Each toggle is made interactable before its opener runs, because the openers only
			// send a request while their toggle is on and, for all but friends, interactable.
			GlobaleToggle.isOn = true;
			GlobaleToggle.interactable = true;
			OpenGlobaleList(hexaPanel);
		} else if (cmdBeforeSearch.Equals("GFS")) {
			FriendsToggle.isOn = true;
			FriendsToggle.interactable = true;
			OpenFriendsList(friendsPanel);
		}else if(cmdBeforeSearch.Equals("GNBU"))
		{
            NearByToggle.isOn = true;
            NearByToggle.interactable = true;
            OpenNearByList(NearByPanel);
        }
		else if(cmdBeforeSearch.Equals("GFF"))
		{
            FacebookChallengeToggle.isOn = true;
            FacebookChallengeToggle.interactable = true;
            challengeFBFriends(FBPanel);
        }
		
	}

	/// <summary>
	/// The panel parameter hides the Panel field. Cells from earlier pages are kept and new rows
	/// appended after them; fields that can arrive with different types are read with one type
	/// first and another in a catch.
	/// </summary>
	private void drawListItems (SFSArray response, bool hasNext, VerticalLayoutGroup Panel)
	{
		int rowCount = response.Size ();
        FBChallengeLoading.gameObject.SetActive(false);
        noFriendsText.gameObject.SetActive(false);
		// Only one load-more button exists at a time; the old one is removed and a new one is
		// added after the new rows when hasNext is true.
		if (loadMoreButton != null) {			
			Destroy (loadMoreButton.gameObject);			
		}
        Panel.spacing = 10;
		print("last Command " + lastCMD);
		
		if (rowCount == 0) {


			// The test looks at FBPanel whatever panel was passed, so while FBPanel holds rows
			// neither the invite button nor the no-friends text is shown.
			if(FBPanel.transform.childCount == 0)
            {
				if (lastCMD.Equals ("GNBU")) {
					inviteFriendsButton.gameObject.SetActive (true);
					GlobalScript.setLocalizedText (inviteButtonText, "Key.Invite", GlobalScript.currentLanguagesValues);
				} else if (!inviteFriendsButton.gameObject.activeSelf) {
					noFriendsText.gameObject.SetActive (true);
				}
				
            }

			

		} else {

			// Height is 180 per cell for kept and new rows together, with a floor of 916; for
			// example 3 kept cells and 2 new rows give 900, raised to 916, while 10 rows give
			// 1800.
			float sum = (rowCount + cellsList.Count) * 180f;				
			if(sum<916){
				Panel.GetComponent<RectTransform>().sizeDelta = new Vector2(Panel.GetComponent<RectTransform>().sizeDelta.x, 916);
				sum = 916;
			}else{
				Panel.GetComponent<RectTransform>().sizeDelta = new Vector2(Panel.GetComponent<RectTransform>().sizeDelta.x, sum);
			}

			// Only on a first page is the content moved, to y = viewport height / 2 - height / 2;
			// a 1000-high viewport and 1800 of rows give -400. Later pages keep the scroll
			// position.
			if(cellsList.Count==0)
				{
					float tempY = (scrollRect.GetComponent<RectTransform>().rect.height/2) - sum/2;
					Panel.transform.localPosition = new Vector3(Panel.transform.localPosition.x, tempY, 0);
				}

			inviteFriendsButton.gameObject.SetActive (false);

			// Kept cells are parented to the target panel again before the new rows are added
			// after them.
			for (int i = 0; i < cellsList.Count; i++) {
				Button tempButton = cellsList [i];
				tempButton.transform.SetParent (Panel.transform, false);			
			}

			for (int i=0; i<rowCount; i++) {

				ISFSObject ob = response.GetSFSObject (i);
				string friendStatus, gender;                
				string isMe;
				string joinDate;
				string serverId, id, playerImage;
			    string flagId = "1";

				
				// Friend status "imf" is tried as a long and read as an int when the cast fails;
				// "1" hides the add button, "2" or "3" show it pending, "-1" leaves it without a
				// listener, any other value makes it active.
				try{
					friendStatus = ob.GetLong ("imf").ToString ();
				}
				catch (InvalidCastException)
				{
					friendStatus = ob.GetInt ("imf").ToString ();
				}


                // The first attempt reads the flag id as a string; if anything throws, the same
                // reads are repeated and the flag id is taken as an int, or "1" when it is null.
                // An exception from the earlier fields is thrown again by the repeat.
                try{
					id = ob.GetInt ("id").ToString ();					
					gender = ob.GetUtfString ("us");                    
                    serverId = ob.GetUtfString ("sid");
                    isMe = ob.GetLong ("im").ToString ();
					flagId = ob.GetUtfString("fid");
					
				}
				catch(Exception){
					id = ob.GetInt ("id").ToString ();					
					gender = ob.GetUtfString ("us");                    
					serverId = ob.GetUtfString ("sid");
					isMe = ob.GetLong ("im").ToString ();
					if(ob.IsNull("fid"))
					{
						flagId = "1";
					}else{
						flagId = ob.GetInt("fid").ToString();
					}
					
				}

				playerImage = ob.GetUtfString ("av");
				string title = string.Empty;
				
				// The full name is used unless it is the literal "null" or cannot be read, in
				// which case "un" is used instead.
				try{
					title = ob.GetUtfString ("ufn");
					if (title.Equals ("null")) {
						title = ob.GetUtfString ("un");
					} 
				}catch( Exception e){
					print ("exception in name " + e.ToString ());
					title = ob.GetUtfString ("un");
				}
					
				// Lowercasing first matters because ToTitleCase leaves all-capital words alone;
				// "jOHN SMITH" becomes "john smith" and then "John Smith" under the current
				// culture.
				title = Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase (title.ToLower ());

				joinDate = ob.GetUtfString ("ut");

				// The prefab's layout is relied on by index: text 0 is the name, text 1 the join
				// date, child 4 the flag, child 7 the influencer image, and child 0 holds the
				// background, the avatar image and the frame.
				Button cell = Instantiate (GlobalScript.sceneManager.playersCellDataButton);				
				cell.transform.SetParent (Panel.transform, false);
				cell.transform.localScale = new Vector3 (1f, 1f, 1f);												
				Text[] textArr = cell.gameObject.GetComponentsInChildren<Text> ();
                Text userName = textArr [0];
				Text userTitle = textArr [1];

				cell.transform.GetChild (3).gameObject.SetActive (false);


				userName.text = title;
				// The labels get their text now and are switched on by enableText 0.1 s later.
				StartCoroutine (enableText (userName));
				userTitle.text = joinDate;
				StartCoroutine (enableText (userTitle));



				userName.fontSize = 35;
				LayoutElement le = cell.GetComponent<LayoutElement> ();
				le.preferredHeight = 188;
				le.preferredWidth = 720;
				le.minWidth = 720;


				// The avatar is only downloaded when "av" is present; otherwise the prefab's image
				// stays.
				if (playerImage != null) {					
					StartCoroutine (GlobalScript.coDownloadImage (cell.transform.GetChild (0).GetChild (0).GetChild (0).GetComponent<Image> (), playerImage, 0, GlobalScript.defaultMaleImage));
				}
				
				// The cell itself is a Button and GetComponentsInChildren includes the object's
				// own component, so buttons[0] is the cell, buttons[1] add friend and buttons[2]
				// challenge.
				Button[] buttons = cell.gameObject.GetComponentsInChildren<Button> ();


				//flag image
					try {
						// A missing flag sprite makes Resources.Load return null and Instantiate
						// throw, and the catch then hides the flag image.
						Sprite tempSprt = Instantiate (Resources.Load<Sprite> (flagId.ToString ()));
						cell.transform.GetChild (4).GetComponent<Image> ().sprite = tempSprt;
					} catch (Exception) {
						cell.transform.GetChild (4).GetComponent<Image> ().gameObject.SetActive (false);
					}

					//backGround
					Sprite bgSprite = Instantiate (Resources.Load<Sprite> ("st_" + gender));
                    cell.transform.GetChild(0).GetComponent<Image>().sprite = bgSprite;
                    Sprite frameSprite = Instantiate(Resources.Load<Sprite>("frame_" + gender));
                    cell.transform.GetChild(0).GetChild(1).GetComponent<Image>().sprite = frameSprite;
						
			
					//influencer image
					string influencerString = string.Empty;
					// An empty or "null" name, or any exception while reading or loading, hides
					// the influencer image; otherwise the sprite of that name is shown.
					try{
						influencerString = ob.GetUtfString ("an");
						if (influencerString.Equals ("null") || influencerString.Equals (null) || influencerString.Equals (string.Empty)) {
							cell.transform.GetChild (7).GetComponent<Image> ().gameObject.SetActive (false);
						} else {
							Sprite influencerImageSprite = Instantiate (Resources.Load<Sprite> (influencerString));
							cell.transform.GetChild (7).GetComponent<Image> ().sprite = influencerImageSprite;
						}
					}catch( Exception e){
						print("exception in social "+e.ToString());
						cell.transform.GetChild (7).GetComponent<Image> ().gameObject.SetActive (false);
					}


				if (friendStatus.Equals ("1")) {
					buttons [1].gameObject.SetActive (false);
				} else if (friendStatus.Equals ("2") || friendStatus.Equals ("3")) {
					buttons [1].image.sprite = pendingImage;
					buttons [1].interactable = false;
				} else if (!friendStatus.Equals ("-1")) {

					// id is declared inside the loop, so each listener adds its own row's player;
					// the pending-sprite check and disabling the button keep a second click from
					// sending again.
					buttons [1].onClick.AddListener (delegate {

						if (buttons [1].image.sprite != pendingImage) {

							GlobalScript.sendAnalyticsLog(AnalyticsData.CHALLENGE_FRIEND_ADDED,"friend added","friend added",string.Empty);
                                buttons[1].image.sprite = pendingImage;
                                clickedId = id;
                                GlobalScript.addFriend(clickedId.ToString());
								buttons[1].interactable = false;
							}

						});
				}

				// The player's own row is labelled "Key.Me", loses both action buttons and is
				// drawn fully opaque white.
				if (isMe.Equals ("1")) {
					GlobalScript.setLocalizedText(userName,"Key.Me",GlobalScript.currentLanguagesValues);
					buttons [1].gameObject.SetActive (false);
					buttons [2].gameObject.SetActive (false);
					cell.GetComponent<Image> ().color = new Color (1f, 1f, 1f, 1f);
				}

				// One flag per row captured by the listener, so only the first click on this
				// challenge button sends a challenge.
				bool challengeButtonClicked = false;

				buttons [2].onClick.AddListener (delegate {
					if(!challengeButtonClicked){
						challengeButtonClicked = true;
						GlobalScript.sendAnalyticsLog(AnalyticsData.CHALLENGE_FRIEND_CHALLENGED,"friend challenged","friend challenged",string.Empty);
						Image popupToast = GlobalScript.showPopupToast(GlobalScript.currentLanguagesValues["Key.ChallengeSent"]);						
						StartCoroutine(removeToastPopup(popupToast));
					buttons[2].image.sprite = challengeClickedSprite;
					// Both ids are parsed back to ints; id came from GetInt, and serverId is the
					// "sid" string.
					GlobalScript.challengeFriend (int.Parse (serverId), int.Parse (id));
					buttons[2].interactable = false;
					}

					});

					 // Tapping the cell records the player id, marks the profile as opened from
					 // here and shows ProfileView.
					 cell.onClick.AddListener(delegate {
                            GlobalScript.fromChallengeScene = true;
                            GlobalScript.profilesIds.Add(id.ToString());
                           GlobalScript.sceneManager.drawView("ProfileView",true);
                        });


				// Stored so later pages re-parent this cell and count it in the panel height.
				cellsList.Add (cell);
				string challengeUsed = "0";
				// "wc" is read as a string, falling back to an int; "1" shows the challenge button
				// as already used and disables it.
				try{
				challengeUsed = ob.GetUtfString ("wc");
				}catch(Exception)
				{
				challengeUsed = ob.GetInt ("wc").ToString();
					
				}
				
				if(challengeUsed!=null)
				{
					if (challengeUsed.Equals ("1")) {
						// if no more requests allowed
						buttons[2].image.sprite = challengeClickedSprite;
						buttons[2].interactable = false;
					}
				}else{
						challengeUsed = "0";
					}
			}

				
			if (hasNext) {
				// Child 0 is shown and child 1 hidden until a click swaps them; the next
				// drawListItems call then destroys this button.
				loadMoreButton = Instantiate (Resources.Load<Button> ("LoadMoreButton"));	
				loadMoreButton.transform.GetChild (0).GetComponent<Image> ().gameObject.SetActive (true);
				loadMoreButton.transform.GetChild (1).GetComponent<Image> ().gameObject.SetActive (false);
				loadMoreButton.transform.SetParent (Panel.transform, false);
				loadMoreButton.transform.localScale = new Vector3 (1f, 1f, 1f);				
				LayoutElement le = loadMoreButton.GetComponent<LayoutElement> ();
				le.preferredHeight = 90;
				// Width follows the panel so the button spans the list like the cells.
				le.preferredWidth = Panel.GetComponent<RectTransform> ().sizeDelta.x;
				le.minWidth = Panel.GetComponent<RectTransform> ().sizeDelta.x;
			



				loadMoreButton.onClick.AddListener (delegate {
					print ("load more button clicked  " + lastCMD);
					loadMoreButton.transform.GetChild (0).GetComponent<Image> ().gameObject.SetActive (false);
					loadMoreButton.transform.GetChild (1).GetComponent<Image> ().gameObject.SetActive (true);
					// Raised before the request is built, so the first click asks for page 2.
					searchPageNo++;
                    print(" lastCMD " + lastCMD);
					ISFSObject objOut = new SFSObject ();					
					objOut.PutInt ("p", searchPageNo);

                    // Only name search sends the query text; every other list command is sent with
                    // the stored coordinates, and the Facebook list with its token as well.
                    if (lastCMD.Equals("SU"))
                    {
                        objOut.PutUtfString("q", searchName);
                    }
                    else {
                        objOut.PutDouble("lon", GlobalScript.lon);
                        objOut.PutDouble("lat", GlobalScript.lat);
                    }
                    if (lastCMD.Equals("GFF"))
                    {
                        objOut.PutUtfString("ft", PlayerPrefs.GetString("FBAccessToken"));
                    }
                    
					sfs.Send (new ExtensionRequest (lastCMD, objOut));
				});
			}

		}
	}


	/// <summary>
	/// Switches the text on after a 0.1 s wait.
	/// </summary>
	IEnumerator enableText(Text txt)
	{
		yield return new WaitForSeconds(0.1f);
		txt.enabled = true;

	}
		
	/// <summary>
	/// While the SmartFox client is connected its queued events are processed each physics step;
	/// the first step that finds it disconnected disconnects, shows a toast and schedules the
	/// return to SilentScene, and disconnected stops that from repeating.
	/// </summary>
	private void FixedUpdate ()
	{
		
		if (sfs != null && sfs.IsConnected () && sfs.sfs.IsConnected && !disconnected) {
			sfs.sfs.ProcessEvents ();
		}
		else if(!disconnected) 
		{
				
			// do disconnect here and show message
			if (sfs != null)
				sfs.sfs.Disconnect ();
			Image popupToast = GlobalScript.showPopupToast(GlobalScript.currentLanguagesValues["Key.ConnectionLost"]);
					
			StartCoroutine(goConnectionIsLost());

			disconnected = true;

		}

	}

	/// <summary>
	/// Set by FixedUpdate and OnConnectionLost so the lost-connection handling runs once.
	/// </summary>
	bool disconnected = false;

	/// <summary>
	/// Polls PlayerPrefs flags each frame: a new location sends a nearby request, Escape leaves for
	/// the lobby once, and a "heartsUpdated" message is shown once.
	/// </summary>
	private void Update()
    {
     if (!PlayerPrefs.GetString("isGotLocation").Equals(string.Empty))
      {
                print(" UPDATED LOCATION : " + PlayerPrefs.GetString("locationLat") +" " + PlayerPrefs.GetString("locationLon"));
                print(" CHALLENGE LOCAITION RESULT " + GlobalScript.lat + " " + GlobalScript.lon);
                // The flag is cleared and saved before the request, so each time it is set exactly
                // one "GNBU" goes out, whatever list is shown.
                PlayerPrefs.SetString("isGotLocation", string.Empty);
                PlayerPrefs.Save();
                ISFSObject objOut = new SFSObject();
                // Coordinates are parsed from their stored strings and kept in GlobalScript, where
                // load more reads them.
                double lon = double.Parse(PlayerPrefs.GetString("locationLon"));
                double lat = double.Parse(PlayerPrefs.GetString("locationLat"));



                GlobalScript.lon = lon;
                GlobalScript.lat = lat;
                Debug.Log("LO AND LAA " + lon + "  " + lat);
                objOut.PutDouble("lon", lon);
                objOut.PutDouble("lat", lat);
                sfs.Send(new ExtensionRequest("GNBU", objOut));

            }
        if (!androidBackButtonClicked)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
            androidBackButtonClicked = true;
            goToLobby();
            }
        }

        if (!PlayerPrefs.GetString("heartsUpdated").Equals(string.Empty))
        {
            string message = PlayerPrefs.GetString("heartsUpdated");
            Image tempImage = GlobalScript.drawAdminMessage(viewPanel, message);
            GlobalScript.removeWarningPopup(tempImage);
            PlayerPrefs.SetString("heartsUpdated", string.Empty);
            PlayerPrefs.Save();
        }
    }


	/// <summary>
	/// Closes this view through the scene manager with "LobbyView" as its argument.
	/// </summary>
	public void goToLobby ()
	{
		GlobalScript.sceneManager.closeView("LobbyView");
	}
	/// <summary>
	/// An exception from the native ClearText is only logged, so the chat view is still dismissed
	/// and the stored input reset.
	/// </summary>
	private void clearEditTexts ()
	{
		try{
            BridgeClass.ClearText();

		}catch(Exception e){
			print ("Exception in chat "+ e.ToString());
		}
		chatInput.DismissChatView();
        androidInputReshaper.inputString = string.Empty;
	}

	/// <summary>
	/// An empty name only shows a toast. Otherwise the search panel is shown, the list is reset to
	/// page 1, and "SU" is sent, with the previous list command saved in cmdBeforeSearch.
	/// </summary>
	public void searchForFriend(string playerName)
	{
        // The empty-list text is switched to the no-results message so an empty search reply shows
        // it.
        GlobalScript.setLocalizedText(noFriendsText, "Key.NoSearchResult", GlobalScript.currentLanguagesValues);
        
        // An empty name only shows a toast and changes no list state.
        if (playerName.Length<1)
        {

            Image tempImage = GlobalScript.showPopupToast(GlobalScript.currentLanguagesValues["Key.OneLetterNeeded"]);
            GlobalScript.removeWarningPopup(tempImage);
        }else{
		for(int i=0;i<FBPanel.gameObject.transform.childCount;i++){
            Destroy(FBPanel.gameObject.transform.GetChild(i).gameObject);
        }
		NearByPanel.gameObject.SetActive(false);
		hexaPanel.gameObject.SetActive(false);
        friendsPanel.gameObject.SetActive(false);
        FBPanel.gameObject.SetActive(true);

        // Searches always draw into FBPanel, which is also the Facebook tab's panel.
        Panel = FBPanel;
        scrollRect.content = Panel.GetComponent<RectTransform>();
        searchPageNo = 1;
		inviteFriendsButton.gameObject.SetActive(false);
		LoadingObj.gameObject.SetActive(true);
        FBChallengeLoading.gameObject.SetActive(true);
        searchName = playerName;
		cellsList.Clear ();

		for (int i = 0; i < FBPanel.gameObject.transform.childCount; i++) {
			Destroy (FBPanel.gameObject.transform.GetChild (i).gameObject);
		}
		// Saved before lastCMD is overwritten, so dismissPanel can return to the earlier list; a
		// search made over a search keeps the list from before the first.
		if (!lastCMD.Equals ("SU"))
			cmdBeforeSearch = lastCMD;
		lastCMD = "SU";
		print ("serachhh  " + playerName + " search no " + searchPageNo);
		ISFSObject objOut = new SFSObject ();
		objOut.PutInt ("p", searchPageNo);
		objOut.PutUtfString ("q", playerName);
		sfs.Send (new ExtensionRequest ("SU", objOut));
         }   

        // The keyboard is dismissed whether or not a search was sent.
        if (chatInput != null)
        {
            chatInput.DismissKeyBoard();
        }
	}

    /// <summary>
    /// Shows the Facebook panel and sends "GFF" with the stored Facebook token; hexaListCanClicked
    /// is cleared so global or friends replies arriving now are not drawn.
    /// </summary>
    public void challengeFBFriends(VerticalLayoutGroup fbVerticalLayout)
	{
        hexaListCanClicked = false;

        for (int i=0; i<fbVerticalLayout.gameObject.transform.childCount;i++){
            Destroy(fbVerticalLayout.gameObject.transform.GetChild(i).gameObject);
        }

        gpsViewGameObject.gameObject.SetActive(false);
		NearByPanel.gameObject.SetActive(false);
		hexaPanel.gameObject.SetActive(false);
        friendsPanel.gameObject.SetActive(false);
        FBPanel.gameObject.SetActive (true);
        androidInputField.gameObject.SetActive(true);
        Panel = fbVerticalLayout;
        scrollRect.content = Panel.GetComponent<RectTransform>();
		cellsList.Clear ();
		inviteFriendsButton.gameObject.SetActive (false);
		LoadingObj.gameObject.SetActive (true);
		searchPageNo = 1;

		// cmdBeforeSearch is emptied first so dismissPanel closes the search panel without
		// reopening the earlier list over this one.
		if (searchTabPanel.gameObject.activeSelf) {
			cmdBeforeSearch = string.Empty;
			dismissPanel ();
		}
		// lastCMD changes even when no request is sent, which lets the "GFF" reply check in
		// OnExtensionResponse accept only Facebook replies while this tab is shown.
		lastCMD = "GFF";
		//facebook call
		if (FacebookChallengeToggle.isOn && FacebookChallengeToggle.interactable) {
            
            GlobaleToggle.interactable = true;
            FriendsToggle.interactable = true;
            NearByToggle.interactable = true;
            FacebookChallengeToggle.interactable = false;
			ISFSObject objOut = new SFSObject ();
			string FBAccessToken = PlayerPrefs.GetString ("FBAccessToken");
			objOut.PutUtfString ("ft", FBAccessToken);
			sfs.Send (new ExtensionRequest (lastCMD, objOut));
		}

       
	}
		

    /// <summary>
    /// Same path as didSubmit, for a caller that takes no arguments.
    /// </summary>
    public void doSearch(){
        print("doSearch entered here");
        string txt = string.Empty;
        txt = androidInputReshaper.inputString;
        print("searchingggg for " + txt);

        searchForFriend(txt);
    }
    /// <summary>
    /// Gate for "GOU" and "GFS" replies: true after the global or friends opener, false after the
    /// nearby or Facebook opener, so a late reply cannot draw into those panels.
    /// </summary>
    bool hexaListCanClicked = false;
    public void OpenGlobaleList(VerticalLayoutGroup globalPanel)
    {
        hexaListCanClicked = true;
        // Resets the empty-list text, which a search may have changed to the no-results message.
        GlobalScript.setLocalizedText(noFriendsText, "Key.NoFriends", GlobalScript.currentLanguagesValues);

        for (int i = 0; i < globalPanel.gameObject.transform.childCount; i++)
        {
            Destroy(globalPanel.gameObject.transform.GetChild(i).gameObject);
        }

		gpsViewGameObject.gameObject.SetActive(false);
		NearByPanel.gameObject.SetActive(false);
		hexaPanel.gameObject.SetActive(true);
       friendsPanel.gameObject.SetActive(false);
        FBPanel.gameObject.SetActive(false);
        androidInputField.gameObject.SetActive(true);
        Panel = globalPanel;
         scrollRect.content = Panel.GetComponent<RectTransform>();
        searchPageNo = 1;
        if (searchTabPanel.gameObject.activeSelf) {
            cmdBeforeSearch = string.Empty;
            dismissPanel();
        }
        
        inviteFriendsButton.gameObject.SetActive(false);
        LoadingObj.gameObject.SetActive(true);
        // Sends only when the toggle is on and interactable, then disables it, so repeated
        // selection of the same tab sends one request.
        if (GlobaleToggle.isOn && GlobaleToggle.interactable)
        {
            print("GlobaleToggle.isOn " + GlobaleToggle.isOn);
			GlobaleToggle.interactable = false;
            FriendsToggle.interactable = true;
            NearByToggle.interactable = true;
            FacebookChallengeToggle.interactable = true;
            print("online clicked");
            lastCMD = "GOU";
            removeListItems();
            sfs.Caller = this;

            ISFSObject objOut = new SFSObject();
            sfs.Send(new ExtensionRequest("GOU", objOut));
        }else{
			print ("GlobaleToggle.isOn dddd");
		}
    }

    /// <summary>
    /// The parameter hides the friendsPanel field, so what follows acts on the panel passed in.
    /// </summary>
    public void OpenFriendsList(VerticalLayoutGroup friendsPanel)
    {
        hexaListCanClicked = true;

		gpsViewGameObject.gameObject.SetActive(false);
		GlobalScript.setLocalizedText(noFriendsText, "Key.NoFriends", GlobalScript.currentLanguagesValues);

		for (int i = 0; i < friendsPanel.gameObject.transform.childCount; i++)
        {
            Destroy(friendsPanel.gameObject.transform.GetChild(i).gameObject);
        }
		NearByPanel.gameObject.SetActive(false);
		hexaPanel.gameObject.SetActive(false);
        friendsPanel.gameObject.SetActive(true);
        FBPanel.gameObject.SetActive(false);
        androidInputField.gameObject.SetActive(true);

        Panel = friendsPanel;
        scrollRect.content = Panel.GetComponent<RectTransform>();
		if (searchTabPanel.gameObject.activeSelf) {
			cmdBeforeSearch = string.Empty;
			dismissPanel ();
		}
        searchPageNo = 1;
		inviteFriendsButton.gameObject.SetActive(false);
        LoadingObj.gameObject.SetActive(true);


        // Unlike the other openers this checks only isOn, so selecting the tab again repeats the
        // request.
        if (FriendsToggle.isOn)
        {
            print("friends clicked");
           GlobaleToggle.interactable = true;
            FriendsToggle.interactable = false;
            NearByToggle.interactable = true;
            FacebookChallengeToggle.interactable = true;
            removeListItems();
		lastCMD = "GFS";
            sfs.Caller = this;
            ISFSObject objOutFriends = new SFSObject();
		sfs.Send(new ExtensionRequest("GFS", objOutFriends));
        }
    }
    
	//GPS


    
    bool gpsInit;
    /// <summary>
    /// Last reading from Unity's location service; lon and lat hold it as floats for
    /// RetrieveGPSData.
    /// </summary>
    LocationInfo currentGPSPosition;
    float lon, lat;
    
    /// <summary>
    /// Runs every 3 s once gpsPluginCallback starts it and acts only while gpsInit is true. A
    /// latitude of exactly 0 counts as no fix, so polling continues; the first non-zero reading is
    /// saved and sent as one "GNBU" request.
    /// </summary>
    void RetrieveGPSData()
    {
        
        if (gpsInit == true)
        {
            currentGPSPosition = Input.location.lastData;
			lat = currentGPSPosition.latitude;
            lon = currentGPSPosition.longitude;

			GlobalScript.lon = lon;
			GlobalScript.lat = lat;

			print(" Retrieve dataaa "+GlobalScript.lon+" "+GlobalScript.lat);
            if (lat != 0)            {            
                gpsInit = false;                GlobalScript.lat = this.lat;
                GlobalScript.lon = this.lon;
                // Saved as strings so OpenNearByList and Update can reuse them later without GPS.
                PlayerPrefs.SetString("locationLon", this.lon.ToString());
                PlayerPrefs.SetString("locationLat", this.lat.ToString());
                PlayerPrefs.Save(); 
                gpsViewGameObject.gameObject.SetActive(false);
                LoadingObj.gameObject.SetActive(true);
                ISFSObject objOut = new SFSObject();
                Debug.Log("LO AND LAA " + lon + "  " + lat);
                objOut.PutDouble("lon", lon);
                objOut.PutDouble("lat", lat);

                sfs.Send(new ExtensionRequest("GNBU", objOut));
                // Location updates and this polling stop after the first usable fix, because one
                // nearby request is all this needs.
                Input.location.Stop();
                CancelInvoke("RetrieveGPSData");
            }
        }
    }

	/// <summary>
	/// Shows the nearby panel and asks for nearby players, using stored coordinates when they exist
	/// and GPS otherwise. lastCMD and the cleared list are set even when the toggle check below
	/// sends nothing.
	/// </summary>
	public void OpenNearByList(VerticalLayoutGroup NearbyPanel)
	{
		for (int i = 0; i < NearbyPanel.gameObject.transform.childCount; i++)
        {
            Destroy(NearbyPanel.gameObject.transform.GetChild(i).gameObject);
        }
        hexaListCanClicked = false;
		NearByPanel.gameObject.SetActive(true);
       hexaPanel.gameObject.SetActive(false);
       friendsPanel.gameObject.SetActive(false);
        FBPanel.gameObject.SetActive(false);
        androidInputField.gameObject.SetActive(true);

        Panel = NearbyPanel;
        scrollRect.content = Panel.GetComponent<RectTransform>();
        if (searchTabPanel.gameObject.activeSelf) {
            cmdBeforeSearch = string.Empty;
            dismissPanel();
        }
        
        searchPageNo = 1;
        inviteFriendsButton.gameObject.SetActive(false);
        LoadingObj.gameObject.SetActive(true);

        removeListItems();
        
        lastCMD = "GNBU";
        sfs.Caller = this;
		if (NearByToggle.isOn && NearByToggle.interactable) {
          GlobaleToggle.interactable = true;
            FriendsToggle.interactable = true;
         NearByToggle.interactable = false;
			FacebookChallengeToggle.interactable = true;

			ISFSObject objOut = new SFSObject();	
			// A missing or "0.0" latitude counts as no location: with location services enabled
			// GPS polling starts, otherwise the GPS prompt is shown and loading hidden.
			if (PlayerPrefs.GetString ("locationLat").Equals (string.Empty) || PlayerPrefs.GetString ("locationLat").Equals ("0.0")) {
				print ("location is null " + Input.location.isEnabledByUser);
				if (Input.location.isEnabledByUser) {
					gpsPluginCallback (string.Empty);
				} else {
					gpsViewGameObject.gameObject.SetActive (true);
					LoadingObj.gameObject.SetActive (false);
				}
			} else {
				print (" location is "+ PlayerPrefs.GetString("locationLat") + " && " + PlayerPrefs.GetString("locationLon"));
				gpsViewGameObject.gameObject.SetActive (false);
				double lon = double.Parse(PlayerPrefs.GetString("locationLon"));
				double lat = double.Parse(PlayerPrefs.GetString("locationLat"));
				GlobalScript.lat = lat;
				GlobalScript.lon = lon;
				objOut.PutDouble("lon", lon);
				objOut.PutDouble("lat", lat);
				sfs.Send(new ExtensionRequest("GNBU", objOut));
			}

		}
	}

	/// <summary>
	/// Dispatches on e.Params["cmd"]; list replies carry rows in "rsp" (Facebook in "friends") and
	/// a "next" flag that drives the load-more button.
	/// </summary>
	public void OnExtensionResponse (BaseEvent e)
	{
        if (e.Params ["cmd"].Equals ("GFS")||e.Params["cmd"].Equals("GOU")) {
			ISFSObject respObj = (SFSObject)e.Params ["params"];
			print (lastCMD + " OBJ is " + respObj.GetDump ());
            // Global and friends replies are dropped while the nearby or Facebook tab is open.
            if (hexaListCanClicked)
            {
                SFSArray response = (SFSArray)respObj.GetSFSArray("rsp");
                bool hasNext = respObj.GetBool("next");
                drawListItems(response, hasNext, Panel);

                LoadingObj.gameObject.SetActive(false);
            }
		}
                else if (e.Params["cmd"].Equals("GNBU"))
                {
                    // Clearing gpsInit makes any remaining RetrieveGPSData call do nothing, so a
                    // reply ends GPS-driven requests.
                    gpsInit = false;
                    ISFSObject respObj = (SFSObject)e.Params["params"];
                    print("GNBU OBJ is " + respObj.GetDump());
                    LoadingObj.gameObject.SetActive(false);
                    SFSArray response = (SFSArray)respObj.GetSFSArray("rsp");
        
                    // An empty nearby reply shows the no-friends text here without calling
                    // drawListItems.
                    if (response.Size() == 0) {
						noFriendsText.gameObject.SetActive(true);
						GlobalScript.setLocalizedText(noFriendsText,"Key.NoFriends",GlobalScript.currentLanguagesValues);
                    }
                    else{
                    bool hasNext = respObj.GetBool("next");
                    print("has next ! " + hasNext);
                        drawListItems(response, hasNext, Panel);
                     
                    }
                }else if (e.Params["cmd"].Equals("SFR"))
                {
                    ISFSObject param = (SFSObject)e.Params["params"];
                    print("Obj is " + e.Params["cmd"] + " " + param.GetDump());

					GlobalScript.sendAnalyticsLog(AnalyticsData.CHALLENGE_FRIEND_ADDED,"friend added","friend added",string.Empty);
                }else if (e.Params["cmd"].Equals("CH")||e.Params["cmd"].Equals("SWS"))
                {
                    // Non-empty params are either an incoming challenge or a notice; "CH" is
                    // answered with "RCH" and "SWS" with "RWS". Empty params mean the challenge
                    // went through, so the waiting view is opened after 0.3 s.
                    ISFSObject param = (SFSObject)e.Params["params"];
                    if (param.Size() != 0) 
                    {
                        string sentCmd = string.Empty;
                        string description = string.Empty;
						if (e.Params ["cmd"].Equals ("CH")) {
							sentCmd = "RCH";
							description = "Key.ChallengeYou";
						} else if (e.Params ["cmd"].Equals ("SWS")) {
							sentCmd = "RWS";
							description = "Key.ChallengeToWaiting";
						}
                        print(e.Params["cmd"] + " Obj is : " + param.GetDump());
                      if (!param.ContainsKey("rsp"))
                        {
							ISFSObject playerObj = param.GetSFSObject("god");
                        string name = playerObj.GetUtfString("ufn");
                        string avatarNo = playerObj.GetUtfString("av");
                        int serverId = playerObj.GetInt("sid");
							int flagId = playerObj.GetInt ("fid");

							// Only one challenge panel is shown at a time; a challenge arriving
							// while one is open gets no panel. The panel is removed after 30 s if
							// not answered.
							if (GlobalScript.challengePanel == null) {
								Button[] tempButtons = GlobalScript.DrawChallengeViewPanel (viewPanel, name, avatarNo, GlobalScript.defaultMaleImage, serverId, flagId,description);
								StartCoroutine (GlobalScript.coDownloadImage (GlobalScript.challengerImage, playerObj.GetUtfString ("av"), 2, GlobalScript.defaultMaleImage));
								StartCoroutine (destroyToastChallenge(GlobalScript.challengePanel));
								Button yes = tempButtons [0];
								Button no = tempButtons [1];

								yes.onClick.AddListener (delegate {
									print ("challenge accepted ");
									// Accept sends 1 and reject sends 0 with the challenger's
									// server id, and either hides the panel 2 s later.
									GlobalScript.acceptChallenge (sentCmd, serverId, 1);
									StartCoroutine (removeToastPopup (GlobalScript.challengePanel));
								});
								no.onClick.AddListener (delegate {
									print ("challenge rejected ");
									GlobalScript.acceptChallenge (sentCmd, serverId, 0);
									StartCoroutine (removeToastPopup (GlobalScript.challengePanel));
								});
							}
                        }
                        else if (param.ContainsKey("msg"))
                        {
                           Image tempImage =  GlobalScript.showPopupToast(GlobalScript.currentLanguagesValues["Key.PlayerNoAvailable"]);
                           GlobalScript.removeWarningPopup(tempImage);
                        }
                    }
                    else
                        {
                        GlobalScript.isDefaultWaitingScene = false;

                        GlobalScript.isWaitingForAccept = true;                       
                        StartCoroutine(goToGameScene(0.3f));
                        }
                }else if(e.Params["cmd"].Equals("SM"))
                {
                    // Match start: the whole reply, the opponent's name, title, avatar and the
                    // weapons array are kept in GlobalScript for the next scene, and the waiting
                    // view opens after 1 s.
                    ISFSObject param = (SFSObject)e.Params["params"];
                    
                    print("Obj SM  " + param.GetDump());
                    GlobalScript.gameSceneSFSobject = param;
                    ISFSObject player2Obj = param.GetSFSObject("god");
                        GlobalScript.weaponsArr = (SFSArray)param.GetSFSArray("wps");
                    GlobalScript.player2Name = player2Obj.GetUtfString("ufn");
					GlobalScript.player2Title = player2Obj.GetUtfString ("ut");
					GlobalScript.playerColorId = param.GetInt ("gcid");
					// The accepted toast is shown only when the colour id is 1.
					if (GlobalScript.playerColorId == 1) {
                        Image popupToast = GlobalScript.showPopupToast(GlobalScript.currentLanguagesValues["Key.ChallengeAccepted"]);
                        GlobalScript.removeWarningPopup(popupToast);
                    }
                    GlobalScript.player2Image = player2Obj.GetUtfString("av");
                    StartCoroutine(GlobalScript.coDownloadImage(GlobalScript.challengerImage, GlobalScript.player2Image, 2, GlobalScript.defaultMaleImage));                    
                    StartCoroutine(goToGameScene(1f));
                }else if(e.Params["cmd"].Equals("RCH"))
                {
                    // A "msg" is shown as is; without one, a false "cha" means the challenge was
                    // rejected. Loading is hidden either way.
                    ISFSObject param = (SFSObject)e.Params["params"];
                    print(" RCH Obj is : " + param.GetDump());
                    if (param.ContainsKey("msg"))
                    {
                        Image tempImage = GlobalScript.showPopupToast(param.GetUtfString("msg"));
                        GlobalScript.removeWarningPopup(tempImage);
                        
                    }else{
                    bool accept = param.GetBool("cha");
                    if (!accept)
                    {
                        Image tempImage =  GlobalScript.showPopupToast(GlobalScript.currentLanguagesValues["Key.ChallengeRejected"]);
                        GlobalScript.removeWarningPopup(tempImage);
                    }
                    }
                    LoadingObj.gameObject.SetActive(false);
                }
                else if(e.Params["cmd"].Equals("GFF"))
                {
                    ISFSObject param = (SFSObject)e.Params["params"];
                    print(" GFF Obj is : " + param.GetDump());
                    SFSArray response = (SFSArray)param.GetSFSArray("friends");
                    // A late reply is dropped once another list or a search has taken over.
                    if (lastCMD.Equals("GFF"))
                    {
					FBChallengeLoading.gameObject.SetActive (false);
					LoadingObj.gameObject.SetActive (false);
					drawListItems(response, param.GetBool("next"), FBPanel);
                    }
                    
                }else if (e.Params["cmd"].Equals("SU"))
                {
                    ISFSObject param = (SFSObject)e.Params["params"];
                    print(" SU Obj is : " + param.GetDump());
                    SFSArray response = (SFSArray)param.GetSFSArray("rsp");
                    // searchForFriend cleared the panel for the first page, so a later page is
                    // appended to the rows kept in cellsList.
                    FBChallengeLoading.gameObject.SetActive(true);
                    NearByPanel.gameObject.SetActive(false);
                    hexaPanel.gameObject.SetActive(false);
                    friendsPanel.gameObject.SetActive(false);
                    FBPanel.gameObject.SetActive(true);
                    //FB
                    Panel = FBPanel;
                    scrollRect.content = Panel.GetComponent<RectTransform>();
                    inviteFriendsButton.gameObject.SetActive(false);
                    LoadingObj.gameObject.SetActive(false);
                    FBChallengeLoading.gameObject.SetActive(true);
                    drawListItems(response, param.GetBool("next"), FBPanel);
                    
                }else if (e.Params["cmd"].Equals("GCU"))
                {
                    ISFSObject param = (SFSObject)e.Params["params"];
                    print(" GCU Obj is : " + param.GetDump());     
                    // Connected players and their count are cached in GlobalScript; nothing is
                    // redrawn here.
                    GlobalScript.connectedPlayers = (SFSArray) param.GetSFSArray("scu");
                    GlobalScript.connectedUsersCount = GlobalScript.connectedPlayers.Size();
                    
                    
                    
                } else if (e.Params["cmd"].Equals("FIS"))
                {
                    ISFSObject param = (SFSObject)e.Params["params"];
					print(" FIS Obj is : " + param.GetDump());
					// The online popup is removed by removeOnlinePopup after 4 s.
					Image onlinePlayerPopup = GlobalScript.showOnlinePopup(viewPanel, param);
					Image playerImage = onlinePlayerPopup.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>();
					StartCoroutine(GlobalScript.coDownloadImage(playerImage, param.GetUtfString("av"), 2, GlobalScript.defaultMaleImage));
                    StartCoroutine(removeOnlinePopup(onlinePlayerPopup));
				} else if (e.Params ["cmd"].Equals ("REFR")) {
					ISFSObject param = (SFSObject)e.Params ["params"];
					print (" REFR Obj is : " + param.GetDump ());
					string userName = param.GetUtfString ("ufn");
					string userImage = param.GetUtfString ("av");
					string description = param.GetUtfString ("msg");
					int flagId = param.GetInt ("fid");
					int id = param.GetInt ("id");

					// Draws an incoming friend request popup and loads the sender's avatar into
					// its nested image.
					Image friendRequestImage = GlobalScript.drawFriendRequestPopup (viewPanel, userName, id, flagId, description);
					Image playerImage = friendRequestImage.transform.GetChild (0).GetChild (0).GetChild (0).GetChild(0).GetComponent<Image> ();
					StartCoroutine (GlobalScript.coDownloadImage (playerImage, userImage, 2, GlobalScript.defaultMaleImage));

				} else if (e.Params ["cmd"].Equals ("RFR")) {
					ISFSObject param = (SFSObject)e.Params ["params"];
					print (" RFR Obj is : " + param.GetDump ());
					// The reply's "msg" is shown as a toast.
					bool isFriend = param.GetBool ("fa");
					string message = param.GetUtfString ("msg");
					Image popupToast = GlobalScript.showPopupToast(message);
                    GlobalScript.removeWarningPopup(popupToast);
				}else if (e.Params ["cmd"].Equals ("RG")) {
					ISFSObject param = (SFSObject)e.Params ["params"];
					print (" RG Obj is : " + param.GetDump ());

					Image playerImage;
					Image drawGiftReceivedPanel = GlobalScript.drawGiftReceivedPanel(viewPanel, param);
					// The gift panel may be null, and then no avatar download starts.
					if(drawGiftReceivedPanel!=null)
					{
						playerImage = drawGiftReceivedPanel.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>();
						StartCoroutine (GlobalScript.coDownloadImage (playerImage,  param.GetUtfString("av"), 3, GlobalScript.defaultMaleImage));

					}
					
				} else if (e.Params ["cmd"].Equals ("QG")) {

					ISFSObject param = (SFSObject)e.Params ["params"];
					print (" QG Obj is : " + param.GetDump ());
					Image drawGiftReceivedAction = GlobalScript.drawGiftReceivedAction(viewPanel, param);
					Image playerImage = drawGiftReceivedAction.transform.GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>();
					StartCoroutine (GlobalScript.coDownloadImage (playerImage,  param.GetUtfString("av"), 3, GlobalScript.defaultMaleImage));

				} else if (e.Params ["cmd"].Equals ("SH")) {
					ISFSObject param = (SFSObject)e.Params ["params"];
					print (" Sh Obj is : " + param.GetDump ());
				}
    }
    /// <summary>
    /// Removes the online popup after 4 s.
    /// </summary>
    IEnumerator removeOnlinePopup(Image onlinePlayerPopup)
    {
        yield return new WaitForSeconds(4);
        GlobalScript.removeOnlinePopup(onlinePlayerPopup);
        
    }
    /// <summary>
    /// Removes a toast after 2 s.
    /// </summary>
    IEnumerator removeToastPopup(Image popupToast)
    {
        yield return new WaitForSeconds(2);
        GlobalScript.removePopupToast(popupToast);

    }

	/// <summary>
	/// Removes the challenge panel after 30 s; answering earlier removes it through
	/// removeToastPopup.
	/// </summary>
	IEnumerator destroyToastChallenge(Image toastObj){
		yield return new WaitForSeconds (30);
		GlobalScript.removePopupToast (toastObj);
	}

		/// <summary>
		/// Leaves GlobalScript.room, draws WaitingView as parent, then removePrent destroys the
		/// first child of the scene manager's parent panel 1.3 s later.
		/// </summary>
		IEnumerator goToGameScene(float seconds)
		{
			 GlobalScript.isDefaultWaitingScene = false;
                 yield return new WaitForSeconds(seconds);
                 sfs.Send(new LeaveRoomRequest(GlobalScript.room));
                 GlobalScript.sceneManager.drawViewAsParent("WaitingView");
				StartCoroutine(removePrent());     
		}
		IEnumerator removePrent()
		{
			yield return new WaitForSeconds(1.3f);
			Destroy(GlobalScript.sceneManager.parentPanel.transform.GetChild(0).gameObject);
		}

        /// <summary>
        /// disconnected is set before anything else so FixedUpdate does not start its own
        /// connection-lost handling as well.
        /// </summary>
        void OnConnectionLost(BaseEvent e)
        {
            print(" Connection lost "+(string)e.Params["reason"]);
            disconnected = true;
			Image popupToast = GlobalScript.showPopupToast(GlobalScript.currentLanguagesValues["Key.ConnectionLost"]);
            GlobalScript.removeWarningPopup(popupToast);
			StartCoroutine(goConnectionIsLost());
        }

        /// <summary>
        /// After 2 s marks the connection as old and fades this view out to SilentScene.
        /// </summary>
        IEnumerator goConnectionIsLost()
        {
            yield return new WaitForSeconds(2);
            GlobalScript.isOldConnection = true;
           GlobalScript.sceneManager.fadeViewIn(this.gameObject, GlobalScript.SceneNames.SilentScene.ToString());
        }

    public void inviteFriends()
    {
        GlobalScript.sceneManager.drawView("inviteFriendsView", true);
    }
        /// <summary>
        /// Shows the server's admin message over the view for 3 s.
        /// </summary>
        void OnADMIN_MESSAGE (BaseEvent evt)    {
		Debug.Log("ON ADMIN MESSAGE : "+(string)evt.Params["message"]);
		Image tempImage = GlobalScript.drawAdminMessage (viewPanel,(string)evt.Params["message"]);
		StartCoroutine (removeAdminMessage (tempImage));
	}

	IEnumerator removeAdminMessage(Image messagePanel){
		yield return new WaitForSeconds (3);
		GlobalScript.removePopupToast (messagePanel);
	}

    /// <summary>
    /// Removes all SmartFox listeners, disconnects if still connected and stops the analytics
    /// session.
    /// </summary>
    void OnApplicationQuit()
    {
        print("Application quit");
        sfs.sfs.RemoveAllEventListeners();

        if (sfs.sfs.IsConnected)
            sfs.sfs.Disconnect();
		GoogleAnalyticsV4.instance.StopSession ();

    }

	/// <summary>
	/// Shows the given text in an admin-message panel.
	/// </summary>
	public void pushNotificationResponse(string response){
		print("push notification response "+response);
		Image tempImage = GlobalScript.drawAdminMessage (viewPanel, response);
		GlobalScript.removeWarningPopup (tempImage);

	}
	/// <summary>
	/// Distinct removes duplicates after the add, so a user who enters twice is listed once.
	/// </summary>
	void OnUserEnterRoom(BaseEvent evt)
	{
		print("OnUserEnterRoom event : "+evt.Params);
		var user = (User)evt.Params["user"];
		GlobalScript.userList.Add(user);
		GlobalScript.userList = GlobalScript.userList.Distinct().ToList();

	}
	void OnUSER_EXIT_ROOM(BaseEvent evt){
		print("OnUSER_EXIT_ROOM event : "+evt.Params);
		// List.Remove drops the first matching entry and does nothing when the user is absent.
		var user = (User)evt.Params ["user"];
		GlobalScript.userList.Remove (user);

	}

	//GPs methods
	public void enableGPS()
    {
		// Passes this GameObject's name to the native GPS settings call.
		BridgeClass.OpenGPSSettingsView(this.name);
    }
    /// <summary>
    /// Starts location services with 0.5 m desired accuracy. The wait loop never yields, so it ends
    /// after at most 1000 quick checks in the same call; polling then starts unless the status is
    /// Failed, even if it is still Initializing.
    /// </summary>
    public void gpsPluginCallback (string response)
    {
        Input.location.Start(0.5f);
        int maxWait = 1000;
        if (Input.location.isEnabledByUser)
        {
            while (Input.location.status == LocationServiceStatus.Initializing && maxWait > 0)
            {
                maxWait--;
            }
            
            if (Input.location.status == LocationServiceStatus.Failed)
            {
                print("GPS failed");
            }
            else
            {
               gpsInit = true;
                // First poll runs at once, then every 3 s until RetrieveGPSData gets a fix and
                // cancels it.
                InvokeRepeating("RetrieveGPSData", 0f, 3f);
            }
            }
        
        else
        {
            print("GPS not available");
        }
        }

    public static bool doneButtonClicked = false;
    }

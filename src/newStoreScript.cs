/*
 * Runs a Unity store screen with four tabs of packages: featured, coins, lives and doubles. The
 * package data comes from SFSArrays held by the payment component. Start wires this object into
 * the Purchaser and the SmartFox connection wrapper, then opens the featured tab. Each tab fills
 * the shared grid from its array and sets up click handlers that start a purchase through the
 * Purchaser. A completed purchase comes back through Purchased or pluginCallBack and goes into
 * sendBuyToServer, whose "PUR" request is handled in OnExtensionResponse. OnUSER_VARIABLES_UPDATE
 * then compares old and new player values to fill the reward panel. FixedUpdate pumps SmartFox
 * events each physics step. Update polls static flags and PlayerPrefs keys that other code sets.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Sfs2X.Core;
using Sfs2X.Requests;
using Sfs2X.Util;
using Sfs2X.Entities.Data;
using System;
using Sfs2X;
using Sfs2X.Entities;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CompleteProject;


public class newStoreScript : MonoBehaviour
{
	/// <summary>
	/// Each open*List method makes its own tab's toggle non-interactable while that toggle is on,
	/// so the visible tab cannot be re-selected. The other toggles are left clickable.
	/// </summary>
	public Toggle featuredToggle,liveToggle,doubleToggle;
	public Image viewPanel;
	public Toggle coinToggle;
	public Sprite pendingImage,challengeClicked;
	SmartFoxConnection sfs;
	public Image LoadingObj;
	/// <summary>
	/// grid is reassigned to whichever panel is active. RemoveListViewItems, DrawListItems,
	/// recieve_product and pricesResponse all work on that current panel.
	/// </summary>
	public VerticalLayoutGroup grid,featurePanel,livePanel,coinPanel,doublePanel;
	public ScrollRect scroolRect;
	/// <summary>
	/// Becomes true once a lost connection has been handled. After that, FixedUpdate stops
	/// processing events and does not disconnect or show the toast again.
	/// </summary>
	private bool disconnected = false;
	/// <summary>
	/// Read by Update when isRemovedTransactions or isUpdatedTransactions is raised, and passed to
	/// the matching handler.
	/// </summary>
	public static string responseState = string.Empty;
	private bool androidBackButtonClicked= false;
	public Text viewNameText;
	private string bkName;
	private double bkPrice;
	/// <summary>
	/// Static flags raised by other code. Update handles each one on the next frame and then lowers
	/// it.
	/// </summary>
	public static bool isUpdatedTransactions = false;
	public static bool isRemovedTransactions = false;
	public static bool inAppFinished=false;
	public Sprite defaultMaleImage;
	public Text textVariableYouHave;
	private int pckId;
	public Sprite defaultImage;
	/// <summary>
	/// Guards the Escape key so goToLobby runs at most once for this instance.
	/// </summary>
	bool androidBackButtonCliked = false;
	public Image rewardPanel;
	public Text featuredText,coinText,experienceText,livesText;
	public Sprite heartSprite,coinsSprite,experienceSprite;
	private InAppPaymentScript inappPaymentScript;
	private Purchaser purchaserScript;
	string packagesIdentifers = string.Empty;
	string stringd = "PURCHASE_TOKEN_PLACEHOLDER";
	string productsList = string.Empty;
	/// <summary>
	/// Holds the package enum strings in the order the cells were added to grid. Index i here pairs
	/// with grid child i in the price lookups.
	/// </summary>
	List<string> serverIds = new List<string>();
	/// <summary>
	/// Maps product id to price text. DrawListItems compares each key with the lowercased package
	/// enum to prefill a new cell's price label.
	/// </summary>
	public Dictionary<string, string> storeProducts = new  Dictionary<string, string>();
	/// <summary>
	/// Parallel to nameList and filled by recieve_product: entry j here is the price text for
	/// nameList[j].
	/// </summary>
	List<string> priceList = new List<string>(); 
	List<string> nameList = new List<string>();
	private bool internetIsValid = true;
	void Awake(){
	}

	/// <summary>
	/// The Purchaser gets its storeScript reference and the connection gets this object as Caller
	/// before any list is drawn or request sent. The analytics event then records which scene the
	/// store was opened from. The featured tab is opened last, after loadItemsData.
	/// </summary>
	void Start ()
	{
		inappPaymentScript = GameObject.Find("InApp - Payment").GetComponent<InAppPaymentScript>();
		purchaserScript = GameObject.Find("InApp - Payment").GetComponent<Purchaser>();
		purchaserScript.storeScript = this;

		sfs= GlobalScript.sfs;
		sfs.Caller=this;

		viewNameText.text=GlobalScript.currentLanguagesValues["Key.Store"];
		featuredText.text=GlobalScript.currentLanguagesValues["Key.Trending"];
		coinText.text=GlobalScript.currentLanguagesValues["Key.Coin"];
		experienceText.text=GlobalScript.currentLanguagesValues["Key.Experience"];
		livesText.text=GlobalScript.currentLanguagesValues["Key.Lives"];
		textVariableYouHave.gameObject.SetActive(false);

		LoadingObj.gameObject.SetActive(true);
		string fromSceneStr = string.Empty;
		// Maps the origin scene id to an analytics event name. Any other scene leaves fromSceneStr
		// empty, and that empty name is still passed to sendAnalyticsLog.
		switch (GlobalScript.fromSceneId) {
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
			break;default:break;
		}
		print("fromSceneStr : "+fromSceneStr);
		GlobalScript.sendAnalyticsLog(fromSceneStr,string.Empty,string.Empty,"Store View");
		// The featured toggle starts non-interactable because the featured tab is the one opened
		// below.
		coinToggle.interactable=true;liveToggle.interactable=true;featuredToggle.interactable=false;doubleToggle.interactable=true;
		purchaserScript.loadItemsData();
		openFeaturedList ();
	}

	/// <summary>
	/// WaitForSeconds(0) still yields, so the "GAP" request with an empty SFSObject goes out on a
	/// later frame.
	/// </summary>
	IEnumerator getStoreData(){
		yield return new WaitForSeconds (.0f);
		sfs.Send(new ExtensionRequest("GAP", new SFSObject()));
	}
	/// <summary>
	/// Destroy is deferred to the end of the frame. childCount therefore stays the same through the
	/// loop and every child is reached, but the destroyed cells remain children until the frame
	/// ends.
	/// </summary>
	void RemoveListViewItems(){
		for (int i=0; i<grid.gameObject.transform.childCount; i++) {
			Destroy (grid.gameObject.transform.GetChild (i).gameObject);
		}
	}
	/// <summary>
	/// Shows the coin balance from the payment component, clears the current grid, and activates
	/// only the coin panel. It then points grid at that panel and draws arrCoins. The other three
	/// open methods follow the same sequence with their own panel and array.
	/// </summary>
	public void openCoinList(){
		GlobalScript.sendAnalyticsLog(AnalyticsData.COINS_TAB_STORE," coin tab","viewed ","store view ");
		textVariableYouHave.gameObject.SetActive (true);
		textVariableYouHave.text = GlobalScript.currentLanguagesValues ["Key.youhavepointscoins"] + " " + inappPaymentScript.points.ToString();
		RemoveListViewItems ();
		featurePanel.gameObject.SetActive (false);
		livePanel.gameObject.SetActive (false);
		coinPanel.gameObject.SetActive (true);
		doublePanel.gameObject.SetActive(false);
		grid = coinPanel;
		LoadingObj.gameObject.SetActive (false);
		// Interactable states and Caller change only while this tab's toggle is on. The list is
		// drawn either way.
		if (coinToggle.isOn) {
			featuredToggle.interactable=true;coinToggle.interactable=false;liveToggle.interactable=true;doubleToggle.interactable=true;
			print ("entered coin list ");
			sfs.Caller=this;
		}
		DrawListItems (inappPaymentScript.arrCoins);
	}
	/// <summary>
	/// The featured tab shows no balance line, so the "you have" text is hidden.
	/// </summary>
	public void openFeaturedList(){
		GlobalScript.sendAnalyticsLog(AnalyticsData.FEATURED_TAB_STORE,"featured tab ","viewed ","store view");
		textVariableYouHave.gameObject.SetActive (false);
		RemoveListViewItems ();
		// The loader is shown here and hidden again further down in the same call, before any
		// frame passes.
		LoadingObj.gameObject.SetActive (true);
		featurePanel.gameObject.SetActive (true);
		livePanel.gameObject.SetActive (false);
		coinPanel.gameObject.SetActive (false);
		doublePanel.gameObject.SetActive(false);
		grid = featurePanel;
		if (featuredToggle.isOn) {
			liveToggle.interactable=true;coinToggle.interactable=true;featuredToggle.interactable=false;doubleToggle.interactable=true;
			print ("entered featured list ");
			sfs.Caller=this;
		}
		if (LoadingObj != null) {
			LoadingObj.gameObject.SetActive (false);
		}

		DrawListItems (inappPaymentScript.arrFeatured);
	}
	/// <summary>
	/// Same sequence as openCoinList, using the lives count, livePanel and arrLives.
	/// </summary>
	public void openliveList(){
		GlobalScript.sendAnalyticsLog(AnalyticsData.LIVES_TAB_STORE,"live tab ","viewed","store view ");
		textVariableYouHave.gameObject.SetActive (true);
		textVariableYouHave.text = GlobalScript.currentLanguagesValues ["Key.youhavepointslives"] + " " + inappPaymentScript.lives.ToString();
		RemoveListViewItems ();
		LoadingObj.gameObject.SetActive (true);
		featurePanel.gameObject.SetActive (false);
		livePanel.gameObject.SetActive (true);
		coinPanel.gameObject.SetActive (false);
		doublePanel.gameObject.SetActive(false);
		grid = livePanel;
		if (liveToggle.isOn) {
			liveToggle.interactable=false;coinToggle.interactable=true;featuredToggle.interactable=true;doubleToggle.interactable=true;
			print ("entered live list ");
			sfs.Caller=this;
		}
		if(LoadingObj != null){
			LoadingObj.gameObject.SetActive(false);
		}
		DrawListItems (inappPaymentScript.arrLives);
	}
	/// <summary>
	/// Same sequence as openCoinList, using the doubles count, doublePanel and arrDoubles.
	/// </summary>
	public void opendoubleList(){
		GlobalScript.sendAnalyticsLog(AnalyticsData.DOUBLING_TAB_STORE,"double tab","viewed","store view");
		textVariableYouHave.gameObject.SetActive (true);
		textVariableYouHave.text = GlobalScript.currentLanguagesValues ["Key.youhavepointsdoubled"] + " " + inappPaymentScript.doubles.ToString();
		RemoveListViewItems ();
		LoadingObj.gameObject.SetActive (true);
		featurePanel.gameObject.SetActive (false);
		livePanel.gameObject.SetActive (false);
		coinPanel.gameObject.SetActive (false);
		doublePanel.gameObject.SetActive(true);
		grid = doublePanel;
		if (doubleToggle.isOn) {
			liveToggle.interactable=true;coinToggle.interactable=true;featuredToggle.interactable=true;doubleToggle.interactable=false;
			print ("entered double list ");
			sfs.Caller=this;
		}
		if(LoadingObj != null){
			LoadingObj.gameObject.SetActive(false);
		}
		print("All identifiers list : "+packagesIdentifers);
		DrawListItems (inappPaymentScript.arrDoubles);
	}
	/// <summary>
	/// Only logs the selection with its name and price. The purchase itself starts from the click
	/// listener that DrawListItems attaches to each cell.
	/// </summary>
	public void buyProduct(string pckName, double pckPrice,string identifier,string objectName,string screenName ){
		GlobalScript.sendAnalyticsLog("Store Item Selected",pckName,pckPrice.ToString(),string.Empty);
	}
	IEnumerator destroyImage(Image toast){
		yield return new WaitForSeconds(2f);
		GlobalScript.removePopupToast(toast);
	}
	/// <summary>
	/// Other code sends product data one message at a time. A message other than "finish" is
	/// "name,price" and is appended to nameList and priceList. "finish" hides the loader, sets
	/// packaegsCompleted, and writes prices into the cells. For example, "coins_100,$0.99" followed
	/// by "finish" with serverIds[0] = "COINS_100" shows "$0.99" on the price badge of cell 0.
	/// </summary>
	public void recieve_product(string product_info){
		Console.WriteLine ("product_info: "+product_info);
		if (product_info.Equals ("finish")) {
			Console.WriteLine ("product_info: "+product_info);
			LoadingObj.gameObject.SetActive (false);
			GlobalScript.packaegsCompleted = true;
			// For each cell, the first case-insensitive match between serverIds[i] and a name in
			// nameList wins. Cells with no match keep their badge as it was.
			for (int i = 0; i < grid.transform.childCount; i++) {
				string id = serverIds[i].ToLower().ToString ();
				for (int j = 0; j < nameList.Count; j++) {
					string name = nameList [j].ToLower ();
					if (id.Equals (name)) {
						// In the cell prefab, child 0 holds the content. Its child 3 is the price
						// badge, and the badge's child 0 is the price text.
						Image obj = grid.transform.GetChild (i).GetChild (0).GetChild (3).GetComponent<Image> ();
						obj.gameObject.SetActive (true);
						Text t = grid.transform.GetChild (i).GetChild (0).GetChild (3).GetChild (0).GetComponent<Text> ();
						t.text = priceList [j];
						print ("priceList[i] " + priceList [j]);
						break;
					}
				}
			}
		} else {
			// Field 0 is the product name and field 1 its price text. The name is stored as
			// received, and matching lowercases it later.
			string[] productsArr = product_info.Split (',');
			Console.WriteLine ("samunity name: "+productsArr[0]);
			nameList.Add (productsArr [0]);
			priceList.Add(productsArr[1]);
			for (int i = 0; i < GlobalScript.productsSFSArray.Size(); i++) {
				var itemObj = (SFSObject)GlobalScript.productsSFSArray.GetSFSObject (i);
				var name = itemObj.GetUtfString ("pen");
				if (name.ToLower ().Equals (productsArr[0])) {
						break;
				}
			}
		}
	}
	public void OnError(string error){
		print (string.Empty+error);
		LoadingObj.gameObject.SetActive (false);
	}
	/// <summary>
	/// ProcessEvents dispatches queued SmartFox events on Unity's main loop, so the handlers below
	/// run at the physics rate. Both the wrapper's IsConnected() and the inner client's IsConnected
	/// must be true for events to flow.
	/// </summary>
	void FixedUpdate ()
	{
		if (sfs != null && sfs.IsConnected () && sfs.sfs.IsConnected && !disconnected) {
			sfs.sfs.ProcessEvents ();
		} else {
			// Runs once per loss. It disconnects, shows the connection-lost toast, and starts
			// goConnectionIsLost, which fades to the silent scene after 2 seconds.
			if (!disconnected) {
				sfs.sfs.Disconnect ();
				GlobalScript.showPopupToast (GlobalScript.currentLanguagesValues ["Key.ConnectionLost"]);
				StartCoroutine(goConnectionIsLost());
				disconnected = true;
			}
			
		}
	}

	/// <summary>
	/// Polls state that other code sets outside this object, so the responses to it happen on the
	/// main thread once per frame.
	/// </summary>
	void Update ()
	{
		if (GlobalScript.inappFinishLoad) {
			GlobalScript.inappFinishLoad = false;
			LoadingObj.gameObject.SetActive (false);
		}
		// When both flags are raised in the same frame, the removed handler runs before the
		// updated one, and both receive the same responseState.
		if (isRemovedTransactions) {
			removedTransactions (responseState);
			isRemovedTransactions = false;
		}
		if (isUpdatedTransactions) {
			updatedTransactions (responseState);
			isUpdatedTransactions = false;
		}
		// PlayerPrefs.GetString returns an empty string for a missing key, so only a stored value
		// other than "-1" enters this block. Writing "-1" right away makes each stored purchase
		// handled on a single frame.
		if (PlayerPrefs.GetString ("inappDone") != null && PlayerPrefs.GetString ("inappDone").Length > 0 && !PlayerPrefs.GetString ("inappDone").Equals ("-1") && !PlayerPrefs.GetString ("inappDone").Equals (string.Empty)) {
			string inappToken = PlayerPrefs.GetString ("inappToken");
			string inappSubsID = PlayerPrefs.GetString ("inappSubsID");
			string ordrId=PlayerPrefs.GetString("orderId");
			string prdPrice=PlayerPrefs.GetString("prodcutPrice");
			string scrName=PlayerPrefs.GetString("screenName");
			string prdName=PlayerPrefs.GetString("productName");
			string productId = PlayerPrefs.GetString ("productId");
			print ("UNITY INAPP " + inappSubsID + " TOKEN " + inappToken);
			PlayerPrefs.SetString ("inappDone", "-1");
			PlayerPrefs.Save ();
			sfs.Caller = this;
		}
		// Unity reports the Android back button as KeyCode.Escape.
		if (!androidBackButtonCliked && Input.GetKeyDown (KeyCode.Escape)) {
			androidBackButtonCliked = true;
			goToLobby ();
		}
		// A non-empty "heartsUpdated" message is shown once as an admin message and then cleared
		// from PlayerPrefs.
		if(!PlayerPrefs.GetString("heartsUpdated").Equals(string.Empty)){
			string heartsMessage = PlayerPrefs.GetString("heartsUpdated");
			Image toast = GlobalScript.drawAdminMessage(viewPanel , heartsMessage);
			GlobalScript.removeWarningPopup(toast);
			PlayerPrefs.SetString("heartsUpdated",string.Empty);
			PlayerPrefs.Save();
		}
	}
	/// <summary>
	/// An empty array only re-enables all four toggles. The callers have already cleared the grid,
	/// and serverIds is cleared here as well. Otherwise each row takes 180 units, and the content
	/// height is at least 1016. For example, 4 items give 720 and are raised to 1016. 8 items give
	/// 1440, and the panel's y position becomes 371 − 720 = −349.
	/// </summary>
	private void DrawListItems(SFSArray arr){
		int length = 0;
		length = arr.Size ();
		serverIds.Clear ();
		if (arr.Size () == 0) {
			liveToggle.interactable=true;doubleToggle.interactable=true;featuredToggle.interactable=true;coinToggle.interactable=true;
		} else {
			print ("ArrSize " + length);
			RemoveListViewItems ();
			// The scroll view's content is switched to the panel currently in grid, so scrolling
			// moves the visible tab.
			scroolRect.content = grid.GetComponent<RectTransform> ();
			float height = length * 180;
			if (height < 1016) {
				grid.GetComponent<RectTransform> ().sizeDelta = new Vector2 (grid.GetComponent<RectTransform> ().sizeDelta.x, 1016);
				height = 1016;
			} else {
				float spacing = 371 - height / 2;
				grid.GetComponent<RectTransform> ().sizeDelta = new Vector2 (grid.GetComponent<RectTransform> ().sizeDelta.x, height);
				grid.transform.localPosition = new Vector3 (grid.transform.localPosition.x, spacing, 0);
			}
			for (int j = 0; j < length; j++) {
				var itemObj  = (SFSObject)arr.GetSFSObject (j);
				int id = itemObj.GetInt ("id");
				string packageName = string.Empty;
				// "pn" may arrive as a string or an int. If reading it as a string throws, it is
				// read as an int and converted to text.
				try{
					packageName = itemObj.GetUtfString ("pn");
				}catch(Exception){
					packageName = itemObj.GetInt ("pn").ToString();
				}
				double packagePrice = itemObj.GetDouble ("pr");
				string packageValue = string.Empty;
				// "pd" gets the same string-or-int fallback, but only an InvalidCastException
				// triggers it; any other exception propagates.
				try{
					packageValue = (itemObj.GetUtfString ("pd")).ToString();
				}catch (System.InvalidCastException){
					packageValue = itemObj.GetInt ("pd") + string.Empty;
				}
				string image = itemObj.GetUtfString ("piu");
				string packagdeEnum = itemObj.GetUtfString ("pen");
				// serverIds receives the enum in the same iteration that adds the cell, keeping
				// index i aligned with grid child i.
				serverIds.Add (packagdeEnum);
				print ("item name "+packagdeEnum);
				if (grid != null) {
					// Cell layout: under child 0 sit the icon (0/0/0), the name text (1), the
					// value text (2) and the price badge (3). The icon downloads in a coroutine,
					// and defaultMaleImage is passed with it.
					Image Newitem = Instantiate (GlobalScript.sceneManager.StoreCoinsCell) as Image;
					Newitem.transform.SetParent (grid.transform, false);
					Newitem.transform.localScale = new Vector3 (1f, 1f, 1f);
					Text textname = Newitem.transform.GetChild (0).GetChild (1).GetComponent<Text> ();
					Text textvalue = Newitem.transform.GetChild (0).GetChild (2).GetComponent<Text> ();
					textname.text = packageName;
					textvalue.text = packageValue + string.Empty;
					StartCoroutine (GlobalScript.coDownloadImage (Newitem.transform.GetChild (0).GetChild (0).GetChild (0).GetComponent<Image> (), image,0,GlobalScript.defaultMaleImage));
					// If storeProducts has a price for the lowercased enum, it is written now.
					// Otherwise the label waits for recieve_product or pricesResponse.
					foreach (string key in storeProducts.Keys) {
						if (key.Equals (packagdeEnum.ToLower ())) {
							string val = storeProducts [key];
							print ("val " + val);
							Newitem.transform.GetChild (0).GetChild (3).GetChild (0).GetComponent<Text>().text = val;
							Debug.Log (key + " = " + val);
							break;
						}
					}

					// Variables declared inside the loop body are fresh each iteration, so every
					// listener captures its own package. A click stores the name, enum, id and
					// price in GlobalScript for sendBuyToServer and the reward calculation. It
					// sets hasOldStorePackage to 1 (reset after any "PUR" response) and then buys
					// the lowercased enum.
					Newitem.transform.GetChild (0).GetComponent<Button> ().onClick.AddListener (delegate {
						bkName = packageName;
						bkPrice = packagePrice;
						GlobalScript.selectedPackageName = packagdeEnum;
						GlobalScript.packId = id;
						GlobalScript.selectedPackagePrice = bkPrice;
						PlayerPrefs.SetInt("hasOldStorePackage",1);
						PlayerPrefs.Save();
						purchaserScript.BuyProductID(packagdeEnum.ToLower ());
						return;
					});
				}
			}
		}
	}
	/// <summary>
	/// The checks run in order: returning from the map via HeartTimerScript first, then the
	/// map-scene flag, and otherwise the lobby. Only the lobby path drops productsSFSArray.
	/// </summary>
	public void goToLobby(){
		if (HeartTimerScript.fromMap) {
			HeartTimerScript.fromMap=false;
			GlobalScript.sceneManager.closeView (GlobalScript.SceneNames.MapScene.ToString());
		}
		else if (GlobalScript.isInMapScene) {
			GlobalScript.isInMapScene=false;
			GlobalScript.sceneManager.closeView (GlobalScript.SceneNames.MapScene.ToString());
		}
		else {
			GlobalScript.productsSFSArray=null;
			GlobalScript.sceneManager.closeView (GlobalScript.SceneNames.LobbyView.ToString());
		}
	}
	/// <summary>
	/// Provider 1 sends the receipt as "rd". Any other provider sends "sbid", "sbty" and "sbt".
	/// Provider, package id and purchase data are saved to PlayerPrefs before the request, and they
	/// are wiped only when a "PUR" response reports success.
	/// </summary>
	public void sendBuyToServer(int provider,int pckId,string subId,string subType,string subToken,string ReceiptData){
		print (provider + " pcd id " + pckId + " sub id " + subId + " type " + subType + " Token " + subToken);
		PlayerPrefs.SetInt ("storeProvider", provider);
		PlayerPrefs.SetInt ("storePckId", pckId);
		var param = new SFSObject ();
		param.PutInt ("prv", provider);
		param.PutInt ("pid", pckId);
		if (provider == 1) {
			print ("storeData " + ReceiptData);
			PlayerPrefs.SetString ("storeData", ReceiptData);
			param.PutUtfString ("rd", ReceiptData);
		} else{
			param.PutUtfString ("sbid", subId);
			param.PutUtfString ("sbty", subType);
			param.PutUtfString ("sbt", subToken);
			PlayerPrefs.SetString ("storeSubId", subId);
			PlayerPrefs.SetString ("storeSubType", subType);
			PlayerPrefs.SetString ("storeToken", subToken);
		}
		PlayerPrefs.Save ();
		sfs.Send(new ExtensionRequest("PUR", param));
	}
	/// <summary>
	/// Dispatches every server extension response by its "cmd" string. Commands not listed here are
	/// ignored.
	/// </summary>
	public void OnExtensionResponse(BaseEvent e) {
		if (e.Params ["cmd"].Equals ("PUR")) {
			SFSObject responseParams = (SFSObject)e.Params ["params"];
			print (" PUR Obj is : " + responseParams.GetDump());
			LoadingObj.gameObject.SetActive(false);
			// On a false "rsp" the loader is hidden and hasOldStorePackage is cleared, but the
			// saved purchase fields stay in PlayerPrefs.
			if (!responseParams.GetBool ("rsp")) {
			} 
			else{
				print("selecteeeeed " +GlobalScript.selectedPackageName + " PRICE "+GlobalScript.selectedPackagePrice);
				GlobalScript.sendAnalyticsLog("Store Item Purchased", GlobalScript.selectedPackageName,GlobalScript.selectedPackagePrice.ToString(),"Store View");
				// Removing the dot from the invariant-culture text gives an int. For example, 4.99
				// becomes "4.99", then 499. A whole price of 5.0 formats as "5" and becomes 5.
				string selectedPriceStr = GlobalScript.selectedPackagePrice.ToString(System.Globalization.CultureInfo.InvariantCulture);
				int selectedPrice = int.Parse(selectedPriceStr.Replace(".",string.Empty));
				// The saved receipt or subscription fields are cleared only here, after the server
				// confirms the purchase.
				PlayerPrefs.SetInt ("storeProvider", 0);
				PlayerPrefs.SetInt ("storePckId", 0);
				PlayerPrefs.SetString ("storeData", string.Empty);
				PlayerPrefs.SetString ("storeSubId", string.Empty);
				PlayerPrefs.SetString ("storeSubType", string.Empty);
				PlayerPrefs.SetString ("storeToken", string.Empty);
				PlayerPrefs.Save ();
			}
			PlayerPrefs.SetInt("hasOldStorePackage",0);
			PlayerPrefs.Save();
		}
		else if (e.Params ["cmd"].Equals ("CH") || e.Params ["cmd"].Equals ("SWS")) {
			SFSObject responseParams = (SFSObject)e.Params ["params"];
			if (responseParams.Size () != 0) {
				string sentCmd = string.Empty;
				string message = string.Empty;
				if (e.Params ["cmd"].Equals ("CH")) {
					sentCmd = "RCH";
					message = "Key.ChallengeYou";
				} else if (e.Params ["cmd"].Equals ("SWS")) {
					sentCmd = "RWS";
					message = "Key.ChallengeToWaiting";
				}
				print (e.Params ["cmd"] + " Obj is : " + responseParams.GetDump ());
				if (!responseParams.ContainsKey ("rsp")) {
					SFSObject msgObj = (SFSObject)responseParams.GetSFSObject ("god");
					string challengerName = msgObj.GetUtfString ("ufn");
					string challengerImage = msgObj.GetUtfString ("av");
					int challengerID = msgObj.GetInt ("sid");
					int flagId = msgObj.GetInt ("fid");
					// Only one challenge panel can exist; a challenge that arrives while one is
					// open gets no panel. The panel removes itself after 30 seconds unless accept
					// or refuse removes it first.
					if (GlobalScript.challengePanel == null) {
						var buttonsArr = GlobalScript.DrawChallengeViewPanel (viewPanel, challengerName, challengerImage,defaultImage,challengerID,flagId,message);
						StartCoroutine (GlobalScript.coDownloadImage (GlobalScript.challengerImage, msgObj.GetUtfString ("av"),2,defaultImage));
						StartCoroutine (destroyToastChallenge (GlobalScript.challengePanel));
						Button acceptBtn = buttonsArr [0];
						Button refuseBtn = buttonsArr [1];
						// Accept replies with 1 and refuse with 0, both to the same challenger id.
						// Either choice then removes the panel after 2 seconds.
						acceptBtn.onClick.AddListener (delegate {
							GlobalScript.acceptChallenge (sentCmd, challengerID, 1);
							StartCoroutine (destroyToast (GlobalScript.challengePanel));
							return;
						});
						refuseBtn.onClick.AddListener (delegate {
							GlobalScript.acceptChallenge (sentCmd, challengerID, 0);
							StartCoroutine (destroyToast (GlobalScript.challengePanel));
							return;
						});
					}
				} else if (responseParams.ContainsKey ("msg")) {
					Image toast = GlobalScript.showPopupToast (GlobalScript.currentLanguagesValues ["PlayerNoAvailable"]);
					GlobalScript.removeWarningPopup (toast);
				}
			} else {
				GlobalScript.isDefaultWaitingScene = false;
				GlobalScript.isWaitingForAccept = true;
				StartCoroutine (goToGameScene (.2f));
			}
		} else if (e.Params ["cmd"].Equals ("SM")) {
			var joinRes = (SFSObject)e.Params ["params"];
			print ("Obj SM  " + joinRes.GetDump ());
			GlobalScript.gameSceneSFSobject = joinRes;
			var userObj = joinRes.GetSFSObject ("god");
			GlobalScript.weaponsArr = (SFSArray)joinRes.GetSFSArray ("wps");
			GlobalScript.player2Name = userObj.GetUtfString ("ufn");
			GlobalScript.player2Title = userObj.GetUtfString ("ut");
			GlobalScript.playerColorId = joinRes.GetInt ("gcid");
			if (GlobalScript.playerColorId == 1) {
				Image toast = GlobalScript.showPopupToast  (GlobalScript.currentLanguagesValues ["Key.ChallengeAccepted"]);
				GlobalScript.removeWarningPopup (toast);
			}
			GlobalScript.player2Image = userObj.GetUtfString ("av");
			StartCoroutine(GlobalScript.coDownloadImage (GlobalScript.challengerImage, GlobalScript.player2Image,2,defaultImage));
			StartCoroutine (goToGameScene (1f));
		} else if (e.Params ["cmd"].Equals ("GCU")) {
			SFSObject resObj = (SFSObject)e.Params ["params"];
			print (" GCU Obj is : " + resObj.GetDump ());
			GlobalScript.connectedPlayers = (SFSArray)resObj.GetSFSArray ("scu");
			GlobalScript.connectedUsersCount = GlobalScript.connectedPlayers.Size ();
		} else if (e.Params ["cmd"].Equals ("FIS")) {
			SFSObject resObj = (SFSObject)e.Params ["params"];
			print (" FIS Obj is : " + resObj.GetDump ());
			Image onlineToast = GlobalScript.showOnlinePopup (viewPanel, resObj);
			Image onlineImage = onlineToast.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>();
			StartCoroutine(GlobalScript.coDownloadImage(onlineImage,resObj.GetUtfString("av"),2,defaultImage));
			StartCoroutine (removeOnlinePopup (onlineToast));
		} else if (e.Params ["cmd"].Equals ("REFR")) {
			SFSObject resObj = (SFSObject)e.Params ["params"];
			print (" REFR Obj is : " + resObj.GetDump ());
			string reqSenderName = resObj.GetUtfString ("ufn");
			string reqSenderImage = resObj.GetUtfString ("av");
			string message = resObj.GetUtfString ("msg");
			int flagId = resObj.GetInt ("fid");
			int playerId = resObj.GetInt ("id");
			Image friendReqPopup = GlobalScript.drawFriendRequestPopup (viewPanel, reqSenderName, playerId, flagId, message);
			Image reqSenderImag = friendReqPopup.transform.GetChild (0).GetChild (0).GetChild (0).GetChild (0).GetComponent<Image> ();
			StartCoroutine (GlobalScript.coDownloadImage (reqSenderImag, reqSenderImage,2,GlobalScript.defaultMaleImage));
		} else if (e.Params ["cmd"].Equals ("RFR")) {
			SFSObject resObj = (SFSObject)e.Params ["params"];
			print (" RFR Obj is : " + resObj.GetDump ());
			bool requestState = resObj.GetBool ("fa");
			string message = resObj.GetUtfString ("msg");
			Image toast = GlobalScript.showPopupToast (message);
			GlobalScript.removeWarningPopup (toast);
		} else if (e.Params ["cmd"].Equals ("RG")) {
			SFSObject resObj = (SFSObject)e.Params ["params"];
			print (" RG Obj is : " + resObj.GetDump ());
			Image toast = GlobalScript.drawGiftReceivedPanel (viewPanel, resObj);
			if (toast != null) {
				Image senderImage = toast.transform.GetChild (0).GetChild (0).GetChild (0).GetComponent<Image> ();
				StartCoroutine (GlobalScript.coDownloadImage (senderImage, resObj.GetUtfString ("av"),3,GlobalScript.defaultMaleImage));
			}
		} else if (e.Params ["cmd"].Equals ("QG")) {
			SFSObject resObj = (SFSObject)e.Params ["params"];
			print (" QG Obj is : " + resObj.GetDump ());
			Image toast = GlobalScript.drawGiftReceivedAction (viewPanel, resObj);
			Image giftImage = toast.transform.GetChild (0).GetChild (0).GetChild (0).GetChild (0).GetComponent<Image> ();
			StartCoroutine (GlobalScript.coDownloadImage (giftImage, resObj.GetUtfString ("av"),3,GlobalScript.defaultMaleImage));
		} else if (e.Params ["cmd"].Equals ("SH")) {
			SFSObject resObj = (SFSObject)e.Params ["params"];
			print (" Sh Obj is : " + resObj.GetDump ());
		} else if (e.Params ["cmd"].Equals ("RCH")) {
			SFSObject resObj = (SFSObject)e.Params ["params"];
			print (" RCH Obj is : " + resObj.GetDump ());
			bool isAccepted = resObj.GetBool ("cha");
			Image toast = null;
			if (!isAccepted) {
				toast = GlobalScript.showPopupToast (GlobalScript.currentLanguagesValues ["Key.ChallengeRejected"]);
			} else {
				toast = GlobalScript.showPopupToast (GlobalScript.currentLanguagesValues["Key.ChallengeAccepted"]);
			}
			if (toast != null) {
				GlobalScript.removeWarningPopup (toast);
			}
			print (" RCH Obj is : " + resObj.GetDump ());
			if (GlobalScript.challengePanel != null) {
				GlobalScript.challengePanel.gameObject.SetActive (false);
			}
		} else if (e.Params ["cmd"].Equals ("NUL")) {
			SFSObject resObj = (SFSObject)e.Params ["params"];
			string type = resObj.GetUtfString("type");
			Debug.Log("start or end" + type);
			string msg = resObj.GetUtfString("msg");
			Debug.Log("msg" + msg);
			GlobalScript.showPopupToast(msg);
		}  
	}
	IEnumerator removeOnlinePopup(Image onlinePlayerPopup){
		yield return new WaitForSeconds (4f);
		GlobalScript.removeOnlinePopup (onlinePlayerPopup);
	}
	/// <summary>
	/// The waiting-scene flag is cleared before the delay. After it, the client leaves
	/// GlobalScript.room, draws WaitingView as parent, and 1.3 seconds later removePrent destroys
	/// the parent panel's first child.
	/// </summary>
	IEnumerator goToGameScene(float seconds){
		GlobalScript.isDefaultWaitingScene=false;
		yield return new WaitForSeconds (seconds);
		sfs.Send (new LeaveRoomRequest (GlobalScript.room));
		GlobalScript.sceneManager.drawViewAsParent ("WaitingView");
		StartCoroutine (removePrent ());
	}
	IEnumerator removePrent(){
		yield return new WaitForSeconds (1.3f);
		Destroy (GlobalScript.sceneManager.parentPanel.transform.GetChild (0).gameObject);
	}
	/// <summary>
	/// Only the "Purchasing" state shows the loader; other states just print.
	/// </summary>
	public void updatedTransactions(string state){
		print (state);
		if (state.Equals ("Purchasing")) {
			LoadingObj.gameObject.SetActive (true);
		}
	}
	/// <summary>
	/// Reports a receipt as provider 1, using the package id that the cell click stored in
	/// GlobalScript.packId.
	/// </summary>
	public void Purchased(string trans){
		sendBuyToServer(1,GlobalScript.packId,string.Empty,string.Empty,string.Empty,trans);
	}
	public void removedTransactions(string state){
		print (state);
		LoadingObj.gameObject.SetActive (false);
	}
	private void removeAllItems(){
		for (int i = 0; i < viewPanel.gameObject.transform.childCount; i++) {
			Destroy (viewPanel.gameObject.transform.GetChild (i).gameObject);
		}
	}
	IEnumerator destroyToast(Image toastObj){
		yield return new WaitForSeconds(2f);
		GlobalScript.removePopupToast(toastObj);
	}
	/// <summary>
	/// Challenge panels stay up for 30 seconds, longer than the 2-second toasts.
	/// </summary>
	IEnumerator destroyToastChallenge(Image toastObj){
		yield return new WaitForSeconds(30f);
		GlobalScript.removePopupToast(toastObj);
	}
	/// <summary>
	/// The reward equals new server value minus old local value. For example, playerPoints "150"
	/// and a new "pt" of 250 give a coin reward of 100. The package type is picked by substring of
	/// the selected name, checked in order: "points", then "hearts", then "experience". Any other
	/// name falls back to coins.
	/// </summary>
	void OnUSER_VARIABLES_UPDATE(BaseEvent evt) {
		Debug.Log ("Hexa ON USER VARIABLE UPDATE : " + (string)evt.Params ["pt"]);
		print("before score "+GlobalScript.playerScore+" title " +GlobalScript.playerTitle + "points "+GlobalScript.playerPoints );
		int buyPoints = int.Parse (GlobalScript.playerPoints);
		int updatedCoinsValue = sfs.sfs.MySelf.GetVariable ("pt").GetIntValue ();
		GlobalScript.playerPoints = updatedCoinsValue +string.Empty;

		int scorePoints = int.Parse (GlobalScript.playerScore);
		string scoreStr = sfs.sfs.MySelf.GetVariable ("scr").GetIntValue ().ToString();
		GlobalScript.playerScore = scoreStr;
		string updatedTitle = (sfs.sfs.MySelf.GetVariable ("ut").GetStringValue ())+string.Empty;
		GlobalScript.playerTitle = updatedTitle;
		int updatedLifesValue = GlobalScript.heartsCount;
		int preLifeValue=GlobalScript.heartsCount;
		// Without "usl", both life values stay at the current count, so a hearts pack then shows a
		// reward of 0.
		if (sfs.sfs.MySelf.ContainsVariable ("usl")) {
			preLifeValue = GlobalScript.heartsCount;
			updatedLifesValue = sfs.sfs.MySelf.GetVariable ("usl").GetIntValue (); 
			GlobalScript.heartsCount = updatedLifesValue;
		}
		print ("updated score " + scoreStr + " title " + updatedTitle + " points " + updatedCoinsValue);
		if (GlobalScript.selectedPackageName.ToLower().Contains("points")) {
			rewardPanel.GetComponent<RewardScript> ().rewardImage = coinsSprite;
			rewardPanel.GetComponent<RewardScript> ().rewardValue = updatedCoinsValue-buyPoints;
		} else if (GlobalScript.selectedPackageName.ToLower().Contains("hearts")) {
			rewardPanel.GetComponent<RewardScript> ().rewardImage = heartSprite;
			rewardPanel.GetComponent<RewardScript> ().rewardValue = updatedLifesValue-preLifeValue;
		} else if (GlobalScript.selectedPackageName.ToLower().Contains("experience")) {
			rewardPanel.GetComponent<RewardScript> ().rewardImage = experienceSprite;
			rewardPanel.GetComponent<RewardScript> ().rewardValue = int.Parse (scoreStr)-scorePoints;
		} else {
			rewardPanel.GetComponent<RewardScript> ().rewardImage = coinsSprite;
			rewardPanel.GetComponent<RewardScript> ().rewardValue = updatedCoinsValue-buyPoints;
		}
		rewardPanel.gameObject.SetActive(true);
		// Only the coin and lives tabs refresh their balance text. The doubles and featured tabs
		// keep what they show.
		if (coinToggle.isOn) {
			textVariableYouHave.text = GlobalScript.currentLanguagesValues ["Key.youhavepointscoins"] + " " + updatedCoinsValue.ToString ();
		} else if (liveToggle.isOn) {
			textVariableYouHave.text = GlobalScript.currentLanguagesValues ["Key.youhavepointslives"] + " " + updatedLifesValue.ToString ();
		}
		// The new score, points and title are persisted so the next session starts from them.
		PlayerPrefs.SetString ("playerScore", GlobalScript.playerScore);
		PlayerPrefs.SetString ("playerPoints", GlobalScript.playerPoints);
		PlayerPrefs.SetString ("playerTitle", GlobalScript.playerTitle);
		PlayerPrefs.Save ();
	}
	/// <summary>
	/// Handles a loss reported by SmartFox. It shows the same toast and scene change as FixedUpdate
	/// but does not call Disconnect. Setting disconnected stops FixedUpdate from repeating the
	/// handling.
	/// </summary>
	void OnConnectionLost(BaseEvent e) {
		print ("OnConnection LOST CALLEEEDDD >>> ");
		GlobalScript.showPopupToast(GlobalScript.currentLanguagesValues["Key.ConnectionLost"]);
		StartCoroutine (goConnectionIsLost ());
		disconnected = true;
	}
	/// <summary>
	/// After 2 seconds, marks the connection as old and fades this view into the silent scene.
	/// </summary>
	IEnumerator goConnectionIsLost(){
		yield return new WaitForSeconds (2f);
		GlobalScript.isOldConnection = true;
		GlobalScript.sceneManager.fadeViewIn (this.gameObject, GlobalScript.SceneNames.SilentScene.ToString());
	}

	/// <summary>
	/// Listeners are removed before disconnecting, then the analytics session is stopped.
	/// </summary>
	void OnApplicationQuit() {
		sfs.sfs.RemoveAllEventListeners ();
		if (sfs.sfs.IsConnected) {
			sfs.sfs.Disconnect ();
		}
		GoogleAnalyticsV4.instance.StopSession();
	}

	/// <summary>
	/// A response containing "error" in any letter case is shown as a toast. Otherwise it is read
	/// as "token,subscriptionId". For example, "tok1,sub1" calls sendBuyToServer(2, packId, "sub1",
	/// "pr", "tok1", "").
	/// </summary>
	public void pluginCallBack(string response){
		print ("pluginCallBack store response : " + response);
		if (response.ToLower().Contains("error")) {
			Image toast = GlobalScript.showPopupToast (response);
			GlobalScript.removeWarningPopup (toast);
		} else {
			sfs.Caller = this;
			string[] arr = response.Split (',');
			sendBuyToServer (2, GlobalScript.packId, arr [1], "pr", arr [0], string.Empty);
		}
	}
	/// <summary>
	/// Expects five comma-separated fields: SKU, transaction id, price, currency and name. An empty
	/// response logs nothing. double.Parse reads the price using the current culture.
	/// </summary>
	public void inappCallback(string reponse){
		if (!reponse.Equals (string.Empty)) {
			string[] arr = reponse.Split (',');
			string id = arr [0];
			string ids = arr [1];
			string price = arr [2];
			string currency = arr [3];
			string name = arr [4];
			print ("UNITY "+id + " " + ids + " " + price + " " + name);
			GoogleAnalyticsV4.instance.LogItem(new ItemHitBuilder().SetTransactionID(ids).SetName(name) .SetSKU(id).SetCategory("Hexa Item").SetPrice(double.Parse(price)).SetQuantity(1L).SetCurrencyCode(string.Empty));
		}
	}
	public void pushNotificationResponse(string response){
		print ("push notification response "+ response);
		Image toast = GlobalScript.drawAdminMessage(viewPanel , response);
		GlobalScript.removeWarningPopup(toast);
	}
	/// <summary>
	/// Expects "id1/id2 AND price1/price2", where ids and prices pair by position. For example,
	/// "a/b AND 1/2" writes "2" on the cell whose serverIds entry is "B". Matching then runs as in
	/// recieve_product.
	/// </summary>
	public void pricesResponse(string response){
		print ("PricesResponce "+ response);
		print ("PricesResponce After " + response);
		string[] arr = response.Split (new string[]{ " AND " }, StringSplitOptions.None);
		string idsStr = arr [0];
		string pricesStr = arr [1];
		string[] idsArr = idsStr.Split ('/');
		string[] pricesArr = pricesStr.Split ('/');
		for (int i = 0; i < grid.transform.childCount; i++) {
			string id = serverIds[i].ToLower().ToString ();
			for (int j = 0; j < idsArr.Length; j++) {
				string name = idsArr [j].ToLower ();
				if (id.Equals (name)) {
					Image obj = grid.transform.GetChild (i).GetChild (0).GetChild (3).GetComponent<Image> ();
					obj.gameObject.SetActive (true);
					Text t = grid.transform.GetChild (i).GetChild (0).GetChild (3).GetChild (0).GetComponent<Text> ();
					t.text = pricesArr [j];
					print ("priceList[i] " + pricesArr [j]);
					break;
				}
			}
		}
	}
	/// <summary>
	/// An empty response leaves the previously selected currency unchanged.
	/// </summary>
	public void pricesResponseCurrency(string response){
		print ("Product currency "+ response);
		if (!response.Equals (string.Empty)) {
			GlobalScript.selectedPackageCurrency = response;
		}
	}
	void OnADMIN_MESSAGE(BaseEvent evt) {
		Debug.Log ("ON ADMIN MESSAGE : " + (string)evt.Params ["message"]);
		Image toast = GlobalScript.showPopupToast((string)evt.Params ["message"]);
		GlobalScript.removeWarningPopup (toast);
	}
	/// <summary>
	/// After each add, Distinct drops duplicates by the User type's equality and replaces userList
	/// with a new list.
	/// </summary>
	void OnUserEnterRoom(BaseEvent evt){
		print ("OnUserEnterRoom event : " + evt.Params);
		User user = (User)evt.Params ["user"];
		GlobalScript.userList.Add (user);
		GlobalScript.userList=GlobalScript.userList.Distinct().ToList();
	}
	/// <summary>
	/// List.Remove removes the first matching entry and does nothing if the user is absent.
	/// </summary>
	void OnUSER_EXIT_ROOM(BaseEvent evt){
		print ("OnUSER_EXIT_ROOM event : " + evt.Params);
		User user = (User)evt.Params ["user"];
		GlobalScript.userList.Remove (user);
	}
}

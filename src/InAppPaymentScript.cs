/*
 * Fetches the in-app package lists from the game server, passes their product IDs to the purchase
 * script, and handles purchase replies. loadInAppData registers a response listener on the current
 * GlobalScript connection and sends a GAP request. FixedUpdate pumps that connection's event queue
 * so replies get handled. A GAP reply fills the package arrays and productsIDS, then starts
 * purchase setup. A PUR reply, handled only while no NewStore object exists, resets the saved
 * store-purchase preferences.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using Facebook.Unity;

using Sfs2X;
using Sfs2X.Core;
using LitJson;
using Sfs2X.Requests;
using Sfs2X.Entities.Data;
using ArabicSupport;
using Firebase;
using Firebase.Analytics;
using SmartLocalization;

using CompleteProject;

public class InAppPaymentScript : MonoBehaviour
{
	private SmartFoxConnection sfsObj;

	public SFSArray arrFeatured;
	public SFSArray arrLives;
	public SFSArray arrDoubles;
	public SFSArray arrCoins;

	public int points;
	public int lives;
	public int doubles;

	public Purchaser purchaserScript;


	public Sprite heartSprite, coinsSprite, experienceSprite;


	private string packagesIdentifers = string.Empty;
	void Awake()
	{
		// Keeps this object alive across scene loads, so its listener and package data survive
		// scene changes.
		DontDestroyOnLoad(gameObject);
	}

	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
	}

	public void loadInAppData()
	{
		// GAP and PUR replies are heard beside sfs.Caller, which stays the view's so that it keeps
		// its own replies and pushes; once per connection, so a reply is handled once.
		if (sfsObj != GlobalScript.sfs)
		{
			sfsObj = GlobalScript.sfs;
			sfsObj.sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, OnExtensionResponse);
		}

		ISFSObject req = new SFSObject();
		sfsObj.Send(new ExtensionRequest("GAP", req));
	}



	// Fixed update is called in sync with physics
	void FixedUpdate()
	{
		// The field stays null until loadInAppData first runs, so no events are pumped before
		// that.
		if (sfsObj != null)
		{
			// Queued client events are dispatched here, which is where OnExtensionResponse gets
			// called.
			sfsObj.sfs.ProcessEvents();
		}
	}

	//Loading points
	public void OnExtensionResponse(BaseEvent e)
	{

		// Product IDs are collected from featured, lives, experience and coins in that order, each
		// from its "pen" field; each GAP reply replaces the earlier list.
		if (e.Params["cmd"].Equals("GAP") == true)
		{
			// Both the joined ID string and productsIDS are cleared first, so IDs from an earlier
			// reply never carry over.
			packagesIdentifers = string.Empty;
			purchaserScript.productsIDS.Clear();
			SFSObject responseObj = (SFSObject)e.Params["params"];
			print(" GAP Obj is : " + responseObj.GetDump());
			arrFeatured = (SFSArray)responseObj.GetSFSArray("featured");
			arrLives = (SFSArray)responseObj.GetSFSArray("lives");
			// The server keys do not match the field names: doubles come from "experience" and
			// "score".
			arrDoubles = (SFSArray)responseObj.GetSFSArray("experience");
			arrCoins = (SFSArray)responseObj.GetSFSArray("coins");
			points = responseObj.GetInt("ponts");
			lives = responseObj.GetInt("hearts");
			doubles = responseObj.GetInt("score");
			for (var i = 0; i < arrFeatured.Size(); i++)
			{
				// This local sfsObj hides the connection field of the same name inside the loop.
				SFSObject sfsObj = (SFSObject)arrFeatured.GetSFSObject(i);
				string itemPackageLbl = sfsObj.GetUtfString("pen");
				if (packagesIdentifers.Equals(string.Empty))
				{
					packagesIdentifers = itemPackageLbl;
				}
				else
				{
					packagesIdentifers = packagesIdentifers + "," + itemPackageLbl;
				}
				purchaserScript.productsIDS.Add(itemPackageLbl);
				print(" identifies " + packagesIdentifers);
			}

			for (var i = 0; i < arrLives.Size(); i++)
			{
				SFSObject sfsObj = (SFSObject)arrLives.GetSFSObject(i);
				string itemPackageLbl = sfsObj.GetUtfString("pen");
				if (packagesIdentifers.Equals(string.Empty))
				{
					packagesIdentifers = itemPackageLbl;
				}
				else
				{
					packagesIdentifers = packagesIdentifers + "," + itemPackageLbl;
				}
				print(" identifies " + packagesIdentifers);
				purchaserScript.productsIDS.Add(itemPackageLbl);
			}
			for (var i = 0; i < arrDoubles.Size(); i++)
			{
				SFSObject sfsObj = (SFSObject)arrDoubles.GetSFSObject(i);
				string itemPackageLbl = sfsObj.GetUtfString("pen");
				if (packagesIdentifers.Equals(string.Empty))
				{
					packagesIdentifers = itemPackageLbl;
				}
				else
				{
					packagesIdentifers = packagesIdentifers + "," + itemPackageLbl;
				}
				print(" identifies " + packagesIdentifers);
				purchaserScript.productsIDS.Add(itemPackageLbl);
			}
			for (var i = 0; i < arrCoins.Size(); i++)
			{
				SFSObject sfsObj = (SFSObject)arrCoins.GetSFSObject(i);
				string itemPackageLbl = sfsObj.GetUtfString("pen");
				if (packagesIdentifers.Equals(string.Empty))
				{
					packagesIdentifers = itemPackageLbl;
				}
				else
				{
					packagesIdentifers = packagesIdentifers + "," + itemPackageLbl;
				}
				print(" identifies " + packagesIdentifers);
				purchaserScript.productsIDS.Add(itemPackageLbl);
			}

			// This runs only after all four lists have been added, so purchase setup sees the full
			// ID list.
			purchaserScript.initINAPP();



		}
		else if (e.Params["cmd"].Equals("PUR") == true)
		{
			// PUR replies are ignored while a GameObject named NewStore is present in the scene.
			if (GameObject.Find("NewStore") == null)
			{

				SFSObject responseObj = (SFSObject)e.Params["params"];
				print(" PUR Obj is : " + responseObj.GetDump());
				if (!responseObj.GetBool("rsp"))
				{
				}
				else
				{
					// The invariant culture keeps "." as the decimal separator. Then 4.99 gives
					// "499", which is 499, but 5 gives "5", which is 5, so the result depends on
					// how many decimals the price has.
					string amt = GlobalScript.selectedPackagePrice.ToString(System.Globalization.CultureInfo.InvariantCulture);
					int value = int.Parse(amt.Replace(".", string.Empty));

					// On a positive reply, the saved record of a pending store purchase is reset
					// to empty values.
					PlayerPrefs.SetInt("storeProvider", 0);
					PlayerPrefs.SetInt("storePckId", 0);
					PlayerPrefs.SetString("storeData", string.Empty);
					PlayerPrefs.SetString("storeSubId", string.Empty);
					PlayerPrefs.SetString("storeSubType", string.Empty);
					PlayerPrefs.SetString("storeToken", string.Empty);
					PlayerPrefs.Save();
				}

				// This flag is cleared whether rsp was true or false.
				PlayerPrefs.SetInt("hasOldStorePackage", 0);
				PlayerPrefs.Save();
			}
		}

	}

	private void OnUSER_VARIABLES_UPDATE(BaseEvent evt)
	{
	}
}

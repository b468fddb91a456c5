// Stand-in for BridgeClass, the game's Android plug-in bridge (mail, local notifications, GPS
// settings, native keyboard, store prices and purchases, app version, Google sign-in, analytics).
// Requests are recorded in public static lists; answers go, as the plug-in's did, to a named
// object's method on the next engine frame. Store prices come from the store's catalogue
// (stubs/UnityEngine/store_catalogue.json, read by the billing stand-in); purchases answer unpaid.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class BridgeClass
{
    public sealed class Mail
    {
        public string To;
    }

    public sealed class Notification
    {
        /// <summary>"hearts", "map" or "reminder".</summary>
        public string Kind;
        /// <summary>When it fires, as the caller gave it (days for reminders; minutes or seconds
        /// for hearts and map, depending on the caller).</summary>
        public int Delay;
    }

    public sealed class PurchaseRequest
    {
        public string Sku;
    }

    // ---- records ----

    public static readonly List<Mail> Mails = new List<Mail>();
    public static readonly List<Notification> Notifications = new List<Notification>();
    public static readonly List<PurchaseRequest> Purchases = new List<PurchaseRequest>();
    /// <summary>Event names given to DoLogEvent.</summary>
    public static readonly List<string> LoggedEvents = new List<string>();
    /// <summary>How many times the GPS settings page was opened.</summary>
    public static int GpsSettingsOpened;

    // ---- settings ----

    /// <summary>The version the store has: $GAME_STORE_VERSION, else Application.version.</summary>
    public static string StoreVersion => Environment.GetEnvironmentVariable("GAME_STORE_VERSION") ?? Application.version;

    // ---- mail ----

    public static void SendMail(string to, string language, string text, string screen)
    {
        Mails.Add(new Mail { To = to });
        Console.WriteLine("mail: to " + to + " subject " + screen + " (" + language + "): " + text);
    }

    // ---- local notifications ----

    public static void setHeartLocalNotification(int delay, string message, string objectName)
    {
        Notifications.Add(new Notification { Kind = "hearts", Delay = delay });
    }

    public static void setMapLocalNotification(int delay, string message, string objectName)
    {
        Notifications.Add(new Notification { Kind = "map", Delay = delay });
    }

    public static void localNotification(int[] fireDays, string[] messages)
    {
        for (int i = 0; i < fireDays.Length && i < messages.Length; i++)
        {
            Notifications.Add(new Notification { Kind = "reminder", Delay = fireDays[i] });
        }
    }

    // ---- GPS ----

    /// <summary>Opens the location settings; on the way back the page answers gpsPluginCallback to
    /// the object: "enabled" when the device's location is on (GAME_LOCATION), else "cancel".</summary>
    public static void OpenGPSSettingsView(string objectName)
    {
        GpsSettingsOpened++;
        Debug.Log("BridgeClass: location settings opened");
        Answer(objectName, "gpsPluginCallback", Input.location.isEnabledByUser ? "enabled" : "cancel");
    }

    // ---- native keyboard ----

    public static bool KeyboardOpen { get; private set; }

    public static string CurrentText { get; private set; } = string.Empty;

    public static void ToggleKeyBoard(bool open, string objectName)
    {
        KeyboardOpen = open;
    }

    public static void ClearText()
    {
        CurrentText = string.Empty;
    }

    public static string GetCurrentText()
    {
        return CurrentText;
    }

    /// <summary>
    /// Types into the open keyboard: it then holds text, which androidInputReshaper reads each
    /// frame through GetCurrentText. With done, the person also presses Done: the keyboard closes
    /// and the PlayerPrefs key "InputField" is set to 1, the plug-in's done signal. Answers false
    /// when no keyboard is open.
    /// </summary>
    public static bool TypeText(string text, bool done = true)
    {
        if (!KeyboardOpen) return false;
        CurrentText = text ?? string.Empty;
        if (done)
        {
            KeyboardOpen = false;
            PlayerPrefs.SetInt("InputField", 1);
            PlayerPrefs.Save();
        }
        return true;
    }

    // ---- app and store ----

    /// <summary>Asks the store for its version of the app: answers StoreVersion to the object's method.</summary>
    public static void getApplicationVersion(string objectName, string method, string storeUrl)
    {
        Answer(objectName, method, StoreVersion);
    }

    /// <summary>How the app was launched (from which notification). A plain launch: nothing to
    /// answer, and no object in src has a method for it.</summary>
    public static void getSceneType(string objectName)
    {
    }

    /// <summary>Answers recieve_product("sku,price") for each SKU of the comma-separated list
    /// that has a price in the store's catalogue, then recieve_product("finish").</summary>
    public static void getPricesList(string skus, string objectName)
    {
        foreach (var sku in (skus ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
        {
            if (UnityEngine.Purchasing.UnityPurchasing.Catalogue.TryGetValue(sku.Trim(), out var price))
                Answer(objectName, "recieve_product", sku.Trim() + "," + price);
        }
        Answer(objectName, "recieve_product", "finish");
    }

    /// <summary>Starts a purchase. Nothing is paid here: the object's purchase callback,
    /// pluginCallBack, gets an error.</summary>
    public static void sendInapp(string sku, string type, string objectName, string screen)
    {
        Purchases.Add(new PurchaseRequest { Sku = sku });
        Answer(objectName, "pluginCallBack", "Error: the purchase of " + sku + " was not completed");
    }

    // ---- Google sign-in ----

    /// <summary>Signs in with Google: answers receiveGooglePlusAccessToken(token) to the object, the
    /// token of the device's Google account ($GAME_GOOGLE_TOKEN, else the test account's).</summary>
    public static void GooglePlusLogin(string objectName)
    {
        Answer(objectName, "receiveGooglePlusAccessToken", Environment.GetEnvironmentVariable("GAME_GOOGLE_TOKEN") ?? "ya29.TestGoogleAccessToken0001");
    }

    // ---- analytics ----

    public static void DoLogEvent(string eventName)
    {
        LoggedEvents.Add(eventName);
    }

    /// <summary>Sends value to the named object's method on the next frame, as UnitySendMessage does.</summary>
    static void Answer(string objectName, string method, string value)
    {
        Engine.Post(() =>
        {
            var target = GameObject.Find(objectName);
            if (target == null)
                Debug.LogWarning("BridgeClass: no object named " + objectName + " for " + method);
            else
                target.SendMessage(method, value);
        });
    }
}

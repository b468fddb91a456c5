/*
 * Wraps a SmartFox client. The constructor registers handlers for connection, login, room, user,
 * message and log events, reads the host and ports from Firebase Remote Config into both the
 * connection settings and GlobalScript, and then connects. When the connection succeeds,
 * OnConnection builds the login parameters and sends a LoginRequest. For silent login these are a
 * stored database id; otherwise they are social network credentials, location and a language code.
 * Most handlers pass the event on to the Caller MonoBehaviour by SendMessage, under the handler's
 * own name, so Caller must be assigned before events are dispatched. Connection failures are
 * reported through static flags on SilentLogin, LoginSceneScript and LobbyScene.
 */
using System;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine;
using Sfs2X.Util;
using LitJson;
using Firebase.RemoteConfig;
using Firebase.Analytics;
using Sfs2X.Logging;

public class SmartFoxConnection
{
    /// <summary>
    /// When true, OnConnection adds a "ta" flag to the login parameters; it is read only when the
    /// connection succeeds, so it must be set before then.
    /// </summary>
    public bool isOldConnection = false;
	/// <summary>
	/// Target of every SendMessage forward; most forwarding handlers use it without a null check.
	/// </summary>
	public MonoBehaviour Caller;
	public SmartFox sfs;
    private string session_id = GlobalScript.sessionId;

    /// <summary>
    /// Read by OnConnection for a non-silent login; socialId is also sent as the user name of the
    /// LoginRequest.
    /// </summary>
    public string socialNetwork = string.Empty;
    public string accessToken = string.Empty;
    public string secretKey = string.Empty;
    public string socialId = string.Empty;
	// Use this for initialization
    public SmartFoxConnection()
    {
        
            sfs = new SmartFox();

            sfs.Debug = true;
            Debug.Log("sfs version : " + sfs.Version);
            sfs.AddEventListener(SFSEvent.CONNECTION, OnConnection);
            sfs.AddEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
            sfs.AddEventListener(SFSEvent.HANDSHAKE, OnHANDSHAKE);
            sfs.AddEventListener(SFSEvent.LOGIN, OnLogin);
            sfs.AddEventListener(SFSEvent.LOGIN_ERROR, OnLOGIN_ERROR);
            sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, OnExtensionResponse);
            sfs.AddEventListener(SFSEvent.ROOM_JOIN, onRoomJoin);
            sfs.AddEventListener(SFSEvent.ROOM_VARIABLES_UPDATE, OnROOM_VARIABLES_UPDATE);
            sfs.AddEventListener(SFSEvent.ROOM_JOIN_ERROR, OnROOM_JOIN_ERROR);
            sfs.AddEventListener(SFSEvent.LOGOUT, OnLogout);
            sfs.AddEventListener(SFSEvent.USER_VARIABLES_UPDATE, OnUSER_VARIABLES_UPDATE);
            sfs.AddEventListener(SFSEvent.USER_ENTER_ROOM, OnUserEnterRoom);
            sfs.AddEventListener(SFSEvent.USER_EXIT_ROOM, OnUSER_EXIT_ROOM);
            sfs.AddEventListener(SFSEvent.ADMIN_MESSAGE, OnADMIN_MESSAGE);
            sfs.AddEventListener(SFSEvent.CONFIG_LOAD_SUCCESS, onConfigLoadSuccess);
            sfs.AddEventListener(SFSEvent.CONFIG_LOAD_FAILURE, onConfigLoadFailure);
            sfs.AddLogListener(LogLevel.INFO, OnInfoMessage);
            sfs.AddLogListener(LogLevel.WARN, OnWarnMessage);
            sfs.AddLogListener(LogLevel.ERROR, OnErrorMessage);
            sfs.AddEventListener(SFSEvent.PUBLIC_MESSAGE, OnPublicMessage);
        // Int32.Parse throws FormatException if a remote port value is not an integer, which ends
        // construction before Connect is reached.
        var cfg = new ConfigData();

            cfg.Host = FirebaseRemoteConfig.GetValue("HostIP").StringValue;
	    // BlueBox lets the client fall back to HTTP tunnelling over the HTTP/HTTPS ports when a
	    // plain socket cannot be opened.
	    cfg.UseBlueBox = true;
      cfg.HttpPort = Int32.Parse(FirebaseRemoteConfig.GetValue("HTTP").StringValue.ToString());
      cfg.HttpsPort = Int32.Parse(FirebaseRemoteConfig.GetValue("HTTPS").StringValue.ToString());
	cfg.Port = Int32.Parse(FirebaseRemoteConfig.GetValue("ServerPort").StringValue.ToString());

            cfg.Zone = GlobalScript.zoneName;
            // Copies the same remote values into GlobalScript statics, so other code sees the
            // settings that this connection used.
            GlobalScript.HostIP = FirebaseRemoteConfig.GetValue("HostIP").StringValue;
            GlobalScript.ServerPort = Int32.Parse(FirebaseRemoteConfig.GetValue("ServerPort").StringValue.ToString());
            GlobalScript.HTTP = Int32.Parse(FirebaseRemoteConfig.GetValue("HTTP").StringValue.ToString());
            GlobalScript.HTTPS = Int32.Parse(FirebaseRemoteConfig.GetValue("HTTPS").StringValue.ToString());
            // In thread-safe mode, events are queued and only dispatched when ProcessEvents is
            // called, so every handler here runs on whichever thread pumps Update or FixedUpdate.
            sfs.ThreadSafeMode = true;
          
            // Connect is asynchronous; success or failure arrives later as the CONNECTION event
            // handled by OnConnection.
            sfs.Connect(cfg);
           
            Debug.Log("sfs.connect called");
            



    }
   
   

    /// <summary>
    /// Only info messages containing "refused" matter: they mark the silent login as failed, and
    /// all others are ignored.
    /// </summary>
    private void OnInfoMessage(BaseEvent evt)
    {
        if (evt.Params["message"].ToString().Contains("refused"))
        {
            Debug.Log("OnInfoMessage " + evt.Params["message"]);
            SilentLogin.connectionFailed = true;
        }
    }
    private void OnPinPongRecieved(BaseEvent evt)
    {
        Debug.Log("ping pong " + evt);
        Caller.SendMessage("OnPinPongRecieved", evt);
    }

    /// <summary>
    /// Logs every warning, but, as with info messages, only text containing "refused" sets the
    /// failure flag.
    /// </summary>
    private void OnWarnMessage(BaseEvent evt)
    {
        Debug.Log("OnWarnMessage " + evt.Params["message"]);
        if (evt.Params["message"].ToString().Contains("refused"))
        {
            Debug.Log("OnWarnMessage " + evt.Params["message"]);
            SilentLogin.connectionFailed = true;
        }
    }
    /// <summary>
    /// The message parameter is cast to string before the whole event is forwarded to Caller.
    /// </summary>
    private void OnErrorMessage(BaseEvent evt)
    {
        Debug.Log("OnErrorMessage " + evt.Params["message"]);

        string message = (string)evt.Params["message"];
        Debug.Log("ERROR " + message);
        Caller.SendMessage("OnErrorMessage", evt);
    }

    private void onConfigLoadSuccess(BaseEvent evt)
    {
        Debug.Log("onConfigLoadSuccess");
    }

    private void onConfigLoadFailure(BaseEvent evt)
    {
        Debug.Log("onConfigLoadFailure");
    }

    // Indicate if we are currently connected to Smartfox Server
    public bool IsConnected()
    {
      
            // A connection still in progress counts as connected, so this returns true between
            // Connect and the CONNECTION event.
            return sfs.IsConnected || sfs.IsConnecting;
        
    }

    // Send a request to Smartfox Server
    public void Send(IRequest req)
    {

            // Forwards straight to the client with no connection check.
            sfs.Send(req);
        
    }

    // --------------------------------
    // Smartfox Event Handlers Delegate
    // --------------------------------

    // Handle connection requests
    private void OnConnection(BaseEvent e)
    {
        Debug.Log("OnConnection");
        if ((bool)e.Params["success"])
        {
          
            
                // Caller is notified of the connection before the login request is built and sent.
                Caller.SendMessage("OnConnection", e);
                Debug.Log("onconnection");
                SFSObject loginParams = new SFSObject();
                // Silent login sends only the stored database id; int.Parse throws if the saved
                // "userDBID" is not numeric.
                if (GlobalScript.isSilentLogin)
                {
                    loginParams.PutInt("id", int.Parse(PlayerPrefs.GetString("userDBID")));
                    Debug.Log("ISsilent " + GlobalScript.isSilentLogin + " Social id " + this.socialId);

                }
                else
                {
                // A non-silent login sends the network name, location and that network's
                // credentials: facebook sends token and sid, twitter sends token, secret and sid,
                // and gplus sends only its token. Any other network name sends no credentials.
                loginParams.PutUtfString("s", this.socialNetwork);

                var lon = GlobalScript.lon;
                var lat = GlobalScript.lat;
                loginParams.PutDouble("lon", lon);
                loginParams.PutDouble("lat", lat);
                if (this.socialNetwork.Equals("facebook"))
                {
                    
                    loginParams.PutUtfString("ft", this.accessToken);
                    loginParams.PutUtfString("sid", this.socialId);
                    
                   
                }
                else if (this.socialNetwork.Equals("twitter"))
                {
                    loginParams.PutUtfString("tt", this.accessToken);
                    loginParams.PutUtfString("ts", this.secretKey);
                    loginParams.PutUtfString("sid", this.socialId);
                    
                }
                else if(this.socialNetwork.Equals("gplus"))
                {
                    Debug.Log("SmartFox google access token received");
                    loginParams.PutUtfString("gt", this.accessToken);
                   
                }
                // Maps the selected language name case-insensitively to a code; for example
                // "Spain" lowers to "spain" and gives "es". Unrecognised names fall back to "en".
                string lan = string.Empty;
                if (GlobalScript.selectedLanguage.ToLower().Equals("english"))
                {
                    lan = "en";
                }
                else if (GlobalScript.selectedLanguage.ToLower().Equals("arabic"))
                {
                    lan = "ar";
                }
                else if (GlobalScript.selectedLanguage.ToLower().Equals("russian"))
                {
                    lan = "ru";
                }
                else if (GlobalScript.selectedLanguage.ToLower().Equals("spanish") || GlobalScript.selectedLanguage.ToLower().Equals("spain"))
                {
                    lan = "es";
                }
                else if (GlobalScript.selectedLanguage.ToLower().Equals("chinese"))
                {
                    lan = "ch";
                }
                else if (GlobalScript.selectedLanguage.ToLower().Equals("french"))
                {
                    lan = "fr";
                }
                else
                {
                    lan = "en";
                }
                loginParams.PutUtfString("lid", lan);
                }




            // The "ta" key is present only when true; when false it is left out rather than sent
            // as false.
            if (isOldConnection)
            {
                loginParams.PutBool("ta", isOldConnection);
            }
            
            Debug.Log("UserDevice token " + GlobalScript.deviceToken);
                // The device token, login version and platform are added for both silent and
                // social logins.
                loginParams.PutUtfString("udk", GlobalScript.deviceToken);
            loginParams.PutInt("nlvn", GlobalScript.loginVersionNumber);

            loginParams.PutUtfString("udt", "android");
               
                // socialId is the user name even for silent login, with an empty password; the
                // LOGIN or LOGIN_ERROR event carries the result.
                sfs.Send(new LoginRequest(socialId, string.Empty, GlobalScript.zoneName, loginParams));
                Debug.Log(sfs.IsConnected);

        }
        else
        {
            Debug.Log("Connection Failed");
            string error = (String)e.Params["errorMessage"];
            Debug.Log("error : " + error);
            // Messages mentioning an unreachable network or an HTTP connection select the
            // no-internet text; anything else gets the generic connection text.
            if(error.ToLower().Contains("network is unreachable") || error.ToLower().Contains("http connection"))
            {
                GlobalScript.errorMessage = GlobalScript.currentLanguagesValues["Key.NoInternetConnection"];
            }
            else
            {
                GlobalScript.errorMessage = GlobalScript.currentLanguagesValues["Key.ConnectionUnkown"];
            }
          
            // Both scene flags are set on every failure; the lobby flag is set only while the
            // player is in the lobby.
            SilentLogin.connectionFailed = true;
            LoginSceneScript.connectionFailed = true;
            if (LobbyScene.inLobby)
            {
                Debug.Log("in lobby " + LobbyScene.inLobby);
                LobbyScene.connectionIsFailed = true;
            }
        }
    }
  

    // Handles disconnection events
    private void OnConnectionLost(BaseEvent e)
    {
        
            Debug.Log("Connection was lost, Reason: ");
            // The current room is cleared before Caller is notified, so its handler already sees
            // no room.
            GlobalScript.room = null;
            Caller.SendMessage("OnConnectionLost", e);
        
    }

    private void OnHANDSHAKE(BaseEvent e)
    {
        Debug.Log("handshake");
    }

    // Handles logins
    private void OnLogin(BaseEvent e)
    {

        Debug.Log("onlogin ");
        // Resets the static GlobalScript flag, not this instance's isOldConnection field.
        GlobalScript.isOldConnection = false;
        Caller.SendMessage("OnLogin", e);
    }

    private void OnLOGIN_ERROR(BaseEvent e)
    {
        Debug.Log("logged error " + e.Params["errorMessage"]);
        Caller.SendMessage("OnLOGIN_ERROR", e);
    }

    private void onRoomJoin(BaseEvent e)
    {



        Debug.Log("Room Join " + (string)e.Params["reason"]);
        Caller.SendMessage("onRoomJoin", e);


    }

    private void OnROOM_VARIABLES_UPDATE(BaseEvent e)
    {
        Debug.Log((string)e.Params["reason"]);
    }

    private void OnROOM_JOIN_ERROR(BaseEvent e)
    {
        Debug.Log((string)e.Params["reason"]);
    }

    /// <summary>
    /// Dispatches queued events just as Update does; with thread-safe mode on, handlers run only
    /// when one of these pumps is called.
    /// </summary>
    private void FixedUpdate()
    {
        if (sfs != null)
        {
            
             sfs.ProcessEvents();
        }
    }

    private void OnUSER_VARIABLES_UPDATE(BaseEvent e)
    {
        // This handler and OnExtensionResponse are the only ones that skip forwarding when Caller
        // is null.
        if (Caller != null)
        {
            Caller.SendMessage("OnUSER_VARIABLES_UPDATE", e);
        }
    }

    private void OnUserEnterRoom(BaseEvent e)
    {
        Caller.SendMessage("OnUserEnterRoom", e);
    }

    public void OnUSER_EXIT_ROOM(BaseEvent e)
    {
        Caller.SendMessage("OnUSER_EXIT_ROOM", e);
    }
    private void OnADMIN_MESSAGE(BaseEvent e)
    {
        Caller.SendMessage("OnADMIN_MESSAGE", e);
    }


    private void OnExtensionResponse(BaseEvent e)
    {

        if (Caller != null)
            Caller.SendMessage("OnExtensionResponse", e);
    }

    public void OnLogout(BaseEvent evt)
    {
        Debug.Log("logged out " + evt.Params[string.Empty]);
        Caller.SendMessage("OnLogout", evt);
    }

    public void Update()
    {
        // Connection failure and loss arrive while not connected, so events are pumped regardless.
        if (sfs!=null)
        {
            sfs.ProcessEvents();
        }

    }
     public void OnPublicMessage(BaseEvent evt)
    {
        Caller.SendMessage("OnPublicMessage", evt);
    }

    /// <summary>
    /// The client is torn down and the analytics session stopped only if a connection is still open
    /// at quit.
    /// </summary>
    void OnApplicationQuit()
    {
        if (sfs.IsConnected)
        {
            sfs.Disconnect();
            sfs.KillConnection();
            sfs.KillConnection();
            GoogleAnalyticsV4.instance.StopSession();
        }
    }

}

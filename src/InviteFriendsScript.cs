using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Facebook.Unity;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;

/// <summary>
/// Invites Facebook friends to the game (on the Main Camera, beside SceneManager). The SDK is
/// started and the player signed in first when needed; a request that reached at least one friend
/// is reported to the server with "GIFF", whose reply the invite view shows.
/// </summary>
public class InviteFriendsScript : MonoBehaviour
{
    public void inviteFriends()
    {
        if (!FB.IsInitialized)
        {
            FB.Init(OnInitComplete, OnHideUnity);
        }
        else if (!FB.IsLoggedIn)
        {
            OnInitComplete();
        }
        else
        {
            sendInvite();
        }
    }

    void OnInitComplete()
    {
        FB.ActivateApp();
        var perms = new List<string>() { "public_profile", "email", "user_friends" };
        FB.LogInWithReadPermissions(perms, LoginCallback);
    }

    void OnHideUnity(bool isGameShown)
    {
    }

    void LoginCallback(ILoginResult result)
    {
        print("Hexa  facebook result is --> " + result.RawResult);
        if (result.Error == null && FB.IsLoggedIn)
        {
            sendInvite();
        }
    }

    void sendInvite()
    {
        GlobalScript.sendAnalyticsLog("Invite Friends: Facebook", "Invite View", "invite", "Invite View");
        FB.AppRequest(GlobalScript.currentLanguagesValues["Key.FreeCoinsInvite"], null, null, null, null, string.Empty,
            GlobalScript.currentLanguagesValues["Key.Invite"], AppRequestCallback);
    }

    void AppRequestCallback(IAppRequestResult result)
    {
        print("invite result " + result.RawResult);
        if (result.Cancelled || !String.IsNullOrEmpty(result.Error) || result.To == null || !result.To.Any())
        {
            Debug.Log("Invite Error: " + result.Error);
        }
        else
        {
            GlobalScript.sfs.Send(new ExtensionRequest("GIFF", new SFSObject()));
        }
    }
}

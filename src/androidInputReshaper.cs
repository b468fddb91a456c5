/*
 * Mirrors the text from BridgeClass's keyboard into a UI text view on every GUI event while the
 * keyboard is active, and watches a saved "InputField" flag for the Done signal. ToggleKeyBoard
 * opens the keyboard and shows the Disabler; DismissInputFocus closes it, resets the flag and
 * clears all text. When Done is seen, the lobby's or the challenge scene's done flag is raised,
 * depending on LobbyScene.inLobby. pluginCallBack instead sends the response straight to the
 * server as a friend search.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using Debug = UnityEngine.Debug;
using Sfs2X.Util;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Logging;
public class androidInputReshaper : MonoBehaviour
{
    public static string inputString = string.Empty;
    public bool isKeyBoardActive = false;
    public Text textView;
    public Button Disabler;
    private string preShapedMessage;
    public bool doneIsPressed;
    void Start()
    {

    }

    void OnGUI()
    {
        print("ONGUI " + isKeyBoardActive + " textview " + textView.text);
        if (isKeyBoardActive)
        {
            print("ONGUITRUE " + isKeyBoardActive + " textview " + textView.text);
            try
            {
                textView.text = BridgeClass.GetCurrentText();
                print("Current text : " + textView.text);
                // inputString keeps the text exactly as received, set before reshapeText runs on
                // the view's FixTextInput component.
                preShapedMessage = textView.text;
                inputString = preShapedMessage;
                textView.GetComponent<FixTextInput>().reshapeText();

                // This is cleared on every poll, so it is true only after the poll that finds the
                // flag at 1.
                doneIsPressed = false;
                int returnValue = PlayerPrefs.GetInt("InputField");
                print("Return Value : " +returnValue);
                if (returnValue == 1)
                {
                    Debug.Log("InputText UNITY Done");
                    isKeyBoardActive = false;
                    doneIsPressed = true;
                    // The flag goes back to 0 and is saved, so the next poll does not handle the
                    // same Done twice.
                    PlayerPrefs.SetInt("InputField", 0);
                    PlayerPrefs.Save();
                    if (LobbyScene.inLobby)
                    {
                        LobbyScene.doneButtonClicked = true;
                    }
                    else
                    {
                        ChallengeScene.doneButtonClicked = true;
                    }
                    textView.text = string.Empty;
                }
            }
            catch(System.Exception ex)
            {
                // An exception skips the rest of this poll, but the keyboard stays active, so the
                // next OnGUI call tries again.
                print("HERE IS AN EXCEPTION " + ex);
            }
        }
    }

    public void DismissInputFocus()
    {
        isKeyBoardActive = false;
        doneIsPressed = false;
        PlayerPrefs.SetInt("InputField", 0);
        PlayerPrefs.Save();
        Disabler.gameObject.SetActive(false);
        BridgeClass.ToggleKeyBoard(false, this.name);
        BridgeClass.ClearText();
        textView.text = string.Empty;
        print("textView.text " +textView.text);
    }

    void Update()
    {

    }
    public void ToggleKeyBoard()
    {
        isKeyBoardActive = true;
        Debug.Log("InputText isKeyBoardActive = " + isKeyBoardActive);
        Disabler.gameObject.SetActive(isKeyBoardActive);
        BridgeClass.ToggleKeyBoard(isKeyBoardActive, this.name);
    }
    public void pluginCallBack(string response)
    {
        print("response from android keyboard");
        isKeyBoardActive = false;
        doneIsPressed = true;
        // Unlike OnGUI, this always raises the challenge scene's flag, whatever LobbyScene.inLobby
        // holds.
        ChallengeScene.doneButtonClicked = true;
        textView.text = string.Empty;
        searchForFriend(response);
    }

    public void searchForFriend(string playerName)
    {
        print("serachhh  " + playerName + " search no " +1);
        SFSObject parameters = new SFSObject();
        parameters.PutInt("p", 1);
        parameters.PutUtfString("q", playerName);
        // The request is sent without waiting; no reply is handled in this method.
        GlobalScript.sfs.Send(new ExtensionRequest("SU", parameters));
    }
}

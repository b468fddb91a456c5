/*
 * Fills two tutorial texts and two labels from the current language table at start. Closing the
 * tutorial turns off the blur canvas, panel and camera blur, hides this object, and may first show
 * a mail confirmation panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class PagerScript : MonoBehaviour
{

    public Text[] texts;
    public Text[] labels;

    public Image lobbyPanel, mailConfirmationPanel;
    public LobbyScene lobbyScene;

    private string[] tutorialTexts = { "Key.TutPlay", "Key.TutSoloMode" };
    private string[] labelsKeys = { "Key.LobbyMultiPlayText", "Key.MapText" };

    void Start()
    {
        // The count is fixed at two, so texts and labels each need at least two entries.
        for (int i = 0; i < 2; i++)
        {
            texts[i].text = GlobalScript.currentLanguagesValues[tutorialTexts[i]];
            labels[i].text = GlobalScript.currentLanguagesValues[labelsKeys[i]];
        }



    }


    void Update()
    {

    }


    public void closeTutorialView()
    {
        if (!GlobalScript.isGuestLogin && GlobalScript.notifyMail)
        {
            // Clearing the flag first makes the panel appear only once per set flag, and never for
            // guests.
            GlobalScript.notifyMail = false;
            mailConfirmationPanel = GlobalScript.drawMailConfirmationPanel(GlobalScript.sceneManager.toastsPanel, lobbyScene);
        }
        GlobalScript.sceneManager.blurCanvas.gameObject.SetActive(false);
        GlobalScript.sceneManager.blurPanel.gameObject.SetActive(false);
        Camera.main.GetComponent<Blur>().enabled = false;
        gameObject.SetActive(false);
    }

}

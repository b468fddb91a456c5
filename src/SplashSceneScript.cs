using UnityEngine;

/// <summary>
/// The splash view loads the last language chosen; a returning player (isSilentLogin saved by
/// SilentLogin) goes to the silent login, a guest or anyone else to the login view.
/// </summary>
public class SplashSceneScript : MonoBehaviour
{
    void Awake()
    {
        GlobalScript.updateLocalization(PlayerPrefs.GetString("lastSelectedLanguage"));
    }

    void Start()
    {
        if (PlayerPrefs.GetInt("isSilentLogin") == 1 && !PlayerPrefs.GetString("socialNetwork").Equals("guest"))
        {
            GlobalScript.sceneManager.drawViewAsParent(GlobalScript.SceneNames.SilentScene.ToString());
        }
        else
        {
            GlobalScript.sceneManager.drawViewAsParent(GlobalScript.SceneNames.LoginScene.ToString());
        }
    }
}

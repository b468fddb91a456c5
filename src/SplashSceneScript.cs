using UnityEngine;

/// <summary>
/// The splash view: a returning player (isSilentLogin saved by SilentLogin) goes to the silent
/// login, anyone else to the login view.
/// </summary>
public class SplashSceneScript : MonoBehaviour
{
    void Start()
    {
        if (PlayerPrefs.GetInt("isSilentLogin") == 1)
        {
            GlobalScript.sceneManager.drawViewAsParent(GlobalScript.SceneNames.SilentScene.ToString());
        }
        else
        {
            GlobalScript.sceneManager.drawViewAsParent(GlobalScript.SceneNames.LoginScene.ToString());
        }
    }
}

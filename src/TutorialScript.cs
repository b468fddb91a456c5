using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The help tutorial: the multiplayer panel, or the league (map) panel when drawLeagueTutorial is
/// set. Callers set the flag right after showing the object, so the choice is made in Start.
/// </summary>
public class TutorialScript : MonoBehaviour
{
    public bool drawLeagueTutorial;
    public Image multiplayerTutorialPanel, leagueTutorialPanel;

    void Start () {
        multiplayerTutorialPanel.gameObject.SetActive (!drawLeagueTutorial);
        leagueTutorialPanel.gameObject.SetActive (drawLeagueTutorial);
    }

    public void closeTutorial () {
        GlobalScript.isHelpMultiPlayer = false;
        GlobalScript.isHelpOnePlayer = false;
        Destroy (gameObject);
    }
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The new-features pages shown once over the lobby (lobbyScene, which opens them). lobbyPanel is
/// the scene manager's blur panel behind them; closing hides it with the camera's blur.
/// </summary>
public class pagerscriptfornewfeatures : MonoBehaviour
{
    public LobbyScene lobbyScene;
    public Image lobbyPanel;
    public Image[] pages;
    public Button nextButton, backButton;
    private int pageIndex;

    void Start () {
        for (int i = 0; i < pages.Length; i++) {
            pages [i].gameObject.SetActive (i == 0);
        }
        backButton.gameObject.SetActive (false);
    }

    public void drawNextPage () {
        pages [pageIndex].gameObject.SetActive (false);
        pageIndex++;
        pages [pageIndex].gameObject.SetActive (true);
        backButton.gameObject.SetActive (true);
        nextButton.gameObject.SetActive (pageIndex < pages.Length - 1);
    }

    public void drawPreviousPage () {
        pages [pageIndex].gameObject.SetActive (false);
        pageIndex--;
        pages [pageIndex].gameObject.SetActive (true);
        nextButton.gameObject.SetActive (true);
        backButton.gameObject.SetActive (pageIndex > 0);
    }

    public void closeNewFeatures () {
        lobbyPanel.gameObject.SetActive (false);
        Camera.main.GetComponent<Blur> ().enabled = false;
        Destroy (gameObject);
    }
}

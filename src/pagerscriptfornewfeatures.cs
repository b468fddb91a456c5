using UnityEngine;
using UnityEngine.UI;

public class pagerscriptfornewfeatures : MonoBehaviour
{
    public LobbyScene lobbyScene;
    public Image lobbyPanel;
}

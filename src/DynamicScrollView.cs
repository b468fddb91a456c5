using System.Collections.Generic;
using Sfs2X.Entities;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The lobby's strip of online players: one "OnlinePlayerImage" cell per user of the lobby room
/// under gridLayout, the player left out. A cell's click opens that player's popup in the lobby.
/// </summary>
public class DynamicScrollView : MonoBehaviour
{
    public GridLayoutGroup gridLayout;
    public LobbyScene lobbyScene;
    private Dictionary<int, Button> cells = new Dictionary<int, Button>();

    public void InitializeList(List<User> users)
    {
        foreach (Button cell in cells.Values) {
            cell.transform.SetParent(null);
            Destroy(cell.gameObject);
        }
        cells.Clear();
        foreach (User user in users) {
            AddNewElement(user);
        }
    }

    public void AddNewElement(User user)
    {
        if (user.IsItMe || cells.ContainsKey(user.Id)) {
            return;
        }
        string name = string.Empty;
        if (user.ContainsVariable("ufn")) {
            name = user.GetVariable("ufn").GetStringValue();
        } else {
            name = user.GetVariable("un").GetStringValue();
        }
        Button cell = Instantiate(Resources.Load<Button>("OnlinePlayerImage"));
        cell.transform.SetParent(gridLayout.transform, false);
        cell.transform.localScale = new Vector3(1, 1, 1);
        cell.gameObject.name = name;
        cell.transform.GetChild(2).GetComponent<Text>().text = name;

        // the avatar "av" is downloaded into the cell; the flag is the sprite named after "fid"
        Image userImage = cell.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>();
        if (user.ContainsVariable("av")) {
            StartCoroutine(GlobalScript.coDownloadImage(userImage, user.GetVariable("av").GetStringValue(), 3, GlobalScript.defaultMaleImage));
        }
        Sprite flag = null;
        if (user.ContainsVariable("fid")) {
            flag = Instantiate(Resources.Load<Sprite>(user.GetVariable("fid").GetIntValue().ToString()));
            cell.transform.GetChild(3).GetComponent<Image>().sprite = flag;
        }
        cell.onClick.AddListener(delegate {
            lobbyScene.openOnlinePlayersProfile(user, name, flag, userImage.sprite);
        });
        cells[user.Id] = cell;
    }

    public void RemoveElementFromList(User user)
    {
        Button cell;
        if (cells.TryGetValue(user.Id, out cell)) {
            cells.Remove(user.Id);
            // the cell leaves the grid now, so the lobby's count of its children is right at once
            cell.transform.SetParent(null);
            Destroy(cell.gameObject);
        }
    }
}

/*
 * Keeps the level map's state and one shared instance, reached through Instance: the cached
 * component, else the first one found in the scene, else a new component on a hidden GameObject. A
 * level starts through loadLevel, which shows the game control's loading view, stores the
 * requested number in gameControl.levelToPlay, and sends an "HTS" extension request with an empty
 * payload over GlobalScript.sfs.
 */
using UnityEngine;
using UnityEngine.UI;
using Sfs2X.Requests;
using Sfs2X.Entities.Data;
using System.Collections.Generic;

public class GameLevelSingletonSctipt : MonoBehaviour
{	
	public static LevelControl levelControl;
	public GameControl gameControl;
	public Image viewPanel;
	public int currentLevelNumber;
	public int lastLevelOpened;

	// Static singleton property
    public static GameLevelSingletonSctipt Instance
    {
        // Return the existing instance, or find or create one when there is none
        get 
        {
        	if(instance == null)
			{
				instance = FindObjectOfType<GameLevelSingletonSctipt>();
				
				if(instance == null)
				{
					GameObject go = new GameObject();
					// HideAndDontSave hides the fallback object from the hierarchy and keeps it
					// from being saved with the scene.
					go.hideFlags = HideFlags.HideAndDontSave;
					instance = go.AddComponent<GameLevelSingletonSctipt>();
				}	
			}
			
			return instance;
        }
    }

    private static GameLevelSingletonSctipt instance;

    public Button OnlinePlayerImage;

    private SmartFoxConnection SFox;

    public static int heartsCount;

    public GameObject LevelsPattern1;
    public GameObject LevelsStartPattern1;

    public GameObject LevelsPattern2;
    public GameObject LevelsEndPattern2;

    //store level data
    public List <GameObject> nodesList = new List<GameObject>();

    public Button LeaderboardCellButton;
    public Button sendRequestFriendButton;
    public Image giftInformationImage;
    public Image giftInformationLeftImage;
    public int totalLevelsCount = 40;
    public List <int> giftsIndexs = new List <int> ();

	public void loadLevel(int levelNo)
	{
        gameControl.loadingView.gameObject.SetActive(true);
        gameControl.levelToPlay = levelNo;
		// The request payload carries no level number; the chosen level exists only in
		// gameControl.levelToPlay.
		GlobalScript.sfs.Send(new ExtensionRequest("HTS", new SFSObject()));	
	}	
}

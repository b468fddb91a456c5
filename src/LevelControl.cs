/*
 * Turns a tapped level button into a level load: reads its number, logs the selection and hands it
 * to the shared level singleton.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelControl : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
    public void loadLevel(GameObject levelObj)
	{
		// The number is the text of the button's first child; int.Parse throws if that text is not
		// a plain integer.
		int currentLevelNo = int.Parse(levelObj.transform.GetChild(0).GetComponent<Text>().text);
		GlobalScript.sendAnalyticsLog(AnalyticsData.SELECT_LEVEL_MAP_MODE,"","" + currentLevelNo,"");
		GameLevelSingletonSctipt.Instance.loadLevel(currentLevelNo);
  	}
	
}

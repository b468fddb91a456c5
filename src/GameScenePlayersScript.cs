/*
 * Fills the match header once at start from GlobalScript: the names, titles and pictures of both
 * players. It then colors the backgrounds, holders, question text background and frames by
 * playerColorId.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameScenePlayersScript : MonoBehaviour {

public Text playerName;
public Text playerTitle;
public Text player2Name;
public Text player2Title;

public Image playerImage;
public Image player2Image;
public Image redBg;
public Image blueBg;
public Image redHolderImage;
public Image greenHolderImage;
public Image questionTextBG;
public Image player1FrameImage;
public Image player2FrameImage;

public Sprite redBgSprite;
public Sprite blueBgSprite;
public Sprite redHolderSprite;
public Sprite greenHolderSprite;
public Sprite redTextBG;
public Sprite blueTextBG;
public Sprite redFrame;
public Sprite greenFrame;

	// Use this for initialization
	void Start ()
	{
		playerName.text = GlobalScript.playerName;
		playerTitle.text = GlobalScript.playerTitle;
		playerImage.sprite= GlobalScript.playerImage;
		
		player2Name.text = GlobalScript.player2Name;
		player2Title.text = GlobalScript.player2Title;
		player2Image.sprite = GlobalScript.player2ImageSprite;
		
		// Color id 1 gives the local player red and the opponent green or blue; any other value
		// swaps every pair, so fields keep their color names but hold the other color, e.g. redBg
		// shows blueBgSprite.
		if(GlobalScript.playerColorId == 1)
		{
			redBg.sprite = redBgSprite;
			redHolderImage.sprite = redHolderSprite;
			blueBg.sprite =blueBgSprite;
			greenHolderImage.sprite = greenHolderSprite;
			questionTextBG.sprite = redTextBG;
			player1FrameImage.sprite = redFrame;
			player2FrameImage.sprite = greenFrame;
		}
		else
		{
			redBg.sprite = blueBgSprite;
			redHolderImage.sprite = greenHolderSprite;
			blueBg.sprite = redBgSprite;
			greenHolderImage.sprite = redHolderSprite;
			questionTextBG.sprite = blueTextBG;
			player1FrameImage.sprite = greenFrame;
			player2FrameImage.sprite = redFrame;
		}
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	
}

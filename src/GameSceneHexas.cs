/*
 * Builds and starts the 5×5 hexagon board of a match. animateHexas starts a chain of coroutines:
 * entrance effects on round 0, creation of 25 cells under cellsPanel, a shuffle of PlayerHexas,
 * then after half a second startGameScene reads GlobalScript.gameSceneSFSobject. If that object
 * carries "rsp", the opponent-left popup shows and the player is sent out; otherwise each cell
 * gets its question data from "gqm" and the play script starts with the same object. PlayerHexas
 * order drives only the staggered scale animation and DimCells, while data is assigned by child
 * order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;

public class GameSceneHexas : MonoBehaviour {
	
	/// <summary>
	/// Filled in creation order and then shuffled, so its order is random and differs from the
	/// child order of cellsPanel.
	/// </summary>
	public  List<HexaCell_NEW> PlayerHexas;
	/// <summary>
	/// Question data appended by DrawButtonForPlayer in key order "0,0", "0,1" … "4,4".
	/// </summary>
	private List<GlobalScript.QuestionData> LettersList = new List<GlobalScript.QuestionData>();
	
	public AudioClip gameSceneReveal;
	public Image gameScenePanel;
	public Image cellsPanel;
	public Image turnPopupPanel;
	public Image loadingView;

	public GameScenePlayScript gamesScenePlayScript;
	
	// Use this for initialization
	void Start () 
	{
		gamesScenePlayScript = GetComponent<GameScenePlayScript>();
	}
	
	public void animateHexas()
	{
		StartCoroutine(HexasDelay());
	}
	
    IEnumerator HexasDelay()
	{
		// A zero-second wait still suspends until the next frame before the reveal starts.
		yield return new WaitForSeconds(0.0f);
		// Sound and entrance animation play only on the first round; later rounds build the board
		// after the same 0.7 s delay.
		if(GlobalScript.roundNo == 0)
		{		
			Camera.main.GetComponent<AudioSource>().PlayOneShot (gameSceneReveal);
			gameScenePanel.GetComponent<Animator>().Play("GameSceneEntranceAnimation");
		}
		yield return new WaitForSeconds(0.7f);
		PlayerHexas = new List<HexaCell_NEW>();
		for(int i = 0 ; i < 5 ; i++)
		{
			for(int j = 0 ; j < 5 ; j++)
			{
                // Columns are 116 units apart from x = -232, and odd columns sit 65 units lower so
                // the hexagons mesh: i = 0, j = 0 gives (-232, -197), i = 1, j = 0 gives (-116,
                // -262), i = 4, j = 4 gives (232, 323).
                int  tmpX = -232 + (116 * i);
                int  tmpY;
                if ((i % 2) == 0)
                    tmpY = -197 + (j * 130);
                else
                    tmpY = -262 + (j * 130);

                Button Cell = Instantiate(Resources.Load<Button>("HexaCell-New"));

				RectTransform tileRect = Cell.GetComponent<RectTransform>();

				// Assigning parent appends the cell as the last child, which DrawButtonForPlayer
				// relies on when it reads children 0 to 24.
				Cell.transform.parent = cellsPanel.transform;

				HexaCell_NEW myHexa = Cell.GetComponent<HexaCell_NEW>();
				
				PlayerHexas.Add(myHexa);
				// Scale and position are set after reparenting because assigning parent keeps the
				// world transform, which would otherwise alter the local values.
				tileRect.transform.localScale = new Vector3(1, 1, 1);
				tileRect.transform.localPosition = new Vector3(tmpX  , tmpY , 0);
				
				
			}
		}
		shuffleCellsArray();
		StartCoroutine(waitForStartingGame());
		
	}

	IEnumerator waitForStartingGame()     
	{
		yield return new WaitForSeconds(.5f);
		startGameScene();
	}
	
	private void shuffleCellsArray()
	{
		
		 // Fisher–Yates shuffle: each index i, from the end down, swaps with a random index in
		 // 0..i; the int overload of Range excludes its maximum, hence i + 1.
		 for (int i =PlayerHexas.Count - 1; i > 0; i--) {
            int rnd = UnityEngine.Random.Range(0,i + 1);
			HexaCell_NEW tempGO = PlayerHexas[rnd];
                PlayerHexas[rnd] = PlayerHexas[i];
                PlayerHexas[i] = tempGO;
            }
		
	}
	
	private void startGameScene()
	{
		SFSObject roomObject =GlobalScript.gameSceneSFSobject;
				
		// With "rsp" present the board is never filled; isGameEnded is set and KickPlayerOut runs
		// one second later, while the popup plays.
		if(roomObject.ContainsKey("rsp"))
		{
            print("start hexas..");
            turnPopupPanel.GetComponent<GameSceneTurnScript>().setBlockButton(true);
			turnPopupPanel.GetComponent<Animator>().Play("OpponentLeftPopup");
			gamesScenePlayScript.isGameEnded = true;
			Invoke("KickPlayerOut",1.0f);
		}
		else
		{
			// "gqm" holds one nested object per cell keyed "i,j"; the "gcid" value is passed
			// unchanged to every cell.
			SFSObject sfsObj = (SFSObject)roomObject.GetSFSObject("gqm");
			int ID = roomObject.GetInt("gcid");
			DrawButtonForPlayer(sfsObj,ID);
			gamesScenePlayScript.startGame(roomObject);
		}
	}
	
	private void DrawButtonForPlayer(SFSObject lettersObj,int ID)
	{
        print("draw buttons");
        turnPopupPanel.GetComponent<GameSceneTurnScript>().setBlockButton(true);
		for(int i = 0 ; i < 5 ; i++)
		{
			for(int j = 0 ; j < 5 ; j++)
			{
				GlobalScript.QuestionData tmpData = new GlobalScript.QuestionData();
				tmpData.Maping = "" + i + "," + j;
				tmpData.a = lettersObj.GetSFSObject("" + i + "," + j).GetUtfString("a");
				tmpData.b = lettersObj.GetSFSObject("" + i + "," + j).GetUtfString("b");
				tmpData.c = lettersObj.GetSFSObject("" + i + "," + j).GetUtfString("c");
				tmpData.d = lettersObj.GetSFSObject("" + i + "," + j).GetUtfString("d");
				tmpData.q = lettersObj.GetSFSObject("" + i + "," + j).GetUtfString("q");
				tmpData.qi = lettersObj.GetSFSObject("" + i + "," + j).GetInt("qi");
				tmpData.fl = lettersObj.GetSFSObject("" + i + "," + j).GetUtfString("fl");
				tmpData.ca = lettersObj.GetSFSObject("" + i + "," + j).GetUtfString("ca");
				tmpData.lid = lettersObj.GetSFSObject("" + i + "," + j).GetInt("lid");
				tmpData.scs = lettersObj.GetSFSObject("" + i + "," + j).GetUtfString("scs");
				tmpData.sci = lettersObj.GetSFSObject("" + i + "," + j).GetInt("sci");
				tmpData.scn = lettersObj.GetSFSObject("" + i + "," + j).GetUtfString("scn");
				LettersList.Add(tmpData);
			}
		}
        loadingView.gameObject.SetActive(false);
		StartCoroutine(scaleCells());
		// Data goes to cells by child index, so child k, created at i = k / 5 and j = k % 5, gets
		// LettersList[k]: child 7 is i = 1, j = 2 and gets key "1,2". This needs cellsPanel to
		// hold no other children before the 25 cells.
		for(int i = 0 ; i < 25 ; i++)
		{
			HexaCell_NEW cell = cellsPanel.gameObject.transform.GetChild(i).GetComponent<HexaCell_NEW>();
			cell.setCellData(cell.transform.position.x,cell.transform.position.y,ID,LettersList[i],gamesScenePlayScript);
		}
	}
	
	IEnumerator scaleCells()
	{
		// Cells scale in one every 0.03 s in shuffled PlayerHexas order, so all 25 take about 0.75
		// s.
		for(int i = 0 ; i < PlayerHexas.Count ; i++)
		{
			yield return new WaitForSeconds(0.03f);
            PlayerHexas[i].GetComponent<Animator>().Play("CellScaleAnimation");
		}
		yield return new WaitForSeconds(.75f);
	}
    
	
	
	// The opponent left before the board was drawn: the server is told we leave, and its GUL reply
	// (the game is marked ended) opens the lobby.
	void KickPlayerOut()
	{
		SFSObject obj = new SFSObject();
		// "grv" is always false, and "ig" mirrors whether the player logged in as a guest.
		obj.PutBool("grv", false);
		if (GlobalScript.isGuestLogin)
		{
			obj.PutBool("ig", true);
		}
		else
		{
			obj.PutBool("ig", false);
		}
		gamesScenePlayScript.SFox.Send(new ExtensionRequest("GUL", obj));
	}
	
	public void DimCells(bool myTurn)
	{
        // Forwards the turn flag to every cell in PlayerHexas.
        for (int i = 0; i < PlayerHexas.Count; i++)
        {
            PlayerHexas[i].dimCell(myTurn);
        }
	}	

}

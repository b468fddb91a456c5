/*
 * Runs one hexagonal board cell in a networked quiz game. The cell holds a question, shows that
 * question's category icon, and switches its button, its dimming overlay and its animations as
 * turns change. setCellData must run before the other methods, because they read Question,
 * PlayerID or Parent. A click locks the cell, starts the question timer through Parent, asks
 * Parent to show the question and mark it pending, and then sends a "GOS" extension request
 * carrying the question's Maping. Other callers later colour the cell through selectHexaCell,
 * KillHexa or idleHexaCell.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using Sfs2X.Entities;
using Sfs2X.Requests;
using Sfs2X.Util;

public class HexaCell_NEW : MonoBehaviour
{
    public GlobalScript.QuestionData Question;


    private int PlayerID;



    public GameScenePlayScript Parent;


    private int CellID=-1;


    public Image btnImage;
    public Image selectedImage;

    public Image ColorImage;
    public Button obstacleButton, blockCellButton;
    public Sprite Black, Blue, Red, IdleCell, iceSprite, stoneSprite;
    public AudioClip hexaClick;

    ArabicText arabicText;

    public bool cellCanClicked = true;

    SingleModeScript soloParent;

    public Text cellText;

    // Use this for initialization
    void Start()
    {
        // The cell starts collapsed to zero size, so it stays invisible until its scale is changed
        // elsewhere.
        transform.localScale = new Vector3(0f, 0f, 0f);
    }

    public void setCellData(float XMulti, float YMulti, int ID, GlobalScript.QuestionData Quest, GameScenePlayScript Pare)
    {
        Question = Quest;
        PlayerID = ID;
        Parent = Pare;

        // The sprite name comes from the question's sci value: sci 3 loads "category_3". A copy of
        // that sprite is placed on the Image of child 1.
        Sprite sp = Instantiate(Resources.Load<Sprite>("category_" + Question.sci));
        gameObject.transform.GetChild(1).GetComponent<Image>().sprite = sp;
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// True enables the button and hides both the overlay at child 3 and Parent's blockHexaButton.
    /// False does the reverse. cellCanClicked is left unchanged.
    /// </summary>
    public void dimCell(bool myTurn)
    {
        if (myTurn == true)
        {
            gameObject.GetComponent<Button>().interactable = true;
            gameObject.transform.GetChild(3).GetComponent<Image>().gameObject.SetActive(false);
            Parent.blockHexaButton.gameObject.SetActive(false);

        }
        else
        {
            gameObject.GetComponent<Button>().interactable = false;
            gameObject.transform.GetChild(3).GetComponent<Image>().gameObject.SetActive(true);
            Parent.blockHexaButton.gameObject.SetActive(true);
        }

    }

    public void OnCellClick()
    {
        
        print("on cell click..  "+cellCanClicked);
        // The flag is cleared before any other step, so repeated clicks send at most one request
        // until something sets it true again.
        if (cellCanClicked)
        {
            cellCanClicked = false;
            print("cell clicked ..");

            GetComponent<Button>().interactable = false;
            // The timer is started with Parent.gqaw before the question is shown.
            Parent.GetComponent<GameSceneTimerScript>().setQuestionTimer(Parent.gqaw);

            Parent.setQuestion(Question.Maping);
            Parent.pendingCell(Question.Maping);
            Camera.main.GetComponent<AudioSource>().PlayOneShot(hexaClick);
            SFSObject obj = new SFSObject();
            obj.PutUtfString("gps", "A");
            obj.PutUtfString("gqi", Question.Maping);
            // The "ig" field tells the receiver whether this is a guest login.
            if (GlobalScript.isGuestLogin)
            {
                obj.PutBool("ig", true);
            }
            else
            {
                obj.PutBool("ig", false);
            }
            Parent.SFox.Send(new ExtensionRequest("GOS", obj));
        }
    }

    public void idleHexaCell()
    {
        cellCanClicked = false;
        if (Parent != null)
        {
            Camera.main.GetComponent<AudioSource>().PlayOneShot(hexaClick);
        }
        // The animation is deferred through a coroutine, so it plays no earlier than the next
        // frame.
        StartCoroutine(updatePendingCell());
    }

    IEnumerator updatePendingCell()
    {
        yield return new WaitForSeconds(0);
        // The pending colour follows GlobalScript.playerColorId, not PlayerID. A value of 1 plays
        // blue, and any other value plays red.
        if (GlobalScript.playerColorId == 1)
        {
            GetComponent<Animator>().Play("BlueCellPending");
        }
        else
        {
            GetComponent<Animator>().Play("RedCellPending");
        }
    }

    /// <summary>
    /// A turn value of true disables and dims the cell and locks clicks. A value of false
    /// re-enables the button but leaves cellCanClicked as it was.
    /// </summary>
    public void KillHexa(bool turn)
    {

        selectedImage.gameObject.SetActive(false);
        if (turn)
        {
            gameObject.GetComponent<Button>().interactable = false;
            gameObject.transform.GetChild(3).GetComponent<Image>().gameObject.SetActive(true);
            cellCanClicked = false;
        }
        else
        {
            gameObject.GetComponent<Button>().interactable = true;
            gameObject.transform.GetChild(3).GetComponent<Image>().gameObject.SetActive(false);
        }

        // PlayerID 1 plays the blue kill animation, and any other ID plays red.
        if (PlayerID == 1)
        {

            GetComponent<Animator>().Play("BlueKilledCell");
        }
        else
        {
            GetComponent<Animator>().Play("RedKilledCell");
        }
    }

    public void selectHexaCell(bool turn, bool isMe)
    {
        selectedImage.gameObject.SetActive(false);

        // Unlike KillHexa, this method locks clicks whatever the turn value is.
        cellCanClicked = false;

        if (turn)
        {
            gameObject.GetComponent<Button>().interactable = false;
            gameObject.transform.GetChild(3).GetComponent<Image>().gameObject.SetActive(true);
        }
        else
        {
            gameObject.GetComponent<Button>().interactable = true;
            gameObject.transform.GetChild(3).GetComponent<Image>().gameObject.SetActive(false);
        }
        print("IS ME ? : " + isMe + " player id " + PlayerID);
        // The colour flips with the viewpoint. With PlayerID 1, isMe true plays red and isMe false
        // plays blue. With any other ID it is the opposite.
        if (isMe)
        {
            if (PlayerID == 1)
            {

                GetComponent<Animator>().Play("RedSelectedCell");

            }
            else
            {
                GetComponent<Animator>().Play("BlueSelectedCell");

            }
        }
        else
        {
            if (PlayerID == 1)
            {

                GetComponent<Animator>().Play("BlueSelectedCell");

            }
            else
            {
                GetComponent<Animator>().Play("RedSelectedCell");

            }

        }
    }

}

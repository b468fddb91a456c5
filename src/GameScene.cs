using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The older name of the two-player board controller, kept for HexaCell's two-player branch and
/// QuestionFormScript.gcScipt. Nothing sets either reference any more (the match uses
/// GameScenePlayScript with HexaCell_NEW), so only the members they name are declared.
/// </summary>
public class GameScene : MonoBehaviour
{
    public SmartFoxConnection SFox;
    public bool hexaCellClicked, isBounceQuestion, wasOldQuestion;
    public Image blockHexaButton;
    public AudioClip hexaClick;

    public IEnumerator hexaSelectedSound()
    {
        yield break;
    }

    public void drawQuestion(GlobalScript.QuestionData Question, string QMaping)
    {
    }

    public void updateCoins(int points)
    {
    }
}

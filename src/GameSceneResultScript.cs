using UnityEngine;

public class GameSceneResultScript : MonoBehaviour
{
    public void showFinalResultView(bool isWinner, bool isDraw)
    {
    }
}

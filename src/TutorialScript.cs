using UnityEngine;

public class TutorialScript : MonoBehaviour
{
    public bool drawLeagueTutorial;
}

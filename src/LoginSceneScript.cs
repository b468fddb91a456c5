using UnityEngine;

public class LoginSceneScript : MonoBehaviour
{
    public static bool connectionFailed = false;
}

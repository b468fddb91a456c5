using UnityEngine;

public class LifeBar : MonoBehaviour
{
    public int to;
}

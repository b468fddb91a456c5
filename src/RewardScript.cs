using UnityEngine;

public class RewardScript : MonoBehaviour
{
    public int rewardValue;
    public Sprite rewardImage;
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Reward popup: shows the amount and icon its opener set. The opener sets the values either
/// before showing it (store) or right after instantiating it (GlobalScript.showRewardPanel), so
/// they are drawn on enable and again on start.
/// </summary>
public class RewardScript : MonoBehaviour
{
    public int rewardValue;
    public Sprite rewardImage;
    public Text rewardValueText;
    public Image rewardIcon;

    void OnEnable()
    {
        showReward();
    }

    void Start()
    {
        showReward();
    }

    void showReward()
    {
        rewardValueText.text = "+" + rewardValue;
        rewardIcon.sprite = rewardImage;
    }
}

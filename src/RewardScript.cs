using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The reward popup: "You got" with the reward's picture and "+value". The caller sets
/// rewardValue and rewardImage after creating the panel (GlobalScript.showRewardPanel) or before
/// showing it (the store's panel), so both are drawn when it starts and each time it is shown.
/// </summary>
public class RewardScript : MonoBehaviour
{
    public int rewardValue;
    public Sprite rewardImage;
    public Image rewardIcon;
    public Text titleText, rewardText;

    void Start () {
        drawReward ();
    }

    void OnEnable () {
        drawReward ();
    }

    private void drawReward () {
        titleText.text = GlobalScript.currentLanguagesValues ["Key.YouGot"];
        rewardText.text = "+" + rewardValue;
        if (rewardImage != null) {
            rewardIcon.sprite = rewardImage;
        }
        GetComponent<Animator> ().Play ("LikePopupShowing");
    }

    public void closeRewardPanel () {
        GetComponent<Animator> ().Play ("ReverseLikePopupShowing");
        gameObject.SetActive (false);
    }
}

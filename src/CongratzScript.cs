/*
 * Shows a congratulation popup with a localized title and a sprite picked by congratzType, and
 * plays a reverse animation before destroying it on close.
 */
using UnityEngine;
using UnityEngine.UI;

public class CongratzScript : MonoBehaviour {
     

    public Image congratzImage;
    public Text viewNameText , messageText ,bodyText;
    public string congratzType;

    void Start () {

        viewNameText.text = GlobalScript.currentLanguagesValues["Key.Congratulation"];
        // The sprite is loaded by Resources path, so congratzType must match a sprite name under
        // "Congrats Images".
        congratzImage.sprite = Resources.Load<Sprite> ("Congrats Images/" + congratzType);

        this.GetComponent<Animator>().Play("LikePopupShowing");

    }

    void Update () {

    }

    public void closeView () {
        this.GetComponent<Animator> ().Play ("ReverseLikePopupShowing");
        // The 0.15 second delay gives the reverse animation time to play before the object is
        // removed.
        Destroy (this.gameObject, 0.15f);
    }
}

using UnityEngine;
using UnityEngine.UI;
using ArabicSupport;

/// <summary>
/// Mirrors the Text on this object into txtReshape and reshapes it for right-to-left display
/// whenever the typed text changes.
/// </summary>
public class MBInputHelper : MonoBehaviour {

    public Text txtReshape;

    private Text currentText;

    private string lastText = string.Empty;

    // Use this for initialization
    void Start () {
        currentText = GetComponent<Text>();
	}
	
	// Update is called once per frame
	void Update () {
        // Compares against the last copied string so the costly reshape runs only on an actual
        // change, not every frame.
        if (!lastText.Equals(currentText.text))
        {
            //A challenge
            //I have a scroll view that can receve unlimted text I have a GridLayout with
            // ContentSizeFit but when the text is large the string keeps releaoding
            //So I decided to only reload if the text is different
            lastText = currentText.text;
            txtReshape.text = currentText.text;
            txtReshape.GetComponent<FixArabicText>().ReshapeText();
        }
    }
}

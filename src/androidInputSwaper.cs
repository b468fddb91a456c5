using UnityEngine;

public class androidInputSwaper : MonoBehaviour {
    public GameObject AndroidInput;
    public GameObject IOSInput;
    public GameObject otherInput;
	// Use this for initialization
	void Start () {
        // Start always shows the Android input and hides the iOS one, whatever the platform.
        otherInput.SetActive(true);
        AndroidInput.SetActive(true);
        IOSInput.SetActive(false);
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}

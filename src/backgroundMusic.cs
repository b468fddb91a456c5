using UnityEngine;

public class backgroundMusic : MonoBehaviour {
    public GameObject backgroundMusicObject;
    public static bool backgroundMusicStoped = false;
    public static bool backgroudnMusicMuted = false;
    public AudioClip backgroudClip;
    // the music object kept across scene loads
    static GameObject keptMusicObject;

    // Use this for initialization
    void Start () {
        // Keeps the music object across scene loads, so it is only started when not already
        // playing; a reloaded scene's own copy gives way to the one kept.
        if (keptMusicObject != null && keptMusicObject != backgroundMusicObject)
        {
            Destroy (backgroundMusicObject);
            backgroundMusicObject = keptMusicObject;
        }
        keptMusicObject = backgroundMusicObject;
        DontDestroyOnLoad (backgroundMusicObject);
        if (!backgroundMusicObject.GetComponent<AudioSource>().isPlaying)
        {
            backgroundMusicObject.GetComponent<AudioSource>().PlayOneShot(backgroudClip);
        }
		
	}
	
	// Update is called once per frame
	void Update () {
        if(backgroundMusicObject != null)
        {
            // The static flags let any script mute or stop the music; mute is applied again every
            // frame.
            if (backgroudnMusicMuted)
            {
                backgroundMusicObject.GetComponent<AudioSource>().mute = true;
            }
            else
            {
                backgroundMusicObject.GetComponent<AudioSource>().mute = false;

            }
            if (backgroundMusicStoped)
            {
                // The flag is cleared after the destroy, so a later stop request is not applied to
                // a newly created music object.
                Destroy(backgroundMusicObject);
                backgroundMusicStoped = false;
            }

        }
	}
}

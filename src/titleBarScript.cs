/*
 * Drives a title bar showing a score progress bar, a coin count and a five-step heart (lives)
 * gauge. detailsProgressBar maps a score onto a fill target and raises progress, after which
 * Update lerps the bar toward that target and counts the displayed score up. lobbyBar sets the
 * same values at once. HeartAnimationIncrease and HeartAnimationDecrease start the heart gauge one
 * fifth away from the new count and raise a flag so Update moves it toward that count. Scores and
 * fills are saved to PlayerPrefs. The store buttons send a "GUL" extension request during play, or
 * otherwise open the store view.
 */
using UnityEngine;
using UnityEngine.UI;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
public class titleBarScript : MonoBehaviour {

	public Text progressBar;
	public Image filling;
	public Image starImage;

	/// <summary>
	/// Target fill amount for the score bar, already mapped into the caller's min..max range.
	/// </summary>
	public float barMovement;
	public bool progress = false;
	public float updateScore = 0;

	public Text Coins;

	//heart
	public bool heartProgressdecrease;
	public bool heartProgressincrease;
	public Text Lives;

	//title
	public Text title;
	public bool newPlayerTitle;
	public float lerpSpeed = 3f;
    /// <summary>
    /// Displayed score counter; it starts at the previously saved score and climbs toward the new
    /// one.
    /// </summary>
    public float t = 0f;

    public Image fillingHeart;
	public float heartMovement;
    /// <summary>
    /// Snapshot of GlobalScript.heartsCount taken when a heart animation starts; the step handlers
    /// compare against it.
    /// </summary>
    private int heartsCount = 0;
    private float heartFill;
    private bool starAnimationStarted;

	// Use this for initialization
	void Start () {
		Debug.Log ("i am in the title");

		coinsCalculation ();
		livesCalculations ();
	}
	
	// Update is called once per frame
	void Update () {

		//update bar
        if (this.progress){

        
            // Lerp only approaches the target, so the animation ends once Mathf.Approximately
            // treats the fill and the target as equal.
            if (!Mathf.Approximately(filling.fillAmount, barMovement))
            {   
                this.handleBar();

                
            }
            else if (Mathf.Approximately(filling.fillAmount, barMovement))
            {
                print("updated stopped");
                this.progress = false;
            }
            // Adds deltaTime/0.03 per frame, about 33 per second; at 60 fps that is about 0.56 per
            // frame. Once t passes the saved score, the exact final value is shown.
            if (t <= PlayerPrefs.GetFloat("CurrentScore"))
                {
                    t += Time.deltaTime/0.03f;
                Debug.Log("incremental" + t);
                Debug.Log("int t" + (int)t);
                Debug.Log("int current score" + (int)PlayerPrefs.GetFloat("CurrentScore"));
                // Comparing whole parts keeps the text from showing a value past the new score.
                if ((int)t <= (int)PlayerPrefs.GetFloat("CurrentScore"))
                    {
                        this.progressBar.GetComponent<Text>().text = ((int)t).ToString() + " / " + PlayerPrefs.GetFloat("MaxScore").ToString();

                    }

                }
            else
            {
                progressBar.GetComponent<Text>().text = PlayerPrefs.GetFloat("CurrentScore").ToString() + " / " + PlayerPrefs.GetFloat("MaxScore").ToString();

            }
            
        }
        
        if (this.heartProgressdecrease)
        {
             Debug.Log("inside");
            this.handleHeartdecrease();
        }
        if (this.heartProgressincrease)
        {
            this.handleHeartincrease();
        }
	}

	public void detailsProgressBar(float bMin ,float bMax ,float bScore,float min ,float max ,bool newTitle){


		// A new title restarts the fill from 0 (off and on again), so the bar animates from empty.
		if (newTitle) {
            Debug.Log("new Title");
			filling.gameObject.SetActive (false);
			filling.fillAmount = 0;
			filling.gameObject.SetActive (true);
		}

        Debug.Log("ddd");

        

		// Linear mapping; for example bMin 100, bMax 200, bScore 150, min 0 and max 1 give (50 *
		// 1) / 100 + 0 = 0.5. Equal bMin and bMax make this a float division by zero.
		barMovement = (((bScore - bMin) * (max - min)) / (bMax - bMin)) + min;

        Debug.Log("float" + barMovement);
			
         updateScore = bScore;
         progress = true;
        // Read before CurrentScore is overwritten below, so the counter starts from the previous
        // score.
        t = PlayerPrefs.GetFloat("CurrentScore");

        Debug.Log("t before" + t);

        PlayerPrefs.SetFloat ("Current", barMovement);
		PlayerPrefs.SetFloat ("CurrentScore", bScore);
        Debug.Log("t after" + PlayerPrefs.GetFloat("CurrentScore"));

        PlayerPrefs.SetFloat ("MaxScore", bMax);
		PlayerPrefs.SetFloat ("MinScore", bMin);

	}

	public void handleBar(){
		// The star animation plays only on the first bar step of this component's life.
		if (!starAnimationStarted && starImage != null)
		{
			starAnimationStarted = true;
			starImage.GetComponent<Animator>().Play("StarScoreAnimation");
		}
		filling.fillAmount = Mathf.Lerp(filling.fillAmount, barMovement, Time.deltaTime * lerpSpeed);

	}

	public void handleHeartdecrease(){

       Debug.Log("animation" + heartFill);
        Debug.Log("until" + (((float)(heartsCount + 1) / 5) - 0.2f));
        
				// The threshold reduces to heartsCount/5. For 2 hearts, the fill starts at 0.6 and
				// drops by deltaTime/6, about 1.2 seconds in all, until it falls below 0.4.
				if (heartFill >= (((float)(heartsCount + 1) / 5) - 0.2f))
				{

					heartFill = heartFill - ((Time.deltaTime) / 6);
					Debug.Log ("decrease:" + heartFill);
					fillingHeart.fillAmount = heartFill;
					Debug.Log ("filling:" + fillingHeart.fillAmount);
				}
				else
				{
					heartProgressdecrease = false;
				}
				

		// Saves the current fill every frame while the flag is set, including the frame that
		// clears it.
		PlayerPrefs.SetFloat ("heartMovement", fillingHeart.fillAmount);

	}

	public void handleHeartincrease(){
        
				// The threshold reduces to heartsCount/5. For 3 hearts, the fill starts at 0.4 and
				// rises until it passes 0.6.
				if (heartFill <= (((float)(heartsCount -1) / 5) + 0.2f)) {
					
						heartFill = heartFill + ((Time.deltaTime) / 6);
						Debug.Log ("decrease:" + heartFill);
						fillingHeart.fillAmount = heartFill;
						Debug.Log ("filling:" + fillingHeart.fillAmount);
					} else {
						heartProgressincrease = false;
					}
		
		PlayerPrefs.SetFloat ("heartMovement", fillingHeart.fillAmount);
	}
    
	public void lobbyBar(float bMin ,float bMax ,float bScore,float min ,float max)
	{


		
		Debug.Log ("ddd");
		progressBar.GetComponent<Text>().text = bScore.ToString() +" / " +bMax.ToString() ;
		// Same mapping as detailsProgressBar, applied at once with no animation; MinScore is not
		// saved here.
		barMovement = (((bScore - bMin) * (max - min)) / (bMax - bMin)) + min;
		
		Debug.Log("float" + barMovement);		
		filling.GetComponent<Image>().fillAmount = barMovement;
		
		
		PlayerPrefs.SetFloat ("Current", barMovement);
		PlayerPrefs.SetFloat ("CurrentScore", bScore);
		PlayerPrefs.SetFloat ("MaxScore", bMax);
	}

	public void coinsCalculation(){
		Coins.text = GlobalScript.playerPoints;
	}

	public void livesCalculations(){

	  Debug.Log ("start");
		
		Lives.text = GlobalScript.heartsCount.ToString ();
		Debug.Log ("heart12:" + GlobalScript.heartsCount);
		// Counts up to 5 map to fifths, for example 3 gives 0.6; any count above 5 shows a full
		// gauge.
		if (GlobalScript.heartsCount <= 5) {
			heartMovement = (float)GlobalScript.heartsCount / 5 ;
         
			Debug.Log ("heart1"+GlobalScript.heartsCount);
         if (fillingHeart != null)
         {
				fillingHeart.fillAmount = heartMovement;
         }
			PlayerPrefs.SetFloat ("heartMovement", heartMovement);
		}else if(GlobalScript.heartsCount > 5){
			heartMovement = 1;
         if (fillingHeart != null)
         {
			fillingHeart.fillAmount = heartMovement;
         }
            
			PlayerPrefs.SetFloat ("heartMovement", heartMovement);
		}
	}

	public void PlayerTitle(){

	}

	/// <summary>
	/// Sets the tab flag first in both branches. During play it sends the "GUL" extension request,
	/// otherwise it draws the store view.
	/// </summary>
	public void goToCoinsStore()
	{
        GlobalScript.shouldOpenCoinsTab = true;
		if (GlobalScript.playerNowPlaying) {
			SFSObject obj = new SFSObject ();
			obj.PutBool ("grv", true);
			obj.PutBool ("ig", false);
			GlobalScript.sfs.Send (new ExtensionRequest ("GUL", obj));
		} else {
			GlobalScript.sceneManager.drawView("newStore",true);
		}


	}

	public void goToHeartsStore()
	{
        GlobalScript.shouldOpenHeartsTab = true;
		if (GlobalScript.playerNowPlaying) {
			SFSObject obj = new SFSObject ();
			obj.PutBool ("grv", true);
			obj.PutBool ("ig", false);
			GlobalScript.sfs.Send (new ExtensionRequest ("GUL", obj));
		} else {
			GlobalScript.sceneManager.drawView("newStore",true);
		}
		

	}

	public void HeartAnimationIncrease(){

	    Lives.text = GlobalScript.heartsCount.ToString ();
		
		// Animates only when the gauge isn't full and the count is at most 5; otherwise the gauge
		// is set full.
		if (fillingHeart.fillAmount< 1 && GlobalScript.heartsCount <= 5) {
            heartsCount = GlobalScript.heartsCount;
            Debug.Log("heart count0" + heartsCount);
            heartProgressincrease = true;
        heartFill = ((float)heartsCount - 1) / 5;
			fillingHeart.fillAmount = ((float)heartsCount - 1) / 5;
			Debug.Log ("heart count:" + heartFill);
			Debug.Log ("filling heart:" + fillingHeart.fillAmount);
		} else {
			fillingHeart.fillAmount = 1;
		}
	}

	public void HeartAnimationDecrease(){

		Lives.text = GlobalScript.heartsCount.ToString ();
		// Animates only when the count is below 5; otherwise the gauge is set full.
		if (fillingHeart.fillAmount>=0 &&  GlobalScript.heartsCount < 5) {
            heartsCount = GlobalScript.heartsCount;
            heartProgressdecrease = true;
            heartFill = ((float)heartsCount + 1) / 5;
			fillingHeart.fillAmount = ((float)heartsCount + 1) / 5;
			Debug.Log ("heart count:" + heartFill);
			Debug.Log ("filling heart:" + fillingHeart.fillAmount);
		} else {
			fillingHeart.fillAmount = 1;
		}
	}

}

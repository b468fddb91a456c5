/*
 * Manages the stack of views plus app-wide housekeeping. The first instance registers itself in
 * GlobalScript and draws the splash view, and views are loaded from Resources by name into
 * parentPanel. drawView and closeView move the current view under lastOpenedPanel, add the new one
 * with a slide, and destroy the old one after a delay; drawViewOnPanel used alone fades the new
 * view in and removes the previous child itself. Update sends a periodic "RTI" request while no
 * game is running, a native bridge reports the store version for comparison with
 * Application.version, and quitting during a game sends "GUL".
 */
using SmartLocalization;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;



public class SceneManager : MonoBehaviour
{

    /// <summary>
    /// Holds the outgoing view while the incoming one slides in, until destroyPanel removes it.
    /// </summary>
    public Image lastOpenedPanel;
    public Image parentPanel;
    public Image blurPanel;
    public Canvas widthCanvas;
    public Canvas blurCanvas;
    private Image loadedView;
    public Button playersCellDataButton;
    public Button OnlinePlayerImage;
    public Image NotificationCenterCell;
    public Image StoreNoAdsCell;
    public Image StoreDoublePointsCell;
    public Image StoreCoinsCell;
    public Image toastsPanel;
    public bool isNew = true;
    /// <summary>
    /// Countdown in seconds to the next "RTI" request.
    /// </summary>
    private float pingTimer = 20f;
    private bool animateView;
    private bool currentViewRemoved;

    // music
    public GameObject gamesceneMusic;
    public GameObject lobbyMusic;
    public AudioClip gameSceneClip;

    private void Awake()
    {
        backgroundMusic.backgroudnMusicMuted = true;
        GlobalScript.gameSceneMusicObject = gamesceneMusic;
        // DontDestroyOnLoad keeps the game-scene music object alive across scene loads.
        DontDestroyOnLoad(GlobalScript.gameSceneMusicObject);

        // check sounds are on or off
        if (PlayerPrefs.GetInt("effectSound") == 1)
            Camera.main.GetComponent<AudioSource>().enabled = false;
        else
            Camera.main.GetComponent<AudioSource>().enabled = true;

        // As with effectSound above, a stored 1 means off; a missing key reads as 0, so sound and
        // music start enabled.
        if (PlayerPrefs.GetInt("musicSound") == 1)
            gamesceneMusic.GetComponent<AudioSource>().enabled = false;
        else
            gamesceneMusic.GetComponent<AudioSource>().enabled = true;

    }


    void Start()
    {


        // Only the first SceneManager registers itself and draws the splash view; later instances
        // still run the version check below.
        if (GlobalScript.sceneManager == null)
        {

            GlobalScript.sceneManager = this;
            drawViewAsParent(GlobalScript.SceneNames.SplashScene.ToString());

        }
        // The bridge reports back by calling the method named in the string on the object with
        // this GameObject's name, so that method name must match versionNumberCallback.
        BridgeClass.getApplicationVersion(this.gameObject.name, "versionNumberCallback", "https://play.google.com/store/apps/details?id=com.gs.hexa");
        BridgeClass.getSceneType(this.gameObject.name);
    }

    private void Update()
    {

        if (GlobalScript.sfs != null && !GlobalScript.playerNowPlaying)
        {
            pingTimer -= Time.deltaTime;
            // Because of the int cast, the request fires once the timer drops below 1, i.e. about
            // 19 seconds after each reset to 20.
            if ((int)pingTimer <= 0)
            {
                pingTimer = 20f;
                GlobalScript.sfs.Send(new ExtensionRequest("RTI", new SFSObject()));
            }

        }

    }
    /// <summary>
    /// Behaves the same as versionNumberCallback: an empty string skips the comparison.
    /// </summary>
    public void updateVersionCallBack(string versionNumber)
    {
        if (versionNumber.Equals(string.Empty))
        {
            print("version number is null");

        }
        else
        {
            print("version number is : " + versionNumber);
            ComparingTwoVersionNumbers(versionNumber);
        }
    }
    public void versionNumberCallback(string versionNumber)
    {
        if (versionNumber.Equals(string.Empty))
        {
            print("version number is null");

        }
        else
        {
            print("version number is : " + versionNumber);
            ComparingTwoVersionNumbers(versionNumber);


        }




    }
    private void ComparingTwoVersionNumbers(string versionNumberOnGooglePlay)
    {
        string writtenVersionNumberOnCode = Application.version;
        Debug.Log("this version number" + writtenVersionNumberOnCode);

        // System.Version compares each component as a number, so "1.10" counts as newer than
        // "1.9". Both strings need at least numeric major and minor parts, or the constructor
        // throws.
        Version currentVersioniden = new Version(writtenVersionNumberOnCode);
        Version googleVersioniden = new Version(versionNumberOnGooglePlay);

        if (googleVersioniden > currentVersioniden)
        {
            GlobalScript.sendAnalyticsLog(AnalyticsData.VIEW_UPDATEVERSION, "update in hexa", "shown", "scenemanager");
            GlobalScript.showUpdateVersion();
        }
        else
        {
            Debug.Log("No upgraded needed from" + currentVersioniden);
        }
    }

    public GameObject drawViewAsParent(string viewName)
    {


        return drawViewOnPanel(parentPanel, viewName);
    }

    public Image drawView(string viewName, bool onWidth)
    { //onWidth parameter
        // Moving the current view out first leaves parentPanel with only the new view, so
        // drawViewOnPanel sees one child and neither fades it nor destroys anything.
        parentPanel.transform.GetChild(0).transform.parent = lastOpenedPanel.transform;
        GameObject newScene = drawViewAsParent(viewName);

        LayerTransitions.doTransition(this, Transitions.slideInFromLeftTransition, parentPanel.transform.GetChild(0).gameObject);
        // Destroys child 0 of lastOpenedPanel, which is the view just moved there when that panel
        // started empty.
        StartCoroutine(destroyPanel(lastOpenedPanel.transform.GetChild(0).GetComponent<Image>()));

        // Child 0 of parentPanel is now the newly drawn view.
        return parentPanel.transform.GetChild(0).GetComponent<Image>();
    }

    public void closeView(string viewName)
    {
        parentPanel.transform.GetChild(0).transform.parent = lastOpenedPanel.transform;
        GameObject newScene = drawViewAsParent(viewName);
        // Same steps as drawView, but the new view slides in from the right.
        LayerTransitions.doTransition(this, Transitions.slideInFromRightTransition, newScene.gameObject);
        StartCoroutine(destroyPanel(lastOpenedPanel.transform.GetChild(0).GetComponent<Image>()));
    }

    IEnumerator destroyPanel(Image panelToDestroy)
    {
        var blurScript = Camera.main.GetComponent<Blur>();
        // The blur goes off at once, while the 0.4 s wait keeps the old view in place during the
        // slide before it is destroyed.
        blurScript.enabled = false;
        Camera.main.GetComponent<SceneManager>().blurCanvas.gameObject.SetActive(false);
        Camera.main.GetComponent<SceneManager>().blurPanel.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.4f);
        Destroy(panelToDestroy.gameObject);
    }

    public void fadeLobbyIn(GameObject view)
    {
        view.transform.GetChild(0).GetComponent<Animator>().Play("FadeInLobby");

    }

    //   *************************************************************************
    //   *************************************************************************
    //   *************************************************************************

    public GameObject drawViewOnPanel(Image parentPanel, string viewName)
    {
        GameObject scene = Instantiate(Resources.Load<GameObject>(viewName));
        scene.transform.localScale = new Vector3(1, 1, 1);
        scene.gameObject.SetActive(true);
        scene.transform.SetParent(parentPanel.transform, false);

        try
        {
            // The fade plays only when other views already exist. The catch covers views that have
            // no Animator (a null in a player build).
            if (parentPanel.transform.childCount != 1)
            {
                scene.GetComponent<Animator>().Play("CanvasGroupFadeIn");
            }
        }
        catch (Exception)
        {

        }





        // Example: parentPanel held view A, and adding B makes two children, so B fades in and A
        // is destroyed 0.3 s later.
        if (parentPanel.transform.childCount > 1)
        {
            Destroy(parentPanel.transform.GetChild(0).gameObject, 0.3f);


        }

        return scene;

    }
    //   *************************************************************************
    //   *************************************************************************
    //   *************************************************************************

    public void fadeViewIn(GameObject oldView, string newViewName)
    {

        StartCoroutine(animateViews(oldView, newViewName));


    }

    private IEnumerator animateViews(GameObject oldView, string newView)
    {
        // The old view must have an Animator; the new view is drawn after its 0.4 s fade-out.
        oldView.GetComponent<Animator>().Play("CanvasGroupFadeOut");

        yield return new WaitForSeconds(0.4f);
        drawViewOnPanel(parentPanel, newView);

        // Only when lastOpenedPanel holds more than one child is its first child destroyed.
        if (lastOpenedPanel.transform.childCount > 1)
        {
            StartCoroutine(destroyPanel(lastOpenedPanel.transform.GetChild(0).GetComponent<Image>()));

        }

    }


    private void OnApplicationQuit()
    {
        if (GlobalScript.playerNowPlaying)
        {
            if (GlobalScript.sfs != null)
            {
                print("ondestory not null");
                ISFSObject param = new SFSObject();
                // "grv" is always false here, and "ig" mirrors whether the player logged in as a
                // guest.
                param.PutBool("grv", false);
                if (GlobalScript.isGuestLogin)
                {
                    param.PutBool("ig", true);
                }
                else
                {
                    param.PutBool("ig", false);
                }
                GlobalScript.sfs.Send(new ExtensionRequest("GUL", param));
            }
            else
            {
                print("ondestory is null");
            }
        }
    }
}

/*
 * Shows a GPS prompt with a localized message and hides it once a location is known or the native
 * settings flow finishes. openGPSWindow shows a loading view and asks the native bridge to open
 * the GPS settings, passing this object's name. The reply comes back as a string through
 * gpsPluginCallback. getCurrentGPSLocation starts Unity's location service and schedules
 * RetrieveGPSData once a second, which publishes each reading to GlobalScript and, after a usable
 * fix, saves it to PlayerPrefs and destroys the prompt.
 */
using UnityEngine;
using UnityEngine.UI;

public class GPSScript : MonoBehaviour
{
    public Image viewPanel;
    public Image loadingView;
    public Text messageText;
    bool gpsInit = false;
    private LocationInfo currentGPSPosition;
    private float lon;
    private float lat;

    // Use this for initialization
    void Start()
    {
        messageText.text = GlobalScript.currentLanguagesValues["GPSMessage"];
    }

    // Update is called once per frame
    void Update()
    {

    }

    // GPSWindow

    public void openGPSWindow()
    {
        loadingView.gameObject.SetActive(true);
        BridgeClass.OpenGPSSettingsView(gameObject.name);

    }

    public void cancelView()
    {
        Destroy(gameObject);
    }

    public void gpsPluginCallback(string response)
    {

        // Only the exact reply "cancel" keeps the prompt open with the loading view hidden; any
        // other reply closes it.
        if (response.Equals(@"cancel"))
        {
            loadingView.gameObject.SetActive(false);

        }
        else
        {
            cancelView();
        }
    }

    private void getCurrentGPSLocation()
    {

        // Start service before querying location
        Input.location.Start(0.5f);
        Input.compass.enabled = true;
        // Wait until service initializes
        int maxWait = 1000;

        if (Input.location.isEnabledByUser)
        {

            while (Input.location.status == LocationServiceStatus.Initializing && maxWait > 0)
            {

                maxWait--;

            }

            if (Input.location.status == LocationServiceStatus.Failed)
            {

            }
            else
            {

                gpsInit = true;
                // The service keeps running until a fix is saved or the prompt goes (OnDestroy).
                InvokeRepeating("RetrieveGPSData", 0.0f, 1f);

            }

        }
        else
        {

            print("GPS not available");
        }

    }

    private void RetrieveGPSData()
    {
        if (gpsInit)
        {
            currentGPSPosition = Input.location.lastData;


            lat = currentGPSPosition.latitude;
            lon = currentGPSPosition.longitude;

            // Published on every tick, so before a fix GlobalScript may hold zero coordinates.
            GlobalScript.lon = lon;
            GlobalScript.lat = lat;

            print(" Retrieve dataaa " + GlobalScript.lon + " " + GlobalScript.lat);


            // A latitude of exactly 0 counts as no fix yet, so polling continues.
            if (lat != 0)
            {
                GlobalScript.lat = lat;
                GlobalScript.lon = lon;
                PlayerPrefs.SetString("locationLon", lon.ToString());
                PlayerPrefs.SetString("locationLat", lat.ToString());
                PlayerPrefs.Save();

                // Destroying the object also ends the repeating RetrieveGPSData invoke and stops
                // the location service.
                cancelView();

            }
        }
    }

    void OnDestroy()
    {
        // Stops the service only if getCurrentGPSLocation got past initialization and set gpsInit.
        if (gpsInit)
        {
            Input.location.Stop();
        }
    }
}

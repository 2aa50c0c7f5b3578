/*
 * Launch-scene controller that caps the frame rate, follows landscape orientation, and decides
 * between showing a remote ad image and going straight to login. An ad is requested only for a
 * user with stored login_info, and only if a day has passed since the last one shown or more than
 * one touch is down at start. A valid image that arrives in time is shown on remoteMessaging; any
 * failure goes to closeAddTapped, which logs in automatically or reveals the login panel.
 */
using UnityEngine;
using System.Collections;
using System;
using JsonFx.Json;
using System.Collections.Generic;


public class Bootstrap : MonoBehaviour {

    public GameObject loginPanel;
    public ClientServerAPI clientServerAPI;
    public GameObject remoteMessaging;

    private bool isGenuine_ = true;
    /// <summary>
    /// Selects which of two addresses didSelectSplash opens.
    /// </summary>
    private bool IS_FREE_VERSION = false;
    private bool licenseCheck_ = false;

    /// <summary>
    /// Adds up frame time while the download runs, giving a two-second limit.
    /// </summary>
    private float timeSpentOnWWW = 0;
    private WWW www = null;

    private const string appName = "yoga-backpain";
	// Use this for initialization
	void Awake() {
        
    }

    void Start () {

        Application.targetFrameRate = 60;
        // Holding more than one finger on the screen at launch forces the ad check regardless of
        // the last ad time.
        StartCoroutine(startApp(Input.touchCount > 1 ? true : false));
	}
	
	void FixedUpdate () {
	    
        if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft && Screen.orientation != ScreenOrientation.LandscapeLeft)
        {
            Screen.orientation = ScreenOrientation.LandscapeLeft;
        }
        if (Input.deviceOrientation == DeviceOrientation.LandscapeRight && Screen.orientation != ScreenOrientation.LandscapeRight)
        {
            Screen.orientation = ScreenOrientation.LandscapeRight;
        }
	}

    
    IEnumerator startApp(bool forceAd)
    {
        System.DateTime utcTime = System.DateTime.UtcNow;

        // The value is written with UtcNow.ToString() and read back here, so both sides use the
        // current culture's date format.
        System.DateTime lastAdvertDate = System.DateTime.Parse(PlayerPrefs.GetString("last_ad_date_" + appName, "1/1/2011"));

        // Shown 30 hours ago gives TotalDays 1.25, which is at least 1, so a new ad is fetched.
        TimeSpan timeSinceLastAd = utcTime - lastAdvertDate;

        
        if ((forceAd || timeSinceLastAd.TotalDays >= 1) && PlayerPrefs.GetString("login_info", string.Empty) != string.Empty)
        {
            Dictionary<string, object> loginInfo = JsonReader.Deserialize<Dictionary<string, object>>(PlayerPrefs.GetString("login_info", string.Empty));
           

            // Defaults to sub; a non-empty organization name switches it to org and appends the
            // URL-escaped name.
            string typeAndOrg = "sub";

            if (loginInfo.ContainsKey("organization"))
            {
                Dictionary<string, object> organizationDict = (Dictionary<string, object>)loginInfo["organization"];

                if (organizationDict.ContainsKey("name") && (organizationDict["name"] as string) != string.Empty)
                {
                    typeAndOrg = "org&org=" + WWW.EscapeURL(organizationDict["name"].ToString());
                }
            }

            // The tick count makes each request URL unique, so cached responses are not reused.
            string url = "http://www.adserver.example/mobile/ads/image.php?app=" + "universal-yoga-for-back-pain" + "&device=" + "pc" + "&type=" + typeAndOrg + "&cachebuster=" + utcTime.Ticks;

        

            if (url.Length > 0)
            {

                www = new WWW(url);

                timeSpentOnWWW = 0;

                // Polls once per frame until the download finishes or two seconds of frame time
                // have passed.
                while (timeSpentOnWWW < 2f && !www.isDone)
                {
                    timeSpentOnWWW += Time.deltaTime;
                    yield return 1;
                }


                Texture2D adTexture = null;
                if (timeSpentOnWWW < 2f && www.isDone && www.error == null && !www.text.Contains("<html>") && !isErrorImage(adTexture = www.texture))
                {
                    remoteMessaging.SetActive(true);
                    remoteMessaging.renderer.material.mainTexture = adTexture;
                    PlayerPrefs.SetString("last_ad_date_" + appName, System.DateTime.UtcNow.ToString());
                }
                else
                {
                    closeAddTapped();
                }
            }
            else
            {
                closeAddTapped();
            }
        }

        
        else
        {
            // With no stored login the login panel is shown directly, without a fetch.
            if (PlayerPrefs.GetString("login_info", string.Empty) == string.Empty)
            {
                GameObject.Find("hide").SetActive(false);
                loginPanel.GetComponent<LoginPanelController>().enableAllChildren();
                loginPanel.transform.FindChild("errorText").gameObject.SetActiveRecursively(false);
            }
            else
            {
                closeAddTapped();
            }
        }

        PlayerPrefs.SetString("last_run_date_" + appName, System.DateTime.UtcNow.ToString());

        yield return 0;
    }

    /// <summary>
    /// Hides the ad, then either logs in with the credentials held by clientServerAPI or shows the
    /// login panel with its error text hidden.
    /// </summary>
    void closeAddTapped()
    {
        remoteMessaging.SetActive(false);
        Debug.Log(PlayerPrefs.GetString("login_info", string.Empty) != string.Empty ? "login info present" : "no login info");
        if (PlayerPrefs.GetString("login_info", string.Empty) != string.Empty)
        {
            //auto login
            loginPanel.GetComponent<LoginPanelController>().login(clientServerAPI.getUsername(), clientServerAPI.getPassword());
        }
        else
        {
            //show login
            GameObject.Find("hide").SetActive(false);
            loginPanel.GetComponent<LoginPanelController>().enableAllChildren();
            loginPanel.transform.FindChild("errorText").gameObject.SetActiveRecursively(false);
        }
    }

    public void goToApp()
    {
        Application.LoadLevel(1);
    }

    /// <summary>
    /// Unity's implicit bool test makes a null or destroyed texture false; only an unnamed 8 by 8
    /// texture counts as the error image.
    /// </summary>
    public static bool isErrorImage(Texture tex)
    {
        return tex && tex.name == string.Empty && tex.height == 8 && tex.width == 8;
    }

    public void didSelectSplash() {
        if ( IS_FREE_VERSION ) {
            Application.OpenURL("http://links.example/we8d");
        } else {
            Application.OpenURL("http://links.example/h77d");
        }
    }
}

/*
 * Drives the login panel. Start reads the cached login_info from PlayerPrefs to remember the
 * previous first and last name. The password callback keeps the typed password in truePassword_
 * while the field shows asterisks. loginWasPressed or getSessionInfo hands credentials or a
 * session id to ClientServerAPI, with loginFinished and problemWithLogin as callbacks. On success,
 * a stored subscription expiry decides whether to continue, and a splash texture comes from the
 * server or the disk cache before Bootstrap.goToApp runs. On failure, a still-valid cached expiry
 * lets the app continue from cache; otherwise an error shows and the panel resets after a delay.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using System.IO;
using System.Collections;
using System.Collections.Generic;

public class LoginPanelController : MonoBehaviour {
	/// <summary>
	/// Suffix of every per-user PlayerPrefs key, which is built as username + marker + appName.
	/// </summary>
	private const string appName = "backpain_yoga";
    public GameObject userNameField;
    public GameObject passwordField;
    public GameObject background;
    public GameObject eventManager;
    public GameObject errorText;
    public GameObject userNameText;
    public GameObject passwordText;
    public ClientServerAPI clientScript;
    public GameObject hide;

    /// <summary>
    /// Name from the login_info cached before this login; loginFinished compares it with the new
    /// login_info to tell whether a different account signed in.
    /// </summary>
    private string oldFirstName;
    private string oldLastName;
    /// <summary>
    /// The password as actually typed, since the visible field only holds asterisks; built one
    /// character per callback and cleared once loginWasPressed has sent it.
    /// </summary>
    private string truePassword_;
    
	void Start() {
        errorText.SetActiveRecursively(false);
        truePassword_ = string.Empty;
            string loginInfo = PlayerPrefs.GetString("login_info");
            // Both an empty value and a JSON empty-string literal count as no cached login, so
            // neither is deserialized.
            if(loginInfo != string.Empty && loginInfo != "\"\"") {
                JsonFx.Json.JsonReader r = new JsonFx.Json.JsonReader(loginInfo);
                Dictionary<string, object> dicti = r.Deserialize<Dictionary<string, object>>();
                // Only first_name is checked; last_name is read as though it is always stored
                // alongside it.
                if(dicti.ContainsKey("first_name")) {
                    oldFirstName = dicti["first_name"].ToString();
                    oldLastName = dicti["last_name"].ToString();
                }
            }
	}
    
    /// <summary>
    /// Trims the username and writes it back into the field each time the field reports input.
    /// </summary>
    void usernameInputCallback(IUIObject obj) {
        string tempStr = userNameField.GetComponent<UITextField>().Text;
        tempStr = tempStr.Trim();
        userNameField.GetComponent<UITextField>().Text = tempStr;
    }
    
    /// <summary>
    /// Infers one keystroke from how the trimmed field length compares with truePassword_. Example:
    /// stored "ab", field "**c" gives length 3 &gt; 2, so 'c' is appended to make "abc" and the
    /// field becomes "***"; field "*" gives 1 &lt; 2, so the stored value drops to "a". Only one
    /// character is added or removed per call, however far the lengths differ.
    /// </summary>
    void passwordInputCallback(IUIObject obj) {
        string curStr = passwordField.GetComponent<UITextField>().Text;
        if(curStr.Length > 0) {
            curStr = curStr.Trim();
            // Both sides are trimmed before comparing, so a space typed at the end leaves the
            // lengths equal and is not recorded.
            truePassword_ = truePassword_.Trim();
            if(curStr.Length < truePassword_.Length) {
                // pressed delete
                truePassword_ = truePassword_.Remove(truePassword_.Length-1);
            } else if(curStr.Length > truePassword_.Length) {
                // character added
                truePassword_ += curStr[curStr.Length-1];
                // Replace the visible last character with '*' so the real character is never left
                // in the field.
                curStr = curStr.Remove(curStr.Length-1);
                curStr += '*';
            }
        } else {
            // An emptied field discards the whole stored password.
            if(truePassword_.Length > 0) {
                truePassword_ = string.Empty;
            }
        }
        passwordField.GetComponent<UITextField>().Text = curStr;
    }
        
    /// <summary>
    /// Fills the localized labels from activeLanguage on the ApplicationController of the object
    /// named "Application".
    /// </summary>
    void appIsReady() {
        errorText.GetComponent<SpriteText>().Text = GameObject.Find("Application").GetComponent<ApplicationController>().activeLanguage.noLoginText;
        userNameText.GetComponent<SpriteText>().Text = GameObject.Find("Application").GetComponent<ApplicationController>().activeLanguage.username;
        passwordText.GetComponent<SpriteText>().Text = ((ApplicationController)GameObject.Find("Application").GetComponent("ApplicationController")).activeLanguage.password;
    }
    
    /// <summary>
    /// Splits the page source on '?' and passes the text after "session_id=" in the first matching
    /// segment to getSessInfo. Example: "page?session_id=abc" yields "abc"; only '?' separates
    /// segments, so any "&amp;key=value" after the id stays part of it.
    /// </summary>
    public void getSessionInfo() {
        string str = Application.srcValue;
        string[] entireString = str.Split('?');
        if(entireString != null) {
            for(int i = 0; i < entireString.Length; i++) {
                if (entireString[i].StartsWith("session_id=")) {
                    string session_id = entireString[i].Substring("session_id=".Length);
                    Application.ExternalCall("debugOut", "a session_id was given");
                    clientScript.getSessInfo(session_id, new ClientServerAPI.finishedRequest(loginFinished), new ClientServerAPI.attemptReturnedError(problemWithLogin));
                    break;
                }
            }
        }
    }
    
    /// <summary>
    /// The username is lowercased and the password comes from truePassword_, not the field. Nothing
    /// happens unless both are non-empty. The panel is hidden before the request, and both password
    /// copies are cleared once the request has its strings.
    /// </summary>
    void loginWasPressed() {
        string userName = ((Transform)userNameField.transform).GetComponent<UITextField>().Text;
        userName = userName.ToLower();
        string password = truePassword_;
        if(userName.Length > 0 && password.Length > 0) {
            removeAllChildren();
            login(userName, password);
            ((Transform)passwordField.transform).GetComponent<UITextField>().Text = string.Empty;
            truePassword_ = string.Empty;
        }
    }
    
    /// <summary>
    /// Trims both values again before sending, and registers the shared success and failure
    /// callbacks.
    /// </summary>
    public void login(string userName, string password) {
        clientScript.login(userName.Trim(), password.Trim(), new ClientServerAPI.finishedRequest(loginFinished), new ClientServerAPI.attemptReturnedError(problemWithLogin));
    }
    
    /// <summary>
    /// Caches the subscription dates under per-user keys, then either refuses the login or picks a
    /// splash source before the app opens.
    /// </summary>
    void loginFinished() {
        string userName;

        userName = clientScript.getUsername();
        //add the subscription expiration date to playerprefs so the app knows
        //if they have time when opening offline
        PlayerPrefs.SetString(userName + "_sub_expires_" + appName, clientScript.getInformationFromOrganization("app", "sub_expires", true));
        PlayerPrefs.SetString(userName + "_sub_created_" + appName, clientScript.getInformationFromOrganization("app", "sub_created", true));
        
        // An empty expiry is handled the same as an expired one.
        if(PlayerPrefs.GetString(userName + "_sub_expires_" + appName, string.Empty) != string.Empty) {
            // Both sides are in UTC; an expiry exactly equal to now still passes.
            if(System.DateTime.UtcNow <= System.Convert.ToDateTime(PlayerPrefs.GetString(userName + "_sub_expires_" + appName)).ToUniversalTime()) {
                removeAllChildren();
                // This value is parsed as a date below, while the same lookup with false is later
                // used as a download URL.
                string s = clientScript.getInformationFromOrganization("customizations", "splash", true);
                // Local time of the last server splash fetch, written by the branch below; empty
                // before any fetch for this user.
                string responseTime = PlayerPrefs.GetString(userName + "date_time" + appName);
                // login_info is read again here and both name keys are indexed directly, so it
                // must already hold this login's names.
                JsonFx.Json.JsonReader r = new JsonFx.Json.JsonReader(PlayerPrefs.GetString("login_info"));
                Dictionary<string, object> dicti = r.Deserialize<Dictionary<string, object>>();
                string currentLoginFirstName = dicti["first_name"].ToString();
                string currentLoginLastName = dicti["last_name"].ToString();
                
                PlayerPrefs.SetString(userName + "last_updated_splash" + appName, s);
                Debug.Log(PlayerPrefs.GetString(userName + "last_updated_splash" + appName));
                // Download from the server when the account changed, no fetch time is recorded, no
                // splash timestamp exists, or the splash changed after the last fetch; otherwise
                // use the cache. The empty checks come first, so DateTime.Parse only sees
                // non-empty strings.
                if(currentLoginFirstName != oldFirstName || currentLoginLastName != oldLastName || responseTime == string.Empty || s == string.Empty || DateTime.Parse(s).ToUniversalTime() > DateTime.Parse(responseTime).ToUniversalTime()) {
                    if(currentLoginFirstName != oldFirstName || currentLoginLastName != oldLastName) {
                        // A different account clears its preference modification marker.
                        PlayerPrefs.SetString(userName + "_pref_last_modified_" + appName, string.Empty);
                    }
                    // Stored as local time text; the comparison above converts it back with
                    // ToUniversalTime.
                    PlayerPrefs.SetString(userName + "date_time" + appName, System.DateTime.Now.ToString());
                    string t = clientScript.getInformationFromOrganization("customizations", "splash", false);
                    StartCoroutine(getAndApplyTextureFromServer(t));
                } else {
                    // A file URL so WWW can load the cached PNG.
                    string str = "File://" + Application.persistentDataPath + "/cache/splashTexture.png";
                    StartCoroutine(getAndApplyTextureFromCache(str));
                }
            } else {
                removeAllButSplash();
                errorText.SetActiveRecursively(true);
                errorText.GetComponent<SpriteText>().Text = "Your subscription time has run out.";
            }
        } else {
            removeAllButSplash();
            errorText.SetActiveRecursively(true);
            errorText.GetComponent<SpriteText>().Text = "Your subscription time has run out.";
        }
    }
    
    /// <summary>
    /// Falls back to cached data only when an expiry is stored for this username, login_info is
    /// non-empty, and the error is neither of the two credential or subscription messages. Unlike
    /// loginFinished, this compares local time without UTC conversion.
    /// </summary>
    void problemWithLogin() {
        string userName = clientScript.getUsername();
        string expireDate = PlayerPrefs.GetString(userName + "_sub_expires_" + appName, string.Empty);
        Application.ExternalCall("debugOut", "login has failed");
        if(expireDate != string.Empty && PlayerPrefs.GetString("login_info", string.Empty) != string.Empty && clientScript.error != "Username or password is incorrect."
            && clientScript.error != "You do not have the proper subscription.") {
            if(System.DateTime.Now <= System.Convert.ToDateTime(expireDate)) {
                removeAllChildren();
                string str = "File://" + Application.persistentDataPath + "/cache/splashTexture.png";
                StartCoroutine(getAndApplyTextureFromCache(str));
                // The cached texture load starts before the client loads its own cached data.
                clientScript.loadFromCache();
            } else {
                removeAllButSplash();
                errorText.SetActiveRecursively(true);
                errorText.GetComponent<SpriteText>().Text = "Your subscription time has run out.";
                StartCoroutine(delayThenReset());
            }
        } else {
            // Clearing login_info means the next Start finds no previous user.
            PlayerPrefs.SetString("login_info", string.Empty);
            removeAllButSplash();
            errorText.SetActive(true);
            errorText.GetComponent<SpriteText>().Text = clientScript.error;
            StartCoroutine(delayThenReset());
        }
        
    }

    /// <summary>
    /// Waits 2.5 seconds, re-enables every child, then hides errorText, so it ends hidden even if
    /// it is one of those children.
    /// </summary>
    IEnumerator delayThenReset() {
        yield return new WaitForSeconds(2.5f);
        enableAllChildren();
        errorText.SetActive(false);
    }
    
    public void removeAllButSplash() {
        removeAllChildren();
        transform.FindChild("splashBackground").gameObject.SetActiveRecursively(true);
    }
    
    /// <summary>
    /// Only direct children are switched off; deeper objects keep their own active flags.
    /// </summary>
    private void removeAllChildren() {
        for(int i = 0; i < transform.GetChildCount(); i++) {
            transform.GetChild(i).gameObject.SetActive(false);
        }
    }
    
    public void enableAllChildren() {
        for(int i = 0; i < transform.GetChildCount(); i++) {
            transform.GetChild(i).gameObject.SetActive(true);
        }
    }
    
    /// <summary>
    /// An empty URL goes straight to the app. Otherwise the download is awaited and, if it has no
    /// error, the texture is applied and shown for 2 seconds, then saved as PNG to the cache
    /// folder, which is created if needed. A failed download writes no cache but still proceeds.
    /// </summary>
    IEnumerator getAndApplyTextureFromServer(string url) {
        if(url != string.Empty) {
            WWW newTexture = new WWW(url);
            yield return newTexture;
            hide.SetActive(false);
            if(newTexture.error == null || newTexture.error == string.Empty) {
                background.renderer.material.mainTexture = newTexture.texture;
                yield return new WaitForSeconds(2);
                if(!Directory.Exists(Application.persistentDataPath + "/cache/")) {
                    Directory.CreateDirectory(Application.persistentDataPath + "/cache/");
                }
                File.WriteAllBytes(Application.persistentDataPath + "/cache/splashTexture.png", newTexture.texture.EncodeToPNG());
            }
        } else {
            hide.SetActive(false);
        }
        // Reached on every branch, so the app opens whatever the download result.
        GameObject.Find("splash").GetComponent<Bootstrap>().goToApp();
        yield return 0;
    }
    
    /// <summary>
    /// Opens the app without applying the texture when no splash timestamp is recorded for the
    /// user. A cache load without error is applied and shown for 2 seconds. A load error falls back
    /// to downloading from the splash URL.
    /// </summary>
    IEnumerator getAndApplyTextureFromCache(string directory) {
        WWW newTexture = new WWW(directory);
        yield return newTexture;
        hide.SetActive(false);
        string username = clientScript.getUsername();
        string lastTimeSplash = PlayerPrefs.GetString(username + "last_updated_splash" + appName, string.Empty); 
        if(lastTimeSplash == string.Empty) {
            GameObject.Find("splash").GetComponent<Bootstrap>().goToApp();
            yield return 0;
        } else if(newTexture.error == string.Empty || newTexture.error == null) {
            background.renderer.material.mainTexture = newTexture.texture;
            yield return new WaitForSeconds(2);
            GameObject.Find("splash").GetComponent<Bootstrap>().goToApp();
            yield return 0;
        } else {
            StartCoroutine(getAndApplyTextureFromServer(clientScript.getInformationFromOrganization("customizations", "splash", false)));
        }
    }
    
    /// <summary>
    /// Loads a file texture, deactivates this whole panel, then assigns the texture to the
    /// background.
    /// </summary>
    IEnumerator getAndApplyTextureFromCacheThenRemove(string directory) {
        WWW newTexture = new WWW(directory);
        yield return newTexture;
        hide.SetActive(false);
        gameObject.SetActiveRecursively(false);
        background.renderer.material.mainTexture = newTexture.texture;
        yield return new WaitForSeconds(2);
        yield return 0;
    }
    
    /// <summary>
    /// Opens the external login help page in the browser.
    /// </summary>
    void loginHelpButtonPressed() {
        Application.OpenURL("http://www.login-help.example/login_help/universal_yoga_for_back_pain");
    }
    
    /// <summary>
    /// Deserializes the reader into a dictionary and reports whether the key is present; the reader
    /// is consumed by this call.
    /// </summary>
    bool doesContainKey (string key, JsonFx.Json.JsonReader data) {
        bool exists = false;
        Dictionary<string, object> dicti = data.Deserialize<Dictionary<string, object>>();
        exists = dicti.ContainsKey(key);
        return exists;
    }
}

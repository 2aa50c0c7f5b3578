/*
 * Keeps user preferences, survey settings and usage events in step with a server through
 * clientScript, caching data in PlayerPrefs under keys built from the username and appName.
 * getPreferencesFromServer chooses between a server fetch and cached features. applyThisFeature
 * then broadcasts the survey question and answer count to notifiers[0], followed by
 * finishStartingApplication. Option-change messages trigger sendEvents, which uploads the full
 * preference set, but only after activateSetters has set listen. appIsReady and
 * postWorkoutSurveyComplete append an event to a cached JSON event_array and send the whole cache,
 * which is emptied on success and kept on failure.
 */
using UnityEngine;
using System.Collections.Generic;
using JsonFx.Json;
using System.Linq;
using System;

public class ServerEventController : MonoBehaviour {

	public ClientServerAPI clientScript;
	public GameObject[] notifiers;
	private bool listen; //to kick off event listening on if notifiers set preferences upon starting
	private string appName = "backpain_yoga"; //used as second half of playerprefs strings so we can use the same version for different apps

	/// <summary>
	/// Until activateSetters runs, every option-change handler below ignores its message and
	/// nothing is uploaded.
	/// </summary>
	void Start () {
		listen = false;
	}

	void activateSetters () {
		listen = true;
	}

	/// <summary>
	/// The result goes to the notificationTarget of the ApplicationController on notifiers[0],
	/// either as logDataRetrieved with clientScript.getExerciseCounts() or as logDataError.
	/// </summary>
	public void getLogFromServer (string startDate, string endDate) {
		clientScript.yogaGetLog (startDate, endDate, new ClientServerAPI.finishedRequest(finishedGettingLog), new ClientServerAPI.attemptReturnedError(errorGettingLog));
	}

	/// <summary>
	/// Sends the stored camera string as is; PlayerPrefs.GetString returns an empty string when the
	/// key was never set.
	/// </summary>
	public void postCameraSettingsToServer () {
		clientScript.sendCameraSettings( PlayerPrefs.GetString("custom_camera_"+appName) );
	}

	void finishedGettingLog () {
		notifiers[0].GetComponent<ApplicationController>().notificationTarget.BroadcastMessage("logDataRetrieved", clientScript.getExerciseCounts(), SendMessageOptions.DontRequireReceiver);
	}

	void errorGettingLog () {
		notifiers[0].GetComponent<ApplicationController>().notificationTarget.BroadcastMessage("logDataError", SendMessageOptions.DontRequireReceiver);
	}

	public void getPreferencesFromServer () {
		string username = clientScript.getUsername ();
		string lastModified = PlayerPrefs.GetString (username + "pref_last_modified_" + appName, string.Empty);
		string serverModified = clientScript.getInformationFromOrganization ("app", "pref_last_modified", true);
		// Fetches when there is no local stamp, when the server reports none, or when the local
		// stamp is not later than the server's (converted to UTC); only a local stamp newer than
		// the server change uses cached features. DateTime.Parse throws on text it cannot read.
		if (lastModified == string.Empty || serverModified == string.Empty || DateTime.Parse (lastModified) <= DateTime.Parse (serverModified).ToUniversalTime ()) {
			clientScript.yogaGetPreferences ( new ClientServerAPI.finishedRequest(finishedGettingPreferences), new ClientServerAPI.attemptReturnedError(errorGettingPreferences));
		} else {
			applyThisFeature (clientScript.getFeaturesFromCache (""));
		}
	}

	/// <summary>
	/// Stamps the current UTC time after starting both client fetches, so later calls skip the
	/// fetch until the server's stamp catches up.
	/// </summary>
	void finishedGettingPreferences () {
		string username = clientScript.getUsername ();
		clientScript.getPrefsFromServer ();
		clientScript.getYogaFeaturesFromServer ();
		PlayerPrefs.SetString (username + "pref_last_modified_" + appName, DateTime.UtcNow.ToString ());
	}

	/// <summary>
	/// On failure the cached features still drive the survey and startup broadcasts.
	/// </summary>
	void errorGettingPreferences () {
		Debug.Log ("error getting preferences");
		applyThisFeature (clientScript.getFeaturesFromCache (""));
	}

	/// <summary>
	/// A survey_question entry missing either subkey broadcasts -1 and an empty question; with no
	/// entry at all, the cached features are tried instead. finishStartingApplication is broadcast
	/// after either branch.
	/// </summary>
	public void applyThisFeature (JsonReader data) {
		Dictionary<string, object> prefs = data.Deserialize<Dictionary<string, object>>();
		if (prefs.ContainsKey("survey_question") ) {
			Dictionary<string, object> surveyInfo = (Dictionary<string, object>) prefs["survey_question"];
			string question = string.Empty;
			int buttonNumber = -1;
			if ( surveyInfo.ContainsKey("question") && surveyInfo.ContainsKey("number_of_buttons") ) {
				question = (string) surveyInfo["question"];
				// The cast assumes the JSON reader produced an int for this number.
				buttonNumber = (int) surveyInfo["number_of_buttons"];
			}
			notifiers[0].BroadcastMessage("loadSurveyAnswers", buttonNumber , SendMessageOptions.DontRequireReceiver);
			notifiers[0].BroadcastMessage("loadSurveyQuestion", question , SendMessageOptions.DontRequireReceiver);
		} else {
			applyThisFeatureFromCache("survey_question", clientScript.getFeaturesFromCache(""));
		}
		notifiers[0].BroadcastMessage("finishStartingApplication", SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Sends the same survey broadcasts as applyThisFeature, but from a cached reader that may be
	/// null.
	/// </summary>
	void applyThisFeatureFromCache (string key, JsonReader data) {
		Dictionary<string, object> prefs = data != null ? data.Deserialize<Dictionary<string, object>>() : null;
		if (key == "survey_question" && data != null && prefs.ContainsKey(key) ) {
			Dictionary<string, object> surveyInfo = (Dictionary<string, object>) prefs[key];
			string question = (string) surveyInfo["question"];
			int buttonNumber = (int) surveyInfo["number_of_buttons"];
			notifiers[0].BroadcastMessage("loadSurveyAnswers", buttonNumber , SendMessageOptions.DontRequireReceiver);
			notifiers[0].BroadcastMessage("loadSurveyQuestion", question , SendMessageOptions.DontRequireReceiver);
		} else {
			// With no data or no matching key, -1 and an empty question are broadcast, so
			// receivers still get both messages.
			notifiers[0].BroadcastMessage("loadSurveyAnswers", -1 , SendMessageOptions.DontRequireReceiver);
			notifiers[0].BroadcastMessage("loadSurveyQuestion", string.Empty , SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// Copies each key that is present into UserOptionsManager.sharedManager; absent keys keep
	/// their current values.
	/// </summary>
	public void applyThisPref (JsonReader data) {
		Dictionary<string, object> prefs = data.Deserialize<Dictionary<string, object>>();
		if ( prefs.ContainsKey ("music_style")) {
			UserOptionsManager.sharedManager.musicStyle = (string)prefs["music_style"] ;
			notifiers[0].BroadcastMessage ( "musicStyleDidChange", (string)prefs["music_style"]);
		}
		if (prefs.ContainsKey ("fg_vol")) {
			UserOptionsManager.sharedManager.foregroundVolume = (float)System.Convert.ToDouble (prefs["fg_vol"].ToString()) ;
		}
		if (prefs.ContainsKey ("bg_vol")) {
			UserOptionsManager.sharedManager.backgroundVolume = (float)System.Convert.ToDouble (prefs["bg_vol"].ToString()) ;
		}
		if (prefs.ContainsKey ("chime")) {
			UserOptionsManager.sharedManager.chimeBetweenExercise = (int)prefs["chime"] ;
		}
		if (prefs.ContainsKey ("voice")) {
			// 1 enables voice-over; any other number disables it.
			UserOptionsManager.sharedManager.voiceOverEnabled = (int)prefs["voice"] == 1 ? true : false ;
		}
		if (prefs.ContainsKey ("pause_duration")) {
			UserOptionsManager.sharedManager.delay = (int)prefs["pause_duration"] ;
		}
		if (prefs.ContainsKey ("breathing_difficulty")) {
			UserOptionsManager.sharedManager.breathingDifficulty = (int)prefs["breathing_difficulty"];
		}
		if (prefs.ContainsKey ("pose_difficulties")) {
			// Reverses convertIntArrayToString: "0,2,1" becomes {0, 2, 1}.
			string difficultyString = (string)prefs["pose_difficulties"];
			string[] difficultyArray = difficultyString.Split (new char[]{','});
			int[] exerciseModes = new int[difficultyArray.Length];
			int i = 0;
			foreach(string thisString in difficultyArray) {
				exerciseModes[i++] = int.Parse (thisString);
			}
			UserOptionsManager.sharedManager.exerciseModes = exerciseModes;
		}
	}



	/// <summary>
	/// The server accepted the upload, so the pending preference cache is emptied; on error it
	/// stays in place.
	/// </summary>
	void finishedSettingPrefs () {
		string username = clientScript.getUsername ();
		PlayerPrefs.SetString (username + "_pref_cache"+appName, string.Empty);
	}

	void errorSettingPrefs () {
		Debug.Log ("couldn't get through, retaining cache");
	}

	/// <summary>
	/// Appends a {name, timestamp, data} object to the event_array of the cached JSON and
	/// reserializes the whole document; the cache must already contain event_array.
	/// </summary>
	string addNodeToJson (string jsonData, string newKey, string newValue) {
		JsonReader jsonReader = new JsonReader (jsonData);
		var info = jsonReader.Deserialize<Dictionary<string, object>>();
		System.Array arr = info["event_array"] as System.Array;
		List<object> jsonList = arr.OfType<object>().ToList();
		Dictionary<string, object> newDictionary = new Dictionary<string, object>();
		// Local time with unpadded fields, so 9:05 is written as 9:5.
		string time = System.DateTime.Now.Year + "-" + System.DateTime.Now.Month + "-" + System.DateTime.Now.Day+ " "+ System.DateTime.Now.Hour+":"+System.DateTime.Now.Minute;
		string jsonString = "{ \"name\":\""+newKey+"\", \"timestamp\":\""+time+"\", \"data\":\""+newValue+"\"}";
		newDictionary["name"] = newKey;
		newDictionary["timestamp"] = time;
		newDictionary["data"] = newValue;
		jsonList.Add(newDictionary);
		System.Array newArr = jsonList.ToArray();
		info["event_array"] = newArr;
		return JsonWriter.Serialize (info);
	}

	/// <summary>
	/// Appends a one-key object {newKey: newValue} with no name or timestamp; the float overload
	/// below does the same.
	/// </summary>
	string addNodeToJson (string jsonData, string newKey, int newValue) {
		JsonReader jsonReader = new JsonReader (jsonData);
		var info = jsonReader.Deserialize<Dictionary<string, object>>();
		System.Array arr = info["event_array"] as System.Array;
		List<object> jsonList = arr.OfType<object>().ToList();
		Dictionary<string, object> newDictionary = new Dictionary<string, object>();
		string jsonString = "{ \""+newKey+"\":"+newValue+"}";
		newDictionary[newKey] = newValue;
		jsonList.Add(newDictionary);
		System.Array newArr = jsonList.ToArray();
		info["event_array"] = newArr;
		return JsonWriter.Serialize (info);
	}

	string addNodeToJson (string jsonData, string newKey, float newValue) {
		JsonReader jsonReader = new JsonReader (jsonData);
		var info = jsonReader.Deserialize<Dictionary<string, object>>();
		System.Array arr = info["event_array"] as System.Array;
		List<object> jsonList = arr.OfType<object>().ToList();
		Dictionary<string, object> newDictionary = new Dictionary<string, object>();
		string jsonString = "{ \""+newKey+"\":"+newValue+"}";
		newDictionary[newKey] = newValue;
		jsonList.Add(newDictionary);
		System.Array newArr = jsonList.ToArray();
		info["event_array"] = newArr;
		return JsonWriter.Serialize (info);
	}

	/// <summary>
	/// Each option-change handler ignores its argument and, once listening, resends the complete
	/// preference set.
	/// </summary>
	void musicStyleDidChange (SoundPack pack) {
		if (listen) {
			sendEvents ();
		}
	}
	
	void backgroundVolumeDidChange (float level) {
		if (listen) {
			sendEvents ();
		}
	}
	
	void foregroundVolumeDidChange (float level) {
		if (listen) {
			sendEvents ();
		}
	}
	
	void chimeBetweenExerciseDidChange (bool check_) {
		if (listen) {
			sendEvents ();
		}
	}
	
	void voiceOverDidChange (bool check_) {
		if (listen) {
			sendEvents ();
		}
	}
	
	void delayDidChange (int index) {
		if (listen) {
			sendEvents ();
		}
	}

	void breathingDifficultyDidChange (int index) {
		if (listen) {
			sendEvents ();
		}
	}
	
	void sceneDidChange (int index) {
		if (listen) {
			sendEvents ();
		}
	}

	/// <summary>
	/// Joins with commas and no trailing comma: {0, 2, 1} gives "0,2,1", and an empty array gives
	/// an empty string.
	/// </summary>
	string convertIntArrayToString (int[] array) {
		string stringVersion = string.Empty;
		List<int> rolledModes = new List<int> (array);
		for (int i = 0 ; i < rolledModes.Count ; i++) {
			stringVersion += rolledModes [i].ToString ();
			if (i != rolledModes.Count - 1) {
				stringVersion += ",";
			}
		}
		return stringVersion;
	}

	void posesDidChange () {
		if (listen) {
			sendEvents ();
		}
	}

	void sendEvents () {
		string username = clientScript.getUsername ();
		// Volumes use the invariant culture, so the decimal separator is always a point; voice is
		// written as 1 or 0, and pose_difficulties as a quoted comma list.
		string newPref = "{ \"music_style\":\"" + UserOptionsManager.sharedManager.musicStyle + "\", \"bg_vol\":" + UserOptionsManager.sharedManager.backgroundVolume.ToString (System.Globalization.CultureInfo.InvariantCulture) + ", \"fg_vol\":" + UserOptionsManager.sharedManager.foregroundVolume.ToString (System.Globalization.CultureInfo.InvariantCulture) + ", \"chime\":" + UserOptionsManager.sharedManager.chimeBetweenExercise + ", \"voice\":" + (UserOptionsManager.sharedManager.voiceOverEnabled ? 1 : 0) + ", \"pause_duration\":" + UserOptionsManager.sharedManager.delay + ", \"breathing_difficulty\":" + UserOptionsManager.sharedManager.breathingDifficulty + ", \"pose_difficulties\":\"" + convertIntArrayToString (UserOptionsManager.sharedManager.exerciseModes) + "\"}";
		PlayerPrefs.SetString (username + "_pref_cache"+appName, newPref); //sets cache on current prefs
		// Sends what was just cached, so after a failed request the latest preferences stay stored
		// until finishedSettingPrefs empties them.
		clientScript.yogaSetPreferences (PlayerPrefs.GetString(username + "_pref_cache"+appName), new ClientServerAPI.finishedRequest (finishedSettingPrefs), new ClientServerAPI.attemptReturnedError (errorSettingPrefs));
	}

	/// <summary>
	/// Clears the event cache only after a successful send; errorSendingEvents keeps it, so the
	/// next event resends everything.
	/// </summary>
	void finishedSendingEvents () {
		string username = clientScript.getUsername ();
		PlayerPrefs.SetString (username + "_event_cache"+appName, string.Empty); //clears cache
	}

	void errorSendingEvents () {
		Debug.Log ("cache send failed with: " + PlayerPrefs.GetString (clientScript.getUsername () + "_event_cache"+appName));
	}

	void appIsReady () {
		string deviceString = string.Empty;
		deviceString = "win";
		string username = clientScript.getUsername ();
		string cache = PlayerPrefs.GetString (username + "_event_cache"+appName, string.Empty);
		string timeString = System.DateTime.Now.Year + "-" + System.DateTime.Now.Month + "-" + System.DateTime.Now.Day+ " "+ System.DateTime.Now.Hour+":"+System.DateTime.Now.Minute;
		string appVersion = "{ \"version\":\""+ notifiers[0].GetComponent<ApplicationController>().version+"\", \"device\":\""+deviceString+"\", \"instance_id\":\""+notifiers[0].GetComponent<ApplicationController>().instance_app_id+"\"}";
		// For a first event the array is built by hand and the version JSON is escaped with
		// stringWithinAString; otherwise addNodeToJson stores it and the JSON writer escapes it.
		if (cache == string.Empty) {
			string jsonString = "{ \"event_array\":[{\"timestamp\":\""+timeString+"\", \"name\":\"appDidStart\", \"data\":\""+stringWithinAString (appVersion)+"\"}]}";
			PlayerPrefs.SetString (username + "_event_cache"+appName, jsonString);
		} else {
			PlayerPrefs.SetString (username + "_event_cache"+appName, addNodeToJson (cache, "appDidStart", appVersion));
		}
		clientScript.yogaSendEvents (PlayerPrefs.GetString (username + "_event_cache"+appName), "appDidStart", new ClientServerAPI.finishedRequest (finishedSendingEvents), new ClientServerAPI.attemptReturnedError (errorSendingEvents));
	}

	void postWorkoutSurveyComplete (int result) {
		string username = clientScript.getUsername ();
		string cache = PlayerPrefs.GetString (username + "_event_cache"+appName, string.Empty);
		string timeString = System.DateTime.Now.Year + "-" + System.DateTime.Now.Month + "-" + System.DateTime.Now.Day+ " "+ System.DateTime.Now.Hour+":"+System.DateTime.Now.Minute;
		string userPrefString = "{ \"music_style\":\"" + UserOptionsManager.sharedManager.musicStyle + "\", \"bg_vol\":" + UserOptionsManager.sharedManager.backgroundVolume.ToString (System.Globalization.CultureInfo.InvariantCulture) + ", \"fg_vol\":" + UserOptionsManager.sharedManager.foregroundVolume.ToString (System.Globalization.CultureInfo.InvariantCulture) + ", \"chime\":" + UserOptionsManager.sharedManager.chimeBetweenExercise + ", \"voice\":" + (UserOptionsManager.sharedManager.voiceOverEnabled ? 1 : 0) + ", \"pause_duration\":" + UserOptionsManager.sharedManager.delay + ", \"breathing_difficulty\":" + UserOptionsManager.sharedManager.breathingDifficulty + ", \"pose_difficulties\":\"" + convertIntArrayToString (UserOptionsManager.sharedManager.exerciseModes) + "\"}";
		// Reformatted into the same unpadded layout as event timestamps when it parses; otherwise
		// sent unchanged, or empty if never stored.
		string startWorkoutTime = PlayerPrefs.GetString("workoutStartTime", string.Empty);
		DateTime returnTime;
		if (DateTime.TryParse (startWorkoutTime, out returnTime)) {
			startWorkoutTime = returnTime.Year + "-" + returnTime.Month + "-" + returnTime.Day+ " "+ returnTime.Hour+":"+returnTime.Minute;
		}
		// The survey results are inserted without quotes, so their string forms land in the JSON
		// as raw values.
		string surveyString = "{ \"prefs\":"+userPrefString+", \"pre_survey\":"+notifiers[0].GetComponent<ApplicationController>().preWorkoutSurveyResult+", \"post_survey\":"+notifiers[0].GetComponent<ApplicationController>().postWorkoutSurveyResult+", \"instance_id\":\""+notifiers[0].GetComponent<ApplicationController>().instance_app_id+"\",\"workoutStartTime\":\""+startWorkoutTime+"\"} ";
		Debug.Log (surveyString);
		// With no cache, a new event_array is built and serialized; otherwise the event is
		// appended to the existing one.
		if (cache == string.Empty) {
			Dictionary<string, object> dict = new Dictionary<string, object>();
			dict["timestamp"] = timeString;
			dict["name"] = "workoutDidEnd";
			dict["data"] = surveyString;
			Dictionary<string, object> bigDict = new Dictionary<string, object>();
			List<object> arrList = new List<object>();
			arrList.Add(dict);
			bigDict["event_array"] = arrList.ToArray();
			string jsonString = JsonWriter.Serialize (bigDict);
			PlayerPrefs.SetString (username + "_event_cache"+appName, jsonString);
		} else {
			PlayerPrefs.SetString (username + "_event_cache"+appName, addNodeToJson (cache, "workoutDidEnd", surveyString));
		}
		// Sends the whole cache labelled workoutDidEnd, with the same completion callbacks as
		// appIsReady.
		clientScript.yogaSendEvents (PlayerPrefs.GetString (username + "_event_cache"+appName), "workoutDidEnd", new ClientServerAPI.finishedRequest (finishedSendingEvents), new ClientServerAPI.attemptReturnedError (errorSendingEvents));
	}

	void loginHelpButtonPressed () {
		Application.OpenURL ("http://www.apphelp.example/");
	}

	/// <summary>
	/// Prefixes each double quote with a backslash so the text can sit inside a JSON string; every
	/// other character, backslashes included, passes through unchanged.
	/// </summary>
	string stringWithinAString (string inception) {
		string returnString = string.Empty;
		for (int i = 0 ; i < inception.Length ; i++) {
			if (inception[i] != '"') {
				returnString += inception[i];
			} else {
				returnString += '\\';
				returnString += '\"';
			}
		}
		return returnString;
	}

}

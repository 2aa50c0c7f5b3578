/*
 * Talks to a JSON-over-HTTP account service from a Unity app. Each public request method starts a
 * coroutine that posts a JSON body through WWW and waits for the reply. The coroutine then records
 * the request name, a 0/1 success flag and an error text before calling the caller's success or
 * error delegate. Login and session lookup save the response in PlayerPrefs under "login_info" and
 * parse it into private strings: session id, email, organization name, customizations, the app
 * list, and the features of the app named app_name. The preference, log and event requests send
 * session_id_, so a login or session lookup must succeed first; the query and cache helpers
 * re-parse the stored JSON text.
 */
using UnityEngine;
using System.Collections;
using System.Text;
using JsonFx.Json;
using System.Collections.Generic;

public class ClientServerAPI : MonoBehaviour
{
	private const string baseURL = "https://health-tools.example";
	private const string loginURL = "https://health-tools.example/api/login";
	private const string logoutURL = "https://health-tools.example/api/logout.php";
	private const string getPreferencesURL = "https://health-tools.example/api/get_preferences";
	private const string setPreferencesURL = "https://health-tools.example/api/set_preferences";
	private const string getLogURL = "https://health-tools.example/api/get_log";
	private const string sendEventsURL = "https://health-tools.example/api/send_event";
	private const string getSessionInfoURL = "https://health-tools.example/api/get_sessioninfo";
	
	private const string sendCameraSettingsURL = "http://camera-settings.example/persist_custom_camera.php";
	
	/// <summary>
	/// Matched against each entry's "name" in the organization's app list to find this app's
	/// features and subscription fields.
	/// </summary>
	private const string app_name = "backpain_yoga";
	
	/// <summary>
	/// Both callbacks take no arguments; on failure the caller reads the error property for the
	/// message.
	/// </summary>
	public delegate void attemptReturnedError();
	public delegate void finishedRequest();
	
	public ServerEventController serverEventController;
	
	private string lastRequest_;
	/// <summary>
	/// Set to 0 on a transport or server error and to 1 once a response has an empty "error" field;
	/// a later subscription check can still end in the error callback while this stays 1.
	/// </summary>
	private int lastRequestSuccess_;
	/// <summary>
	/// Cleared when each response is handled, so it only describes the most recent request.
	/// </summary>
	private string error_;
	private string session_id_;
	private string last_login_;
	private string email_;
	private string organizationName_;
	/// <summary>
	/// Holds the first customization object as JSON, or "{ }" when the list is empty, so
	/// getInformationFromOrganization can always deserialize it as a dictionary.
	/// </summary>
	private string customizationsInfo_;
	private string appsInfo_;
	/// <summary>
	/// JSON of the matched app's "features" object, read by getYogaFeaturesFromServer.
	/// </summary>
	private string appsInfo_Features_Yoga;
	/// <summary>
	/// Written by both the yoga and the pranayama preference fetches, so it holds whichever
	/// finished last.
	/// </summary>
	private string preferences_;
	/// <summary>
	/// JSON array of log events from the last successful yogaGetLog, read by getExerciseCounts.
	/// </summary>
	private string logInformation_;
	
	public string lastRequest
	{
		get{return lastRequest_;}
	}
	 
	public int lastRequestSuccess
	{
		get{return lastRequestSuccess_;}
	}
	
	public string error
	{
		get{return error_;}	
	}
	
	public void login(string email, string password, finishedRequest success, attemptReturnedError error)
	{
		StartCoroutine(loginCoroutine(email, password, success, error));
	}
	
	/// <summary>
	/// Rebuilds the session fields from the "login_info" text saved by an earlier login or session
	/// lookup, with no network call; it expects that text to exist and to contain the email,
	/// session_id and organization keys.
	/// </summary>
	public void setUpInformation()
	{
		JsonReader reader = new JsonReader(PlayerPrefs.GetString("login_info", string.Empty));
		
		Dictionary<string,object> jsonDict = reader.Deserialize <Dictionary<string,object>>();
		
		email_ = jsonDict["email"].ToString();
		PlayerPrefs.SetString("email", email_);
		session_id_ = jsonDict["session_id"].ToString();
		
		Dictionary<string, object> organization = (Dictionary<string, object>)jsonDict["organization"];
		organizationName_ = organization["name"].ToString();
		
		// JsonFx returns JSON arrays as System.Array and objects as Dictionary<string,object>,
		// hence these casts.
		System.Array tempcustomizations = (System.Array)organization["customizations"];
		customizationsInfo_ = "{ }";
		if (tempcustomizations.Length > 0) {
			customizationsInfo_ = JsonFx.Json.JsonWriter.Serialize(tempcustomizations.GetValue(0));
		 }
		
		System.Array apps = (System.Array)organization["apps"];
		appsInfo_ = JsonFx.Json.JsonWriter.Serialize (apps);
		
		int yoga = -1;
		for (int i = 0; i<apps.Length; i++)
		{
			Dictionary<string, object> currentApp = (Dictionary<string, object>)apps.GetValue(i);
			if (currentApp["name"].ToString() == app_name)
			{
				yoga = i;
				break;
			}
		}
		Dictionary<string, object> app = (Dictionary<string, object>)apps.GetValue(yoga);
		appsInfo_Features_Yoga = JsonFx.Json.JsonWriter.Serialize(app["features"]);
		
		
	}
	
	
	
	/// <summary>
	/// Takes an existing session id instead of credentials and loads the account data for it.
	/// </summary>
	public void getSessInfo(string id, finishedRequest success, attemptReturnedError error)
	{
		StartCoroutine(getSessInfoCoroutine(id, success, error));
	}
	
	/// <summary>
	/// On success parses the reply the same way as loginCoroutine, except that the raw response
	/// text, not a re-serialized dictionary, is saved as "login_info".
	/// </summary>
	private IEnumerator getSessInfoCoroutine(string id, finishedRequest success, attemptReturnedError error)
	{
		Dictionary<string, object> sessionRequest = new Dictionary<string, object>();
		sessionRequest["session_id"] = id;
		string postedJson = JsonWriter.Serialize(sessionRequest);
		
		ASCIIEncoding encoding = new ASCIIEncoding();
		
		WWW interwebs = new WWW(getSessionInfoURL, encoding.GetBytes(postedJson));
		// Yielding the WWW suspends the coroutine until the download ends; unlike loginCoroutine
		// there is no timeout.
		yield return interwebs;
		
		lastRequest_ = "get_sessioninfo";
		error_ = string.Empty;
		
		if (interwebs.error != null)
		{
			lastRequestSuccess_ = 0;
			// The session id is appended to the transport error text.
			error_ = interwebs.error + " " + id;
			error();
		}else{
			JsonReader data = new JsonReader(interwebs.text);
			
			Dictionary<string,object> responseDictionary = data.Deserialize <Dictionary<string,object>>();
			// Server-side failures arrive as a non-empty "error" field in an otherwise normal
			// reply; an empty string means success.
			if(responseDictionary["error"].ToString().Length > 0)
			{
				lastRequestSuccess_ = 0;
				error_ = responseDictionary["error"].ToString();
				error();
			}else{
				lastRequestSuccess_ = 1;
				
				PlayerPrefs.SetString("login_info", interwebs.text);
				
				session_id_ = responseDictionary["session_id"].ToString();
				email_ = responseDictionary["email"].ToString();
				PlayerPrefs.SetString("email", email_);
				
				Dictionary<string,object> organization = (Dictionary<string,object>)responseDictionary["organization"];
				
				organizationName_ = organization["name"].ToString();
				
				System.Array tempcustomizations = (System.Array)organization["customizations"];
				customizationsInfo_ = "{ }";
				if (tempcustomizations.Length > 0) {
					customizationsInfo_ = JsonFx.Json.JsonWriter.Serialize(tempcustomizations.GetValue(0));
				}
				
				System.Array apps = (System.Array)organization["apps"];
				appsInfo_ = JsonFx.Json.JsonWriter.Serialize(apps);
				
				int yoga = -1;
				for (int i = 0; i<apps.Length; i++)
				{
					Dictionary<string, object> currentApp = (Dictionary<string, object>)apps.GetValue(i);
					if (currentApp["name"].ToString() == app_name)
					{
						yoga = i;
						break;
					}
				}
				// Success also requires app_name to appear in the organization's app list;
				// otherwise the error callback reports a subscription message.
				if (yoga>=0){
					Dictionary<string, object> app = (Dictionary<string, object>)apps.GetValue(yoga);
					
					appsInfo_Features_Yoga = JsonFx.Json.JsonWriter.Serialize(app["features"]);
					
					success();
				}else{
					error_ = "You do not have a proper subscription.";
					error();
				}
			}
		}
		yield return 0;
	}

	
	
	private IEnumerator loginCoroutine(string email, string password, finishedRequest success, attemptReturnedError error)
	{		
		// The install id is created once per device: GetString returns the stored id if there is
		// one, else a new GUID, which is then saved so every later login sends the same value.
		string uid = PlayerPrefs.GetString("backpain_yoga_instanceid", System.Guid.NewGuid().ToString());
		PlayerPrefs.SetString("backpain_yoga_instanceid", uid);
		
		Dictionary<string, object> loginRequest = new Dictionary<string, object>();
		loginRequest["install_guid"] = uid;
		loginRequest["email"] = email;
		loginRequest["password"] = password;
		string json = JsonWriter.Serialize(loginRequest);
		
		ASCIIEncoding encoding = new ASCIIEncoding();
		
		WWW interwebs = new WWW(loginURL, encoding.GetBytes(json));
		
		// checkTime is the longest wait in seconds before the request counts as failed.
		float time = 0f;
		float checkTime = 10f;
		// When a cached login exists the wait drops from 10 to 2 seconds, so a slow network fails
		// after about 2 seconds.
		if(PlayerPrefs.GetString("login_info", string.Empty) != string.Empty){
			checkTime = 2f;	
		}
		// Time.deltaTime is added once per frame and yield return 1 resumes on the next frame; at
		// 60 fps a 2-second limit is about 120 frames.
		while (time < checkTime && (!interwebs.isDone))
		{
			time += Time.deltaTime;
			yield return 1;
		}
		
		lastRequest_ = "login";
		error_ = string.Empty;
		// The loop ends either on completion or once time reaches checkTime; the test time >=
		// checkTime - 0.01 treats the latter, and anything within 0.01 s of it, as a timeout.
		if (interwebs.error != null || time >= checkTime - 0.01f)
		{
			lastRequestSuccess_ = 0;
			error_ = "Could not connect to the server.";
			error ();
		}else{
			
			Dictionary<string, object> omg = JsonReader.Deserialize<Dictionary<string,object>>(interwebs.text);
			
			if(omg["error"].ToString().Length > 0)
			{
				lastRequestSuccess_ = 0;
				error_ = omg["error"].ToString();
				Debug.Log (error_);
				error ();
			}else{
				lastRequestSuccess_ = 1;
				
				// The parsed reply is re-serialized before caching, so "login_info" holds JsonFx
				// output rather than the server's raw text.
				string theDataString = JsonWriter.Serialize(omg);
				PlayerPrefs.SetString("login_info", theDataString);
				// getPassword reads this value back.
				PlayerPrefs.SetString("password", password);
				
				Dictionary<string,object> organization = (Dictionary<string,object>)omg["organization"];

				System.Array apps = (System.Array)organization["apps"];
				
				email_ = omg["email"].ToString();
				PlayerPrefs.SetString("email", email_);
				session_id_ = omg["session_id"].ToString();
				organizationName_ = organization["name"].ToString();
				
				System.Array tempcustomizations = (System.Array)organization["customizations"];
				customizationsInfo_ = "{ }";
				if (tempcustomizations.Length > 0) {
					customizationsInfo_ = JsonFx.Json.JsonWriter.Serialize(tempcustomizations.GetValue(0));
				}
				
				appsInfo_ = JsonFx.Json.JsonWriter.Serialize (apps);
				
				int yoga = -1;
				for (int i = 0; i<apps.Length; i++)
				{
					Dictionary<string, object> currentApp = (Dictionary<string, object>)apps.GetValue(i);
					if (currentApp["name"].ToString() == app_name)
					{
						yoga = i;
						break;
					}
				}
				// As in getSessInfoCoroutine, success depends on app_name being in the app list.
				if (yoga >= 0)
				{	
					Dictionary<string, object> app = (Dictionary<string, object>)apps.GetValue(yoga);
				
					appsInfo_Features_Yoga = JsonFx.Json.JsonWriter.Serialize(app["features"]);
					success();
				}else{
					error_ = "You do not have the proper subscription.";
					error();
				}
				
			}
		}
		yield return 0;
	}
	
	public void logout()
	{
		StartCoroutine(logoutCoroutine());
	}
	
	/// <summary>
	/// Calls no delegates; callers learn the outcome only through lastRequest and
	/// lastRequestSuccess. The cached "login_info" and session_id_ stay in place.
	/// </summary>
	private IEnumerator logoutCoroutine()
	{
		string postedJson = "{ \"session_id\":\"" + session_id_ + "\"}";
		
		WWW interwebs = new WWW(logoutURL, Encoding.ASCII.GetBytes(postedJson));
		yield return interwebs;
		
		lastRequest_ = "logout";
		error_ = string.Empty;
		if (interwebs.error != null)
		{
			lastRequestSuccess_ = 0;
			error_ = "Could not connect to the server.";
		}else{
			JsonReader data = new JsonReader(interwebs.text);
			Dictionary<string,object> dict = data.Deserialize <Dictionary<string,object>>();
			if(dict["error"].ToString().Length > 0)
			{
				lastRequestSuccess_ = 0;
				error_ = dict["error"].ToString();
			}else{
				lastRequestSuccess_ = 1;
			}
		}
		yield return 0;
	}
	
	public void yogaGetPreferences(finishedRequest success, attemptReturnedError error){
		this.StartCoroutine(yogaGetPreferencesCoroutine(success, error));
	}
	
	/// <summary>
	/// Caches the prefs per user under email_ plus "_prefs_backpain_yoga", the key
	/// getPrefsFromCache reads, so email_ must already be set by a login or session load.
	/// </summary>
	private IEnumerator yogaGetPreferencesCoroutine(finishedRequest success, attemptReturnedError error){
		string postedJson = "{ \"session_id\":\"" + session_id_ + "\", \"app\":\"backpain_yoga\"}";
		ASCIIEncoding encoding = new ASCIIEncoding();
		WWW interwebs = new WWW(getPreferencesURL, encoding.GetBytes(postedJson));
		yield return interwebs;

		lastRequest_ = "get_preferences";
		error_ = string.Empty;
		if (interwebs.error != null)
		{
			lastRequestSuccess_ = 0;
			error_ = "Could not connect to the server.";
			error();
		}else{
			JsonReader data = new JsonReader(interwebs.text);
			Dictionary<string,object> responseDict = data.Deserialize <Dictionary<string,object>>();
			if (responseDict["error"].ToString().Length > 0)
			{
				lastRequestSuccess_ = 0;
				error_ = responseDict["error"].ToString();
				error();
			}else{
				PlayerPrefs.SetString(email_ + "_prefs_backpain_yoga", JsonFx.Json.JsonWriter.Serialize(responseDict["prefs"]));
				lastRequestSuccess_ = 1;
				preferences_ = JsonFx.Json.JsonWriter.Serialize(responseDict["prefs"]);
				success();
			}
		}
		yield return 0;
	}
	
	public void pranayamaGetPreferences(finishedRequest success, attemptReturnedError error){
		this.StartCoroutine(pranayamaGetPreferencesCoroutine(success, error));
	}
	
	
	
	/// <summary>
	/// Same flow as the yoga fetch but for the "pranayama" app, cached under email_ plus
	/// "_prefs_pranayama".
	/// </summary>
	private IEnumerator pranayamaGetPreferencesCoroutine(finishedRequest success, attemptReturnedError error){
		string postedJson = "{ \"session_id\":\"" + session_id_ + "\", \"app\":\"pranayama\"}";
		ASCIIEncoding encoding = new ASCIIEncoding();
		WWW interwebs = new WWW(getPreferencesURL, encoding.GetBytes(postedJson));
		yield return interwebs;

		lastRequest_ = "get_preferences";
		error_ = string.Empty;
		if (interwebs.error != null)
		{
			lastRequestSuccess_ = 0;
			error_ = "Could not connect to the server.";
			error();
		}else{
			JsonReader data = new JsonReader(interwebs.text);
			Dictionary<string,object> responseDict = data.Deserialize <Dictionary<string,object>>();
			if (responseDict["error"].ToString().Length > 0)
			{
				lastRequestSuccess_ = 0;
				error_ = responseDict["error"].ToString();
				error();
			}else{
				PlayerPrefs.SetString(email_ + "_prefs_pranayama", JsonFx.Json.JsonWriter.Serialize(responseDict["prefs"]));
				lastRequestSuccess_ = 1;
				preferences_ = JsonFx.Json.JsonWriter.Serialize(responseDict["prefs"]);
				success();
			}
		}
		yield return 0;
	}
	

	public void yogaSetPreferences(string preferences, finishedRequest success, attemptReturnedError error){
		
		this.StartCoroutine(yogaSetPreferencesCoroutine(preferences, success, error));
	}
	
	private IEnumerator yogaSetPreferencesCoroutine(string preferences, finishedRequest success, attemptReturnedError error){
		// The preferences are sent as a JSON string value, so stringWithinAString escapes their
		// quotes first; {"a":1} goes out as "{\"a\":1}".
		string postedJson = "{ \"session_id\":\"" + session_id_ + "\", \"app\":\"backpain_yoga\", \"prefs\":\"" + stringWithinAString(preferences) + "\"}";

		ASCIIEncoding encoding = new ASCIIEncoding();
		WWW interwebs = new WWW(setPreferencesURL, encoding.GetBytes(postedJson));
		yield return interwebs;
		
		lastRequest_ = "set_preferences";
		error_ = string.Empty;
		if (interwebs.error != null)
		{
			lastRequestSuccess_ = 0;
			error_ = "Could not connect to the server.";
			error();
		}else{
			JsonReader data = new JsonReader(interwebs.text);
			Dictionary<string,object> responseDictionary = data.Deserialize <Dictionary<string,object>>();
			if(responseDictionary["error"].ToString().Length > 0)
			{
				lastRequestSuccess_ = 0;
				error_ = responseDictionary["error"].ToString();
				error();
			}else{
				lastRequestSuccess_ = 1;
				success();
			}
		}
		yield return 0;
	}
	
	public void yogaGetLog(string startDate, string endDate, finishedRequest success, attemptReturnedError error)
	{
		StartCoroutine(yogaGetLogCoroutine(startDate, endDate, success, error));
	}
	
	private IEnumerator yogaGetLogCoroutine(string startDate, string endDate, finishedRequest success, attemptReturnedError error)
	{
		// DateTime.Parse uses the current culture, so both arguments must be in a format it
		// accepts.
		System.DateTime startDateTime = System.DateTime.Parse(startDate);
		System.DateTime endDateTime = System.DateTime.Parse(endDate);
		
		// Dates are rebuilt without zero padding and widened to whole days: month 3, day 5 gives
		// "<year>-3-5 00:00" as start and "<year>-3-5 23:59" as end.
		string startDateString = startDateTime.Year + "-" + startDateTime.Month + "-" + startDateTime.Day + " 00:00";
		string endDateString = endDateTime.Year + "-" + endDateTime.Month + "-" + endDateTime.Day + " 23:59";
		
		string postedJson = "{ \"session_id\":\"" + session_id_ + "\", \"app\":\"backpain_yoga\", \"start\":\"" + startDateString + "\", \"end\":\"" + endDateString + "\"}";

		ASCIIEncoding encoding = new ASCIIEncoding();
		WWW interwebs = new WWW(getLogURL, encoding.GetBytes(postedJson));
		yield return interwebs;
		
		Debug.Log (interwebs.text);
		
		lastRequest_ = "get_log";
		error_ = string.Empty;
		if (interwebs.error != null)
		{
			lastRequestSuccess_ = 0;
			error_ = "Could not connect to the server.";
			error();
		}else{
			JsonReader data = new JsonReader(interwebs.text);
			Dictionary<string,object> responseDictionary = data.Deserialize <Dictionary<string,object>>();
			if(responseDictionary["error"].ToString().Length > 0)
			{
				lastRequestSuccess_ = 0;
				error_ = responseDictionary["error"].ToString();
				error();
			}else{
				lastRequestSuccess_ = 1;
				// Events are cached under "log_data" and also kept in logInformation_ for
				// getExerciseCounts.
				PlayerPrefs.SetString("log_data", JsonFx.Json.JsonWriter.Serialize(responseDictionary["events"]));
				
				logInformation_ = JsonFx.Json.JsonWriter.Serialize(responseDictionary["events"]);
				
				success();
			}
		}
	}
	
	public void yogaSendEvents(string event_, string name_, finishedRequest success, attemptReturnedError error)
	{
		this.StartCoroutine(yogaSendEventsCoroutine(event_, name_, success, error));
	}
	
	private IEnumerator yogaSendEventsCoroutine(string event_, string name_, finishedRequest success, attemptReturnedError error)
	{
		// event_ is pasted between quotes as the data value; cleanUpForJson then removes those
		// quotes when event_ starts with { or [ and ends with } or ], so the server gets nested
		// JSON. Example: event_ {"k":1} ends up as "data":{"k":1}.
		string postedJson = "{ \"session_id\":\"" + session_id_ + "\", \"app\":\"backpain_yoga\", \"data\":\"" + event_ + "\"}";
		
		ASCIIEncoding encoding = new ASCIIEncoding();
		
		WWW interwebs = new WWW(sendEventsURL, encoding.GetBytes(cleanUpForJson(postedJson)));
		
		
		yield return interwebs;
		
		lastRequest_ = "send_event";
		error_ = string.Empty;
		if (interwebs.error != null)
		{
			lastRequestSuccess_ = 0;
			error_ = "Could not connect to the server.";
			Debug.Log (error_);
			error();
		}else{
			JsonReader data = new JsonReader(interwebs.text);
			Dictionary<string,object> responseDictionary = data.Deserialize <Dictionary<string,object>>();
			if(responseDictionary["error"].ToString().Length > 0)
			{
				lastRequestSuccess_ = 0;
				error_ = responseDictionary["error"].ToString();
				Debug.Log (error_);
				error();
			}else{
				lastRequestSuccess_ = 1;
				success();
			}
		}
		yield return 0;
	}
	
	/// <summary>
	/// Looks up a value in the cached organization data. subCategory "name" gives the organization
	/// name, and "customizations" with infoWanted "splash" reads the first customization's "S"
	/// entry, or with lastMod its "last_modified" entry. Any other subCategory looks up infoWanted
	/// on this app's list entry: "sub_expires", "pref_last_modified", "sub_created" and
	/// "log_last_event" are top-level app fields, and any other name is read from its "features"
	/// object.
	/// </summary>
	public string getInformationFromOrganization(string subCategory, string infoWanted, bool lastMod)
	{
		string toReturn = string.Empty;
		System.Array tempArray;
		
		if (subCategory == "name")
		{
			toReturn = organizationName_;
			return toReturn;
		}
		else if (subCategory == "customizations")
		{
			if (infoWanted == "splash" && lastMod == false)
			{
				Dictionary<string,object> responseDictionary;
				JsonReader data = new JsonReader(customizationsInfo_);
				responseDictionary = data.Deserialize <Dictionary<string,object>>();
				// The "last_modified" branch below also checks for "S" before reading its own key.
				if(responseDictionary.ContainsKey("S"))
				{
					toReturn = responseDictionary["S"].ToString();
				}
			}
			else if (infoWanted == "splash" && lastMod == true)
			{
				Dictionary<string,object> responseDictionary;
				JsonReader data = new JsonReader(customizationsInfo_);
				responseDictionary = data.Deserialize <Dictionary<string,object>>();
				if(responseDictionary.ContainsKey("S"))
				{
					toReturn = responseDictionary["last_modified"].ToString();
				}
			}
			else
			{
				// Any other customization key returns this fixed text instead of an empty string.
				return "getInformationFromOrganization error";	
			}
		}
		else if (infoWanted == "sub_expires") //if yoga app wants sub_expires
		{
			JsonReader data = new JsonReader(appsInfo_);
			Dictionary<string,object> responseDictionary;

			tempArray = data.Deserialize <System.Array>();
			
			// There is no break, so if several entries share app_name the last one wins.
			for (int i = 0; i<tempArray.Length; i++)
			{
				responseDictionary = (Dictionary<string,object>)tempArray.GetValue(i);
				if (responseDictionary["name"].ToString() == app_name)
				{
					toReturn = JsonFx.Json.JsonWriter.Serialize(responseDictionary[infoWanted]);
				}
			}
		}
		else if (infoWanted == "pref_last_modified")
		{
			JsonReader data = new JsonReader(appsInfo_);
			Dictionary<string,object> responseDictionary;

			tempArray = data.Deserialize <System.Array>();
			for (int i = 0; i<tempArray.Length; i++)
			{
				responseDictionary = (Dictionary<string,object>)tempArray.GetValue(i);
				if (responseDictionary["name"].ToString() == app_name)
				{
					// A missing key leaves the result empty instead of throwing.
					if(responseDictionary.ContainsKey(infoWanted))
					{
						toReturn = responseDictionary[infoWanted].ToString();
					}
					break;
				}
			}
		}
		else if (infoWanted == "sub_created")
		{
			JsonReader data = new JsonReader(appsInfo_);
			Dictionary<string,object> responseDictionary;

			tempArray = data.Deserialize <System.Array>();
			for (int i = 0; i<tempArray.Length; i++)
			{
				responseDictionary = (Dictionary<string,object>)tempArray.GetValue(i);
				if (responseDictionary["name"].ToString() == app_name)
				{
					toReturn = JsonFx.Json.JsonWriter.Serialize(responseDictionary[infoWanted]);
				}
			}
		}
		else if (infoWanted == "log_last_event")
		{
			JsonReader data = new JsonReader(appsInfo_);
			Dictionary<string,object> responseDictionary;
			
			tempArray = data.Deserialize <System.Array>();
			for (int i = 0; i<tempArray.Length; i++)
			{
				responseDictionary = (Dictionary<string,object>)tempArray.GetValue(i);
				// An entry without this field is skipped, so the result stays empty.
				if (responseDictionary["name"].ToString() == app_name && responseDictionary.ContainsKey(infoWanted))
				{
					toReturn = JsonFx.Json.JsonWriter.Serialize(responseDictionary[infoWanted]);
				}
			}
		}
		else{
			JsonReader data = new JsonReader(appsInfo_);
			Dictionary<string,object> responseDictionary;
			Dictionary<string,object> appParam;

			tempArray = data.Deserialize <System.Array>();
			for (int i = 0; i<tempArray.Length; i++)
			{
				responseDictionary = (Dictionary<string,object>)tempArray.GetValue(i);
				if (responseDictionary["name"].ToString() == app_name)
				{
					appParam = (Dictionary<string,object>)responseDictionary["features"];
					toReturn = JsonFx.Json.JsonWriter.Serialize(appParam[infoWanted]);
				}
			}
		}
		// Serialized strings keep their JSON quotes, so one surrounding pair is stripped: a value
		// "on" serialized as "\"on\"" is returned as on, while 5 or an object stays as JSON.
		if (toReturn.Length > 0 && toReturn[0] == '\"')
		{
			toReturn = toReturn.Remove(0, 1);
			toReturn = toReturn.Remove(toReturn.Length - 1);
		}
		return toReturn;
	}
	
	public void getPrefsFromServer()
	{
		// Must follow a successful preference fetch. When the server stored prefs as an escaped
		// string, as yogaSetPreferences sends them, preferences_ is a quoted JSON string;
		// cleanUpForJson strips the outer quotes and the backslashes so serverEventController gets
		// plain JSON.
		preferences_ = cleanUpForJson(preferences_);
		JsonReader prefReader = new JsonReader(preferences_);
		serverEventController.applyThisPref(prefReader);
	}
	public void getYogaFeaturesFromServer()
	{
		JsonReader featureReader = new JsonReader(appsInfo_Features_Yoga);
		serverEventController.applyThisFeature(featureReader);
	}
	/// <summary>
	/// Reads the email saved by the last successful login or session load rather than email_, so it
	/// works before any request in this run.
	/// </summary>
	public string getUsername()
	{
		return PlayerPrefs.GetString("email", string.Empty);
	}
	
	public string getPassword()
	{
		return PlayerPrefs.GetString("password", string.Empty);
	}
	/// <summary>
	/// Builds a JsonReader from the cached "login_info": an empty key gives this app's whole
	/// features object and a non-empty key gives just that feature's value. It returns null when
	/// nothing is cached, when app_name is not in the app list, or, for a key, when the app has no
	/// "features" entry.
	/// </summary>
	public JsonReader getFeaturesFromCache(string key)
	{
		JsonReader features = null;
		if (PlayerPrefs.GetString("login_info", string.Empty) != string.Empty && key == string.Empty){
			JsonReader data = new JsonReader(PlayerPrefs.GetString("login_info", string.Empty));
			Dictionary<string,object> organization = (Dictionary<string,object>)data.Deserialize <Dictionary<string,object>>()["organization"]; 
			System.Array apps = (System.Array)organization["apps"];	
			
			int yoga = -1;
			for (int i = 0; i<apps.Length; i++)
			{
				Dictionary<string, object> currentApp = (Dictionary<string, object>)apps.GetValue(i);
				if (currentApp["name"].ToString() == app_name)
				{
					yoga = i;
					break;
				}
			}
			if (yoga < 0) return null;
			Dictionary<string, object> app = (Dictionary<string, object>)apps.GetValue(yoga);
			
			features = new JsonReader(JsonWriter.Serialize(app["features"]));
		
		}else if (PlayerPrefs.GetString("login_info", string.Empty) != string.Empty && key != string.Empty)
		{
			JsonReader data = new JsonReader(PlayerPrefs.GetString("login_info", string.Empty));
			Dictionary<string,object> organization = (Dictionary<string,object>)data.Deserialize <Dictionary<string,object>>()["organization"]; 
			System.Array apps = (System.Array)organization["apps"];	
			
			int yoga = -1;
			for (int i = 0; i<apps.Length; i++)
			{
				Dictionary<string, object> currentApp = (Dictionary<string, object>)apps.GetValue(i);
				if (currentApp["name"].ToString() == app_name)
				{
					yoga = i;
					break;
				}
			}
			if (yoga < 0) return null;
			Dictionary<string, object> app = (Dictionary<string, object>)apps.GetValue(yoga);
			
			if (app.ContainsKey("features"))
			{
				Dictionary<string, object> features2 = (Dictionary<string, object>)app["features"];
				features = new JsonReader(JsonFx.Json.JsonWriter.Serialize(features2[key]));

			}
		}
		return features;
	}
	
	public void sendCameraSettings(string data)
	{
		this.StartCoroutine(sendCameraSettingsCoroutine(data));
	}
	
	/// <summary>
	/// Posts app_name and the caller's data as form fields instead of JSON and ignores the reply,
	/// so lastRequest, lastRequestSuccess and error are not updated.
	/// </summary>
	private IEnumerator sendCameraSettingsCoroutine(string data)
	{
		WWWForm cameraSettingsForm = new WWWForm();
		
		cameraSettingsForm.AddField("app", app_name);
		cameraSettingsForm.AddField("data", data);
		
		
		WWW interwebs = new WWW(sendCameraSettingsURL, cameraSettingsForm);
		yield return interwebs;
	}
	
    /// <summary>
    /// Reads the yoga prefs cached by yogaGetPreferences for the current email_; with no cached
    /// entry GetString returns an empty string.
    /// </summary>
    public JsonReader getPrefsFromCache()
    {
        return new JsonReader(PlayerPrefs.GetString(email_ + "_prefs_backpain_yoga"));
    }

    /// <summary>
    /// Applies this app's cached features without any network call; a null from
    /// getFeaturesFromCache is passed on to applyThisFeature as it is.
    /// </summary>
    public void loadFromCache()
    {
        serverEventController.applyThisFeature(getFeaturesFromCache(""));
    }
	
	/// <summary>
	/// Counts "workoutDidEnd" events in the last fetched log per calendar day, keyed month/day/year
	/// without padding; three such events on day 5 of month 3 give key "3/5/&lt;year&gt;" with
	/// count 3. yogaGetLog must have succeeded first.
	/// </summary>
	public Dictionary<string,int> getExerciseCounts()
	{
		Dictionary<string,int> toReturn = new Dictionary<string, int>();
		
		JsonReader data = new JsonReader(logInformation_);
		System.Array logData = data.Deserialize <System.Array>();
		
		for (int i = 0; i<logData.Length; i++)
		{
			Dictionary<string,object> currentLog = (Dictionary<string,object>)logData.GetValue(i);
			if (currentLog["name"].ToString() == "workoutDidEnd")
			{
				// The timestamp must be a string DateTime.Parse accepts; the time of day is
				// dropped.
				System.DateTime currentDate = System.DateTime.Parse((string)currentLog["timestamp"]);
				string day = currentDate.Month + "/" + currentDate.Day + "/" + currentDate.Year;
				//if it has been done in this day, increment, else add it to the dictionary and set to 1
				if(toReturn.ContainsKey(day))
				{
					toReturn[day]++;
				}else
				{
					toReturn[day] = 1;
				}
			}
		}
		
		return toReturn;
	}
	
	/// <summary>
	/// Copies characters one at a time, dropping any backslash before a backslash or quote and any
	/// backslash at the very end. A quote is dropped when it is the first or last character, is
	/// followed by [ or {, or has } or ] one place before it, or two places before it (unless it
	/// sits at index 1). Example: "{\"a\":1}" with its outer quotes becomes {"a":1}.
	/// </summary>
	private string cleanUpForJson(string jsonString)
	{
		string toReturn = string.Empty;
		
		for (int i = 0; i< jsonString.Length; i++)
		{
			if (jsonString[i] != '\\' && jsonString[i] != '\"' )
			{
				toReturn += jsonString[i];
			}else if (jsonString[i] == '\\'
				&& i + 1 < jsonString.Length
				&& jsonString[i+1] != '\\'
				&& jsonString[i+1] != '\"')
			{
				toReturn += jsonString[i];
			}else if (jsonString[i] == '\"'
				&& i!=0
				&& i!=jsonString.Length - 1
				&& i + 1<jsonString.Length
				&& jsonString[i+1] != '['
				&& jsonString[i+1] != '{'
				&& jsonString[i-1] != '}'
				&& jsonString[i-1] != ']')
			{
				// At index 1 the two-back check cannot run, so i - 1 == 0 keeps that quote.
				if ((i - 2 >=0
					&& jsonString[i-2] != ']'
					&& jsonString[i-2] != '}')
					|| i - 1 == 0)
				{
					toReturn += jsonString[i];
				}
			}
		}
		return toReturn;
	}

	/// <summary>
	/// Escapes quotes so text can sit inside a JSON string value: each quote not already after a
	/// backslash gains one, and an already escaped quote is copied as is. Backslashes are never
	/// doubled, so a"b becomes a\"b while a\"b stays a\"b.
	/// </summary>
	private string stringWithinAString(string inception) {
		string toReturn = string.Empty;
		
		for (int i = 0; i< inception.Length; i++)
		{
			if (inception[i] != '\"' )
			{
				toReturn += inception[i];
			}else if (i-1 >= 0
				&& inception[i -1] != '\\'
				|| i-1 < 0)
			{
				toReturn += '\\';
				toReturn += '\"';
			}else if (i - 1 >= 0 && inception[i-1] == '\\')
			{
				toReturn += '\"';
			}
			
		}
		
		return toReturn;
	}
}

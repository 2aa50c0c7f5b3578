/*
 * Sends page-view tags to Google.analytics, and echoes each to the console, when the app is ready
 * and when a workout begins, is stopped manually or ends. Every tag is a path built from the
 * ApplicationController's guid and version plus platform_. Start must run before any handler
 * because it resolves controller_, platform_ and soundPacks_. The workout-begin tag also carries
 * the session's scratchName and the sound pack whose packName matches the user's musicStyle
 * option.
 */
using UnityEngine;

public class AnalyticsResponder : MonoBehaviour {
	
	
	
	//* -----------------------------------------------
	public void appIsReady()
	{
		
		// The resulting path has the form
		// /yoga/<guid>/win/application/<version>/application-start; the other handlers change only
		// the final segments.
		string tag = "/yoga/" + controller_.guid +"/"+platform_+"/application/" + controller_.version+"/application-start";
		
		Debug.Log(tag);
		Google.analytics.logPageView(tag);
	}
	
	//* -----------------------------------------------
	public void workoutDidBegin(Workout workout){
		
		// The pack name comes from the cached soundPacks_ array, so the index must be found before
		// it is read.
		int soundIndex = soundPackIndexFromName(UserOptionsManager.sharedManager.musicStyle);
		string packName = soundPacks_[soundIndex].packName;
		
		
		string tag = "/yoga/" + controller_.guid + "/"+platform_+"/application/" + controller_.version+"/workout-did-begin/"+ workout.session.scratchName + "/" + packName;
		
		Debug.Log(tag);
		Google.analytics.logPageView(tag);
		
	}
	
	//* -----------------------------------------------
	void workoutDidStop(Workout workout){
		
		
		string tag = "/yoga/" + controller_.guid + "/"+platform_+"/application/" + controller_.version+"/workout-did-stop-manually";
		
		Debug.Log(tag);
		Google.analytics.logPageView(tag);
		
		
	}
	
	//* -----------------------------------------------*
	public void workoutDidEnd(Workout workout){
		
		string tag = "/yoga/" + controller_.guid +"/"+platform_+"/application/" + controller_.version+"/workout-did-end/"+ workout.session.scratchName;
		
		Debug.Log(tag);
		Google.analytics.logPageView(tag);
		
	}
	
	
	//* -----------------------------------------------
	
	public void Start () 
	{		
	
		platform_ = "unknown";

			
		platform_ = "win";

		controller_ = (ApplicationController)GameObject.Find("Application").GetComponent("ApplicationController");
		
		soundPacks_ = controller_.soundPacks;
	
	}
	
	SoundPack[] soundPacks_;
	ApplicationController controller_;
	string platform_;
	

	
	/// <summary>
	/// Linear search that returns the first index whose packName equals nm, or -1 when none
	/// matches. The loop condition ends the scan as soon as a match is found.
	/// </summary>
	int soundPackIndexFromName(string nm)
	{
		int foundIndex = -1;
		for(int i = 0; foundIndex == - 1 && i < soundPacks_.Length; i++)
		{
			if(soundPacks_[i].packName == nm)
				foundIndex = i;
		}
		return foundIndex;
	}
	 
	

}

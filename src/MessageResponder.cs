/*
 * On a mouse click, reads saved login info from PlayerPrefs, parses it as a JSON object and opens
 * a targeted web page in the browser. The page type is "sub" unless the profile carries a
 * non-empty organization name, which is escaped and added to the query.
 */
using UnityEngine;
using System.Collections.Generic;


public class MessageResponder : MonoBehaviour
{
   
	void OnMouseDown()
	{
		

		
		
		
				
		
		// Nothing happens when no login info is stored.
		if(PlayerPrefs.GetString("login_info", string.Empty) != string.Empty)
		{ 
			Dictionary<string, object> userInfo = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>>( PlayerPrefs.GetString("login_info", string.Empty)  );
			
			
			string type = "sub";
			
			if( userInfo.ContainsKey("organization") )
			{
				Dictionary<string, object> org = (Dictionary<string, object>)userInfo["organization"];
				if( org.ContainsKey("name") && (org["name"] as string) != string.Empty )
				{
					// Escaped because the name is appended to the query string.
					type = "org&org=" + WWW.EscapeURL(org["name"].ToString()) ;
				}
			}
			
			string url = "http://www.ads.example/mobile/ads/target.php?app=universal-yoga-for-back-pain&device=pc&type=" + type;
			
			Application.OpenURL( url );
			
		}
	}
	
}

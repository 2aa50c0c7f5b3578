/*
 * Shows the signed-in email from the "Application" object's ApplicationController on a SpriteText,
 * and on logout clears "login_info", resets the session library and loads scene 0.
 */
using UnityEngine;

public class AccountViewController : MonoBehaviour {
	public SpriteText accountLine;

	// Use this for initialization
	void Start () {
		accountLine.Text = GameObject.Find("Application").GetComponent<ApplicationController>().getEmail();
	}

	private void logoutWasPressed() {
		PlayerPrefs.SetString("login_info", string.Empty);
		WorkoutSessionLibrary.sharedManager.clearForLogout();
		Application.LoadLevel(0);
		accountLine.Text = GameObject.Find("Application").GetComponent<ApplicationController>().getEmail();
	}
}

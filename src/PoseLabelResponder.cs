/*
 * Sets a SpriteText label to the active language's inhale or exhale text when the parameterless
 * pose messages arrive. Start blanks it, and nothing here clears it again.
 */
using UnityEngine;

public class PoseLabelResponder : MonoBehaviour {

	// Use this for initialization
	void Start () {
    (GetComponent("SpriteText") as SpriteText).Text = string.Empty;
	}
  
  void inhaleStepDidBeginPose() {
    (GetComponent("SpriteText") as SpriteText).Text = (GameObject.Find("Application").GetComponent("ApplicationController") as ApplicationController).activeLanguage.inhale;
  }

  void exhaleStepDidBeginPose() {
    (GetComponent("SpriteText") as SpriteText).Text = (GameObject.Find("Application").GetComponent("ApplicationController") as ApplicationController).activeLanguage.exhale;
  }
}

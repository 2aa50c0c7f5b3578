using UnityEngine;

public class SkipNextButtonResponder : MonoBehaviour {

	void Start () {
		// prep for fade presentation
		iTween.FadeTo (this.gameObject, 0.0f, 0.0f);
		
		// disable it, too
		(GetComponent ("UIButton") as UIButton).controlIsEnabled = false;
		
		// move sprite back
		fadeOutDidComplete ();
	}
  
  void skinDidChange(AppSkin skin) {
    // no-opee
  }
  
	void fadeOutDidComplete () {
		Vector3 pos = transform.position;
		pos.z = 0.0f;
		transform.position = pos;
	}
	
	void workoutDidBegin(Workout ev) {
    // move sprite forward
    Vector3 pos = transform.position;
    pos.z = -10.26679f;
    transform.position = pos;
    
    // enable it, too
    (GetComponent("UIButton") as UIButton).controlIsEnabled = true;
    
    // present sprite
    iTween.FadeTo (this.gameObject, iTween.Hash("alpha", 0.6f, "time", 0.75f));
	}

	void workoutDidPause(Workout ev) {
	}
  
	void workoutDidResume(Workout ev) {
    // enable it, too
    (GetComponent("UIButton") as UIButton).controlIsEnabled = true;
    
    // present sprite
    iTween.FadeTo (this.gameObject, iTween.Hash("alpha", 0.6f, "time", 0.35f));
	}

	void workoutDidEnd (Workout ev) {
		// disable it, too
		(GetComponent ("UIButton") as UIButton).controlIsEnabled = false;
		
		// dismiss sprite
		iTween.FadeTo (this.gameObject, iTween.Hash("alpha", 0, "time", 0.6f, "oncomplete", "fadeOutDidComplete", "oncompletetarget", this.gameObject));
	}
}

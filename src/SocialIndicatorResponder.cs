/*
 * Spins its object about the Y axis at rotationalSpeed degrees per second, scaled by deltaTime. A
 * click is only logged while the latest visualCueIsPrimary or visualCueIsSecondary message, such
 * as those VisualCueRotisserie broadcasts, marked this cue as primary.
 */
using UnityEngine;

public class SocialIndicatorResponder : MonoBehaviour {
	
	public float rotationalSpeed;
	
	private bool inPrimaryPosition_ = false;
  
	// Use this for initialization
	void Start () {
	
	}
  
	void OnMouseUp () {
		if (inPrimaryPosition_) {
			Debug.Log("social indicator was pressed");
		}
	}
	
	void visualCueIsPrimary() {
		inPrimaryPosition_ = true;
	}
  
	void visualCueIsSecondary() {
		inPrimaryPosition_ = false;
	}
	
	// Update is called once per frame
	void Update () {
		transform.Rotate(0.0f, rotationalSpeed * Time.deltaTime, 0.0f);
	}
  
	void workoutDidBegin (Workout ev) {
    // no-op
  }

	void workoutDidEnd (Workout ev) {
    // no-op
   }
}

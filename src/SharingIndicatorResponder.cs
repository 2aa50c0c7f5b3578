/*
 * Shows a fixed "Sharing disabled" label at 0.6 alpha when idle. It fades out over 0.35 seconds
 * when a workout begins and fades back when the workout ends.
 */
using UnityEngine;

public class SharingIndicatorResponder : MonoBehaviour {
  void Start () {
      (GetComponent("SpriteText") as SpriteText).Text = "Sharing disabled";
      iTween.FadeTo(this.gameObject, iTween.Hash("alpha", 0.6f, "time", 0.0f));
  }
  
	void workoutDidBegin (Workout ev) {
      iTween.FadeTo(this.gameObject, iTween.Hash("alpha", 0.0f, "time", 0.35f));
	}

	void workoutDidEnd (Workout ev) {
      iTween.FadeTo(this.gameObject, iTween.Hash("alpha", 0.6f, "time", 0.35f));
	}
}

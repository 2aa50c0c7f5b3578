/*
 * Shows a workout's total length as m:ss when workoutDidChange arrives. The label rests at 0.6
 * alpha, fades out during a workout and fades back afterwards.
 */
using UnityEngine;

public class WorkoutDescriptionDurationResponder : MonoBehaviour {

  void Start () {
		(GetComponent("SpriteText") as SpriteText).Text = string.Empty;
      iTween.FadeTo(this.gameObject, iTween.Hash("alpha", 0.6f, "time", 0.0f));
  }

  void workoutDidChange(Workout ev) {
    float workoutDuration = ev.duration();
    int minutes = (int) (workoutDuration / 60);
    // For example, 125.7 seconds gives minutes 2 and seconds 5, shown as "2:05". D2 pads the
    // seconds, and D1 sets no upper limit on the minutes.
    int seconds = (int) (workoutDuration - minutes*60);
    
    (GetComponent("SpriteText") as SpriteText).Text = minutes.ToString("D1") + ":" + seconds.ToString("D2");
  }

	void workoutDidBegin (Workout ev) {
      iTween.FadeTo(this.gameObject, iTween.Hash("alpha", 0.0f, "time", 0.35f));
	}

	void workoutDidEnd (Workout ev) {
      iTween.FadeTo(this.gameObject, iTween.Hash("alpha", 0.6f, "time", 0.35f));
	}
}

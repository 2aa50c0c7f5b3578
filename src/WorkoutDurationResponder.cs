/*
 * Shows a countdown of the workout's remaining time as m:ss. workoutDidBegin caches the total
 * duration, and each progress message subtracts the elapsed time from it. A separate message shows
 * the pause between exercises with a "pausing" prefix, and workoutDidEnd blanks the label.
 */
using UnityEngine;

public class WorkoutDurationResponder : MonoBehaviour {
  
  Workout workout_ = null;
  float workoutDuration_;
  
  void Start () {
    (GetComponent("SpriteText") as SpriteText).Text = string.Empty;
  }
  
  void workoutDidProgress(ActivityProgressNotificationData ev) {
    // The +1 offsets truncation. With 90 s total and 0.4 s elapsed, the value is 90.6, shown as
    // "1:30", so the full length stays visible through the first second.
    float timeLeft = workoutDuration_ - ev.elapsedTime + 1;
    int minutes = (int)(timeLeft / 60);
    int seconds = (int)(timeLeft - minutes * 60);
    
    (GetComponent("SpriteText") as SpriteText).Text = minutes.ToString("D1") + ":" + seconds.ToString("D2");
  }

  void pauseBetweenExerciseDidProgress(float timeLeft) {
    int minutes = (int) (timeLeft / 60);
    int seconds = (int)(timeLeft - minutes * 60);

    (GetComponent ("SpriteText") as SpriteText).Text = "pausing " + minutes.ToString("D1") + ":" + seconds.ToString("D2");
  }

  void workoutDidBegin(Workout ev) {
    workout_ = ev;
    workoutDuration_ = workout_.duration();
    float workoutDuration = workoutDuration_;
    
    // display it
    
    int minutes = (int) (workoutDuration / 60);
    int seconds = (int) (workoutDuration - minutes*60);
    
    (GetComponent("SpriteText") as SpriteText).Text = minutes.ToString("D1") + ":" + seconds.ToString("D2");
  }
  
  void workoutDidEnd(Workout ev) {
    // clear our internal copy
    workout_ = null;
    
    (GetComponent("SpriteText") as SpriteText).Text = string.Empty;
  }
}

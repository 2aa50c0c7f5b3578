/*
 * A WorkoutStep that stores the audio clip it is given and, through its lifecycle hooks, only
 * writes a log line when it begins and when it ends. The will-begin, pause, will-end and progress
 * hooks do nothing.
 */
using UnityEngine;

public class ChimeTransitionStep : WorkoutStep {
  private AudioClip audioToPlay_;
  
  public ChimeTransitionStep(AudioClip chimeToPlay) {
    this.audioToPlay_ = chimeToPlay;
    // Calling ToString on the clip throws when the clip is null, so construction fails without
    // one.
    audioToPlay_.ToString();
  }
  
  public override void stepWillBegin(GameObject notificationTarget) {
  }

  public override void stepDidBegin(GameObject notificationTarget) {
    Debug.Log("ChimeTransitionStep: play chime");
  }
  
  public override void stepWillPause(GameObject notificationTarget) {
  }

  public override void stepDidPause(GameObject notificationTarget) {
  }
  
  public override void stepWillEnd(GameObject notificationTarget) {
  }

  public override void stepDidEnd(GameObject notificationTarget) {
    Debug.Log("ChimeTransitionStep: end");
  }

  public override void stepDidProgress(GameObject notificationTarget, float inProcessTime, float inProcessPercentage, float inProcessExerciseTime, float inProcessExercisePercentage) {
  }
}

/*
 * A WorkoutStep whose only effect is its length. The constructor stores the given value in the
 * inherited duration and every lifecycle hook is empty. The step therefore adds time to an
 * exercise's total and a slice to the dial without sending any messages.
 */
using UnityEngine;

public class DelayTransitionStep : WorkoutStep {
  public DelayTransitionStep(float d) {
    this.duration = d;
  }
  
  public override void stepWillBegin(GameObject notificationTarget) {
  }

  public override void stepDidBegin(GameObject notificationTarget) {
  }
  
  public override void stepWillPause(GameObject notificationTarget) {
  }

  public override void stepDidPause(GameObject notificationTarget) {
  }
  
  public override void stepWillEnd(GameObject notificationTarget) {
  }

  public override void stepDidEnd(GameObject notificationTarget) {
  }

  public override void stepDidProgress(GameObject notificationTarget, float inProcessTime, float inProcessPercentage, float inProcessExerciseTime, float inProcessExercisePercentage) {
  }
}

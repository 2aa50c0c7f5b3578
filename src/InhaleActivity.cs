/*
 * The inhale step of a breathing exercise, which reports its lifecycle through Unity's
 * BroadcastMessage. Beginning, ending and progress call inhaleStepDidBegin, inhaleStepDidEnd and
 * inhaleStepDidProgress on every component of the target GameObject and of its children. The
 * will-begin, pause and will-end hooks do nothing.
 */
using UnityEngine;

public class InhaleActivity : ActivityStep {
 
  /// <summary>
  /// Stores name, duration and ratio in the inherited fields. The duration sets this step's share
  /// of the dial, and the class itself selects the inhale color.
  /// </summary>
  public InhaleActivity(string n, float d, int r) {
    name     = n;
    duration = d;
    ratio    = r;
  }

  public override void stepWillBegin(GameObject notificationTarget) {
  }

  public override void stepDidBegin(GameObject notificationTarget) {
    // DontRequireReceiver means no error is raised when no component defines the method.
    notificationTarget.BroadcastMessage("inhaleStepDidBegin", this, SendMessageOptions.DontRequireReceiver);
  }
  
  public override void stepWillPause(GameObject notificationTarget) {
  }
  
  public override void stepDidPause(GameObject notificationTarget) {
  }
  
  public override void stepWillEnd(GameObject notificationTarget) {
  }

  public override void stepDidEnd(GameObject notificationTarget) {
    notificationTarget.BroadcastMessage("inhaleStepDidEnd", this, SendMessageOptions.DontRequireReceiver);
  }

  public override void stepDidProgress(GameObject notificationTarget, float inProcessTime, float inProcessPercentage, float inProcessExerciseTime, float inProcessExercisePercentage) {
    // The inherited progressNotificationData is filled field by field before it is sent, so
    // receivers see the step and exercise progress together.
    progressNotificationData.data              = this;
    progressNotificationData.elapsedTime       = inProcessTime;
    progressNotificationData.percentComplete   = inProcessPercentage;
    progressNotificationData.elapsedExerciseTime     = inProcessExerciseTime;
    progressNotificationData.percentExerciseComplete = inProcessExercisePercentage;
    notificationTarget.BroadcastMessage("inhaleStepDidProgress", progressNotificationData, SendMessageOptions.DontRequireReceiver);
  }
}

/*
 * The hold-after-exhale step of a breathing exercise. Its begin and end hooks broadcast
 * exhaleRetainStepDidBegin and exhaleRetainStepDidEnd with the step itself. Its progress hook
 * sends exhaleRetainStepDidProgress with a progress record. The broadcasts reach the target
 * GameObject and all of its children, and they raise no error when nothing receives them. The
 * remaining hooks do nothing.
 */
using UnityEngine;

public class ExhaleRetainActivity : ActivityStep {
 
  /// <summary>
  /// Stores name, duration and ratio in inherited fields. The dial colors this step with the skin's
  /// exhale-retain color.
  /// </summary>
  public ExhaleRetainActivity(string n, float d, int r) {
    name     = n;
    duration = d;
    ratio    = r;
  }

  public override void stepWillBegin(GameObject notificationTarget) {
  }

  public override void stepDidBegin(GameObject notificationTarget) {
    notificationTarget.BroadcastMessage("exhaleRetainStepDidBegin", this, SendMessageOptions.DontRequireReceiver);
  }
  
  public override void stepWillPause(GameObject notificationTarget) {
  }
  
  public override void stepDidPause(GameObject notificationTarget) {
  }
  
  public override void stepWillEnd(GameObject notificationTarget) {
  }

  public override void stepDidEnd(GameObject notificationTarget) {
    notificationTarget.BroadcastMessage("exhaleRetainStepDidEnd", this, SendMessageOptions.DontRequireReceiver);
  }

  /// <summary>
  /// Receivers of exhaleRetainStepDidProgress get the progress record rather than the step; the
  /// step itself is in its data field.
  /// </summary>
  public override void stepDidProgress(GameObject notificationTarget, float inProcessTime, float inProcessPercentage, float inProcessExerciseTime, float inProcessExercisePercentage) {
    progressNotificationData.data              = this;
    progressNotificationData.elapsedTime       = inProcessTime;
    progressNotificationData.percentComplete   = inProcessPercentage;
    progressNotificationData.elapsedExerciseTime     = inProcessExerciseTime;
    progressNotificationData.percentExerciseComplete = inProcessExercisePercentage;
    notificationTarget.BroadcastMessage("exhaleRetainStepDidProgress", progressNotificationData, SendMessageOptions.DontRequireReceiver);
  }
}

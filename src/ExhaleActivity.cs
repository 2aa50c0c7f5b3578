/*
 * The exhale step of a breathing exercise. It announces its start and end by broadcasting
 * exhaleStepDidBegin and exhaleStepDidEnd with itself as the argument. On each progress tick it
 * broadcasts exhaleStepDidProgress with a filled progress record. Receivers anywhere under the
 * target GameObject pick these up by method name; the will-begin, pause and will-end hooks are
 * empty.
 */
using UnityEngine;

public class ExhaleActivity : ActivityStep {
 
  /// <summary>
  /// Name, duration and ratio go into inherited fields. Helper.colorForActivity matches this class
  /// to pick the exhale dial color.
  /// </summary>
  public ExhaleActivity(string n, float d, int r) {
    name     = n;
    duration = d;
    ratio    = r;
  }

  public override void stepWillBegin(GameObject notificationTarget) {
  }

  public override void stepDidBegin(GameObject notificationTarget) {
    notificationTarget.BroadcastMessage("exhaleStepDidBegin", this, SendMessageOptions.DontRequireReceiver);
  }
  
  public override void stepWillPause(GameObject notificationTarget) {
  }

  public override void stepDidPause(GameObject notificationTarget) {
  }
  
  public override void stepWillEnd(GameObject notificationTarget) {
  }

  public override void stepDidEnd(GameObject notificationTarget) {
    notificationTarget.BroadcastMessage("exhaleStepDidEnd", this, SendMessageOptions.DontRequireReceiver);
  }

  /// <summary>
  /// The four timing values are copied in as given, with no checks, and the step sets itself as
  /// data before the broadcast.
  /// </summary>
  public override void stepDidProgress(GameObject notificationTarget, float inProcessTime, float inProcessPercentage, float inProcessExerciseTime, float inProcessExercisePercentage) {
    progressNotificationData.data              = this;
    progressNotificationData.elapsedTime       = inProcessTime;
    progressNotificationData.percentComplete   = inProcessPercentage;
    progressNotificationData.elapsedExerciseTime     = inProcessExerciseTime;
    progressNotificationData.percentExerciseComplete = inProcessExercisePercentage;
    notificationTarget.BroadcastMessage("exhaleStepDidProgress", progressNotificationData, SendMessageOptions.DontRequireReceiver);
  }
}

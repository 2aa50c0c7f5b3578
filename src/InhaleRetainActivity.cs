/*
 * The hold-after-inhale step of a breathing exercise. It broadcasts inhaleRetainStepDidBegin and
 * inhaleRetainStepDidEnd with itself as the argument when it begins and ends. On every progress
 * tick it broadcasts inhaleRetainStepDidProgress with a filled progress record. Any component on
 * the target GameObject or its children that defines these method names receives them; the
 * will-begin, pause and will-end hooks are empty.
 */
using UnityEngine;

public class InhaleRetainActivity : ActivityStep {
 
  /// <summary>
  /// Name, duration and ratio go into inherited fields. Helper.colorForActivity gives this class
  /// the skin's inhale-retain color.
  /// </summary>
  public InhaleRetainActivity(string n, float d, int r) {
    name     = n;
    duration = d;
    ratio    = r;
  }

  public override void stepWillBegin(GameObject notificationTarget) {
  }

  public override void stepDidBegin(GameObject notificationTarget) {
    notificationTarget.BroadcastMessage("inhaleRetainStepDidBegin", this, SendMessageOptions.DontRequireReceiver);
  }
  
  public override void stepWillPause(GameObject notificationTarget) {
  }

  public override void stepDidPause(GameObject notificationTarget) {
  }
  
  public override void stepWillEnd(GameObject notificationTarget) {
  }

  public override void stepDidEnd(GameObject notificationTarget) {
    notificationTarget.BroadcastMessage("inhaleRetainStepDidEnd", this, SendMessageOptions.DontRequireReceiver);
  }

  /// <summary>
  /// The step's own and the exercise's elapsed time and fraction are copied in unchanged before the
  /// record is sent.
  /// </summary>
  public override void stepDidProgress(GameObject notificationTarget, float inProcessTime, float inProcessPercentage, float inProcessExerciseTime, float inProcessExercisePercentage) {
    progressNotificationData.data              = this;
    progressNotificationData.elapsedTime       = inProcessTime;
    progressNotificationData.percentComplete   = inProcessPercentage;
    progressNotificationData.elapsedExerciseTime     = inProcessExerciseTime;
    progressNotificationData.percentExerciseComplete = inProcessExercisePercentage;
    notificationTarget.BroadcastMessage("inhaleRetainStepDidProgress", progressNotificationData, SendMessageOptions.DontRequireReceiver);
  }
}

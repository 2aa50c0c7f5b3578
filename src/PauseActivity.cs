/*
 * Workout step for a pause that holds a location string alongside the inherited step fields and
 * reports its lifecycle through BroadcastMessage. Only the begin, end and progress notifications
 * broadcast anything; the will-begin, pause and will-end callbacks do nothing.
 */
using UnityEngine;

public class PauseActivity : ActivityStep {

	private string pauseLocation_;

	public PauseActivity(string n, float d, int r, string location) {
		name = n;
		duration = d;
		ratio = r;
		pauseLocation_ = location;
	}

	public string pauseLocation {
		get {
			return pauseLocation_;
		}
	}

	// notification methods
	public override void stepWillBegin(GameObject notificationTarget)
	{
	}
	
	public override void stepDidBegin(GameObject notificationTarget)
	{
		// DontRequireReceiver means no error is raised when nothing in the target hierarchy
		// handles the message.
		notificationTarget.BroadcastMessage("pauseStepDidBegin", this, SendMessageOptions.DontRequireReceiver);
		Debug.Log("pausing");
	}
	
	public override void stepWillPause(GameObject notificationTarget)
	{
	}
	
	public override void stepDidPause(GameObject notificationTarget)
	{
	}
	
	public override void stepWillEnd(GameObject notificationTarget)
	{
	}
	
	public override void stepDidEnd(GameObject notificationTarget)
	{
		notificationTarget.BroadcastMessage("pauseStepDidEnd", this, SendMessageOptions.DontRequireReceiver);
	}
	
	public override void stepDidProgress(GameObject notificationTarget, float inProcessTime, float inProcessPercentage, float inProcessExerciseTime, float inProcessExercisePercentage) {
		// Reuses the inherited progressNotificationData object and overwrites its fields on each
		// call, so receivers get the same instance every time.
		progressNotificationData.data = this;
		progressNotificationData.elapsedTime = inProcessTime;
		progressNotificationData.percentComplete = inProcessPercentage;
		progressNotificationData.elapsedExerciseTime = inProcessExerciseTime;
		progressNotificationData.percentExerciseComplete = inProcessExercisePercentage;
		notificationTarget.BroadcastMessage("pauseStepDidProgress", progressNotificationData, SendMessageOptions.DontRequireReceiver);
	}
}

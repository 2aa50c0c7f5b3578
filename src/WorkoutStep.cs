/*
 * Defines the abstract base for timed workout steps. Each step carries a unique Guid, a name, a
 * duration, an integer ratio and its own progress notification data, and subclasses implement the
 * begin, pause, end and progress callbacks sent to a notification GameObject.
 * WorkoutSessionLibrary derives each step's duration from its ratio when it builds steps.
 */
using UnityEngine;
using System;

public abstract class WorkoutStep {
	private System.Guid guid_;
	private float duration_;
	private int ratio_;
	private string name_;
	private ActivityProgressNotificationData progressNotificationData_;

	/// <summary>
	/// The default constructor sets ratio 1, duration 0 and a placeholder name; both constructors
	/// give each step a fresh Guid and its own notification data object.
	/// </summary>
	public WorkoutStep() {
		guid_ = Guid.NewGuid();
		ratio = 1;
		duration = 0.0f;
		name = "workoutStep: no name";
		progressNotificationData_ = new ActivityProgressNotificationData();
	}

	public WorkoutStep(string n, float d, int r) {
		guid_ = Guid.NewGuid();
		duration = d;
		name = n;
		ratio = r;
		progressNotificationData_ = new ActivityProgressNotificationData();
	}

	public Guid guid {
		get { return guid_; }
	}

	public float duration {
		get { return duration_; }
		set { duration_ = value; }
	}

	public string name {
		get { return name_; }
		set { name_ = value; }
	}

	public int ratio {
		get { return ratio_; }
		set { ratio_ = value; }
	}

	public ActivityProgressNotificationData progressNotificationData { get { return progressNotificationData_; } }

	public abstract void stepWillBegin(GameObject notificationTarget);
	public abstract void stepDidBegin(GameObject notificationTarget);
	public abstract void stepWillPause(GameObject notificationTarget);
	public abstract void stepDidPause(GameObject notificationTarget);
	public abstract void stepWillEnd(GameObject notificationTarget);
	public abstract void stepDidEnd(GameObject notificationTarget);
	public abstract void stepDidProgress(GameObject notificationTarget, float inProcessTime, float inProcessPercentage, float inProcessExerciseTime, float inProcessExercisePercentage);
}

/*
 * Shows the progress bar only between workout begin and end, and updates it from progress messages
 * for every breathing step. The hide method switches every child renderer directly.
 */
using UnityEngine;

public class PhaseDurationResponder : MonoBehaviour
{
	UIProgressBar progressBar_;
	
	void Start ()
	{
		progressBar_ = (UIProgressBar)gameObject.GetComponent("UIProgressBar");
		progressBar_.Hide(true);
	}
		
	void workoutDidBegin(Workout ev)
	{
		progressBar_.Hide(false);
	}

	void workoutDidEnd(Workout ev)
	{
		progressBar_.Hide(true);
	}
	
	void inhaleStepDidProgress(ActivityProgressNotificationData ev)
	{
		// percentComplete is the current step's own fraction, so the bar refills for each step
		// rather than once per exercise.
		progressBar_.Value = ev.percentComplete;
	}

	void exhaleStepDidProgress(ActivityProgressNotificationData ev)
	{
		progressBar_.Value = ev.percentComplete;
	}
	
	void inhaleRetainStepDidProgress(ActivityProgressNotificationData ev)
	{
		progressBar_.Value = ev.percentComplete;
	}
	
	void exhaleRetainStepDidProgress(ActivityProgressNotificationData ev)
	{
		progressBar_.Value = ev.percentComplete;
	}

	void hide(bool b)
	{
		Component[] renderers = gameObject.GetComponentsInChildren(typeof(Renderer));
		for (int i = 0; i < renderers.Length; ++i) {
			((Renderer)renderers[i]).enabled = !b;
		}
	}
}

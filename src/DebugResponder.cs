/*
 * Writes a console line for each workout, exercise and breathing-step event it receives, and has
 * no other effect. The four progress handlers log identical text, so their lines do not show which
 * step kind reported progress. Step begin and end messages are indented with three spaces to set
 * them apart from workout and exercise lines.
 */
using UnityEngine;

public class DebugResponder : MonoBehaviour {

	//* -----------------------------------------------
	private void inhaleStepDidProgress(ActivityProgressNotificationData ev)
	{
		// Logs the elapsed exercise time and percent complete carried by the progress data.
		Debug.Log("exercise elapsed:"+ev.elapsedExerciseTime + "  - percent:" + ev.percentExerciseComplete + "%");
	}
	
	//* -----------------------------------------------
	private void exhaleStepDidProgress(ActivityProgressNotificationData ev)
	{
		Debug.Log("exercise elapsed:"+ev.elapsedExerciseTime + "  - percent:" + ev.percentExerciseComplete + "%");
	}
	
	//* -----------------------------------------------
	private void inhaleRetainStepDidProgress(ActivityProgressNotificationData ev)
	{
		Debug.Log("exercise elapsed:"+ev.elapsedExerciseTime + "  - percent:" + ev.percentExerciseComplete + "%");
	}
	
	//* -----------------------------------------------
	private void exhaleRetainStepDidProgress(ActivityProgressNotificationData ev)
	{
		Debug.Log("exercise elapsed:"+ev.elapsedExerciseTime + "  - percent:" + ev.percentExerciseComplete + "%");
	}


	/// <summary>
	/// Logs when a different workout is selected, before any begin event.
	/// </summary>
	private void workoutDidChange(Workout ev) {
		Debug.Log ("Workout did change");
	}

	
	//* -----------------------------------------------
	private void workoutDidBegin(Workout ev)
	{
		Debug.Log("Workout did begin");
	}
	
	//* -----------------------------------------------
	private void workoutExerciseDidBegin(WorkoutExercise ev)
	{
		
		// Calls duration() on the exercise, so each log shows the value computed at that moment.
		Debug.Log("Workout exercise did begin: " + ev.name  + " (duration: " + ev.duration() + ")");
	}
	
	//* -----------------------------------------------
	private void workoutExerciseRepetitionDidChange(int rep)
	{
		// The handler receives only the new repetition number, not the exercise.
		Debug.Log("Workout exercise repetition did change: " + rep);
	}
	
	//* -----------------------------------------------
	private void workoutExerciseDidEnd(WorkoutExercise ev)
	{
		Debug.Log("Workout exercise did end: " + ev.name );
	}

	//* -----------------------------------------------
	private void workoutDidEnd(Workout ev)
	{
		Debug.Log("Workout did end");
	}
	
	//* -----------------------------------------------
	private void inhaleStepDidBegin(InhaleActivity ev)
	{
		// Step begin and end handlers log only the event, with no timing data.
		Debug.Log("   inhale step did begin");
	}
	
	//* -----------------------------------------------
	private void inhaleStepDidEnd(InhaleActivity ev)
	{
		Debug.Log("   inhale step did end");
	}
	
	//* -----------------------------------------------
	private void inhaleRetainStepDidBegin(InhaleRetainActivity ev)
	{
		Debug.Log("   inhale retain step did begin");
	}
	
	//* -----------------------------------------------
	private void inhaleRetainStepDidEnd(InhaleRetainActivity ev)
	{
		Debug.Log("   inhale retain step did end");
	}
	
	//* -----------------------------------------------
	private void exhaleStepDidBegin(ExhaleActivity ev)
	{
		Debug.Log("   exhale step did begin");
	}
	
	//* -----------------------------------------------
	private void exhaleStepDidEnd(ExhaleActivity ev)
	{
		Debug.Log("   exhale step did end");
	}
	
	//* -----------------------------------------------
	private void exhaleRetainStepDidBegin(ExhaleRetainActivity ev)
	{
		Debug.Log("   exhale retain step did begin");
	}
	
	//* -----------------------------------------------
	private void exhaleRetainStepDidEnd(ExhaleRetainActivity ev)
	{
		Debug.Log("   exhale retain step did end");
	}
}

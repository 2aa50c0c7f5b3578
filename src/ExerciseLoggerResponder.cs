/*
 * Counts finished exercises between workoutDidBegin and workoutDidEnd. The workout is written to
 * WorkoutLog only when that count equals the active workout's exercise count, so a workout ended
 * partway is not logged.
 */
using UnityEngine;

public class ExerciseLoggerResponder : MonoBehaviour
{
	int count_;
	// Use this for initialization
	public void appIsReady()
	{
		count_ = 0;
	}
	
	public void workoutDidBegin(Workout workout)
	{
		count_ = 0;
	}
	
	public void workoutExerciseDidEnd(WorkoutExercise activeExercise)
	{
		count_++;
	}
	
	public void workoutDidProgress(ActivityProgressNotificationData data)
	{
	}

	public void workoutDidEnd(Workout workout)
	{
		if (count_ == GameObject.Find("Application").GetComponent<ApplicationController>().activeWorkout.session.exercises.Count)
			WorkoutLog.logWorkout(workout);
	}
}

/*
 * Shows a numeric countdown before the next exercise. nextExerciseWillStartIn changes the label
 * and timer objects only while listenToDelay is set. Workout-begin and post-phase events turn
 * listenToDelay on; the pre-phase event and ignoreTimer turn it off.
 */
using UnityEngine;

public class CountDownLabelResponder : MonoBehaviour {
	
	
	//* -----------------------------------------------
	public GameObject label;
	public GameObject timer;
	private bool listenToDelay;
	private float pastDelayTimer;
	
	//* -----------------------------------------------
	//* -----------------------------------------------
	private void Start () {
		label.SetActiveRecursively(false);
		timer.SetActiveRecursively(false);
		timer.GetComponent<SpriteText>().Text = string.Empty;
		
		listenToDelay = false;
		pastDelayTimer = 0;
	}
	
	//* -----------------------------------------------
	//* -----------------------------------------------
	private void nextExerciseWillStartIn(float delayTimer) 
	{		
		int delay = (UserOptionsManager.sharedManager.delay);
		// Reacts only between 0.05 s and the user's delay option, in seconds.
		if(delayTimer <= delay && delayTimer >= .05 && listenToDelay)
		{
			// A changed value shows the label and timer, and a repeat of the last value hides
			// them.
			if(pastDelayTimer != delayTimer)
			{
				pastDelayTimer = delayTimer;
				
				label.SetActiveRecursively(true);
				timer.SetActiveRecursively(true);
			}else
			{
				label.SetActiveRecursively(false);
				timer.SetActiveRecursively(false);
			}
			
			// Truncating and adding one shows 3 when 2.4 s remain and 1 when 0.3 s remain.
			timer.GetComponent<SpriteText>().Text = ((int)delayTimer + 1).ToString();
		}
		
	}
	
	//* -----------------------------------------------
	//* -----------------------------------------------
	private void ignoreTimer(){
		listenToDelay = false;
	}
	
	//* -----------------------------------------------
	//* -----------------------------------------------
	private void workoutDidBeginAtExercise(WorkoutExercise exercise)
	{
		listenToDelay = true;
	}
	
	//* -----------------------------------------------
	//* -----------------------------------------------
	private void workoutDidBegin(Workout workout)
	{
		listenToDelay = true;
	}	
	
	//* -----------------------------------------------
	//* -----------------------------------------------
	private void workoutExercisePostPhaseDidBegin(WorkoutExercise activeExercise)
	{
		// Exercises whose name contains "twist" do not re-enable the countdown in their post
		// phase.
		if(!activeExercise.name.Contains("twist"))
			listenToDelay = true;
	}
	
	//* -----------------------------------------------
	//* -----------------------------------------------
	void workoutExercisePrePhaseDidBegin(WorkoutExercise activeExercise)
	{
		label.SetActiveRecursively(false);
		timer.SetActiveRecursively(false);
		listenToDelay = false;
	}
	
	//* -----------------------------------------------
	//* -----------------------------------------------
	private void workoutDidEnd(Workout activeWorkout)
	{
		// Clears and hides the display but leaves listenToDelay unchanged.
		timer.GetComponent<SpriteText>().Text = string.Empty;
		label.SetActiveRecursively(false);
		timer.SetActiveRecursively(false);
	}
	
	
	
}

/*
 * Drives a pie-style dial shader from workout messages. The skin supplies the material's four
 * phase colors. The "_Percents" vector holds each breathing phase's share of the current exercise.
 * "_Progress" counts down from 1 to 0 as step progress arrives. visualCueIsPrimary and
 * visualCueIsSecondary set a flag, and a click is logged only while the dial is in the primary
 * position.
 */
using UnityEngine;

public class DialIndicatorResponder : MonoBehaviour
{
	bool inPrimaryPosition_;
	WorkoutExercise exercise_;
	Material pieMaterial_;

	void Start ()
	{
		// Reading renderer.material gives this object its own material instance, so the shader
		// properties set below change only this dial.
		pieMaterial_ = gameObject.renderer.material;
	}

	void OnMouseUp()
	{
		if (inPrimaryPosition_) {
			Debug.Log("dial indicator was pressed");
		}
	}

	void skinDidChange(AppSkin skin)
	{
		pieMaterial_.SetColor("_InhaleColor", skin.dialInhaleColor);
		pieMaterial_.SetColor("_InhaleRetainColor", skin.dialInhaleRetainColor);
		pieMaterial_.SetColor("_ExhaleColor", skin.dialExhaleColor);
		pieMaterial_.SetColor("_ExhaleRetainColor", skin.dialExhaleRetainColor);

		// Re-applies the stored exercise so the percents stay correct after a skin change; before
		// any exercise is known the call does nothing.
		updateWithExercise(exercise_);
	}

	/// <summary>
	/// Each share is the step's duration divided by exercise.duration(); e.g. inhale 4 s,
	/// inhale-retain 2 s, exhale 6 s and no exhale-retain over a 12 s total give (0.33, 0.17, 0.5,
	/// 0). A later step of the same type overwrites the earlier share instead of adding to it. Null
	/// input leaves the material unchanged.
	/// </summary>
	void updateWithExercise(WorkoutExercise exercise)
	{
		if (exercise != null) {
			exercise_ = exercise;
			float inhalePercent = 0.0f;
			float inhaleRetainPercent = 0.0f;
			float exhalePercent = 0.0f;
			float exhaleRetainPercent = 0.0f;
			float total = exercise.duration();
			
			foreach (WorkoutStep step in exercise.steps) {
				if (step is InhaleActivity) {
					inhalePercent = step.duration / total;
				} else if (step is InhaleRetainActivity) {
					inhaleRetainPercent = step.duration / total;
				} else if (step is ExhaleActivity) {
					exhalePercent = step.duration / total;
				} else if (step is ExhaleRetainActivity) {
					exhaleRetainPercent = step.duration / total;
				}
			}
			
			pieMaterial_.SetVector("_Percents", new Vector4(inhalePercent,inhaleRetainPercent,exhalePercent,exhaleRetainPercent));
		}
	}

	void visualCueIsPrimary()
	{
		inPrimaryPosition_ = true;
	}

	void visualCueIsSecondary()
	{
		inPrimaryPosition_ = false;
	}

	void Update ()
	{
	}
	
	void workoutDidChange(Workout ev)
	{
		// Shows the first exercise at full progress so the dial is filled before the workout
		// starts; workoutDidEnd repeats the same reset.
		exercise_ = ev.session.exercises[0];
		pieMaterial_.SetFloat("_Progress", 1.0f);
		updateWithExercise(exercise_);
	}

	void workoutDidBegin(Workout ev)
	{
		pieMaterial_.SetFloat("_Progress", 0.0f);

	}

	void workoutDidEnd(Workout ev)
	{
		exercise_ = ev.session.exercises[0];
		pieMaterial_.SetFloat("_Progress", 1.0f);
		updateWithExercise(exercise_);
	}
	
	void workoutExerciseDidBegin(WorkoutExercise exercise)
	{
		exercise_ = exercise;
		updateWithExercise(exercise_);
	}
	
	void workoutExerciseRepetitionDidChange(int rep)
	{
		updateWithExercise(exercise_);
	}
	
	void inhaleStepDidBegin(InhaleActivity ev)
	{
	}
	
	void inhaleStepDidProgress(ActivityProgressNotificationData ev)
	{
		// Progress is inverted, so the dial shrinks from 1 to 0 as the exercise completes; the
		// other step handlers do the same.
		pieMaterial_.SetFloat("_Progress", 1.0f - ev.percentExerciseComplete);
	}

	void inhaleRetainStepDidBegin(InhaleRetainActivity ev)
	{
	}
	
	void exhaleStepDidBegin(ExhaleActivity ev)
	{
	}

	void exhaleStepDidProgress(ActivityProgressNotificationData ev)
	{
		pieMaterial_.SetFloat("_Progress", 1.0f - ev.percentExerciseComplete);
	}
	
	void inhaleRetainStepDidProgress(ActivityProgressNotificationData ev)
	{
		pieMaterial_.SetFloat("_Progress", 1.0f - ev.percentExerciseComplete);
	}
	
	void exhaleRetainStepDidBegin(ExhaleRetainActivity ev)
	{
	}
		
	void exhaleRetainStepDidProgress(ActivityProgressNotificationData ev)
	{
		pieMaterial_.SetFloat("_Progress", 1.0f - ev.percentExerciseComplete);
	}
	
	void workoutDidProgress(ActivityProgressNotificationData ev)
	{
		// Only a value of exactly 1.0 refills the dial; any other workout progress is ignored
		// here.
		if (ev.percentExerciseComplete == 1.0f) {
			pieMaterial_.SetFloat("_Progress", 1.0f);
		}
	}
}

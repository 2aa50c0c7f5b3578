/*
 * Abstract base for activity-type workout steps, adding nothing to WorkoutStep.
 */
using UnityEngine;

public abstract class ActivityStep : WorkoutStep {
	
	protected ActivityStep()
		: base()
	{
	}
}

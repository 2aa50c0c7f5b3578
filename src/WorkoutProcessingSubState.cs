/*
 * Finer workout phases: a beginning, then before, during and after an exercise, valued 0 to 3.
 */
using UnityEngine;

public enum WorkoutProcessingSubState
{
	begin,
	preexercise,
	inexercise,
	postexercise
}

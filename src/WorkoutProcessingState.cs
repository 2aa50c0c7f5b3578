/*
 * Top-level states of a workout run: idle, in process, paused or stopped.
 */
using UnityEngine;

public enum WorkoutProcessingState
{
	idle,
	inprocess,
	paused,
	stopped
}

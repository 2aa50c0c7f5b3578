/*
 * Declares an abstract kind of WorkoutStep that adds no members or behavior of its own.
 */
using UnityEngine;

public abstract class TransitionStep : WorkoutStep {
  protected TransitionStep() {
  }
}

/*
 * Bundles a WorkoutSession with its WorkoutOptions and reports the session's total length.
 * WorkoutManager.createWorkout fills both fields, and the session must be set before duration is
 * called.
 */
using UnityEngine;

public class Workout {
  private float duration_;
  private WorkoutSession session_;
  private WorkoutOptions options_;
  
  public Workout() {
    session      = null;
    options      = null; 
  }
  
  /// <summary>
  /// Sums each exercise's step time multiplied by its repetitions; pre-, post- and pause durations
  /// are not counted. Example: one exercise with steps of 4, 2 and 4, repeated 3 times, gives 30.
  /// </summary>
  public float duration() {
    float duration = 0;
    foreach (WorkoutExercise exercise in session_.exercises) {
      duration += exercise.duration() * exercise.repetitions;
    }
    
    return duration;
  }

  /* Accessors */
  public WorkoutSession session {
    set {
      session_ = value;
    }
    get {
      return session_;
    }
  }
  
  public WorkoutOptions options {
    set {
      options_ = value;
    }
    get {
      return options_;
    }
  }
}

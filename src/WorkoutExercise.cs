/*
 * Holds one exercise: its name, description, an ordered list of steps and several timing settings,
 * and it computes the length of one pass through the steps. The step list starts empty and has no
 * setter, so callers fill it in place. Workout.duration multiplies this length by repetitions, and
 * DialRenderer turns each step into one dial slice.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WorkoutExercise {
  private string name_;
  private string description_;
  /// <summary>
  /// Order matters, because the dial places each step's slice after the slices of the steps before
  /// it.
  /// </summary>
  private List<WorkoutStep> steps_;
  /// <summary>
  /// Stays 0 unless set, and then Workout.duration counts this exercise as zero time.
  /// </summary>
  private int repetitions_;
  private float preExerciseDuration_;
  private float postExerciseDuration_;
  private float pauseDuration_;
  private float selectedDuration_;

  public WorkoutExercise() {
    name_         = String.Empty;
    description_  = String.Empty;
    steps_        = new List<WorkoutStep>();  
  }

  /* Accessors */
  public string name {
    set {
      name_ = value;
    }
    get {
      return name_;
    }
  }
  
  public string description {
    set {
      description_ = value;
    }
    get {
      return description_;
    }
  }
  
  public List<WorkoutStep> steps {
    get {
      return steps_;
    }
  }

  public int repetitions {
    set {
      repetitions_ = value;
    }
    get {
      return repetitions_;
    }
  }

  public float preExerciseDuration {
    set {
      preExerciseDuration_ = value;
    }
    get {
      return preExerciseDuration_;
    }
  }

  public float postExerciseDuration {
    set {
      postExerciseDuration_ = value;
    }
    get {
      return postExerciseDuration_;
    }
  }

  public float pauseDuration {
    set {
      pauseDuration_ = value;
    }
    get {
      return pauseDuration_;
    }
  }

  public float selectedDuration {
    get {
      return selectedDuration_;
    }
    set {
      selectedDuration_ = value;
    }
  }
  
  /// <summary>
  /// Adds only the step durations, so an empty list gives 0. Steps of 4, 2 and 4 give 10.
  /// </summary>
  public float duration() {
    float duration = 0;
    foreach (WorkoutStep step in steps_) {
      duration += step.duration;
    }
    
    return duration;
  }
}

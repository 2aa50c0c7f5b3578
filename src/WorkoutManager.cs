/*
 * Provides a shared instance whose createWorkout wraps a session and its options in a new Workout,
 * without checking either for null.
 */
using UnityEngine;


public class WorkoutManager {
  public WorkoutManager() {
  }

  private static readonly WorkoutManager _sharedInstance = new WorkoutManager();
  public static WorkoutManager sharedManager {
    get {
      return _sharedInstance;
    }
  }
  
  public Workout createWorkout(WorkoutSession session, WorkoutOptions options) {
    Workout workout         = new Workout();
    workout.session         = session;
    workout.options         = options;
    
    return workout;
  }
}

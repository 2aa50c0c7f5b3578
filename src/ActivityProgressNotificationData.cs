/*
 * Carries one progress update for a breathing step: the step itself in data, plus the elapsed time
 * and completed fraction for both the step and the whole exercise. The activity classes fill it in
 * stepDidProgress and send it as the argument of their progress broadcasts.
 */
using JsonFx.Json;
using UnityEngine;

public class ActivityProgressNotificationData
{
    /// <summary>
    /// Holds the broadcasting step as a plain object, so receivers must cast it back to the step
    /// type.
    /// </summary>
    private object data_;
    private float elapsedTime_;
    private float percentComplete_;
    private float elapsedExerciseTime_;
    private float percentExerciseComplete_;

    public ActivityProgressNotificationData() {
    }

    /* Accessors */
    public object data {
      get {
        return data_;
      }
      set {
        data_ = value;
      }
    }

    public float elapsedTime {
      get {
        return elapsedTime_;
      }
      set {
        elapsedTime_ = value;
      }
    }

    public float percentComplete {
      get {
        return percentComplete_;
      }
      set {
        percentComplete_ = value;
      }
    }

    public float elapsedExerciseTime {
      get {
        return elapsedExerciseTime_;
      }
      set {
        elapsedExerciseTime_ = value;
      }
    }

    public float percentExerciseComplete {
      get {
        return percentExerciseComplete_;
      }
      set {
        percentExerciseComplete_ = value;
      }
    }
}

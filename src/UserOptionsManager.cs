/*
 * Exposes the user's settings as properties of a single shared instance, reading and writing Unity
 * PlayerPrefs on every access with no caching. Each getter supplies the default used when its key
 * has never been written, and each setter overwrites the stored value at once. PlayerPrefs writes
 * the values to disk on its own schedule or when PlayerPrefs.Save is called. The key strings are
 * the storage contract: changing one makes values saved under the old key unreachable.
 */
using System;
using UnityEngine;


public class UserOptionsManager {
  private PlayerPrefs prefsStore_;
  private UserOptionsManager() {
  }

  /// <summary>
  /// Created once, when the type is first used. The constructor is private, so sharedManager is the
  /// only way to reach an instance.
  /// </summary>
  private static readonly UserOptionsManager _sharedInstance = new UserOptionsManager();
  public static UserOptionsManager sharedManager {
    get {
      return _sharedInstance;
    }
  }

  /// <summary>
  /// Returns whatever themeFromName makes of the stored name, which is null when no name was ever
  /// saved. The setter stores only the theme's themeName.
  /// </summary>
  public AudioTheme audioTheme {
    get {
      return AudioTheme.themeFromName(PlayerPrefs.GetString("audioTheme", null));
    }
    set {
      PlayerPrefs.SetString("audioTheme", value.themeName);
    }
  }
  
  public string primaryVisualCue {
    get { 
      return PlayerPrefs.GetString("primaryVisualCue", "dial");
    }
    set {
      PlayerPrefs.SetString("primaryVisualCue", value);
    }
  }
  
  /// <summary>
  /// Stored under the key chimeAtEndOfExercise; defaults to 1.
  /// </summary>
  public int chimeAtEndOfWorkout {
    get {
      return PlayerPrefs.GetInt("chimeAtEndOfExercise", 1);
    }
    set {
      PlayerPrefs.SetInt("chimeAtEndOfExercise", value);
    }
  }
  
  public int chimeBetweenExercise {
    get {
      return PlayerPrefs.GetInt("chimeBetweenExercise", 1);
    }
    set {
      PlayerPrefs.SetInt("chimeBetweenExercise", value);
    }
  }
  
  /// <summary>
  /// Both volumes default to 1.0 when their keys are unset.
  /// </summary>
  public float backgroundVolume {
    get {
      return PlayerPrefs.GetFloat("backgroundVolume", 1.0f);
    }
    set {
      PlayerPrefs.SetFloat("backgroundVolume", value);
    }
  }
  
  public float foregroundVolume {
    get {
      return PlayerPrefs.GetFloat("foregroundVolume", 1.0f);
    }
    set {
      PlayerPrefs.SetFloat("foregroundVolume", value);
    }
  }
  
  public string musicStyle {
    get {
      return PlayerPrefs.GetString("musicStyle", "Serenity");
    }
    
    set {
      PlayerPrefs.SetString("musicStyle", value);
    }
  }
  
  public int breathingDifficulty {
    get {
      return PlayerPrefs.GetInt("breathingDifficulty", 0);
    }
    set {
      PlayerPrefs.SetInt("breathingDifficulty", value);
    }
  }
  
  /// <summary>
  /// Kept as one comma-separated string, and the default yields nine entries of 1, one for each pose of the medium session. Every entry
  /// goes through int.Parse, which throws on anything that is not an integer.
  /// </summary>
  public int[] exerciseModes {
    get {
      string exerciseModeString   = PlayerPrefs.GetString("exerciseModes", "1,1,1,1,1,1,1,1,1");
      string[] exerciseModeValues = exerciseModeString.Split(',');
      int[] exerciseModes         = new int[exerciseModeValues.Length];

      int idx = 0;
      foreach (string exerciseMode in exerciseModeValues) {
        exerciseModes[idx++] = int.Parse(exerciseMode);
      }

      return exerciseModes;
    }
    
    // Joins the values with commas and no spaces, so {1, 0, 1} is stored as 1,0,1.
    set {
      string saveString = string.Empty;
      
      foreach (int exerciseMode in value) {
        if (saveString.Length > 0) {
          saveString += ",";
        }
        
        saveString += exerciseMode.ToString();
      }
      
      PlayerPrefs.SetString("exerciseModes", saveString);
    }
  }
  
  public int workoutLevel {
    get {
      return PlayerPrefs.GetInt("workoutLevel", 0);
    }
    set {
      PlayerPrefs.SetInt("workoutLevel", value);
    }
  }  

  public int workoutPattern_course {
    get {
      return PlayerPrefs.GetInt("workoutPattern_course", 0);
    }
    set {
      PlayerPrefs.SetInt("workoutPattern_course", value);
    }
  }
  
  public int workoutTiming_course {
    get {
      return PlayerPrefs.GetInt("workoutTiming_course", 0);
    }
    set {
      PlayerPrefs.SetInt("workoutTiming_course", value);
    }
  }  
  
  public int workoutDuration_course {
    get {
      return PlayerPrefs.GetInt("workoutDuration_course", 0);
    }
    set {
      PlayerPrefs.SetInt("workoutDuration_course", value);
    }
  }
  
  public string customSessions {
    get {
      return PlayerPrefs.GetString("customSessions");
    }
    set {
      PlayerPrefs.SetString("customSessions", value);
    }
  }
  
  /// <summary>
  /// Stored under the key customSessions_custom; defaults to 0.
  /// </summary>
  public int customSession_custom {
    get {
      return PlayerPrefs.GetInt("customSessions_custom", 0);
    }
    set {
      PlayerPrefs.SetInt("customSessions_custom", value);
    }
  }
  
  public float anatomicalOpacity {
    get {
      return PlayerPrefs.GetFloat("anatomicalOpacity", 0.5f);
    }
    
    set {
      PlayerPrefs.SetFloat("anatomicalOpacity", value);
    }
  }
  
  public string language {
    get {
      return PlayerPrefs.GetString("language", "english");
    }
    
    set {
      PlayerPrefs.SetString("language", value);
    }
  }
  
  public int delay {
    get {
      return PlayerPrefs.GetInt("delay", 5);
    }
     
    set {
      PlayerPrefs.SetInt("delay", value); 
    }
  }
    
  /// <summary>
  /// Kept as an int. Any non-zero value reads as true, and an unset key reads as 1, so voice-over
  /// starts enabled.
  /// </summary>
  public bool voiceOverEnabled {
    get {
      if (PlayerPrefs.GetInt("voiceOver", 1) == 0) {
        return false;
      } else {
        return true;
      }
    }
     
    set {
      if (value == false) {
        PlayerPrefs.SetInt("voiceOver", 0); 
      } else {
        PlayerPrefs.SetInt("voiceOver", 1); 
      }
    }
  }
}

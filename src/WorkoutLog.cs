/*
 * Keeps a per-day count of completed workouts as a JSON object, stored under the PlayerPrefs key
 * log, that maps a date key to a number. logWorkout reads the object, adds one to today's entry
 * and the workout's seconds to its course's "<stockId>-<counts>" entry, and writes the whole object back. getCurrentCount looks up a single entry, and resetLog replaces
 * the log with an empty object.
 */
using System;
using System.Collections.Generic;
using System.Text;
using JsonFx.Json;
using UnityEngine;

public class WorkoutLog : MonoBehaviour {
  private static string defaultValues_ = "{ }";
  public static void resetLog() {
    PlayerPrefs.SetString("log", defaultValues_);
  }

  public static JsonReader getLogData() {
    string log = PlayerPrefs.GetString("log", defaultValues_); 
    return new JsonReader(log); 
  }
  
  /// <summary>
  /// Deserializes the stored log again through getLogData and returns 0 for a date with no entry.
  /// Convert.ToInt32 is needed because the value arrives as an object holding whatever numeric type
  /// the JSON reader produced.
  /// </summary>
  public static int getCurrentCount(string date, JsonReader log) {
    Debug.Log("getting current count");
    int currentCount = 0;
    
    Dictionary<string, object> dict;
    dict = getLogData().Deserialize<Dictionary<string, object>>();
    
    if (dict.ContainsKey(date)) {
      currentCount = Convert.ToInt32(dict[date]);
    }

    return currentCount;
  }

  public static void logWorkout(Workout workout) {
    JsonReader reader      = getLogData();

    Dictionary<string, object> dictionary;
    dictionary = reader.Deserialize<Dictionary<string, object>>();
    
    // Joins the two-digit day, the two-digit month and the year with no separators. Any other
    // caller of getCurrentCount must build its date key the same way to find these entries.
    string log_date = DateTime.Today.Day.ToString("00") + DateTime.Today.Month.ToString("00") + DateTime.Today.Year.ToString();
    dictionary[log_date] = getCurrentCount(log_date, reader) + 1;
    string course = workout.session.stockId + "-" + workout.session.counts;
    dictionary[course] = getCurrentCount(course, reader) + (int)workout.duration();

    string new_log = JsonWriter.Serialize(dictionary);
    Debug.Log(new_log);
    PlayerPrefs.SetString("log", new_log);
  }
}

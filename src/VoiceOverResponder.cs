/*
 * Plays spoken voice-over clips for the current exercise. When an exercise starts, it finds the
 * ExerciseDefinition with the matching lookupName under the object named Exercises and takes a
 * voice-over set from it. Inhale and exhale begin messages then play the clip picked by
 * per-repetition counters, and the pre and post phases play the prep and exit clips. Each clip
 * plays on its own added AudioSource, which a coroutine destroys after the clip's length. Stop,
 * pause and skip messages cancel those coroutines and remove the sources.
 */
using UnityEngine;
using System.Collections;

public class VoiceOverResponder : MonoBehaviour {
  VoiceOverSet currentVoiceOverSet_ = null;
  
  string currentLanguage;
  bool enableVoiceOvers;
  int inhaleCount = 0;
  int exhaleCount = 0;

  /// <summary>
  /// Takes the starting language and voice-over switch from the shared UserOptionsManager and
  /// zeroes both counters.
  /// </summary>
  void appIsReady() {
    currentLanguage = UserOptionsManager.sharedManager.language;
    enableVoiceOvers = UserOptionsManager.sharedManager.voiceOverEnabled;
    
    inhaleCount = 0;
    exhaleCount = 0;
  }
  
  void voiceOverDidChange(bool enabled) {
    enableVoiceOvers = enabled;
    if (!enableVoiceOvers && audio != null) {
      audio.Stop();
    }
  }

  void languageDidChange(LanguagePack currentPack) {
    currentLanguage = currentPack.name;  
  }

  void workoutExerciseDidBegin(WorkoutExercise currentExercise) {
    inhaleCount = 0;
    exhaleCount = 0;
    
    // A null exercise still resets the counters but keeps the previous exercise's set.
    if (currentExercise != null) {
      ExerciseDefinition definition = getExerciseFromName(currentExercise.name);
      // The set is chosen by the name "english". If the definition or the set is missing,
      // currentVoiceOverSet_ is null, which silences every play handler until the next exercise.
      currentVoiceOverSet_ = definition != null ? getSetFromName("english", definition) : null;
    }
  }

  void inhaleStepDidBegin(InhaleActivity activity) {
    // The counter advances even when nothing plays, so the Nth inhale of a repetition uses
    // inhaleClips[N-1]. Past the end of the array, or on a null entry, nothing plays.
    if (enableVoiceOvers && currentVoiceOverSet_ != null && inhaleCount < currentVoiceOverSet_.inhaleClips.Length && currentVoiceOverSet_.inhaleClips[inhaleCount] != null)
      StartCoroutine( playClip(currentVoiceOverSet_.inhaleClips[inhaleCount]) );
    inhaleCount++;
  }
  
  void exhaleStepDidBegin(ExhaleActivity activity) {
    if (enableVoiceOvers && currentVoiceOverSet_ != null && exhaleCount < currentVoiceOverSet_.exhaleClips.Length && currentVoiceOverSet_.exhaleClips[exhaleCount] != null)
      StartCoroutine( playClip(currentVoiceOverSet_.exhaleClips[exhaleCount]) );
    exhaleCount++;
  }
  
  void workoutExercisePrePhaseDidBegin(WorkoutExercise ex) {
    if (enableVoiceOvers && currentVoiceOverSet_ != null && currentVoiceOverSet_.prepClip != null)
      StartCoroutine( playClip(currentVoiceOverSet_.prepClip) );
  }
  
  void workoutExercisePostPhaseDidBegin(WorkoutExercise ex) {
    if (enableVoiceOvers && currentVoiceOverSet_ != null && currentVoiceOverSet_.exitClip != null)
      StartCoroutine( playClip(currentVoiceOverSet_.exitClip) );
  }
  
  void workoutDidStop(Workout activeWorkout) {
    stopVoiceCueAudio();
  }
  
  void workoutDidPause(Workout workout) {
    stopVoiceCueAudio();
  }
  
  void workoutExerciseDidSkip() {
    stopVoiceCueAudio();
  }
  
  /// <summary>
  /// StopAllCoroutines runs first so that no pending playClip goes on to destroy a source later.
  /// Then every AudioSource on the object is stopped and destroyed, whoever added it.
  /// </summary>
  void stopVoiceCueAudio() {
    StopAllCoroutines();
    foreach (AudioSource source in gameObject.GetComponents<AudioSource>()) {
      source.Stop(); 
      Destroy(source);
    }
  }
  
  /// <summary>
  /// Each call adds its own source, so several clips can overlap. The source is destroyed once the
  /// wait for clip.length finishes, unless stopVoiceCueAudio ends the coroutine first.
  /// </summary>
  IEnumerator playClip(AudioClip clip) {
    AudioSource source = (AudioSource)gameObject.AddComponent("AudioSource");
    source.volume = 3;
    source.pan = 0.0f;
    source.priority = 1;
    source.clip = clip;
    source.Play();
    yield return new WaitForSeconds(clip.length);
    Destroy(source);
  }
  
  /// <summary>
  /// A new repetition restarts both counters, so the first inhale of every repetition plays clip 0
  /// again.
  /// </summary>
  void workoutExerciseRepetitionDidChange(int rep) {
    inhaleCount = 0;
    exhaleCount = 0;
  }

  /// <summary>
  /// Returns the first ExerciseDefinition under Exercises whose lookupName matches, or null. The
  /// object named Exercises must exist.
  /// </summary>
  ExerciseDefinition getExerciseFromName(string name) {
    ExerciseDefinition[] available = GameObject.Find("Exercises").transform.GetComponentsInChildren<ExerciseDefinition>();
    
    for (int i = 0; i < available.Length; ++i) {
      if (available[i].lookupName == name)
        return available[i];
    }
    return null;
  }
  
  VoiceOverSet getSetFromName(string name, ExerciseDefinition definition) {
    for (int i = 0; i < definition.voiceOverSets.Length; ++i) {
      if (definition.voiceOverSets[i].language == name)
        return definition.voiceOverSets[i];
    }
    
    return null;
  }
}

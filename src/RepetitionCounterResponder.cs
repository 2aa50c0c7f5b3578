/*
 * Shows a repetition count such as 3/10 in a SpriteText label. workoutExerciseDidBegin stores the
 * exercise so that later repetition messages can read its repetitions total. Exercise end, post
 * phase and workout end blank the label. The menu messages hide and reshow it by changing only the
 * material's alpha.
 */
using UnityEngine;

public class RepetitionCounterResponder : MonoBehaviour {
  
  WorkoutExercise currentExercise_ = null;
  
  // Use this for initialization
  void Start () {
    (GetComponent("SpriteText") as SpriteText).Text = string.Empty;
  }
  
  void workoutExerciseDidBegin(WorkoutExercise ex) {
    currentExercise_ = ex;
  }
  
	void workoutExerciseDidEnd (WorkoutExercise ex) {
		(GetComponent("SpriteText") as SpriteText).Text = string.Empty;
	}
  
  void workoutExercisePostPhaseDidBegin(WorkoutExercise activeExercise) {
    (GetComponent("SpriteText") as SpriteText).Text = string.Empty;
  }

  /// <summary>
  /// An exercise must have begun first, or currentExercise_ is null. For example, rep 3 with 10
  /// repetitions shows "3/10".
  /// </summary>
  void workoutExerciseRepetitionDidChange(int rep) {
    (GetComponent("SpriteText") as SpriteText).Text = string.Empty + rep + "/" + currentExercise_.repetitions;
  }
  
  void workoutDidEnd(Workout ev) {
   (GetComponent("SpriteText") as SpriteText).Text = string.Empty;
  }
  
  void menuWillAppear() {
    Color opacity = gameObject.renderer.material.color;
    opacity.a = 0.0f;
    gameObject.renderer.material.color = opacity;
  }
  
  void menuWillDisappear() {
    Color opacity = gameObject.renderer.material.color;
    opacity.a = 1.0f;
    gameObject.renderer.material.color = opacity;
  }
}

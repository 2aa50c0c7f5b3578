/*
 * Shows the localized name of the running exercise in a SpriteText label. The exercise begin and
 * workout-begin-at-exercise messages pass the exercise name through exerciseIdToString, which
 * returns a string from the ApplicationController's activeLanguage. Exercise end, post phase and
 * workout end blank the label. The menu messages hide and reshow it through the material's alpha.
 */
using UnityEngine;

public class WorkoutDescriptionResponder : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		(GetComponent("SpriteText") as SpriteText).Text = string.Empty;
	}
  
  void workoutExerciseDidBegin(WorkoutExercise ex) {
    (GetComponent("SpriteText") as SpriteText).Text = exerciseIdToString(ex.name);
  }
  
	void workoutExerciseDidEnd (WorkoutExercise ex) {
		(GetComponent("SpriteText") as SpriteText).Text = string.Empty;
	}
  
	void workoutDidBeginAtExercise (WorkoutExercise ex) {
		(GetComponent("SpriteText") as SpriteText).Text = exerciseIdToString(ex.name);
	}
  
	void workoutExercisePostPhaseDidBegin(WorkoutExercise activeExercise) {
		(GetComponent("SpriteText") as SpriteText).Text = string.Empty;
	}

	void workoutDidEnd (Workout ev) {
		(GetComponent("SpriteText") as SpriteText).Text = string.Empty;
	}
  
  void menuWillAppear() {
    // Only the alpha changes and the material's RGB is kept. Reading renderer.material gives this
    // renderer its own material instance.
    Color opacity = gameObject.renderer.material.color;
    opacity.a = 0.0f;
    gameObject.renderer.material.color = opacity;
  }
  
  void menuWillDisappear() {
    Color opacity = gameObject.renderer.material.color;
    opacity.a = 1.0f;
    gameObject.renderer.material.color = opacity;
  }
  
  /// <summary>
  /// Each known id, and its adv_ variant where one exists, maps to the same language string. Any
  /// other id, including null, gives "--". The controller is looked up before the id is checked, so
  /// an object named Application with an ApplicationController must exist even for unknown ids.
  /// </summary>
  string exerciseIdToString(string exId) {
    string exerciseDescription = "--";
    
    ApplicationController controller = GameObject.Find("Application").GetComponent("ApplicationController") as ApplicationController;
    if (exId == "bhu" || exId == "adv_bhu") {
      exerciseDescription = controller.activeLanguage.bhu;
    } else if (exId == "bri" || exId == "adv_bri") {
      exerciseDescription = controller.activeLanguage.bri;
    } else if (exId == "dhan") {
      exerciseDescription = controller.activeLanguage.dhan;
    } else if (exId == "flo" || exId == "adv_flo") {
      exerciseDescription = controller.activeLanguage.flo;
    } else if (exId == "sha") {
      exerciseDescription = controller.activeLanguage.sha;
    } else if (exId == "pav" || exId == "adv_pav") {
      exerciseDescription = controller.activeLanguage.pav;
    } else if (exId == "ust" || exId == "adv_ust") {
      exerciseDescription = controller.activeLanguage.ust;
    } else if (exId == "utk") {
      exerciseDescription = controller.activeLanguage.utk;
    } else if (exId == "veer") {
      exerciseDescription = controller.activeLanguage.veer;
    }
    
    return exerciseDescription;
  }
}

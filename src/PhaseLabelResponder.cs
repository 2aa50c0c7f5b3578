/*
 * Drives a SpriteText label on the same object that names the current breathing phase. Each
 * phase-begin handler finds the ApplicationController on the object named Application and copies
 * the matching string from its activeLanguage, while the end, workout begin, resume and workout
 * end handlers blank the label. No state is kept, so the label shows whatever the latest message
 * set. The text is read when the message arrives, so a language switch shows up only at the next
 * phase. A missing SpriteText component or a missing Application object makes these handlers
 * throw.
 */
using UnityEngine;

public class PhaseLabelResponder : MonoBehaviour {
  void Start () {
    (GetComponent("SpriteText") as SpriteText).Text = string.Empty;
  }
  
  void skinDidChange(AppSkin skin) {
    // no-opee
  }
  
	void workoutDidBegin (Workout ev) {
		(GetComponent("SpriteText") as SpriteText).Text = string.Empty;
	}
  
	/// <summary>
	/// Pausing shows the paused text. Resume clears it rather than restoring the phase name, so the
	/// label stays blank until the next phase begins.
	/// </summary>
	void workoutDidPause(Workout ev) {
	  (GetComponent("SpriteText") as SpriteText).Text = (GameObject.Find("Application").GetComponent("ApplicationController") as ApplicationController).activeLanguage.paused;
	}
  
	void workoutDidResume(Workout ev) {
	  (GetComponent("SpriteText") as SpriteText).Text = string.Empty;
	}

	void workoutDidEnd (Workout ev) {
		(GetComponent("SpriteText") as SpriteText).Text = string.Empty;
	}
  
  void inhaleStepDidBegin(InhaleActivity ev) {
    (GetComponent("SpriteText") as SpriteText).Text = (GameObject.Find("Application").GetComponent("ApplicationController") as ApplicationController).activeLanguage.inhale;
  }
  
  void inhaleStepDidEnd(InhaleActivity ev) {
    (GetComponent("SpriteText") as SpriteText).Text = string.Empty;
  }
  
  public void exhaleStepDidBegin(ExhaleActivity ev) {
    (GetComponent("SpriteText") as SpriteText).Text = (GameObject.Find("Application").GetComponent("ApplicationController") as ApplicationController).activeLanguage.exhale;
  }
  
  void exhaleStepDidEnd(ExhaleActivity ev) {
    (GetComponent("SpriteText") as SpriteText).Text = string.Empty;
  }
  
	/// <summary>
	/// Retention after an inhale shows the retain string, while retention after an exhale shows the
	/// sustain string.
	/// </summary>
	void inhaleRetainStepDidBegin (InhaleRetainActivity ev) {
		(GetComponent("SpriteText") as SpriteText).Text = (GameObject.Find("Application").GetComponent("ApplicationController") as ApplicationController).activeLanguage.retain;
	}
  
	void inhaleRetainStepDidEnd (InhaleRetainActivity ev) {
		(GetComponent("SpriteText") as SpriteText).Text = string.Empty;
	}
	
	void exhaleRetainStepDidBegin (ExhaleRetainActivity ev) {
		(GetComponent("SpriteText") as SpriteText).Text = (GameObject.Find("Application").GetComponent("ApplicationController") as ApplicationController).activeLanguage.sustain;
	}

  void exhaleRetainStepDidEnd (ExhaleRetainActivity ev) {
    (GetComponent("SpriteText") as SpriteText).Text = string.Empty;
  }
}

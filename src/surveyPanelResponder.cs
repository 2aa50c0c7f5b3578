/*
 * Runs a five-choice survey panel and alternates between two kinds of submission. startWorkout
 * starts true and flips after each completed survey. A true flag reports the answer through
 * surveyBeforeDidFinish, shows the starting text, waits 1.5 seconds and starts the workout. A
 * false flag reports through surveyAfterDidFinish. Either path then resets the answer to -1,
 * clears the buttons and deactivates the panel.
 */
using UnityEngine;
using System.Collections;

public class surveyPanelResponder : MonoBehaviour {
	
	public SpriteText questionText;
	public SpriteText submitText;
	
	public UIRadioBtn button1;
	public UIRadioBtn button2;
	public UIRadioBtn button3;
	public UIRadioBtn button4;
	public UIRadioBtn button5;
	
	private int answerValue_;
	public int answerValue { get { return answerValue_; } }
	
	private bool startWorkout;
	
	// Use this for initialization
	void Start () {
		this.startWorkout = true;
	}
	
	private bool anySelected() {
		bool isSelected = false;
		if (button1.Value || button2.Value || button3.Value || button4.Value || button5.Value) {
			isSelected = true;
		}
		
		return isSelected;
	}
	
	/// <summary>
	/// Submitting with no radio button on does nothing.
	/// </summary>
	void didSelectSubmitSurvey() {
		if(anySelected()) {
			if (startWorkout) {
				StartCoroutine( this.delayedStart());
			}
			else {
				startWorkout = !startWorkout;
				GameObject.Find("Application").GetComponent<ApplicationController>().surveyAfterDidFinish(this.answerValue_);
				this.resetValues();        
				this.gameObject.SetActiveRecursively(false);
			}
		}
	}
	
	void resetValues() {
		this.answerValue_ = -1;
		this.button1.Value = false;
		this.button2.Value = false;
		this.button3.Value = false;
		this.button4.Value = false;
		this.button5.Value = false;
	}
	
	IEnumerator delayedStart() {
		this.submitText.Text = GameObject.Find("Application").GetComponent<ApplicationController>().activeLanguage.starting;
		GameObject.Find("Application").GetComponent<ApplicationController>().surveyBeforeDidFinish(this.answerValue_);
		yield return new WaitForSeconds(1.5f);
		startWorkout = !startWorkout;
		GameObject.Find("Application").GetComponent<ApplicationController>().startWorkout();
		this.submitText.Text = GameObject.Find("Application").GetComponent<ApplicationController>().activeLanguage.submit;
		this.resetValues();
		this.gameObject.SetActiveRecursively(false);
    yield return 0;
  }
	
	public void setUpSurvey(int answerNumber_, string questionText_)
  {
    this.questionText.Text = questionText_;
    // An empty question skips the survey. The panel hides and the flag flips as if the survey had
    // been answered. Starting from false, the flip gives true and the workout starts. Starting
    // from true, the flag becomes false and nothing starts here.
    if( this.questionText.Text == string.Empty ) {
      this.gameObject.SetActiveRecursively(false);
      startWorkout = !startWorkout;
      
      if( this.startWorkout ) {
      GameObject.Find("Application").GetComponent<ApplicationController>().startWorkout();
      }
    }
  }
	
	/// <summary>
	/// The handlers only turn a button on, never off. The answer is the value of the last button
	/// pressed.
	/// </summary>
	void radioButtonOneWasPressed() {
		this.button1.Value = true;
		this.answerValue_ = 1;
	}
	
	void radioButtonTwoWasPressed() {
		this.button2.Value = true;
		this.answerValue_ = 2;
	}
	
	void radioButtonThreeWasPressed() {
		this.button3.Value = true;
		this.answerValue_ = 3;
	}
	
	void radioButtonFourWasPressed() {
		this.button4.Value = true;
		this.answerValue_ = 4;
	}
	
	void radioButtonFiveWasPressed() {
		this.button5.Value = true;
		this.answerValue_ = 5;
	}
	
	public void workoutStopped() {

	}
}

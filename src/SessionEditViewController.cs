/*
 * Edits the breathing pattern of one exercise: four cyclic pickers choose the inhale, inhale-hold,
 * exhale and exhale-hold counts, and two more choose a duration in minutes and a pause in seconds.
 * setExercise loads a WorkoutExercise, turns each step's ratio back into a picker index and
 * redraws. Each arrow handler moves one index with wrap-around, writes the chosen count into the
 * matching step of that shared exercise (adding or removing a hold step when needed), then calls
 * updateUI. updateUI fills every label from the lists and indices and re-renders the pie texture,
 * so initData must have run first.
 */
using System.Collections.Generic;
using JsonFx.Json;
using Qualcomm.Vuforia;
using UnityEngine;

public class SessionEditViewController : MonoBehaviour {
	public SpriteText		sessionLabel;
	public SpriteText		durationLabel;
	public SpriteText		pauseDurationLabel;
	public SpriteText		exhaleCountLabel;
	public SpriteText		inhaleCountLabel;
	public SpriteText		inhaleRetainCountLabel;
	public SpriteText		exhaleRetainCountLabel;
	public GameObject       patternPie;
	
	/// <summary>
	/// Position in inhaleCounts_; each index/list pair below works the same way, with the index
	/// kept within 0..Count-1 of its list.
	/// </summary>
	private int 			inhaleIdx_;
	private List<string>	inhaleCounts_ ;
	
	private int				inhaleRetainIdx_;
	/// <summary>
	/// Both hold lists start with "-" at index 0, which the handlers treat as "no hold step in the
	/// exercise".
	/// </summary>
	private List<string>	inhaleRetainCounts_;
	
	private int 			exhaleIdx_;
	private List<string>	exhaleCounts_ ;
	
	private int				exhaleRetainIdx_;
	private List<string>	exhaleRetainCounts_;
	
	private int				durationIdx_;
	private List<string>	durations_ ;
	
	private int				pauseIdx_;
	private List<string>	pauseDurations_ ;
	
	private string			sessionName_;
	private int				exerciseNum_;
	
	/// <summary>
	/// Exercise being edited; the handlers change its steps list in place, so every edit lands in
	/// the object passed to setExercise.
	/// </summary>
	private WorkoutExercise activeExercise_;
	private DialRenderer	pieRenderer_;
	public void Start() {
	}
	
	/// <summary>
	/// Builds the picker lists and the pie renderer only on the first call, guarded by durations_
	/// being null, so appIsReady and setExercise can both call it in either order. durations_ holds
	/// "1" to "30"; pauseDurations_ holds multiples of 5 from "0" to "120" (j = 24 gives 120).
	/// </summary>
	private void initData() {	
		if (durations_ == null) {
			durations_ = new List<string>();
			for (int j = 0; j < 30; j++) {
				durations_.Add((j + 1).ToString());
			}
			
			pauseDurations_ = new List<string>();
			for (int j = 0; j < 25; j++) {
				pauseDurations_.Add((j * 5).ToString());
			}
			
			inhaleCounts_ = new List<string>();
			inhaleCounts_.Add("2");
			inhaleCounts_.Add("3");
			inhaleCounts_.Add("4");
			inhaleCounts_.Add("5");
			inhaleCounts_.Add("6");
			inhaleCounts_.Add("7");
			inhaleCounts_.Add("8");
			inhaleCounts_.Add("9");
			inhaleCounts_.Add("10");
			inhaleCounts_.Add("11");
			inhaleCounts_.Add("12");
		
			inhaleRetainCounts_ = new List<string>();
			inhaleRetainCounts_.Add("-");
			inhaleRetainCounts_.Add("2");
			inhaleRetainCounts_.Add("3");
			inhaleRetainCounts_.Add("4");
			inhaleRetainCounts_.Add("5");
			inhaleRetainCounts_.Add("6");
			inhaleRetainCounts_.Add("7");
			inhaleRetainCounts_.Add("8");
			inhaleRetainCounts_.Add("9");
			inhaleRetainCounts_.Add("10");
			inhaleRetainCounts_.Add("11");
			inhaleRetainCounts_.Add("12");
			inhaleRetainCounts_.Add("14");
			inhaleRetainCounts_.Add("15");
			inhaleRetainCounts_.Add("16");
			inhaleRetainCounts_.Add("18");
			inhaleRetainCounts_.Add("20");
			inhaleRetainCounts_.Add("24");
			
			exhaleCounts_ = new List<string>();
			exhaleCounts_.Add("2");
			exhaleCounts_.Add("3");
			exhaleCounts_.Add("4");
			exhaleCounts_.Add("5");
			exhaleCounts_.Add("6");
			exhaleCounts_.Add("7");
			exhaleCounts_.Add("8");
			exhaleCounts_.Add("9");
			exhaleCounts_.Add("10");
			exhaleCounts_.Add("11");
			exhaleCounts_.Add("12");
			
			exhaleRetainCounts_ = new List<string>();
			exhaleRetainCounts_.Add("-");
			exhaleRetainCounts_.Add("2");
			exhaleRetainCounts_.Add("3");
			exhaleRetainCounts_.Add("4");
			exhaleRetainCounts_.Add("5");
			exhaleRetainCounts_.Add("6");
			exhaleRetainCounts_.Add("7");
			exhaleRetainCounts_.Add("8");
			exhaleRetainCounts_.Add("9");
			exhaleRetainCounts_.Add("10");
			exhaleRetainCounts_.Add("11");
			exhaleRetainCounts_.Add("12");
			
			// The skin is read once from the ApplicationController on the object named
			// "Application", and the renderer's texture is attached to patternPie here; later
			// redraws only go through updatePatternPie.
			pieRenderer_ = new DialRenderer(256, true, 1);
			pieRenderer_.skin = ((ApplicationController)GameObject.Find("Application").GetComponent("ApplicationController")).activeSkin;
			patternPie.renderer.material.mainTexture = pieRenderer_.texture;
		}
	}
	
	public void appIsReady() {
		initData();
	}
	
	/// <summary>
	/// All indices are reset to 0, so duration and pause start at "1" minutes and "0" seconds, and
	/// a step kind the exercise lacks shows its first entry ("-" for the holds). Each step's
	/// duration is rewritten as ratio × 1.25, e.g. ratio 4 gives 5.0.
	/// </summary>
	public void setExercise(string sessionName, int exerciseNum, WorkoutExercise ex) {
		initData();
		
		sessionName_ = sessionName;
		exerciseNum_ = exerciseNum;
	
		activeExercise_ = ex;
		
		durationIdx_ = 0;
		pauseIdx_ = 0;
		exhaleRetainIdx_ = inhaleRetainIdx_ = exhaleIdx_ = inhaleIdx_ = 0;
		
		// If several steps share a type, the last one's ratio decides the index.
		for (int j = 0; j < ex.steps.Count; j++) {
			if (ex.steps[j] is InhaleActivity) {
				inhaleIdx_ 		= indexForStringInList(ex.steps[j].ratio.ToString(), inhaleCounts_);
			} 
			if (ex.steps[j] is InhaleRetainActivity) {
				inhaleRetainIdx_	= indexForStringInList(ex.steps[j].ratio.ToString(), inhaleRetainCounts_);
			}
			if (ex.steps[j] is ExhaleActivity) {
				exhaleIdx_		= indexForStringInList(ex.steps[j].ratio.ToString(), exhaleCounts_);
			} 
			if (ex.steps[j] is ExhaleRetainActivity) {
				exhaleRetainIdx_	= indexForStringInList(ex.steps[j].ratio.ToString(), exhaleRetainCounts_);
			}
			ex.steps[j].duration = ex.steps[j].ratio * 1.25f;
		}
		
		updateUI();
	}
	
	/// <summary>
	/// Exact string comparison returning the first matching position, or 0 when nothing matches, so
	/// a ratio absent from the list (e.g. 13 in inhaleCounts_) shows the first entry. Every lookup
	/// is written to the Unity log.
	/// </summary>
	private int indexForStringInList(string str, List<string> lst) {
		int ret = -1;
		
		for (int j = 0; ret == -1 && j < lst.Count; j++) {
			if (lst[j] == str) {
				ret = j;
			} 
		}
		
		Debug.Log("indexForStringInList:" + str + " - " + ret);
		return ret < 0 ? 0 : ret;
	}
	
	private void updatePatternPie() {
		pieRenderer_.exercise = activeExercise_;
		pieRenderer_.render();
	}
	
	/// <summary>
	/// Sets the ratio of the first step of the given type, and its duration to ratio × 1.25, then
	/// stops scanning. The ratio itself serves as the found marker, which works because every count
	/// passed in from the lists is 2 or more. Returns false when no such step exists or the type
	/// name is not one of the four, which the hold handlers use to decide to add a step.
	/// </summary>
	private bool updateStep(string type, int ratio) {
		int idx = -1;
		for (int j = 0; idx == -1 && j < activeExercise_.steps.Count; j++) {
			
			if (type == "inhale") {
				if (activeExercise_.steps[j] is InhaleActivity) {
					activeExercise_.steps[j].ratio = ratio;
					idx = ratio;
				}
			} else if (type == "inhaleretain") {
				if (activeExercise_.steps[j] is InhaleRetainActivity) {
					activeExercise_.steps[j].ratio = ratio;
					idx = ratio;
				}
			} else if (type == "exhale") {
				if (activeExercise_.steps[j] is ExhaleActivity) {
					activeExercise_.steps[j].ratio = ratio;
					idx = ratio;
				}
			} else if (type == "exhaleretain") {
				if (activeExercise_.steps[j] is ExhaleRetainActivity) {
					activeExercise_.steps[j].ratio = ratio;
					idx = ratio;
				}
			}
			
			if (idx != -1) {
				activeExercise_.steps[j].duration = activeExercise_.steps[j].ratio * 1.25f;
			}
		}
		
		return (idx != -1);
	}
	
	/// <summary>
	/// Removes only the first step of the given type; the loop condition ends the scan as soon as
	/// idx is set, so the shortened list is not read further.
	/// </summary>
	private bool removeStep(string type) {
		int idx = -1;
		
		for (int j = 0; idx == -1 && j < activeExercise_.steps.Count; j++) {
			if (type == "inhale") {
				if (activeExercise_.steps[j] is InhaleActivity) {
					idx = j;
				}
			} else if (type == "inhaleretain") {
				if (activeExercise_.steps[j] is InhaleRetainActivity) {
					idx = j;
				}
			} else if (type == "exhale") {
				if (activeExercise_.steps[j] is ExhaleActivity) {
					idx = j;
				}
			} else if (type == "exhaleretain") {
				if (activeExercise_.steps[j] is ExhaleRetainActivity) {
					idx = j;
				}
			}
			
			if (idx != -1) {
				activeExercise_.steps.RemoveAt(idx);
			}
		}
		return (idx != -1);
	}
	
	/// <summary>
	/// Position of the first step of the given type, or -1 when none exists or the type name is
	/// unknown.
	/// </summary>
	private int stepIndexForType(string type) {
		int ret = -1;
		for (int j = 0; ret == -1 && j < activeExercise_.steps.Count; j++) {
			if (type == "inhale") {
				if (activeExercise_.steps[j] is InhaleActivity) {
					ret = j;
				}
			} else if (type == "inhaleretain") {
				if (activeExercise_.steps[j] is InhaleRetainActivity) {
					ret = j;
				}
			} else if (type == "exhale") {
				if (activeExercise_.steps[j] is ExhaleActivity) {
					ret = j;
				}
			} else if (type == "exhaleretain") {
				if (activeExercise_.steps[j] is ExhaleRetainActivity) {
					ret = j;
				}
			}
		}
		return ret;
	}
	
	/// <summary>
	/// Inserts the new hold right after the step it follows: an inhale hold after the first inhale,
	/// an exhale hold after the first exhale, with duration ratio × 1.25. If that step is missing
	/// or the type is neither hold name, nothing is inserted, yet true is still returned.
	/// </summary>
	private bool addStep(string type, int ratio) {
		int idx;
		
		if (type == "inhaleretain") {
			if ((idx = stepIndexForType("inhale")) != -1) {
				activeExercise_.steps.Insert(idx + 1, new InhaleRetainActivity("inhaleretain", ratio * 1.25f, ratio));
			}
		} else if (type == "exhaleretain") {
			if ((idx = stepIndexForType("exhale")) != -1) {
				activeExercise_.steps.Insert(idx + 1, new ExhaleRetainActivity("exhaleretain", ratio * 1.25f, ratio));
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// Labels are read straight from the lists by index, e.g. pauseIdx_ 3 shows "15 seconds";
	/// activeExercise_ must be set for the pie redraw.
	/// </summary>
	private void updateUI() {
		sessionLabel.Text 				= sessionName_ + " - Exercise " + exerciseNum_;
		
		durationLabel.Text 				= durations_[durationIdx_] + " minutes";
		pauseDurationLabel.Text 			= pauseDurations_[pauseIdx_] + " seconds";
		
		inhaleCountLabel.Text 			= inhaleCounts_[inhaleIdx_];	
		inhaleRetainCountLabel.Text		= inhaleRetainCounts_[inhaleRetainIdx_];	
		
		exhaleCountLabel.Text 			= exhaleCounts_[exhaleIdx_];	
		exhaleRetainCountLabel.Text		= exhaleRetainCounts_[exhaleRetainIdx_];	
		
		updatePatternPie();
	}
	
	/// <summary>
	/// Steps one entry back, wrapping from the first to the last: at index 0 of the 11 inhale
	/// counts it moves to index 10, "12". The parsed count is written into the exercise before the
	/// redraw.
	/// </summary>
	public void didSelectInhaleLeft() {
		inhaleIdx_ = ((inhaleIdx_ - 1) < 0 ? inhaleCounts_.Count - 1 : inhaleIdx_ - 1);
		updateStep("inhale", int.Parse(inhaleCounts_[inhaleIdx_]));
		updateUI();
	}
	
	/// <summary>
	/// Steps forward, wrapping from the last entry back to index 0.
	/// </summary>
	public void didSelectInhaleRight() {
		inhaleIdx_ = ((inhaleIdx_ + 1) > inhaleCounts_.Count - 1 ? 0 : inhaleIdx_ + 1);
		updateStep("inhale", int.Parse(inhaleCounts_[inhaleIdx_]));
		updateUI();
	}
	
	/// <summary>
	/// Choosing "-" deletes the inhale-hold step; any number updates that step, or inserts one
	/// after the inhale step when none exists. Going back from "2" at index 1 reaches "-", and from
	/// "-" wraps to "24".
	/// </summary>
	public void didSelectInhaleRetainLeft() {
		inhaleRetainIdx_ = ((inhaleRetainIdx_ - 1) < 0 ? inhaleRetainCounts_.Count - 1 : inhaleRetainIdx_ - 1);
		
		if (inhaleRetainCounts_[inhaleRetainIdx_] == "-") {
			removeStep("inhaleretain");
		} else {
			if (!updateStep("inhaleretain", int.Parse(inhaleRetainCounts_[inhaleRetainIdx_]))) {
				addStep("inhaleretain", int.Parse(inhaleRetainCounts_[inhaleRetainIdx_]));
			}
		}
		
		updateUI();
	}
	
	/// <summary>
	/// Forward counterpart: after "24" the index wraps to "-", which removes the hold.
	/// </summary>
	public void didSelectInhaleRetainRight() {
		inhaleRetainIdx_ = ((inhaleRetainIdx_ + 1) > inhaleRetainCounts_.Count - 1 ? 0 : inhaleRetainIdx_ + 1);
		
		if (inhaleRetainCounts_[inhaleRetainIdx_] == "-") {
			removeStep("inhaleretain");
		} else {
			if (!updateStep("inhaleretain", int.Parse(inhaleRetainCounts_[inhaleRetainIdx_]))) {
				addStep("inhaleretain", int.Parse(inhaleRetainCounts_[inhaleRetainIdx_]));
			}
		}
		
		updateUI();
	}
	
	public void didSelectExhaleLeft() {
		exhaleIdx_ = ((exhaleIdx_ - 1) < 0 ? exhaleCounts_.Count - 1 : exhaleIdx_ - 1);
		updateStep("exhale", int.Parse(exhaleCounts_[exhaleIdx_]));
		updateUI();
	}
	
	public void didSelectExhaleRight() {
		exhaleIdx_ = ((exhaleIdx_ + 1) > exhaleCounts_.Count - 1 ? 0 : exhaleIdx_ + 1);
		updateStep("exhale", int.Parse(exhaleCounts_[exhaleIdx_]));
		updateUI();
	}
	
	/// <summary>
	/// Exhale-hold version of the inhale-hold handlers; a new step goes after the exhale step, and
	/// this list ends at "12".
	/// </summary>
	public void didSelectExhaleRetainLeft() {
		exhaleRetainIdx_ = ((exhaleRetainIdx_ - 1) < 0 ? exhaleRetainCounts_.Count - 1 : exhaleRetainIdx_ - 1);
		
		if (exhaleRetainCounts_[exhaleRetainIdx_] == "-") {
			removeStep("exhaleretain");
		} else {
			if (!updateStep("exhaleretain", int.Parse(exhaleRetainCounts_[exhaleRetainIdx_]))) {
				addStep("exhaleretain", int.Parse(exhaleRetainCounts_[exhaleRetainIdx_]));
			}
		}
		
		updateUI();
	}
	
	public void didSelectExhaleRetainRight() {
		exhaleRetainIdx_ = ((exhaleRetainIdx_ + 1) > exhaleRetainCounts_.Count - 1 ? 0 : exhaleRetainIdx_ + 1);
		
		if (exhaleRetainCounts_[exhaleRetainIdx_] == "-") {
			removeStep("exhaleretain");
		} else {
			if (!updateStep("exhaleretain", int.Parse(exhaleRetainCounts_[exhaleRetainIdx_]))) {
				addStep("exhaleretain", int.Parse(exhaleRetainCounts_[exhaleRetainIdx_]));
			}
		}
		
		updateUI();
	}
	
	/// <summary>
	/// Duration and pause handlers only move their index and relabel; the exercise steps are not
	/// touched.
	/// </summary>
	public void didSelectDurationLeft() {
		durationIdx_ = ((durationIdx_ - 1) < 0 ? durations_.Count - 1 : durationIdx_ - 1);
		updateUI();
	}
	
	public void didSelectDurationRight() {
		durationIdx_ = ((durationIdx_ + 1) > (durations_.Count - 1) ? 0 : durationIdx_ + 1);
		updateUI();
	}
	
	public void didSelectPauseLeft() {
		pauseIdx_ = ((pauseIdx_ - 1) < 0 ? pauseDurations_.Count - 1 : pauseIdx_ - 1);
		updateUI();
	}
	
	public void didSelectPauseRight() {
		pauseIdx_ = ((pauseIdx_ + 1) > (pauseDurations_.Count - 1) ? 0 : pauseIdx_ + 1);
		updateUI();
	}
}

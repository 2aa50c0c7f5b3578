/*
 * Drives a pose setup menu: it shows one pose of the active workout at a time as a paused sprite
 * frame with a numbered, localized name, highlights the chosen breathing difficulty and pose mode,
 * and opens a detail panel of wrapped description text. The exercise list is always read from
 * ApplicationController.activeWorkout on the "Application" object, and frame numbers come from
 * loadSpriteIndices, which must have run (menuDidAppear or a difficulty change) before a pose is
 * shown. Opening and closing the panel go through ApplicationController, while poseInfoWillAppear
 * and poseInfoWillDisappear play tweens whose callbacks target "Application".
 */
using System;
using System.Collections.Generic;
using JsonFx.Json;
using Qualcomm.Vuforia;
using UnityEngine;

public class SetupViewController : MonoBehaviour {
	public PackedSprite 	poseView;
	
	public GameObject beginnerPoseMode;
	public GameObject normalPoseMode;
	public GameObject normalSpriteTextDetail;
	public GameObject easySpriteTextDetail;
	
	public GameObject[] easyMode;
	public GameObject[] mediumMode;
	public GameObject[] hardMode;
	
	public SpriteText 		exerciseName;
	public GameObject 		stringItemPrefab;
	
	public GameObject exerciseDetail;
	public GameObject detailTextureRenderer;
	
	public GameObject menuActivator;
	
	/// <summary>
	/// Position of the shown pose in the active workout's exercises, also used to index
	/// currentSpriteFrames.
	/// </summary>
	private int				currentPoseIndex_;
	private List<string> 	exerciseNames_;
	/// <summary>
	/// One sprite frame per matched exercise, filled by loadSpriteIndices in exercise order.
	/// </summary>
	private List<int> 		currentSpriteFrames;
	
	/// <summary>
	/// True after the beginner pose mode or the easy detail option was chosen; the two detail
	/// handlers act only when this changes.
	/// </summary>
	private bool 			isEasy;
	
	private bool			poseDetailViewVisible_;
	/// <summary>
	/// Detail panel scale captured in Start and restored after the close tween shrinks the panel to
	/// zero.
	/// </summary>
	private Vector3			detailScale;
	
	/// <summary>
	/// Starts with the detail camera off, and highlights the saved difficulty with broadcastChange
	/// false, so ApplicationController is not told of a change.
	/// </summary>
	public void Start() {
		poseDetailViewVisible_ = false;
		detailTextureRenderer.GetComponent<Camera>().enabled = false; 
		
		currentSpriteFrames = new List<int>();
		
		exerciseNames_ = new List<string>();
		exerciseNames_.Add("veer");
		exerciseNames_.Add("utk");
		exerciseNames_.Add("ust");
		exerciseNames_.Add("pav");
		exerciseNames_.Add("flo");
		exerciseNames_.Add("bri");
		exerciseNames_.Add("bhu");
		exerciseNames_.Add("dhan");
		exerciseNames_.Add("sha");
		
		currentPoseIndex_ = 0;
		
		setDifficultyModeWithIndex(UserOptionsManager.sharedManager.breathingDifficulty, false);
		
		detailScale = exerciseDetail.transform.localScale;
	}
				
	/// <summary>
	/// Shows the pose mode stored for the current pose: 0 selects beginner, any other value normal.
	/// </summary>
	private void appIsReady() {
		setDifficultyModeWithIndex(UserOptionsManager.sharedManager.breathingDifficulty, false);
		setModeForPose((UserOptionsManager.sharedManager.exerciseModes[currentPoseIndex_] == 0 ? "beginner" : "normal"));
	}
	
	private void menuDidAppear() {
		loadSpriteIndices();
		
		// Each yoga pose animation includes only 1 frame. 
		// We assume that the exercise array and the exercises arrays are aligned
		poseView.PlayAnim(0, currentSpriteFrames[currentPoseIndex_]);
		poseView.PauseAnim();
		
		// The label is one-based: index 2 shows "3. " followed by the localized name.
		List<WorkoutExercise> exercises = GameObject.Find("Application").GetComponent<ApplicationController>().activeWorkout.session.exercises;
		exerciseName.Text = (currentPoseIndex_ + 1) + ". " + exerciseIdToString(exercises[currentPoseIndex_].name);
	}
	
	/// <summary>
	/// Maps an exercise id to its name in the active language; "adv_" forms are accepted only for
	/// bhu, bri, flo, pav and ust, and any other id gives "--". Each call logs the id.
	/// </summary>
	private string exerciseIdToString(string exId) {
		string ret = "--";
		ApplicationController appController = (ApplicationController)GameObject.Find("Application").GetComponent("ApplicationController");
		
		Debug.Log(exId);
		
		if (exId == "bhu" || exId == "adv_bhu") {
			ret =  appController.activeLanguage.bhu;
		} else if (exId == "bri" || exId == "adv_bri") {
			ret =  appController.activeLanguage.bri;
		} else if (exId == "dhan") {
			ret =  appController.activeLanguage.dhan;
		} else if (exId == "flo" || exId == "adv_flo") {
			ret =  appController.activeLanguage.flo;
		} else if (exId == "sha") {
			ret =  appController.activeLanguage.sha;
		} else if (exId == "pav" || exId == "adv_pav") {
			ret =  appController.activeLanguage.pav;
		}  else if (exId == "ust" || exId == "adv_ust") {
			ret =  appController.activeLanguage.ust;
		} else if (exId == "utk") {
			ret =  appController.activeLanguage.utk;
		} else if (exId == "veer") {
			ret =  appController.activeLanguage.veer;
		}
		
		return ret;
	}
	
	/// <summary>
	/// Same mapping for the description, stored as a string array and joined with no separator; a
	/// missing or empty array gives "--". Spaces and "&lt;br&gt;" in the parts are what
	/// populateScrollListWithString later splits on.
	/// </summary>
	private string detailIdToString(string exId) {
		string ret = "--";
		ApplicationController appController = (ApplicationController)GameObject.Find("Application").GetComponent("ApplicationController");
		string[] temp = null;
		
		if (exId == "bhu" || exId == "adv_bhu") {
			temp = appController.activeLanguage.bhuDetail;
		} else if (exId == "bri" || exId == "adv_bri") {
			temp = appController.activeLanguage.briDetail;
		} else if (exId == "dhan" ) {
			temp = appController.activeLanguage.dhanDetail;
		} else if (exId == "flo"|| exId == "adv_flo" ) {
			temp = appController.activeLanguage.floDetail;
		} else if (exId == "sha") {
			temp = appController.activeLanguage.shaDetail;
		} else if (exId == "pav"|| exId == "adv_pav" ) {
			temp = appController.activeLanguage.pavDetail;
		} else if (exId == "ust"|| exId == "adv_ust" ) {
			temp = appController.activeLanguage.ustDetail;
		} else if (exId == "utk") {
			temp = appController.activeLanguage.utkDetail;
		} else if (exId == "veer") {
			temp = appController.activeLanguage.veerDetail;
		}	
		
		if (temp != null && temp.Length > 0) {
			ret = string.Empty;

			for (int j = 0; j < temp.Length; j++) {
				ret += temp[j];
			}
		}
		return ret;
	}
		
	/// <summary>
	/// Opens the detail only once: while poseDetailViewVisible_ is true, further taps do nothing.
	/// The menu is hidden before ApplicationController is notified.
	/// </summary>
	private void didSelectPose() {
		if (!poseDetailViewVisible_) {
			poseDetailViewVisible_ = true;
			menuActivator.SetActiveRecursively(false);
			
			((ApplicationController)GameObject.Find("Application").GetComponent("ApplicationController")).poseInfoWillAppear();
		}
	}
	
	/// <summary>
	/// Any panel change hides the detail and stops its render camera, but leaves
	/// poseDetailViewVisible_ unchanged.
	/// </summary>
	private void panelDidBecomeActive(UIPanel panel) {
		exerciseDetail.SetActiveRecursively(false);
		detailTextureRenderer.GetComponent<Camera>().enabled = false; 
	}
	
	private void closePoseWasHit() {
		((ApplicationController)GameObject.Find("Application").GetComponent("ApplicationController")).poseInfoWillDisappear();
	}
	
	/// <summary>
	/// Shrinks the detail to zero over 0.2 s, and poseInfoDidDisappear is sent to the "Application"
	/// object when the tween completes.
	/// </summary>
	private void poseInfoWillDisappear() {
		menuActivator.SetActiveRecursively(true);
		
		iTween.ScaleTo(exerciseDetail, iTween.Hash("scale", new Vector3(0.0F, 0.0F, 0.0F),
										   			   "time", 0.2F,
										   			   "easetype", iTween.EaseType.linear,
										   			   "oncompletetarget", GameObject.Find("Application"),
										   			   "oncomplete","poseInfoDidDisappear"
										   	)
						);
	}
	
	/// <summary>
	/// Restoring detailScale is needed because the close tween left the panel at zero scale, and
	/// the next ScaleFrom grows it from zero to its current scale.
	/// </summary>
	private void poseInfoDidDisappear() {
		poseDetailViewVisible_ = false;
		detailTextureRenderer.GetComponent<Camera>().enabled = false; 
		exerciseDetail.SetActiveRecursively(false);
		exerciseDetail.transform.localScale = detailScale;
	}

	/// <summary>
	/// Enables the camera and panel, clears and refills the text list wrapped at 24 characters per
	/// line, and sets the title. ScaleFrom then grows the panel from zero over 0.35 s, calling
	/// poseInfoDidAppear on "Application" with the exercise id when it starts.
	/// </summary>
	private void poseInfoWillAppear() {
		List<WorkoutExercise> exercises = GameObject.Find("Application").GetComponent<ApplicationController>().activeWorkout.session.exercises;
	
		UIScrollList list = base.gameObject.transform.FindChild("ExerciseDetail").FindChild("TextScroller").GetComponent<UIScrollList>();

		list.RepositionItems();
		
		detailTextureRenderer.GetComponent<Camera>().enabled = true;

		exerciseDetail.SetActiveRecursively(true);

		list.ClearList(true);

		string s = detailIdToString(exercises[currentPoseIndex_].name);
		
		populateScrollListWithString(list, s, 24);
		
		SpriteText detailTitle = base.gameObject.transform.FindChild("ExerciseDetail").FindChild("titleLabel").GetComponent<SpriteText>();
		detailTitle.Text = exerciseIdToString(exercises[currentPoseIndex_].name);
		

		iTween.ScaleFrom(exerciseDetail, iTween.Hash("scale", new Vector3(0.0F, 0.0F, 0.0F), 
						 			   			   "time", 0.35F,
						 			   			   "easetype", iTween.EaseType.linear,
										   		   "onstarttarget", GameObject.Find("Application"),
						 			   			   "onstart", "poseInfoDidAppear",
						 			   			   "onstartparams", exercises[currentPoseIndex_].name
						             )
						 );
	}
	
	/// <summary>
	/// A four-character "adv_" or "beg_" prefix is removed, so "adv_bri" looks up "bri", and the
	/// first ExerciseDefinition under "Exercises" whose lookupName contains that text supplies the
	/// frame. When no definition matches, nothing is added for that exercise, so later entries sit
	/// one place earlier than their exercises.
	/// </summary>
	private void loadSpriteIndices() {
		currentSpriteFrames.Clear();

		List<WorkoutExercise> exercises = GameObject.Find("Application").GetComponent<ApplicationController>().activeWorkout.session.exercises;

		List<ExerciseDefinition> exDefinitions = new List<ExerciseDefinition>(GameObject.Find("Exercises").GetComponentsInChildren<ExerciseDefinition>());
		
		for (int j = 0; j < exercises.Count; j++) {
			string baseName = exercises[j].name;
			
			if (baseName.StartsWith("adv_") || baseName.StartsWith("beg_")) {
				baseName = baseName.Remove(0, 4);
			}
			
			for (int k = 0; k < exDefinitions.Count; k++) {
				if (exDefinitions[k].lookupName.Contains(baseName)) {
					currentSpriteFrames.Add(exDefinitions[k].spriteFrameIndex);
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Moves to the previous pose, wrapping from the first to the last exercise, and shows its
	/// frame paused.
	/// </summary>
	private void didSelectPoseLeft() {
		List<WorkoutExercise> exercises = GameObject.Find("Application").GetComponent<ApplicationController>().activeWorkout.session.exercises;
		
		currentPoseIndex_ = ((currentPoseIndex_ - 1) < 0 ? exercises.Count - 1 : currentPoseIndex_ - 1);
		exerciseName.Text = (currentPoseIndex_ + 1) + ". " + exerciseIdToString(exercises[currentPoseIndex_].name);
		
		poseView.PlayAnim(0, currentSpriteFrames[currentPoseIndex_]);
		poseView.PauseAnim();
	}
	
	/// <summary>
	/// Forward version, wrapping from the last exercise to the first.
	/// </summary>
	private void didSelectPoseRight() {
		List<WorkoutExercise> exercises = GameObject.Find("Application").GetComponent<ApplicationController>().activeWorkout.session.exercises;
		
		currentPoseIndex_ = ((currentPoseIndex_ + 1) > exercises.Count - 1 ? 0 : currentPoseIndex_ + 1);
		exerciseName.Text = (currentPoseIndex_ + 1) + ". " + exerciseIdToString(exercises[currentPoseIndex_].name);
		
		poseView.PlayAnim(0, currentSpriteFrames[currentPoseIndex_]);
		poseView.PauseAnim();
	}
	
	/// <summary>
	/// Full alpha marks the chosen mode and 0.3 alpha the other; a string other than "beginner" or
	/// "normal" dims both.
	/// </summary>
	private void setModeForPose(string mode) {
		Color inactiveColor = new Color(1.0F, 1.0F, 1.0F, 0.3F);
		Color activeColor = new Color(1.0F, 1.0F, 1.0F, 1.0F);
		
		beginnerPoseMode.renderer.material.color = (mode == "beginner" ? activeColor : inactiveColor);
		normalPoseMode.renderer.material.color = (mode == "normal" ? activeColor : inactiveColor);
	}
	
	/// <summary>
	/// Reports mode 0, the same value appIsReady reads from exerciseModes as beginner.
	/// </summary>
	private void didSelectBeginnerPoseMode() {
		WorkoutSession session = ((ApplicationController)GameObject.Find("Application").GetComponent("ApplicationController")).activeWorkout.session;
		
		WorkoutExercise ex = session.exercises[currentPoseIndex_];	
		isEasy = true;
		setModeForPose("beginner");
		
		((ApplicationController)GameObject.Find("Application").GetComponent("ApplicationController")).poseModeDidChangeForExerciseAtIndex(ex, currentPoseIndex_, 0);
	}
	
	private void didSelectNormalPoseMode() {
		WorkoutSession session = ((ApplicationController)GameObject.Find("Application").GetComponent("ApplicationController")).activeWorkout.session;
		
		WorkoutExercise ex = session.exercises[currentPoseIndex_];			
		isEasy = false;
		setModeForPose("normal");
		
		((ApplicationController)GameObject.Find("Application").GetComponent("ApplicationController")).poseModeDidChangeForExerciseAtIndex(ex, currentPoseIndex_, 1);
	}

	/// <summary>
	/// Acts only when switching away from easy; each label keeps its colour and only its alpha
	/// changes, and the plain pose index is reported.
	/// </summary>
	private void normalWasHitDetail() {
		if (isEasy) {
			easySpriteTextDetail.renderer.material.color =  new Color(easySpriteTextDetail.renderer.material.color.r, easySpriteTextDetail.renderer.material.color.g, easySpriteTextDetail.renderer.material.color.b, 0.3F);
			normalSpriteTextDetail.renderer.material.color =  new Color(normalSpriteTextDetail.renderer.material.color.r, normalSpriteTextDetail.renderer.material.color.g, normalSpriteTextDetail.renderer.material.color.b, 1.0F);
			isEasy = false;
			
			((ApplicationController)GameObject.Find("Application").GetComponent("ApplicationController")).detailDifficultyWasChange(currentPoseIndex_);
		}
	}
	
	/// <summary>
	/// The reported value is the pose index plus 7, e.g. pose 2 reports 9.
	/// </summary>
	private void easyWasHitDetail() {
		if (!isEasy) {
			easySpriteTextDetail.renderer.material.color =  new Color(easySpriteTextDetail.renderer.material.color.r, easySpriteTextDetail.renderer.material.color.g, easySpriteTextDetail.renderer.material.color.b, 1.0F);
			normalSpriteTextDetail.renderer.material.color =  new Color(normalSpriteTextDetail.renderer.material.color.r, normalSpriteTextDetail.renderer.material.color.g, normalSpriteTextDetail.renderer.material.color.b, 0.3F);
			isEasy = true;
		
			((ApplicationController)GameObject.Find("Application").GetComponent("ApplicationController")).detailDifficultyWasChange(currentPoseIndex_ + 7);
		}
	}

	/// <summary>
	/// Setting the flag while in AR makes didSelectPose ignore taps until exitARButtonHit clears
	/// it.
	/// </summary>
	private void enterArButtonHit() {
		poseDetailViewVisible_ = true;
	}
	
	private void exitARButtonHit() {
		poseDetailViewVisible_ = false;
	}
	
	/// <summary>
	/// 0 maps to easy, 1 to medium and any other value to hard.
	/// </summary>
	private void setDifficultyModeWithIndex(int idx, bool broadcastChange) {
		setDifficultyMode((idx == 0 ? "easy" : (idx == 1 ? "medium" : "hard")), broadcastChange);
	}
	
	/// <summary>
	/// Shows every object of the chosen group at full alpha and dims the others to 0.3; the mode is
	/// converted back to 0, 1 or 2, so an unknown string highlights nothing yet counts as 2.
	/// ApplicationController hears of it only when broadcastChange is true.
	/// </summary>
	private void setDifficultyMode(string mode, bool broadcastChange) {
		Color inactiveColor = new Color(1.0F, 1.0F, 1.0F, 0.3F);
		Color activeColor = new Color(1.0F, 1.0F, 1.0F, 1.0F);
		
		int breathingDifficulty = (mode == "easy" ? 0 : (mode == "medium" ? 1 : 2));
		
		foreach (GameObject o in easyMode) {
			o.renderer.material.color = (mode == "easy" ? activeColor : inactiveColor);
		}

		foreach (GameObject o in mediumMode) {
			o.renderer.material.color = (mode == "medium" ? activeColor : inactiveColor);
		}
		
		foreach (GameObject o in hardMode) {
			o.renderer.material.color = (mode == "hard" ? activeColor : inactiveColor);
		}
		
		if (broadcastChange) {
			((ApplicationController)GameObject.Find("Application").GetComponent("ApplicationController")).breathingDifficultyDidChange(breathingDifficulty);
		}
	}
	
	/// <summary>
	/// Rebuilds the frames from the active workout and jumps back to the first pose, so the index
	/// stays in range if the exercise list changed.
	/// </summary>
	private void checkRefreshedPoseSprite() {
		loadSpriteIndices();

		List<WorkoutExercise> exercises = GameObject.Find("Application").GetComponent<ApplicationController>().activeWorkout.session.exercises;
		
		currentPoseIndex_ = 0;
		exerciseName.Text = (currentPoseIndex_ + 1) + ". " + exerciseIdToString(exercises[currentPoseIndex_].name);
		
		poseView.PlayAnim(0, currentSpriteFrames[currentPoseIndex_]);
		poseView.PauseAnim();	
	}
	
	private void didSelectEasyMode() {
		setDifficultyMode("easy", true);
		checkRefreshedPoseSprite();
	}
	
	private void didSelectMediumMode() {
		setDifficultyMode("medium", true);
		checkRefreshedPoseSprite();
	}
	
	private void didSelectHardMode() {
		setDifficultyMode("hard", true);
		checkRefreshedPoseSprite();
	}
	
	/// <summary>
	/// Wraps text into one list item per line. Words are split on single spaces; "&lt;br&gt;" ends
	/// the current line, and a word that would take the line past charsPerLine starts a new one.
	/// With 24, "Lift your arms slowly and breathe" gives "Lift your arms slowly" (adding " and"
	/// would make 26) and "and breathe". Two "&lt;br&gt;" in a row, or a first word longer than the
	/// limit, create an empty item.
	/// </summary>
	private void populateScrollListWithString(UIScrollList list, string text, int charsPerLine) {
		string line = string.Empty;
		string[] words = text.Split(new char[] {' '});
		
		foreach(string s in words) {
			if (s == "<br>" || (line + " " + s).Length > charsPerLine) {
				line = line.Trim();
				UIListItem item = (UIListItem)list.CreateItem(stringItemPrefab, line);				
				if (s != "<br>") {
					line = s;
				} else {
					line = string.Empty;
				}
			} else {
				line = line + " " + s; 
			}
		}
		
		// Flushes the last partial line; text ending in "<br>" adds no extra item here.
		if (line.Length > 0) {
			line = line.Trim();
			UIListItem item = (UIListItem)list.CreateItem(stringItemPrefab, line);
		}	
	}
}

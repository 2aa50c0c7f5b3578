/*
 * Animates the instructor character and steers the main camera in response to workout, step, pause
 * and pose-info messages. At exercise start it looks up the matching ExerciseDefinition by name,
 * and the breathing-step handlers then use it to pick animation clips. The camera tours the
 * definition's camera points and then the start point, and onCameraMoveComplete chains each leg to
 * the next. Pre- and post-phase coroutines play walk and transition clips, and the pose-info
 * handlers loop a preview of an exercise's clips until coroutines are stopped. appIsReady must run
 * after Start, because it reads the camera object found there.
 */
using UnityEngine;
using System.Collections;

public class InstructorResponder : MonoBehaviour {
	
	/// <summary>
	/// Object whose Animation component plays every clip named in the definitions.
	/// </summary>
	public GameObject characterModel;
	/// <summary>
	/// Searched by lookupName during workouts; pose previews index into this array directly.
	/// </summary>
	public ExerciseDefinition[] exercises;
	public Camera textureRenderCamera;
	
	/// <summary>
	/// Instructor position captured in Start and restored on skip and at workout end.
	/// </summary>
	Vector3 initialPositon_;
	/// <summary>
	/// When set, poseInfoDidDisappear clears it and moves the model back one unit along its own z
	/// axis.
	/// </summary>
	bool movedInPoseDetail;
	
	bool workoutInProcess_;
	WorkoutExercise currentExercise_;
	ExerciseDefinition currentExerciseDef_;
	int currentRep_;
	/// <summary>
	/// Index into currentExerciseDef_.cameras; a value equal to cameras.Count stands for the start
	/// point, the tour's final leg.
	/// </summary>
	int currentCameraAngle_;
	/// <summary>
	/// Camera pose restored on skip, read from CameraController.start in appIsReady.
	/// </summary>
	Vector3 cameraInitialPosition_;
	Quaternion cameraInitialRotation_;
	
	void Start()
	{	
		initialPositon_ = transform.position;
		currentExercise_ = null;
		movedInPoseDetail = false;
		paused_ = false;
		// Requires a child named "Main" under an object named "Cameras"; appIsReady and the camera
		// tour both depend on this reference.
		mainCameraObject = GameObject.Find("Cameras").transform.FindChild("Main").gameObject;
	}

	void workoutDidBegin(Workout w)
	{
		workoutInProcess_ = true;
		currentExercise_ = null;
	}

	bool paused_;
	Transform startAndEndingPoint;
	GameObject mainCameraObject;
	void appIsReady()
	{
		// startPositionChanged calls this method again so that a moved start point is read afresh.
		startAndEndingPoint = mainCameraObject.GetComponent<CameraController>().start;
		cameraInitialPosition_ = startAndEndingPoint.position;
		cameraInitialRotation_ = startAndEndingPoint.localRotation;
	}
	
	void startPositionChanged()
	{
		appIsReady();
	}
	
	void workoutDidStop(Workout workout)
	{
		paused_ = false;
	}
	
	/// <summary>
	/// Total exercise time is (duration + pre + post − user delay) × repetitions, split evenly over
	/// cameras.Count + 1 legs. E.g. 20 s of steps, 3 s pre, 3 s post, a 1 s delay and 2 reps give
	/// 50 s; with two cameras each leg takes 50 / 3 ≈ 16.7 s.
	/// </summary>
	void updateCameraAngle()
	{
		if (workoutInProcess_ && currentExerciseDef_ != null) {
			Vector3 position = new Vector3();
			Vector3 rotation = new Vector3();
			
			// With no camera points, or once the index reaches cameras.Count, the target is the
			// start point.
			if (currentExerciseDef_.cameras.Count == 0 || currentCameraAngle_ == currentExerciseDef_.cameras.Count) {
				position = startAndEndingPoint.position;
				rotation = startAndEndingPoint.rotation.eulerAngles;
			}
			else if (currentCameraAngle_ < currentExerciseDef_.cameras.Count) {
				position = currentExerciseDef_.cameras[currentCameraAngle_].transform.position;
				rotation = currentExerciseDef_.cameras[currentCameraAngle_].transform.rotation.eulerAngles;
			}
			
			float duration = (currentExercise_.duration() + currentExercise_.preExerciseDuration + currentExercise_.postExerciseDuration - UserOptionsManager.sharedManager.delay) * currentExercise_.repetitions;  
			
			// Only the move reports completion; the rotation uses the same time so both finish
			// together.
			iTween.MoveTo(mainCameraObject, 
				iTween.Hash("time", duration / (currentExerciseDef_.cameras.Count + 1),
					"position", position, 
					"easetype", iTween.EaseType.easeInOutSine, 
					"oncompletetarget", gameObject, 
					"oncomplete", "onCameraMoveComplete")
			);
			
			iTween.RotateTo(mainCameraObject, 
				iTween.Hash("time", duration / (currentExerciseDef_.cameras.Count + 1), "rotation", rotation, 
					"easetype", iTween.EaseType.easeInOutSine)
			);
		}
	}
	
	/// <summary>
	/// Advances one leg after each finished move and stops after the start-point leg (index ==
	/// cameras.Count). For example, with two cameras the index runs 0, 1, 2 and then the chain
	/// ends.
	/// </summary>
	void onCameraMoveComplete()
	{
		if (currentExerciseDef_ != null && currentCameraAngle_ + 1 <= currentExerciseDef_.cameras.Count) {
			currentCameraAngle_ = currentCameraAngle_ + 1 > currentExerciseDef_.cameras.Count ? 0 : currentCameraAngle_ + 1;
			updateCameraAngle();
		}
	}
	
	void cameraAngleWasIncremented()
	{
		Debug.Log("1");
		// Manual stepping wraps within the camera points 0..cameras.Count−1, so it never selects
		// the start-point leg; e.g. with 3 cameras, index 2 goes to 0.
		currentCameraAngle_ = currentCameraAngle_ + 1 > currentExerciseDef_.cameras.Count - 1 ? 0 : currentCameraAngle_ + 1;
		updateCameraAngle();
	}
	
	void cameraAngleWasDecremented()
	{
		// Stepping back from 0 wraps to the last camera point.
		currentCameraAngle_ = currentCameraAngle_ - 1 < 0 ? currentExerciseDef_.cameras.Count - 1 : currentCameraAngle_ - 1;
		updateCameraAngle();
	}
	
	void cameraAngleWasReset()
	{
		currentCameraAngle_ = 0;
		updateCameraAngle();
	}
	
	/// <summary>
	/// Returns the first definition whose lookupName equals name exactly, or null; the step
	/// handlers treat null as "no animation".
	/// </summary>
	ExerciseDefinition getExerciseByName(string name)
	{
		ExerciseDefinition ex = null;
		
		foreach (ExerciseDefinition def in exercises) {
			if (def.lookupName == name) {
				ex = def;
				break;
			}
		}
		
		return ex;
	}

	/// <summary>
	/// Cancels every tween and coroutine on this object and the camera, then snaps the instructor
	/// and camera back to their starting poses, so that the next exercise starts from a known
	/// state.
	/// </summary>
	void workoutExerciseDidSkip()
	{
		transform.position = initialPositon_;
		characterModel.animation.Play("Idle");
		iTween.Stop(mainCameraObject);
		iTween.Stop(gameObject);
		StopAllCoroutines();
		mainCameraObject.transform.position = cameraInitialPosition_;
		mainCameraObject.transform.rotation = cameraInitialRotation_;		
	}
	
	void workoutExerciseDidBegin(WorkoutExercise ex)
	{
		currentRep_ = 0;
		currentExercise_ = ex;
		currentCameraAngle_ = 0;
		// The definition may be null here, in which case updateCameraAngle does nothing.
		currentExerciseDef_ = getExerciseByName(ex.name);
		updateCameraAngle();
	}
	
	/// <summary>
	/// Walks the instructor 0.9 units forward over one second and waits 1.25 s. It then plays the
	/// pre-exercise clip scaled to last half the pre-phase. Speed is clip length divided by target
	/// time; e.g. a 2 s clip with a 4 s pre-phase gets speed 2 / 2 = 1.
	/// </summary>
	IEnumerator playPreExerciseAnimations (WorkoutExercise ex) {
		float walkDuration = 1.0f;
		
		if (currentExerciseDef_ != null) {
			if (currentExerciseDef_.preWalkAnimation != null && currentExerciseDef_.preExerciseWalkCycles > 0) {
				string animName = currentExerciseDef_.preWalkAnimation;
				characterModel.animation[animName].speed = characterModel.animation[animName].length / walkDuration;
				characterModel.animation[animName].wrapMode = WrapMode.Once;	
				characterModel.animation[animName].time = 0;			
				characterModel.animation.Play(animName);
				iTween.MoveBy(gameObject, iTween.Hash("z", 0.9f, "time", walkDuration, "easeType", iTween.EaseType.linear));
				yield return new WaitForSeconds(1.25f);	
			} if (currentExerciseDef_.preExerciseAnim != string.Empty) {
				characterModel.animation[currentExerciseDef_.preExerciseAnim].speed = (float)1 * (characterModel.animation[currentExerciseDef_.preExerciseAnim].length / (ex.preExerciseDuration/2));
				characterModel.animation[currentExerciseDef_.preExerciseAnim].wrapMode = WrapMode.Once;	
				characterModel.animation[currentExerciseDef_.preExerciseAnim].time = 0;			
				characterModel.animation.Play(currentExerciseDef_.preExerciseAnim);
			}
		}
		
		yield return 0;
	}


	/// <summary>
	/// When the first inhale is skipped, the last exhale clip is replayed reversed over 2.5 s. Then
	/// the post clip plays over half the post phase in postAnimDirection. A 0.9-unit walk back
	/// follows 4.5 s after that, mirroring the forward walk in playPreExerciseAnimations.
	/// </summary>
	IEnumerator playPostExerciseAnimations (WorkoutExercise ex) {
		float reverseDuration = 2.5f;
		float walkDuration = 1.0f;
		
		if (currentExerciseDef_ != null) {
			if (currentExerciseDef_.skipFirstInhale) {
				if (currentExerciseDef_.exhales.Length > 0) {
					// Negating animDir reverses the clip. Any direction other than 1 starts from
					// the clip's end, so a negative speed plays it backwards to the start.
					int dir = currentExerciseDef_.exhales[currentExerciseDef_.exhales.Length - 1].animDir * -1;
					string animName = currentExerciseDef_.exhales[currentExerciseDef_.exhales.Length - 1].animName;
					characterModel.animation[animName].speed = (float)dir * (characterModel.animation[animName].length / reverseDuration);
					characterModel.animation[animName].wrapMode = WrapMode.Once;	
					
					if (dir == 1) {
						characterModel.animation[animName].time = 0;		
						
					}
					else {
						characterModel.animation[animName].time = characterModel.animation[animName].length;										
					}
					
					characterModel.animation.Play(animName);
				}
				
				yield return new WaitForSeconds(reverseDuration);
			}
			if (currentExerciseDef_.postExerciseAnim != string.Empty) {
				int dir = currentExerciseDef_.postAnimDirection;
				
				characterModel.animation[currentExerciseDef_.postExerciseAnim].speed = (float)dir * (characterModel.animation[currentExerciseDef_.postExerciseAnim].length / (ex.postExerciseDuration/2));
				characterModel.animation[currentExerciseDef_.postExerciseAnim].wrapMode = WrapMode.Once;	
				
				if (dir == 1) {
					characterModel.animation[currentExerciseDef_.postExerciseAnim].time = 0;						
				}
				else {
					characterModel.animation[currentExerciseDef_.postExerciseAnim].time = characterModel.animation[currentExerciseDef_.postExerciseAnim].length;										
				}
				
				characterModel.animation.Play(currentExerciseDef_.postExerciseAnim);
			}
			if (currentExerciseDef_.postWalkAnimation != null && currentExerciseDef_.postExerciseWalkCycles > 0) {
				yield return new WaitForSeconds(reverseDuration + 2.0f);	
				string animName = currentExerciseDef_.postWalkAnimation;
				characterModel.animation[animName].speed = characterModel.animation[animName].length / walkDuration;
				characterModel.animation[animName].wrapMode = WrapMode.Once;	
				characterModel.animation[animName].time = 0;			
				characterModel.animation.Play(animName);
				iTween.MoveBy(gameObject, iTween.Hash("z", -0.9f, "time", walkDuration, "easeType", iTween.EaseType.linear));			
			}
		}
		yield return 0;
	}
	
	void workoutExercisePrePhaseDidBegin(WorkoutExercise ex)
	{	
		StartCoroutine(playPreExerciseAnimations(ex));
	}
	
	void workoutExercisePostPhaseDidBegin(WorkoutExercise ex)
	{
		StartCoroutine(playPostExerciseAnimations(ex));
	}
	
	void workoutExerciseDidEnd(WorkoutExercise ex)
	{
		currentExercise_ = null;
	}
	
	void workoutExerciseRepetitionDidChange(int rep)
	{
		currentRep_ = rep;
	}
	
	void inhaleStepDidBegin(InhaleActivity ev)
	{		
		if (currentExerciseDef_ == null) return;
		// Step names are expected to be "inhale" followed by a 1-based number. TrimStart strips
		// leading letters from that set, so "inhale2" becomes "2" and index 1. A remainder that is
		// not numeric makes ToInt32 throw.
		int index = System.Convert.ToInt32(ev.name.TrimStart('i', 'n', 'h', 'a', 'l', 'e')) - 1;
		
		string animName = currentExerciseDef_.inhales[index].animName;
		int animDir = currentExerciseDef_.inhales[index].animDir;
		
    		
		if (animName != string.Empty) {
			// With skipFirstInhale set, the first inhale is not animated while currentRep_ is 0 or
			// 1. Every later inhale plays, and so does every inhale when the flag is off.
			if (index > 0 || (currentExerciseDef_.skipFirstInhale && currentRep_ > 1) ||  !currentExerciseDef_.skipFirstInhale) {
				// Speed is direction × clip length ÷ step duration, so the clip spans the whole
				// step; e.g. a 3 s clip on a 4 s inhale plays at 0.75.
				characterModel.animation[animName].speed = (float)animDir * (characterModel.animation[animName].length / ev.duration);
				characterModel.animation[animName].wrapMode = WrapMode.Once;	
				
				if (animDir == 1) {
					characterModel.animation[animName].time = 0;		
					
				}
				else {
					characterModel.animation[animName].time = characterModel.animation[animName].length;										
				}
				characterModel.animation.Play(animName);
			}
		}
	}
	
	void exhaleStepDidBegin(ExhaleActivity ev)
	{		
		if (currentExerciseDef_ == null) return;
		// Uses the same "exhale" plus 1-based number naming as the inhales.
		int index = System.Convert.ToInt32(ev.name.TrimStart('e', 'x', 'h', 'a', 'l', 'e')) - 1;
		string animName = currentExerciseDef_.exhales[index].animName;
		int animDir = currentExerciseDef_.exhales[index].animDir;
		
		if (animName != string.Empty) {
			characterModel.animation[animName].speed = (float)animDir * (characterModel.animation[animName].length / ev.duration);
			characterModel.animation[animName].wrapMode = WrapMode.Once;	
			
			if (animDir == 1) {
				characterModel.animation[animName].time = 0;		
				
			}
			else {
				characterModel.animation[animName].time = characterModel.animation[animName].length;										
			}
			
			characterModel.animation.Play(animName);
		}
	}
	
	/// <summary>
	/// Pausing stops the clip outright, and workoutDidResume does not restart it. paused_ keeps
	/// nextExerciseWillStartIn from starting Idle during the pause.
	/// </summary>
	void workoutDidPause(Workout ev)
	{
		iTween.Pause(mainCameraObject);
		characterModel.animation.Stop();
		paused_ = true;
	}

	void workoutDidResume(Workout ev)
	{
		iTween.Resume(mainCameraObject);
		paused_ = false;
	}

	/// <summary>
	/// Returns the camera to the start pose over 1.5 s without stopping tweens already running,
	/// unlike workoutDidEnd.
	/// </summary>
	void workoutDidComplete(Workout ev)
	{
		Transform startPoint = mainCameraObject.GetComponent<CameraController>().start;
		iTween.MoveTo(mainCameraObject, iTween.Hash(
			"time", 1.5f,
			"position", startPoint.position, "easetype", iTween.EaseType.easeInOutSine, 
			"oncompletetarget", gameObject, 
			"oncomplete", "onCameraMoveComplete"));
		
		iTween.RotateTo(mainCameraObject, iTween.Hash("time", 1.5f, "rotation", startPoint.rotation.eulerAngles, 
			"easetype", iTween.EaseType.easeInOutSine));
	}
	
	/// <summary>
	/// workoutInProcess_ is cleared first so that the onCameraMoveComplete follow-ups reaching
	/// updateCameraAngle do nothing.
	/// </summary>
	void workoutDidEnd(Workout ev)
	{
		workoutInProcess_ = false;
		transform.position = initialPositon_;
		characterModel.animation.Stop();
		characterModel.animation.Play("Idle");
		
		Transform startPoint = mainCameraObject.GetComponent<CameraController>().start;
		iTween.Stop(mainCameraObject);
		iTween.MoveTo(mainCameraObject, iTween.Hash(
			"time", 1.5f,
			"position", startPoint.position, 
			"easetype", iTween.EaseType.easeInOutSine, 
			"oncompletetarget", gameObject, 
			"oncomplete", "onCameraMoveComplete"));
		
		iTween.RotateTo(mainCameraObject, iTween.Hash("time", 1.5f, "rotation", startPoint.rotation.eulerAngles, 
			"easetype", iTween.EaseType.easeInOutSine));
	}
	
	/// <summary>
	/// StopAllCoroutines also ends a running pingPongPose loop, which otherwise keeps restarting
	/// itself.
	/// </summary>
	void poseInfoDidDisappear()
	{
		StopAllCoroutines();
		if (movedInPoseDetail) {
			movedInPoseDetail = false;
			characterModel.transform.Translate(0,0,-1,Space.Self);
		}
		characterModel.animation.Stop();
		characterModel.animation.Play("Idle");
	}
	
	void detailDifficultyWasChanged(int index)
	{
		poseInfoDidDisappear();
		// Restarts the preview for the chosen index; an index past the definitions array leaves
		// the model in Idle.
		if (index < exercises.Length) StartCoroutine(pingPongPose(index));
	}
	
	void poseInfoDidAppear(string name)
	{
	}
	
	void poseInfoWillShowPose(string name)
	{	
		StartCoroutine(pingPongPose(getIndexFromName(name)));
	}
	
	/// <summary>
	/// Maps a partial name to a definition index in two steps. It first takes the first
	/// active-workout exercise whose name contains name, then the definition whose lookupName
	/// equals that full name. It returns −1 when no definition matches.
	/// </summary>
	int getIndexFromName(string name) 
	{
		int result = -1;
		System.Collections.Generic.List<WorkoutExercise> exerciseList = GameObject.Find("Application").GetComponent<ApplicationController>().activeWorkout.session.exercises;
		string curName = string.Empty;
		
		for (int i = 0; i < exerciseList.Count; i++) {
			if (exerciseList[i].name.Contains(name)) {
				curName = exerciseList[i].name;
				break;
			}
		}
		
		for (int i = 0; i < exercises.Length; i++) {
			if (exercises[i].lookupName == curName) {
				result = i;
				break;	
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// Plays each paired inhale and exhale clip in turn, broadcasting a pose message for each, then
	/// starts itself again. Speed here is direction × length, with no step duration; e.g. a 2 s
	/// clip plays at speed 2, finishes in 1 s, and the wait still lasts the full 2 s. Expects
	/// exhales to have at least as many entries as inhales.
	/// </summary>
	IEnumerator pingPongPose(int index) 
	{
		ApplicationController appCont = GameObject.Find("Application").GetComponent<ApplicationController>();
		
		bool stillHasSteps = true;
		int stepIndex = 0;
		
		while (stillHasSteps) {
			if (stepIndex < exercises[index].inhales.Length) {
				string inhaleAnimName = exercises[index].inhales[stepIndex].animName;
				int inhaleAnimDir = exercises[index].inhales[stepIndex].animDir;
			    characterModel.animation[inhaleAnimName].speed = (float)inhaleAnimDir * characterModel.animation[inhaleAnimName].length;
				characterModel.animation[inhaleAnimName].wrapMode = WrapMode.Once;	
				
				if (inhaleAnimDir == 1) {
					characterModel.animation[inhaleAnimName].time = 0;		
					
				}
				else {
					characterModel.animation[inhaleAnimName].time = characterModel.animation[inhaleAnimName].length;										
				}
				characterModel.animation.Play(inhaleAnimName);
				appCont.notificationTarget.BroadcastMessage("inhaleStepDidBeginPose", SendMessageOptions.DontRequireReceiver);
				
				yield return new WaitForSeconds(inhaleAnimDir == 0 ? 2.0f : characterModel.animation[inhaleAnimName].length);
				
			    string exhaleAnimName = exercises[index].exhales[stepIndex].animName;
				int exhaleAnimDir = exercises[index].exhales[stepIndex].animDir;
			    characterModel.animation[exhaleAnimName].speed = (float)exhaleAnimDir * characterModel.animation[exhaleAnimName].length;
				characterModel.animation[exhaleAnimName].wrapMode = WrapMode.Once;	
				
				if (exhaleAnimDir == 1) {
					characterModel.animation[exhaleAnimName].time = 0;		
					
				}
				else {
					characterModel.animation[exhaleAnimName].time = characterModel.animation[exhaleAnimName].length;										
				}
				characterModel.animation.Play(exhaleAnimName);
				appCont.notificationTarget.BroadcastMessage("exhaleStepDidBeginPose", SendMessageOptions.DontRequireReceiver);
				
				yield return new WaitForSeconds(exhaleAnimDir == 0 ? 2.0f : characterModel.animation[exhaleAnimName].length);			
				
				stepIndex++;
			}
			else {
				stillHasSteps = false;
			}
		}
		
		// Starts a fresh coroutine rather than looping in place, so this one ends and only the new
		// one keeps running.
		StartCoroutine(pingPongPose(index));
	}
	
	void nextExerciseWillStartIn(float delayTimer)
	{
		// Idle starts only when nothing is playing and the workout is not paused, so a running
		// clip is never cut off.
		if (!characterModel.animation.isPlaying && !paused_) {
			characterModel.animation.Play("Idle");
		}
	}
}

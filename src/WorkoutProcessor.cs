	/*
	 * Runs a workout as a timed state machine inside Unity's FixedUpdate. begin positions an
	 * enumerator on a starting exercise. Each exercise then passes through a pre-exercise delay,
	 * its repetitions of steps, a post-exercise delay and a pause before the next exercise. One
	 * countdown, delayTimer_, gates every phase: while it is positive only the countdown runs, and
	 * once it reaches zero the sub-state advances. Phase changes and progress go out via
	 * BroadcastMessage to notificationTarget, so that target must be set before begin, pause,
	 * resume or end run.
	 */
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;

	public class WorkoutProcessor : MonoBehaviour
	{
		private GameObject notificationTarget_;
		
		/// <summary>
		/// state_ decides whether FixedUpdate advances anything, and subState_ cycles begin,
		/// preexercise, inexercise, postexercise, then back to begin for each exercise.
		/// </summary>
		private WorkoutProcessingState state_;
		private WorkoutProcessingSubState subState_;
		private float elapsedStepTime_ = 0f;
		private float elapsedExerciseTime_ = 0f;
		private float totalElapsedTime_ = 0f;
		private float exerciseDuration_ = 0f;
		private int currentRep_ = 0;
		
		/// <summary>
		/// A positive value blocks all advancement and is counted down each tick unless paused. It
		/// is reused for pre and post phases, the 0.5 s gaps between steps and repetitions, and the
		/// pause between exercises.
		/// </summary>
		private float delayTimer_ = 0f;
		
		/// <summary>
		/// Both flags defer work until the current delay ends: starting the next step, or
		/// restarting the step list for a new repetition.
		/// </summary>
		private bool activeStepWaitingToBegin_ = false;
		private bool exerciseWaitingToBeginNextRep_ = false;
		
		private Workout activeWorkout_;
		private WorkoutExercise activeExercise_;
		private WorkoutStep activeStep_;
		
		/// <summary>
		/// These are struct enumerators kept in fields, so MoveNext on the field advances the saved
		/// position across ticks.
		/// </summary>
		private List<WorkoutStep>.Enumerator stepsEnumerator_;
		private List<WorkoutExercise>.Enumerator exercisesEnumerator_;
		
		private ActivityProgressNotificationData progressNotificationData_;
		/// <summary>
		/// Zero-based position of activeExercise_ in the session. It drives the last-exercise check
		/// and the skip targets.
		/// </summary>
		private int exerciseIndex_ = 0;

		public WorkoutProcessor() {
		}
		
		public WorkoutProcessingState processingState {
			get { return this.state_; }
		}
		
		public GameObject notificationTarget {
			get {
				return this.notificationTarget_;
			} 
			set {
				this.notificationTarget_ = value;
			}
		}
		
		public int exerciseIndex {
			get {
				return this.exerciseIndex_;
			}
			set {
				this.exerciseIndex_ = value;
			}
		}
		
		public void Awake() {
			state_ = WorkoutProcessingState.idle;
			subState_ = WorkoutProcessingSubState.begin;
			activeStep_ = null;
			activeExercise_ = null;
			activeWorkout_ = null;
			progressNotificationData_ = new ActivityProgressNotificationData();
			progressNotificationData_.data = this;
			this.delayTimer_ = 0f;
			this.activeStepWaitingToBegin_ = false;
			this.exerciseWaitingToBeginNextRep_ = false;
		}
		
		/// <summary>
		/// Callers ensure the exercise has steps, since the first MoveNext result is not checked.
		/// Elapsed times start at deltaTime so the current tick counts.
		/// </summary>
		private void prepareFirstExerciseStep() {
			stepsEnumerator_ = activeExercise_.steps.GetEnumerator();
			stepsEnumerator_.MoveNext();
			activeStep_ = stepsEnumerator_.Current;
			activeStep_.stepWillBegin(notificationTarget_);
			activeStep_.stepDidBegin(notificationTarget_);
			elapsedExerciseTime_ = Time.deltaTime;
			elapsedStepTime_ = Time.deltaTime;
			exerciseDuration_ = activeExercise_.duration();
		}
		
		public void FixedUpdate() {
			// During a delay nothing advances; listeners only get countdown values.
			if (delayTimer_ > 0f) {
				if (this.state_ != WorkoutProcessingState.paused) {
					delayTimer_ -= Time.deltaTime;
				}
				// Sent on every delayed tick while the active exercise is the session's last one.
				if ((exerciseIndex_ + 1) >= activeWorkout_.session.exercises.Count) {
					notificationTarget.BroadcastMessage("ignoreTimer", SendMessageOptions.DontRequireReceiver);
				}
				if (this.subState_ == WorkoutProcessingSubState.postexercise) {
					notificationTarget.BroadcastMessage("nextExerciseWillStartIn", delayTimer_, SendMessageOptions.DontRequireReceiver);	
				}
				// activeStep_ is null both in the pre-exercise delay and in the pause after
				// switching exercises, since the step is cleared only on a switch.
				if (this.activeStep_ == null) {
					notificationTarget.BroadcastMessage("pauseBetweenExerciseDidProgress", delayTimer_, SendMessageOptions.DontRequireReceiver);
				}
			} else {
				if (state_ == WorkoutProcessingState.inprocess && activeWorkout_ != null && activeExercise_ != null) {
					// Starts a newly active exercise, for example right after begin or after the
					// inter-exercise pause. Its pre-exercise delay then runs, and a zero duration
					// lets the checks below continue in this same tick.
					if (subState_ == WorkoutProcessingSubState.begin && activeStep_ == null) {
						notificationTarget.BroadcastMessage("workoutExerciseDidBegin", activeExercise_, SendMessageOptions.DontRequireReceiver);
						notificationTarget.BroadcastMessage("workoutExercisePrePhaseDidBegin", activeExercise_, SendMessageOptions.DontRequireReceiver);
						subState_ = WorkoutProcessingSubState.preexercise;
						delayTimer_ = activeExercise_.preExerciseDuration;
					} else {
						if (activeStepWaitingToBegin_) {
							activeStepWaitingToBegin_ = false;
							this.elapsedStepTime_ = Time.deltaTime;
							activeStep_.stepWillBegin(notificationTarget_);
							activeStep_.stepDidBegin(notificationTarget_);
						} else {
							if (exerciseWaitingToBeginNextRep_) {
								exerciseWaitingToBeginNextRep_ = false;
								notificationTarget.BroadcastMessage("workoutExerciseRepetitionDidChange", currentRep_ + 1 , SendMessageOptions.DontRequireReceiver);
								prepareFirstExerciseStep();
							}
						}
					}

					// With a zero timer, preexercise moves to inexercise. postexercise resets to
					// begin so that the branch at the bottom ends the exercise.
					if (delayTimer_ <= 0f) {
						if (subState_ == WorkoutProcessingSubState.preexercise) {
							subState_ = WorkoutProcessingSubState.inexercise;
						} else {
							if (subState_ == WorkoutProcessingSubState.postexercise) {
								subState_ = WorkoutProcessingSubState.begin;
							}
						}
						// An exercise with zero steps or zero repetitions skips straight to its
						// post phase.
						if ( currentRep_ < activeExercise_.repetitions && activeExercise_.steps.Count > 0 ) {						
							
							totalElapsedTime_ += Time.deltaTime;
							elapsedExerciseTime_ += Time.deltaTime;
							progressNotificationData_.data = activeWorkout_;
							progressNotificationData_.elapsedTime = totalElapsedTime_;
							progressNotificationData_.percentExerciseComplete = elapsedExerciseTime_ / activeExercise_.duration();
							notificationTarget.BroadcastMessage("workoutDidProgress", progressNotificationData_, SendMessageOptions.DontRequireReceiver);
						
							
							// First tick of the exercise: the first repetition is announced and
							// the step list is rewound.
							if (activeExercise_.steps.Count > 0 && activeStep_ == null) {
								notificationTarget.BroadcastMessage("workoutExerciseRepetitionDidChange", currentRep_ + 1 , SendMessageOptions.DontRequireReceiver);
								prepareFirstExerciseStep();
							} else {	
								elapsedStepTime_ += Time.deltaTime;
							}
						
							// For example, with steps of 3 s and 2 s, the first ends when its
							// elapsed time reaches 3 s. A 0.5 s gap follows, then the second
							// begins via activeStepWaitingToBegin_.
							if ( elapsedStepTime_ >= activeStep_.duration ) {
								activeStep_.stepWillEnd(notificationTarget_);
								activeStep_.stepDidEnd(notificationTarget_);
								delayTimer_ = 0.5f;
								if (stepsEnumerator_.MoveNext()) {
									activeStep_ = stepsEnumerator_.Current;
									activeStepWaitingToBegin_ = true;
								} else {
									progressNotificationData_.percentExerciseComplete = 1.0f;
									notificationTarget.BroadcastMessage("workoutDidProgress", progressNotificationData_, SendMessageOptions.DontRequireReceiver);
									currentRep_ = currentRep_ + 1;
									// After the final repetition no flag is set, so once the 0.5 s
									// gap ends the check at 157 fails and the post phase starts.
									if ( currentRep_ < activeExercise_.repetitions ) {
										delayTimer_ = 0.5f;
										exerciseWaitingToBeginNextRep_ = true;
									}
								}
		
							} else {
								// The step fraction is capped at 1.0, while the exercise fraction
								// uses the duration cached in prepareFirstExerciseStep.
								activeStep_.stepDidProgress(notificationTarget_, 
															elapsedStepTime_,
															( (elapsedStepTime_/activeStep_.duration) > 1.0f) ? 1.0f : (elapsedStepTime_/activeStep_.duration), 
															elapsedExerciseTime_,
															elapsedExerciseTime_/exerciseDuration_);
							}
						} else {
							if (subState_ == WorkoutProcessingSubState.inexercise) {
								notificationTarget.BroadcastMessage("workoutExercisePostPhaseDidBegin", activeExercise_, SendMessageOptions.DontRequireReceiver);
								subState_ = WorkoutProcessingSubState.postexercise;
								delayTimer_ = activeExercise_.postExerciseDuration;
							} else {
								// Reached with subState_ at begin after the post delay.
								if (delayTimer_ <= 0f) {
									notificationTarget.BroadcastMessage("workoutExerciseDidEnd", activeExercise_, SendMessageOptions.DontRequireReceiver);
									if (exercisesEnumerator_.MoveNext()) {
										exerciseIndex_ += 1;
										// pauseDuration is read from the exercise that just ended,
										// before activeExercise_ moves to the next one.
										delayTimer_ = activeExercise_.pauseDuration;
										activeExercise_ = exercisesEnumerator_.Current;
										elapsedExerciseTime_ = 0f;
										activeStep_ = null;
										currentRep_ = 0;
									} else {
										// Completion leaves the processor idle, so begin can be
										// called again.
										state_ = WorkoutProcessingState.idle;
										subState_ = WorkoutProcessingSubState.begin;
										GameObject.Find("Application").BroadcastMessage("workoutDidComplete", activeWorkout_, SendMessageOptions.DontRequireReceiver);
										notificationTarget.BroadcastMessage("workoutDidEnd", activeWorkout_, SendMessageOptions.DontRequireReceiver);
									}	
								}
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Returns false and changes nothing unless idle. It relies on subState_ already being
		/// begin, as Awake, end and completion leave it. The enumerator moves atExercise + 1 times:
		/// atExercise 2 gives index 2 and the third exercise. An out-of-range or negative
		/// atExercise leaves the enumerator unmoved and exerciseIndex_ at -1.
		/// </summary>
		public bool begin(Workout workout, int atExercise = 0) {
			bool result = false;
			if (this.state_ == WorkoutProcessingState.idle) {
				exerciseIndex_ = -1;
				currentRep_ = 0;
				elapsedStepTime_ = 0f;
				totalElapsedTime_ = 0f;
				activeStep_ = null;
				activeWorkout_ = workout;
				activeStepWaitingToBegin_ = false;
				exercisesEnumerator_ = workout.session.exercises.GetEnumerator();
				int i = 0;
				if (atExercise < workout.session.exercises.Count) {
					while (i <= atExercise) {
						exercisesEnumerator_.MoveNext();
						exerciseIndex_ += 1;
						i += 1;
					}
				}
				activeExercise_ = exercisesEnumerator_.Current;
								
				state_ = WorkoutProcessingState.inprocess;
				result = true;
				
				notificationTarget.BroadcastMessage("workoutDidBegin", workout, SendMessageOptions.DontRequireReceiver);
				notificationTarget.BroadcastMessage("workoutDidBeginAtExercise", activeExercise_, SendMessageOptions.DontRequireReceiver);
			
			}
			return result;
		}
		
		/// <summary>
		/// Returns true even when not in process. While paused, FixedUpdate neither counts down
		/// delays nor advances steps.
		/// </summary>
		public bool pause() {
			bool result = true;
			if (state_ == WorkoutProcessingState.inprocess) {
				notificationTarget.BroadcastMessage("workoutDidPause", activeWorkout_, SendMessageOptions.DontRequireReceiver);
				state_ = WorkoutProcessingState.paused;
			} 
			return result;
		}	

		public bool resume() {
			bool result = true;
			if (state_ == WorkoutProcessingState.paused) {
				notificationTarget.BroadcastMessage("workoutDidResume", activeWorkout_, SendMessageOptions.DontRequireReceiver);
				state_ = WorkoutProcessingState.inprocess;
			} 
			return result;
		}
		
		/// <summary>
		/// Wraps to the first exercise: with 5 exercises and index 4, x becomes 0. end makes the
		/// processor idle so the following begin succeeds, and activeWorkout_ is kept for it.
		/// </summary>
		public void skipNextExercise() {
			int l = activeWorkout_.session.exercises.Count;
			int x = ( (exerciseIndex_+1) > (l-1) ) ? 0 : exerciseIndex_+1;
			this.end();
			notificationTarget.BroadcastMessage("workoutExerciseDidSkip", null, SendMessageOptions.DontRequireReceiver);
			this.begin(activeWorkout_, x);
		}
		
		public IEnumerator doSkipExercise(int dir) {
			yield return 0;
		}
		
		/// <summary>
		/// Clamps at the first exercise instead of wrapping.
		/// </summary>
		public void skipPrevExercise() {
			int x = ( exerciseIndex_-1 < 0 ) ? 0 : (exerciseIndex_ -1);
			this.end ();
			notificationTarget.BroadcastMessage("workoutExerciseDidSkip", null, SendMessageOptions.DontRequireReceiver);
			this.begin(activeWorkout_, x);
		}
		
		/// <summary>
		/// Listeners run synchronously during the broadcast and see the stopped state. The
		/// processor becomes idle only after they return. Returns false when already idle.
		/// </summary>
		public bool end() {
			bool result = false;
			if (state_ == WorkoutProcessingState.inprocess || state_ == WorkoutProcessingState.paused) {
				state_ = WorkoutProcessingState.stopped;
				result = true;

				subState_ = WorkoutProcessingSubState.begin;
				GameObject.Find("Application").BroadcastMessage("workoutDidEnd", activeWorkout_, SendMessageOptions.DontRequireReceiver);
				
				state_ = WorkoutProcessingState.idle;
			
				delayTimer_ = 0f;
			}
			return result;
		}
	}

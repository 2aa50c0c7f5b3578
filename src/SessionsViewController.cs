/*
 * Shows one workout name at a time, with left and right buttons stepping through workouts_ and
 * stopping at either end rather than wrapping.
 */
using System.Collections.Generic;
using JsonFx.Json;
using Qualcomm.Vuforia;
using UnityEngine;

public class SessionsViewController : MonoBehaviour {
	public SpriteText		workoutLabel;
	public UIScrollList		patternScrollList;
	public GameObject 		patternItemPrefab;
	
	private int 			workoutIdx_;
	private	List<Workout>   workouts_;
	
	public void Start() {
		workoutIdx_ = 0;
		workouts_ = new List<Workout>();
		
		workoutLabel.Text = "My Daily Workout";
	}
	
	public void workoutDidSelectLeftButton() {
		workoutIdx_ = ((workoutIdx_ - 1) < 0 ? 0 : workoutIdx_ - 1);
		if (workouts_.Count > 0)
			workoutLabel.Text = workouts_[workoutIdx_].session.name;
	}
	
	public void workoutDidSelectRightButton() {
		// With an empty list this sets the index to -1; the Count check skips the label, and the
		// left button brings it back to 0.
		workoutIdx_ = ((workoutIdx_ + 1) > (workouts_.Count - 1) ? (workouts_.Count - 1) : workoutIdx_ + 1);
		if (workouts_.Count > 0)
			workoutLabel.Text = workouts_[workoutIdx_].session.name;
	}
}

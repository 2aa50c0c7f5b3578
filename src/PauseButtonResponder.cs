/*
 * Fades the pause button in when a workout begins and out when it pauses or ends. The button
 * control is enabled only while the button is visible. Besides alpha, its z position moves to
 * −10.26679 when a workout begins, and fadeOutDidComplete returns it to 0 at start and after the
 * end fade.
 */
using UnityEngine;

public class PauseButtonResponder : MonoBehaviour
{	
	void Start()
	{
		// A fade with zero time hides the button immediately.
		iTween.FadeTo(gameObject, 0.0f, 0.0f);
		((UIButton) GetComponent("UIButton")).controlIsEnabled = false;
		fadeOutDidComplete();
	}

	void skinDidChange(AppSkin skin)
	{
	}
	
	void fadeOutDidComplete()
	{
		Vector3 pos = transform.position;
		pos.z = 0;
		transform.position = pos;
	}

	void workoutDidBegin(Workout ev)
	{
		Vector3 pos = transform.position;
		pos.z = -10.26679f;
		transform.position = pos;
		((UIButton) GetComponent("UIButton")).controlIsEnabled = true;
		iTween.FadeTo(gameObject, iTween.Hash("alpha", 0.6f, "time", 0.75f));
	}
	
	void workoutDidPause(Workout ev)
	{
		((UIButton) GetComponent("UIButton")).controlIsEnabled = false;
		iTween.FadeTo(gameObject, iTween.Hash("alpha", 0.0f, "time", 0.35f));
	}

	void workoutDidResume(Workout ev)
	{
		((UIButton) GetComponent("UIButton")).controlIsEnabled = true;
		iTween.FadeTo(gameObject, iTween.Hash("alpha", 0.6f, "time", 0.35f));
	}

	void workoutDidEnd(Workout ev)
	{
		((UIButton) GetComponent("UIButton")).controlIsEnabled = false;
		iTween.FadeTo(gameObject, iTween.Hash("alpha", 0, "time", 0.6f, "oncomplete", "fadeOutDidComplete", "oncompletetarget", gameObject));
	}
}

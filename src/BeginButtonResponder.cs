/*
 * Fades the begin button in and out around workouts and hides it while a menu is showing.
 * workoutInProcess_ keeps menu events from changing its alpha during a workout. On begin it fades
 * to transparent in 0.35 s, and fadeOutDidComplete then moves it to z 0. On end it returns to its
 * earlier depth and fades back in.
 */
using UnityEngine;

public class BeginButtonResponder : MonoBehaviour
{
	private bool workoutInProcess_;
	
	//* -----------------------------------------------
	private void Start()
	{
		workoutInProcess_ = false;
		// A zero-second FadeTo to alpha 1 makes the button fully opaque immediately.
		iTween.FadeTo(gameObject, 1, 0.0f);
	}
	
	//* -----------------------------------------------*
	private void skinDidChange(AppSkin skin)
	{
	}
	
	//* -----------------------------------------------
	private void fadeOutDidComplete()
	{
		Vector3 v = gameObject.transform.position;
		v.z = 0;
		gameObject.transform.position = v;
	}
	
	//* -----------------------------------------------
	private void menuWillAppear()
	{
	  	if(!workoutInProcess_)	
	  	{
			Color c = gameObject.renderer.material.color;
			c.a = 0.0f;
			gameObject.renderer.material.color = c;
		}
	}
	
	//* -----------------------------------------------
	private void menuWillDisappear()
	{
		if(!workoutInProcess_)	
		{
			Color c = gameObject.renderer.material.color;
			c.a = 1.0f;
			gameObject.renderer.material.color = c;
		}
	}
	
	//* -----------------------------------------------
	private void workoutDidBegin(Workout ev)
	{
		
		workoutInProcess_ = true;
		// Once the fade finishes, iTween calls fadeOutDidComplete on this object.
		iTween.FadeTo(gameObject, iTween.Hash("alpha", 0, "time", 0.35f, "oncomplete", "fadeOutDidComplete", "oncompletetarget", gameObject));
	}
	
	//* -----------------------------------------------
	private void workoutDidEnd(Workout ev)
	{
		workoutInProcess_ = false;
		Vector3 v = gameObject.transform.position;
		// Restores the depth before fading in again.
		v.z = -10.26679f;
		gameObject.transform.position = v;
		iTween.FadeTo(gameObject, iTween.Hash("alpha", 1f, "time", 0.35f));
	}
}

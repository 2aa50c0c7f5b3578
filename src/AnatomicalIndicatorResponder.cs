/*
 * Drives the breathing figure and lungs animations from workout and breathing-step events, and
 * controls the figure's opacity. Start caches the SuperSprite on this object and the idle, inhale
 * and exhale child sprites, which setOpacity and the step handlers depend on, then applies the
 * saved opacity. Inhale and exhale steps play the matching animation at a frame rate divided by
 * the step duration, so the motion stretches to fill the step. Pause and step-end events freeze
 * both animations; workoutDidEnd returns them to idle and frame 0.
 */
using UnityEngine;
using System.Collections;

public class AnatomicalIndicatorResponder : MonoBehaviour 
{
	
	public PackedSprite lungs;
	public UISlider opacitySlider;
	

	private bool inPrimaryPosition_;
	
	private SuperSprite sprite_;
	
	private PackedSprite idleSprite_;
	private PackedSprite inhaleSprite_;
	private PackedSprite exhaleSprite_;
	
	//* -----------------------------------------------
	private void Start () 
	{
		inPrimaryPosition_ = true;
		sprite_ = (SuperSprite)gameObject.GetComponent("SuperSprite");
		inhaleSprite_ = (PackedSprite)transform.FindChild("inhale").GetComponent("PackedSprite");
		exhaleSprite_ = (PackedSprite)transform.FindChild("exhale").GetComponent("PackedSprite");
	  idleSprite_ = (PackedSprite)transform.FindChild("idle").GetComponent("PackedSprite");
		
		// The slider is set from the stored option before didChangeOpacity reads it back, so the
		// sprites start at the saved alpha.
		opacitySlider.Value = UserOptionsManager.sharedManager.anatomicalOpacity;
		
		didChangeOpacity();
		

		sprite_.PlayAnim("idle");
		lungs.SetCurFrame(0);
		
		
	}
	
	/// <summary>
	/// Applies the alpha one frame later, then reports the same value to the ApplicationController
	/// found on the "Application" object.
	/// </summary>
	private IEnumerator updateOpacity(float opacity)
	{
		yield return 0;		
		setOpacity(opacity);
		
		((ApplicationController)GameObject.Find("Application").GetComponent("ApplicationController")).anatomicalOpacityDidChange(opacity);

		yield return 0;	
	}
	
	//* -----------------------------------------------
	private void didChangeOpacity()
	{
		StartCoroutine( updateOpacity(opacitySlider.Value) );
	}
	
	//* -----------------------------------------------
	private void OnMouseUp()
	{
		if(inPrimaryPosition_)
		{
			Debug.Log("anatomical indicator was pressed");
		}
	}
	
	//* -----------------------------------------------
	private IEnumerator showOptions()
	{
		
		
		// An inactive panel is opened at zero scale, activated, and given one frame before its
		// bring-in transition starts. An already active panel is dismissed instead.
		bool vis = transform.FindChild("optionsPanel").gameObject.active;
		
		if(!vis)
		{
			transform.FindChild("optionsPanel").transform.localScale = new Vector3(0,0,0);
			transform.FindChild("optionsPanel").gameObject.SetActiveRecursively(true);
		
			yield return 1;
			
			UIPanel panel = (UIPanel)transform.FindChild("optionsPanel").GetComponent("UIPanel");
			panel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
		}
		else 		
		{	
			
				
			
			UIPanel panel = (UIPanel)transform.FindChild("optionsPanel").GetComponent("UIPanel");
			panel.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
			
		}
		
		
	}
	
	//* -----------------------------------------------
	public void setOpacity(float v)
	{
		// Keeps the RGB of the inhale sprite's material and changes only alpha, then writes that
		// same colour to all three state sprites.
		Color color = inhaleSprite_.renderer.material.color;
		color.a = v;
		idleSprite_.renderer.material.color = color;
		inhaleSprite_.renderer.material.color = color;
		exhaleSprite_.renderer.material.color = color;
	}
	
	//* -----------------------------------------------
	private void visualCueIsPrimary()
	{
		inPrimaryPosition_ = true;
	}
	
	//* -----------------------------------------------
	private void visualCueIsSecondary()
	{
		// Leaving the primary position also dismisses the options panel if it is open.
		inPrimaryPosition_ = false;
		
		if(transform.FindChild("optionsPanel").gameObject.active)
		{
		
			UIPanel panel = (UIPanel)transform.FindChild("optionsPanel").GetComponent("UIPanel");
			panel.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
		}
	}
	
	//* -----------------------------------------------
	private void workoutDidBegin(Workout ev)
	{
	}
	
	//* -----------------------------------------------
	private void workoutDidPause(Workout ev)
	{
		sprite_.PauseAnim();
		lungs.PauseAnim();
	}
	
	//* -----------------------------------------------
	private void workoutDidEnd(Workout ev)
	{
		sprite_.PlayAnim("idle");
		lungs.StopAnim();
		lungs.SetCurFrame(0);
	}
	
	//* -----------------------------------------------
	private void inhaleStepDidBegin(InhaleActivity ev)
	{
		
		
		sprite_.PlayAnim("inhale");
		// The frame rate is inversely proportional to the step's duration, so a longer inhale
		// plays more slowly.
		inhaleSprite_.SetFramerate( 23 / ev.duration );
		
		lungs.PlayAnim("inhale");
		// Example: a 4-second inhale sets the lungs to 24 / 4 = 6 frames per second.
		lungs.SetFramerate( 24 / ev.duration );
		
	}
	
	//* -----------------------------------------------
	private void inhaleStepDidEnd(InhaleActivity ev)
	{
		sprite_.PauseAnim();
		lungs.PauseAnim();
	}
	
	//* -----------------------------------------------
	private void exhaleStepDidBegin(ExhaleActivity ev)
	{
		sprite_.PlayAnim("exhale");
		exhaleSprite_.SetFramerate( 21/ ev.duration );
		
		// For exhale, the lungs replay their inhale animation backwards at the same
		// duration-scaled rate.
		lungs.PlayAnimInReverse("inhale");
		lungs.SetFramerate( 24 / ev.duration );
		
	}
	
	//* -----------------------------------------------
	private void exhaleStepDidEnd(ExhaleActivity ev)
	{
		sprite_.PauseAnim();
		lungs.PauseAnim();
	}


}

/*
 * Toggles the menu panel when its title is selected. Opening broadcasts "menuWillAppear", starts
 * the forward transition and sends "menuDidAppear" half a second later. Closing mirrors this with
 * "menuWillDisappear", the dismiss transition and a delayed "menuDidDisappear". menuVisible_ holds
 * the state and starts closed.
 */
using UnityEngine;
using System.Collections;

public class MenuBarResponder : MonoBehaviour
{
	public Camera menuCamera;

	bool menuVisible_;

	void Start ()
	{
		menuVisible_ = false;
	}

	IEnumerator notifyMenuEvent(bool open)
	{
		// A fixed 0.5 s delay that is not read from the transition itself.
		yield return new WaitForSeconds(0.5f);
		
		if (open) {
			((ApplicationController)GameObject.Find("Application").GetComponent("ApplicationController")).notificationTarget.BroadcastMessage("menuDidAppear", SendMessageOptions.DontRequireReceiver);
		} else {
			((ApplicationController)GameObject.Find("Application").GetComponent("ApplicationController")).notificationTarget.BroadcastMessage("menuDidDisappear", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	
	void didSelectMenuTitle()
	{		
		if (!menuVisible_) {
			((ApplicationController)GameObject.Find("Application").GetComponent("ApplicationController")).notificationTarget.BroadcastMessage("menuWillAppear", SendMessageOptions.DontRequireReceiver);
			StartCoroutine(notifyMenuEvent(true));
			menuVisible_ = true;
			UIPanel menu = (UIPanel)transform.FindChild("menuPanel").GetComponent("UIPanel");
			menu.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
			return;
		} 
		else if (menuVisible_) {	
			menuVisible_ = false;
			((ApplicationController)GameObject.Find("Application").GetComponent("ApplicationController")).notificationTarget.BroadcastMessage("menuWillDisappear", SendMessageOptions.DontRequireReceiver);
			
			UIPanel menu = (UIPanel)transform.FindChild("menuPanel").GetComponent("UIPanel");
			menu.StartTransition(UIPanelManager.SHOW_MODE.DismissBack);
			StartCoroutine(notifyMenuEvent(false));
		}
	}
}

/*
 * Controls the main camera's blur and fade. Blur is enabled while the menu is shown and disabled
 * when it goes. When the fade-in completes, the fade plane is deactivated and
 * "mainCameraFadeDidComplete" is broadcast. Start records the culling mask, disables the detail
 * render camera and turns blur off.
 */
using UnityEngine;

public class MainCameraResponder : MonoBehaviour
{
	public GameObject instructor;
	public GameObject detailTextureRenderer;
	
	int initialCullingMask;
	bool firstTime = true;
	
	void Start()
	{
		initialCullingMask = gameObject.GetComponent<Camera>().cullingMask;
		detailTextureRenderer.GetComponent<Camera>().enabled = false;
		menuWillDisappear();
	}
	
	void onCompleteFadeIn()
	{
		gameObject.transform.FindChild("FadePlane").gameObject.SetActiveRecursively(false);
		((ApplicationController)GameObject.Find("Application").GetComponent("ApplicationController")).notificationTarget.BroadcastMessage("mainCameraFadeDidComplete", SendMessageOptions.DontRequireReceiver);
	}
	
	void poseInfoWillDisappear()
	{
	}
	
	void menuWillAppear()
	{
		Camera cam = gameObject.GetComponent<Camera>();
		
		cam.GetComponent<BlurEffect>().enabled = true;
	}
	
	void menuWillDisappear()
	{
		if (firstTime) {
			firstTime = false;
		}
		
		Camera cam = gameObject.GetComponent<Camera>();
		
		cam.GetComponent<BlurEffect>().enabled = false;
	}
}

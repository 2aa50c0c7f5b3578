/*
 * Enables this object's Camera component when the scene starts.
 */
using UnityEngine;

public class MenuCameraResponder : MonoBehaviour
{
	public GameObject instructor;
	
	void Start()
	{	
		gameObject.GetComponent<Camera>().enabled = true;
	}

	void mainCameraFadeDidComplete() 
	{
	}
}

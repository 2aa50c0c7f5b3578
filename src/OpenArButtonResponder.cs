/*
 * Hides this button and disables its collider once the AR view is entered, and restores both on
 * exit. Its material alpha drops to 0 while the menu is shown and returns to 1 afterwards.
 */
using UnityEngine;

public class OpenArButtonResponder : MonoBehaviour {

	
	void enterArButtonHit()
	{
		GetComponent<MeshRenderer>().enabled = false;
		GetComponent<BoxCollider>().enabled = false;
	}
	
	void exitARButtonHit()
	{
		GetComponent<MeshRenderer>().enabled = true;
		GetComponent<BoxCollider>().enabled = true;
	}

	private void menuWillAppear()
	{
		Color c = gameObject.renderer.material.color;
		c.a = 0;
		gameObject.renderer.material.color = c;
	}
		

	private void menuWillDisappear()
	{
		Color c = gameObject.renderer.material.color;
		c.a = 1;
		gameObject.renderer.material.color = c;
		
	}
}

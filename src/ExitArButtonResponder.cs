using UnityEngine;

public class ExitArButtonResponder : MonoBehaviour {

	
	void enterArButtonHit()
	{
		((MeshRenderer)GetComponent<MeshRenderer>()).enabled = true;
		((BoxCollider)GetComponent<BoxCollider>()).enabled = true;
	}
	
	void exitARButtonHit()
	{
		((MeshRenderer)GetComponent<MeshRenderer>()).enabled = false;
		((BoxCollider)GetComponent<BoxCollider>()).enabled = false;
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

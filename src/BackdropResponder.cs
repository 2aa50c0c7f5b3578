/*
 * Replaces this object's GUITexture image with the backdrop of each newly applied skin.
 */
using UnityEngine;

public class BackdropResponder : MonoBehaviour
{
	private void skinDidChange(AppSkin skin)
	{
		((GUITexture)gameObject.GetComponent("GUITexture")).texture = skin.backdrop;
	}
}

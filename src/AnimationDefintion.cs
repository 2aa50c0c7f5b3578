/*
 * Serializable pair of an animation name and an integer direction.
 */
using UnityEngine;

[System.Serializable]
public class AnimationDefintion {

	public string animName;
	public int animDir;

}

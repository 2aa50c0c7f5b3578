/*
 * Serializable audio clips for one language: prep, inhale, exhale and exit clips.
 */
using UnityEngine;

[System.Serializable]
public class VoiceOverSet {

	public string language ;
	public AudioClip prepClip;
	public AudioClip[] inhaleClips;
	public AudioClip[] exhaleClips;
	public AudioClip exitClip;
	
}

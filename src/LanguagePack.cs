/*
 * Holds one language's interface strings as inspector-set public fields, with languageName naming
 * the pack. Plain string fields hold single labels, and the array fields hold lists of detail
 * lines that share a prefix with a single label. The class has no logic of its own.
 */
using UnityEngine;

/// <summary>
/// ExecuteInEditMode makes the component run in the editor as well as in play mode.
/// </summary>
[ExecuteInEditMode]
public class LanguagePack : MonoBehaviour {
	public string languageName;

	public string info_pranayama;
	public string info_breathing;
	public string info_exercise;
	public string info_music;
	public string info_animation;
	
	public string beginner;
	public string intermediate;
	public string advanced;
	public string addCustomSession;
	public string breathsPerMin;
	public string inhale;
	public string retain;
	public string exhale;
	public string sustain;
	public string create;
	public string newSessionName;
	public string paused;
	public string counts;
	public string reset;
	public string timeSpent;
	public string atLevel;
	public string style;
	public string foregroundVolume;
	public string backgroundVolume;
	public string chimeBetweenExercises;
	public string chimeAtEndOfWorkout;
	public string buyFullVersion;
	public string bhu;
	public string bri;
	public string dhan;
	public string flo;
	public string pav;
	public string sha;
	public string ust;
	public string utk;
	public string veer;
	/// <summary>
	/// Each array pairs with the single string of the same prefix above, for example bhuDetail with
	/// bhu; array lengths are set in the inspector.
	/// </summary>
	public string[] bhuDetail;
	public string[] briDetail;
	public string[] dhanDetail;
	public string[] floDetail;
	public string[] pavDetail;
	public string[] shaDetail;
	public string[] ustDetail;
	public string[] utkDetail;
	public string[] veerDetail;
	public string language;
	public string blogError;
	public string easy;
	public string normal;
	public string noLoginText;
	public string username;
	public string password;
	public string starting;
	public string submit;
}

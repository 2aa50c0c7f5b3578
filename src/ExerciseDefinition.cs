/*
 * Component holding one exercise's setup: lookup and Sanskrit names, sprite frame, walk cycles and
 * animations before and after, animation lists per breath phase, voice-over sets per language, and
 * cameras.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class ExerciseDefinition : MonoBehaviour {
	
	public string lookupName;
	public string sanskritName;
	public int spriteFrameIndex;
	public int preExerciseWalkCycles;
	public string preWalkAnimation;
	public string preExerciseAnim;
	public int preAnimDirection;
	public bool skipFirstInhale;
	public AnimationDefintion[] inhales;
	public AnimationDefintion[] exhales;
	public AnimationDefintion[] retains;
	public AnimationDefintion[] sustains;
	public string postExerciseAnim;
	public int postAnimDirection;
	public int postExerciseWalkCycles;
	public string postWalkAnimation;
	public VoiceOverSet[] voiceOverSets;
	public List<GameObject> cameras;
}

/*
 * Turns a ring of cue objects between three spots (primary, left and right) with iTween, along
 * named paths looked up through iTweenPath. primaryCue_ indexes the cue now at the primary spot.
 * Each rotation sends that cue and its two ring neighbours along their paths over
 * animationDuration, steps the index with wraparound, and then broadcasts visualCueIsPrimary to
 * the new primary and visualCueIsSecondary to every other cue. Only three cues move per turn.
 */
using UnityEngine;

public class VisualCueRotisserie : MonoBehaviour {

  public float animationDuration;
  
  public Transform primaryCueTarget;
  public Transform leftCueTarget;
  public Transform rightCueTarget;
  
  public GameObject[] cue;
  
  private int primaryCue_ = 0;
  private RaycastHit hitDetection_;
  
	// Use this for initialization
	void Start () {
		primaryCue_ = 0;
    hitDetection_ = new RaycastHit();
    // this is to get around an unused var warning
    hitDetection_.ToString();
	}
  
	// Update is called once per frame
	void Update () {
	}
  
  void rotateLeft() {
    // iTween the cues down the appropriate path...
    iTween.MoveTo(cue[primaryCue_], iTween.Hash("path", iTweenPath.GetPath("primaryToLeft"), "time", animationDuration));
    // Forward neighbours wrap by a single subtraction. With 3 cues and primary 2, the +1 neighbour
    // is index 0 and the +2 neighbour is index 1.
    iTween.MoveTo( cue[(primaryCue_ + 1  < cue.Length ? primaryCue_ + 1 : primaryCue_ + 1 - cue.Length)], iTween.Hash("path", iTweenPath.GetPath("leftToRight"), "time", animationDuration));
    iTween.MoveTo( cue[(primaryCue_ + 2  < cue.Length ? primaryCue_ + 2 : primaryCue_ + 2 - cue.Length)], iTween.Hash("path", iTweenPath.GetPath("rightToPrimary"), "time", animationDuration));
    
    // decrement...
    primaryCue_--;
    // Wraps below zero to the last index. With 3 cues and primary 0, the new primary is 2, the
    // same cue that rightToPrimary just moved in (0 + 2).
    if (primaryCue_ < 0) {
      primaryCue_ = cue.Length - 1;
    }
    
    for (int i = 0; i < cue.Length; ++i) {
      cue[i].BroadcastMessage((i == primaryCue_ ? "visualCueIsPrimary" : "visualCueIsSecondary"), SendMessageOptions.DontRequireReceiver);
    }
  }
  
  void rotateRight() {
    // iTween the cues down the appropriate path...
    iTween.MoveTo(cue[primaryCue_], iTween.Hash("path", iTweenPath.GetPath("primaryToRight"), "time", animationDuration));
    iTween.MoveTo( cue[(primaryCue_ - 1  >= 0 ? primaryCue_ - 1 : primaryCue_ - 1 + cue.Length)], iTween.Hash("path", iTweenPath.GetPath("rightToLeft"), "time", animationDuration));
    iTween.MoveTo( cue[(primaryCue_ - 2  >= 0 ? primaryCue_ - 2 : primaryCue_ - 2 + cue.Length)], iTween.Hash("path", iTweenPath.GetPath("leftToPrimary"), "time", animationDuration));
    
    // increment...
    primaryCue_++;
    // With 3 cues and primary 2, the index wraps to 0, which is the cue sent along leftToPrimary
    // (2 - 2 = 0).
    if (primaryCue_ > cue.Length - 1) {
      primaryCue_ = 0;
    }
    
    for (int i = 0; i < cue.Length; ++i) {
      cue[i].BroadcastMessage((i == primaryCue_ ? "visualCueIsPrimary" : "visualCueIsSecondary"), SendMessageOptions.DontRequireReceiver);
    }
  }
}

/*
 * Settings panel for audio, delay and language. Start takes the sound packs from
 * ApplicationController and fills indexes, labels, toggles and sliders from
 * UserOptionsManager.sharedManager; panelDidBecomeActive refreshes them each time the menu shows
 * the panel. Left and right handlers step wrap-around indexes and report the new choice to
 * ApplicationController, and the delay handlers also store it in sharedManager. Volume and chime
 * controls forward their values to ApplicationController.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MusicViewController : MonoBehaviour
{
    public SpriteText languageText;
	public SpriteText languageValue;
    public SpriteText styleText;
    public SpriteText foregroundVolText;
    public SpriteText backgroundVolText;
    public SpriteText chimeBetweenExercisesText;
    public SpriteText chimeAtEndOfWorkoutText;
	public SpriteText sceneLabel;
	public SpriteText musicLabel;
	
	public UISlider foregroundVol;
	public UISlider backgroundVol;
	
	public UIStateToggleBtn chimeAtEnd;
	public UIStateToggleBtn chimeBetween;
	public UIStateToggleBtn voiceCues;
	
	public SpriteText delayLabel;
	int musicIdx_;
	/// <summary>
	/// Sound packs held by ApplicationController; musicIdx_ indexes into this array.
	/// </summary>
	SoundPack[] soundPacks_;
	List<string> choices_;

	int langIdx_;
	List<string> languageChoices_;
	
	/// <summary>
	/// Delay in seconds, kept between 2 and 120 by the arrow handlers.
	/// </summary>
	int delayIdx_;
    	
    public void Start() {
		soundPacks_ = ((ApplicationController)GameObject.Find("Application").GetComponent("ApplicationController")).soundPacks;
		musicIdx_ = soundPackIndexFromName(UserOptionsManager.sharedManager.musicStyle);
		musicLabel.Text = soundPacks_[musicIdx_].packName;
		
		delayIdx_ = UserOptionsManager.sharedManager.delay;
		// A stored delay below 2 is raised to 2 and written back, matching the lower end of the
		// cycle.
		if(delayIdx_ < 2) {
			delayIdx_ = UserOptionsManager.sharedManager.delay = 2;
		}
		delayLabel.Text = delayIdx_ + " sec";
		
		languageChoices_ = new List<string>();
		languageChoices_.Add("english");
		languageChoices_.Add("deutsch");
		
		// espanol is only offered outside free mode, so positions shift between modes. Example:
		// francais is index 2 in free mode and 3 otherwise. languageIndexFromName matches by name
		// for this reason.
		if(((ApplicationController)GameObject.Find("Application").GetComponent("ApplicationController")).appFeatureMode != AppFeatureMode.free) {
			languageChoices_.Add("espanol");
		}
		
		languageChoices_.Add("francais");
		languageChoices_.Add("nederlandse");
		languageChoices_.Add("italiano");
		
		langIdx_ = languageIndexFromName(UserOptionsManager.sharedManager.language);
		languageValue.Text = languageChoices_[langIdx_];
		
		// Chime options are stored as ints with 1 meaning on, voice cues as a bool; toggles use
		// the state names "Checked" and "Unchecked".
		chimeAtEnd.SetToggleState(UserOptionsManager.sharedManager.chimeAtEndOfWorkout == 1 ? "Checked" : "Unchecked");
		chimeBetween.SetToggleState(UserOptionsManager.sharedManager.chimeBetweenExercise == 1 ? "Checked" : "Unchecked");
		voiceCues.SetToggleState(UserOptionsManager.sharedManager.voiceOverEnabled ? "Checked" : "Unchecked");
		
        foregroundVol.Value = UserOptionsManager.sharedManager.foregroundVolume;
        backgroundVol.Value = UserOptionsManager.sharedManager.backgroundVolume;
    }
    
    /// <summary>
    /// Reached through the menu's panelDidBecomeActive broadcast; relabels in the current language
    /// and reloads every control from the shared options.
    /// </summary>
    public void panelDidBecomeActive(UIPanel panel) {
		languageDidChange(((ApplicationController)GameObject.Find("Application").GetComponent("ApplicationController")).activeLanguage);
		
		StartCoroutine(brokenSliderFix());
		
		chimeAtEnd.SetToggleState(UserOptionsManager.sharedManager.chimeAtEndOfWorkout == 1 ? "Checked" : "Unchecked");
		chimeBetween.SetToggleState(UserOptionsManager.sharedManager.chimeBetweenExercise == 1 ? "Checked" : "Unchecked");
		voiceCues.SetToggleState(UserOptionsManager.sharedManager.voiceOverEnabled ? "Checked" : "Unchecked");
		
        foregroundVol.Value = UserOptionsManager.sharedManager.foregroundVolume;
        backgroundVol.Value = UserOptionsManager.sharedManager.backgroundVolume;
		
		delayIdx_ = UserOptionsManager.sharedManager.delay;
		delayLabel.Text = delayIdx_ + " sec";
    }
	
	/// <summary>
	/// Sets the slider values now and again one frame later; yielding any non-instruction value
	/// waits a frame.
	/// </summary>
	IEnumerator brokenSliderFix() {
		foregroundVol.Value = UserOptionsManager.sharedManager.foregroundVolume;
        backgroundVol.Value = UserOptionsManager.sharedManager.backgroundVolume;
		yield return 1;
		foregroundVol.Value = UserOptionsManager.sharedManager.foregroundVolume;
        backgroundVol.Value = UserOptionsManager.sharedManager.backgroundVolume;
	}
    
    void languageDidChange(LanguagePack newLang) {
        languageText.Text = newLang.language;
        styleText.Text = newLang.style;
        foregroundVolText.Text = newLang.foregroundVolume;
        backgroundVolText.Text = newLang.backgroundVolume;
        chimeBetweenExercisesText.Text = newLang.chimeBetweenExercises;
        chimeAtEndOfWorkoutText.Text = newLang.chimeAtEndOfWorkout;
    }
	
	void appIsReady() {
        foregroundVol.Value = UserOptionsManager.sharedManager.foregroundVolume;
        backgroundVol.Value = UserOptionsManager.sharedManager.backgroundVolume;
		chimeBetween.SetToggleState(UserOptionsManager.sharedManager.chimeBetweenExercise == 1 ? "Checked" : "Unchecked");
		voiceCues.SetToggleState(UserOptionsManager.sharedManager.voiceOverEnabled ? "Checked" : "Unchecked");
		delayIdx_ = UserOptionsManager.sharedManager.delay;
		musicIdx_ = soundPackIndexFromName(UserOptionsManager.sharedManager.musicStyle);
	}

	/// <summary>
	/// Returns the first matching position; an unknown name falls back to 0, the first entry.
	/// </summary>
	int languageIndexFromName(string nm) {
		int idx = -1;
		for(int i = 0; idx == -1 && i < languageChoices_.Count; i++) {
			if(languageChoices_[i] == nm) {
				idx = i;
			}
		}
		return idx < 0 ? 0 : idx;
	}

	/// <summary>
	/// Returns -1 when no pack has that name.
	/// </summary>
	int soundPackIndexFromName(string nm) {
		int idx = -1;
		for(int i = 0; idx == -1 && i < soundPacks_.Length; i++) {
			if(soundPacks_[i].packName == nm) {
				idx = i;
			}
		}
		return idx;
	}
	
	public void delayDidSelectRight() {
		// Steps up and wraps past 120 back to 2: 119 gives 120, 120 gives 2.
		delayIdx_ = delayIdx_ + 1 > 120 ? 2 : delayIdx_ + 1;
		delayLabel.Text = delayIdx_ + " sec";
		UserOptionsManager.sharedManager.delay = delayIdx_;
		((ApplicationController)GameObject.Find("Application").GetComponent("ApplicationController")).delayDidChange(delayIdx_);
	}
	
	public void delayDidSelectLeft() {
		// Steps down and wraps below 2 to 120: 3 gives 2, 2 gives 120.
		delayIdx_ = delayIdx_ - 1 < 2 ? 120 : delayIdx_ - 1;
		delayLabel.Text = delayIdx_ + " sec";
		UserOptionsManager.sharedManager.delay = delayIdx_;
		((ApplicationController)GameObject.Find("Application").GetComponent("ApplicationController")).delayDidChange(delayIdx_);
	}

	public void languageDidSelectLeftButton() {
		// Wraps from the first language to the last.
		langIdx_ = langIdx_ - 1 < 0 ? languageChoices_.Count - 1 : langIdx_ - 1;
		languageValue.Text = languageChoices_[langIdx_];
		((ApplicationController)GameObject.Find("Application").GetComponent("ApplicationController")).languageDidChange(languageChoices_[langIdx_]);
	}

	public void languageDidSelectRightButton() {
		// Wraps from the last language back to the first.
		langIdx_ = langIdx_ + 1 > languageChoices_.Count - 1 ? 0 : langIdx_ + 1;
		languageValue.Text = languageChoices_[langIdx_];
		((ApplicationController)GameObject.Find("Application").GetComponent("ApplicationController")).languageDidChange(languageChoices_[langIdx_]);
	}
	
	public void musicDidSelectLeftButton() {
		// Wraps from the first pack to the last.
		musicIdx_ = musicIdx_ - 1 < 0 ? soundPacks_.Length - 1 : musicIdx_ - 1;
		musicLabel.Text = soundPacks_[musicIdx_].packName;
		((ApplicationController)GameObject.Find("Application").GetComponent("ApplicationController")).musicStyleDidChange(soundPacks_[musicIdx_].packName);
	}

	public void musicDidSelectRightButton() {
		musicIdx_ = musicIdx_ + 1 > soundPacks_.Length - 1 ? 0 : musicIdx_ + 1;
		musicLabel.Text = soundPacks_[musicIdx_].packName;
		((ApplicationController)GameObject.Find("Application").GetComponent("ApplicationController")).musicStyleDidChange(soundPacks_[musicIdx_].packName);
	}

	/// <summary>
	/// Reports the volume one frame later, then yields once more.
	/// </summary>
	IEnumerator propagateForegroundChange(float v) {
		yield return 0;
		((ApplicationController)GameObject.Find("Application").GetComponent("ApplicationController")).foregroundVolumeDidChange(v);
		yield return 0;
	}
	
	void didChangeForegroundVolumeRight() {
		// Steps by 0.1 and reports the value read back from the slider after the change.
		foregroundVol.Value += .1f;
		((ApplicationController)GameObject.Find("Application").GetComponent("ApplicationController")).foregroundVolumeDidChange(foregroundVol.Value);
	}
	
	void didChangeForegroundVolumeLeft() {
		foregroundVol.Value -= .1f;
		((ApplicationController)GameObject.Find("Application").GetComponent("ApplicationController")).foregroundVolumeDidChange(foregroundVol.Value);
	}

	void didChangeBackgroundVolumeRight() {
		backgroundVol.Value += .1f;
		((ApplicationController)GameObject.Find("Application").GetComponent("ApplicationController")).backgroundVolumeDidChange(backgroundVol.Value);
	}
	
	void didChangeBackgroundVolumeLeft() {
		backgroundVol.Value -= .1f;
		((ApplicationController)GameObject.Find("Application").GetComponent("ApplicationController")).backgroundVolumeDidChange(backgroundVol.Value);
	}

	IEnumerator propagateBackgroundChange(float v) {
		yield return 0;
		((ApplicationController)GameObject.Find("Application").GetComponent("ApplicationController")).backgroundVolumeDidChange(v);
		yield return 0;
	}
	
	/// <summary>
	/// Coroutines can only start on an active object, so an inactive panel reports the volume at
	/// once instead of a frame later.
	/// </summary>
	public void didChangeBackgroundVolume() {
		if(gameObject.active) {
			StartCoroutine(propagateBackgroundChange(backgroundVol.Value));
		} else {
			((ApplicationController)GameObject.Find("Application").GetComponent("ApplicationController")).backgroundVolumeDidChange(backgroundVol.Value);
		}
	}
	
	public void didSelectPlaySample() {
	}
	
	/// <summary>
	/// Reports true when the toggle's state name is "Checked".
	/// </summary>
	public void chimeAtEndDidChange() {
		((ApplicationController)GameObject.Find("Application").GetComponent("ApplicationController")).chimeAtEndOfWorkoutDidChange(chimeAtEnd.StateName == "Checked");
	}
	
	public void chimeBetweenDidChange() {
		((ApplicationController)GameObject.Find("Application").GetComponent("ApplicationController")).chimeBetweenExerciseDidChange(chimeBetween.StateName == "Checked");
	}
	
	public void voiceCueDidChange() {
		((ApplicationController)GameObject.Find("Application").GetComponent("ApplicationController")).voiceBetweenExerciseDidChange(voiceCues.StateName == "Checked");
	}
}

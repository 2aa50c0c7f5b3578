/*
 * Plays the breathing soundtrack. samplesForHash turns each breathing-step event into a timed list
 * of clips from soundPack, and playSamples runs that list in order. For each sample, playSamples
 * adds a new AudioSource and hands it to playClip through the sample's "source" key, then waits
 * the sample's outpoint before moving on; playClip configures the source, plays it and finally
 * destroys it. A looping background track is queued when a workout begins or resumes, or the sound
 * pack changes. Volume changes reach playing sources through the dirty flags, and audioEnabled_
 * gates the sample and clip coroutines.
 */
using UnityEngine;
using System.Collections;

public class AudioResponder : MonoBehaviour
{
  public AudioClip endOfExerciseClip;
  public AudioClip endOfWorkoutClip;


  //* -----------------------------------------------*
  private void Start()
  {
    listenToDelay = false;
  }

  //* -----------------------------------------------*
  private void workoutExerciseDidBegin(WorkoutExercise ev)
  {
  }

  //* -----------------------------------------------*
  private void workoutExercisePostPhaseDidBegin(WorkoutExercise activeExercise)
	{
		// listenToDelay allows the between-exercise chime. It is set when the exercise name lacks
		// "sha" at breathingDifficulty 1, or lacks "bhu" at breathingDifficulty 0. The pre-phase
		// handler clears it again.
		if((!activeExercise.name.Contains("sha") && UserOptionsManager.sharedManager.breathingDifficulty == 1) || (!activeExercise.name.Contains("bhu") && UserOptionsManager.sharedManager.breathingDifficulty == 0))
			listenToDelay = true;
		}
	
	//* -----------------------------------------------*
	private void workoutExercisePrePhaseDidBegin(WorkoutExercise activeExercise)
	{
		listenToDelay = false;
	}

  //* -----------------------------------------------*
  private void workoutDidPause(Workout ev)
  {
    StartCoroutine(fadeMasterAudio());
  }

  //* -----------------------------------------------*
  private void workoutDidResume(Workout ev)
  {
    // Restores listener volume and re-enables audio, then restarts the background loop by stopping
    // any background source and queuing a fresh one.
    AudioListener.volume = 1.0f;
    audioEnabled_ = true;
    killAllBackgroundAudio();
    queueBackgroundAudio();
  }

  //* -----------------------------------------------*
  private void workoutDidEnd(Workout ev)
  {
    // Audio is disabled before killAllAudio destroys the sources and stops every coroutine.
    audioEnabled_ = false;
    killAllAudio();
  }

  //* -----------------------------------------------
  private AudioClip clipForStepType(ActivityStep step, string type)
  {
    // Fade clips use the long variant when the step lasts more than 5 seconds. The "1pt25" segment
    // is only defined for the two retain kinds, and any unmatched step kind or segment name
    // returns null.
    AudioClip clip = null;

    if (step is InhaleActivity)
    {
      if (type == "fadein")
        clip = step.duration > 5.0f ? soundPack.inhaleLongFadeIn : soundPack.inhaleShortFadeIn;
      else if (type == "fadeout")
        clip = step.duration > 5.0f ? soundPack.inhaleLongFadeOut : soundPack.inhaleShortFadeOut;
      else if (type == "loop")
        clip = soundPack.inhaleLoop;
    }

    if (step is InhaleRetainActivity)
    {
      if (type == "fadein")
        clip = step.duration > 5.0f ? soundPack.inhaleRetainLongFadeIn : soundPack.inhaleRetainShortFadeIn;
      else if (type == "fadeout")
        clip = step.duration > 5.0f ? soundPack.inhaleRetainLongFadeOut : soundPack.inhaleRetainShortFadeOut;
      else if (type == "loop")
        clip = soundPack.inhaleRetainLoop;
      else if (type == "1pt25")
        clip = soundPack.inhaleRetain1pt25;
    }

    if (step is ExhaleActivity)
    {
      if (type == "fadein")
        clip = step.duration > 5.0f ? soundPack.exhaleLongFadeIn : soundPack.exhaleShortFadeIn;
      else if (type == "fadeout")
        clip = step.duration > 5.0f ? soundPack.exhaleLongFadeOut : soundPack.exhaleShortFadeOut;
      else if (type == "loop")
        clip = soundPack.exhaleLoop;
    }

    if (step is ExhaleRetainActivity)
    {
      if (type == "fadein")
        clip = step.duration > 5.0f ? soundPack.exhaleRetainLongFadeIn : soundPack.exhaleRetainShortFadeIn;
      else if (type == "fadeout")
        clip = step.duration > 5.0f ? soundPack.exhaleRetainLongFadeOut : soundPack.exhaleRetainShortFadeOut;
      else if (type == "loop")
        clip = soundPack.exhaleRetainLoop;
      else if (type == "1pt25")
        clip = soundPack.exhaleRetain1pt25;
    }

    return clip;
  }

  //* -----------------------------------------------*
  private ArrayList samplesForHash(ActivityStep step, Hashtable hash)
  {
    // Builds the clip timeline for one step. A step longer than 1.25 s gets a fade-in, a run of
    // 1.25 s loops and a fade-out; a shorter step gets a single "1pt25" clip. Each entry's
    // outpoint is how long playSamples waits before starting the next entry.
    ArrayList samples = new ArrayList();
    float looptime = 0;
    if (step.duration > 1.25)
    {
      samples.Add(iTween.Hash(
          "clip", clipForStepType(step, "fadein"),
          "fadestyle", "none",
          "outpoint", step.duration <= 5.0 ? 1.0f : 2.0f,
          "vol", 1.0f));
      // Reserves time for both fades, 1.25 s each up to 5 s and 2.25 s each above, and fills the
      // rest with whole loops. Example: duration 4 leaves 4 - 2.5 = 1.5, giving one loop and a
      // schedule of 1.0 + 1.25 + 1.0 = 3.25 s. Duration 8 leaves 8 - 4.5 = 3.5, giving two loops
      // and 2.0 + 2.5 + 2.0 = 6.5 s.
      looptime = step.duration - (step.duration <= 5.0 ? 1.25f : 2.25f) * 2;
      // A negative remainder, such as duration 2 giving -0.5, casts to 0, so no loop entries are
      // added.
      int loopCount = (int)(looptime / 1.25f);
      for (int i = 0; i < loopCount; i++)
      {
        samples.Add(iTween.Hash(
            "clip", clipForStepType(step, "loop"),
            "fadestyle", "none",
            "outpoint", 1.25f,
            "vol", 1.0f));
      }

      samples.Add(iTween.Hash(
          "clip", clipForStepType(step, "fadeout"),
          "fadestyle", "none",
          "outpoint", step.duration <= 5.0 ? 1.0f : 2.0f,
          "vol", 1.0f));
    }
    else
    {
      // Any step of 1.25 s or less falls under 5 s, so this single entry always gets a 1.0 s
      // outpoint.
      samples.Add(iTween.Hash(
          "clip", clipForStepType(step, "1pt25"),
          "fadestyle", "none",
          "outpoint", step.duration <= 5.0 ? 1.0f : 2.0f,
          "vol", 1.0f));
    }

    return samples;
  }

  //* -----------------------------------------------*
  private void inhaleStepDidBegin(InhaleActivity ev)
  {
	// Each step handler starts its own playSamples coroutine, so a new step's clips begin even
	// while the previous step's list is still running.
	Hashtable hash = iTween.Hash(	"fadestyle", "none",
									"outpoint", 1.0f,
									"vol", 1.0f);
	ArrayList hashes = samplesForHash(ev, hash);
									
	StartCoroutine(playSamples(hashes));
  }

  //* -----------------------------------------------
  private void inhaleRetainStepDidBegin(InhaleRetainActivity ev)
  {
	Hashtable hash = iTween.Hash(	"fadestyle", "none",
									"outpoint", 1.0f,
									"vol", 1.0f);
	ArrayList hashes = samplesForHash(ev, hash);
	StartCoroutine(playSamples(hashes));
  }

  //* -----------------------------------------------
  private void exhaleStepDidBegin(ExhaleActivity ev)
  {
	Hashtable hash = iTween.Hash(	"fadestyle", "none",
									"outpoint", 1.0f,
									"vol", 1.0f);
	ArrayList hashes = samplesForHash(ev, hash);
	StartCoroutine(playSamples(hashes));
  }

  //* -----------------------------------------------
  private void exhaleRetainStepDidBegin(ExhaleRetainActivity ev)
  {
	Hashtable hash = iTween.Hash(	"fadestyle", "none",
									"outpoint", 1.0f,
									"vol", 1.0f);
	ArrayList hashes = samplesForHash(ev, hash);
	StartCoroutine(playSamples(hashes));
  }

	//* -----------------------------------------------
	private IEnumerator playSamples(ArrayList samples)
    {
        
		// The index advances only after a non-background sample, so a background entry replays
		// indefinitely while audioEnabled_ stays true. Clearing the list, as
		// killAllBackgroundAudio does, makes the loop condition fail and ends it.
		for(int i = 0; i < samples.Count; )
		{
			if(audioEnabled_)
			{
				float timer = 0;
				Hashtable sample = (Hashtable)samples[i];
				
				
				
				float outPoint = sample.ContainsKey("outpoint") ? (float)sample["outpoint"] : 0.0f;
		
				// Every sample gets a fresh AudioSource on this object, so several sources can
				// overlap, such as background and foreground, or the tail of one clip and the
				// start of the next.
				AudioSource source = (AudioSource)gameObject.AddComponent("AudioSource");
				
			  sample["source"] = source;
				
				
				bool isBackground = (sample.ContainsKey("tag") && ((string)sample["tag"] == "background-music") ? true : false);
				
				StartCoroutine(playClip(sample));
				
			
				
				bool keepPlaying = true;
				// Waits frame by frame until outpoint seconds have passed, while the clip itself
				// may keep playing. For the background loop the outpoint is the clip length minus
				// 0.5 s, so consecutive copies overlap by half a second.
				while(keepPlaying && timer < outPoint)
				{
				  	
					try
					{	
						// An emptied list means the background loop was cancelled, so the current
						// source is stopped at once.
						if(samples.Count == 0)
							source.Stop();
							
						// A pending level is applied to the source of the matching kind. The first
						// coroutine that applies it clears the flag.
						if(isBackground && backgroundVolDirty_)
						{
							source.volume = backgroundAudioLevel_;
							backgroundVolDirty_ = false;
						}
						else if(!isBackground && foregroundVolDirty_)
						{
							source.volume = foregroundAudioLevel_;
							foregroundVolDirty_ = false;
						}
				   
					}
					catch (System.Exception){}
				
					// Yielding 1 resumes on the next frame, and Time.deltaTime then adds that
					// frame's duration to the timer.
					yield return 1;
					timer += Time.deltaTime;
					
				}
				
				if(!isBackground)
					i++;
				
			}
			else
				break;
		}
				
		
        yield return 0;	
    }

  //* -----------------------------------------------*
  private IEnumerator fadeAudioFromLevelToLevel(AudioSource source, float fromLevel, float toLevel, float duration)
  {

    float fadedTime = 0;
    // The two levels decide only the direction: volume ramps linearly from 1 to 0 when fading
    // down, or from 0 to 1 when fading up. Example: 0.25 s into a 0.5 s fade down, the volume is
    // 0.5.
    while (fadedTime < duration)
    {
      fadedTime += Time.deltaTime;

      	if(toLevel < fromLevel)
      	{
      		source.volume = 1.0f - (fadedTime / duration);
      	}
      	else
      	{
      		source.volume = fadedTime / duration;
      	}
      
      yield return 1;
    }
  }

  //* -----------------------------------------------*
  private IEnumerator playClip(Hashtable sample)
  {
    // Reads the optional fade keys, configures the source stored under "source", plays it, and
    // destroys the component one second after playback stops.
    if (audioEnabled_)
    {

      float vol = (float)sample["vol"];

      float inVol = 0;
      float outVol = 0;

      if (sample.ContainsKey("invol"))
        inVol = (float)sample["invol"];

      if (sample.ContainsKey("outvol"))
        outVol = (float)sample["outvol"];

      string fadeStyle = (string)sample["fadestyle"];
      float fadeDuration = 0;
      if (sample.ContainsKey("fadeduration"))
        fadeDuration = (float)sample["fadeduration"];

      float outPoint = 0;
      if (sample.ContainsKey("outpoint"))
        outPoint = (float)sample["outpoint"];

      float playTime = 0;
      							
      AudioSource source = (AudioSource)sample["source"];
	  source.playOnAwake = false;
      source.priority = 0;
      source.pan = 0.0f;
      source.clip = (AudioClip)sample["clip"];
      
      if (sample.ContainsKey("tag"))
        source.tag = (string)sample["tag"];
      else
        source.tag = "foreground-music";


      if (fadeStyle == "none")
      {
        source.volume = vol;
      }
      else if (fadeStyle == "out")
      {
        source.volume = vol;
      }
      else if (fadeStyle == "in" || fadeStyle == "inout")
      {
        source.volume = inVol;
      }


      // Whatever the fade style chose above, the starting volume is replaced by the background or
      // foreground level, chosen by the tag set just before.
      source.volume = source.tag == "background-music" ? backgroundAudioLevel_ : foregroundAudioLevel_;
		source.Play();
      
      // "out" waits outpoint seconds and then fades down, "in" fades up at once, and "inout" does
      // both, using a fixed 0.5 s fade-out.
      if (fadeStyle == "out")
      {
        playTime = 0;
        while (playTime < outPoint)
        {
          playTime += Time.deltaTime;
          yield return 1;
        }

        StartCoroutine(fadeAudioFromLevelToLevel(source, vol, outVol, fadeDuration));

      }
      else if (fadeStyle == "in")
      {
          StartCoroutine(fadeAudioFromLevelToLevel(source, inVol, vol, fadeDuration));
      }
      else if (fadeStyle == "inout")
      {


        StartCoroutine(fadeAudioFromLevelToLevel(source, inVol, vol, fadeDuration));

        playTime = 0;
        while (playTime < outPoint)
        {
          playTime += Time.deltaTime;
          yield return 1;
        }

        StartCoroutine(fadeAudioFromLevelToLevel(source, vol, outVol, 0.5f));

      }

      // Checked every frame, so disabling audio later stops this clip mid-play.
      while (source.isPlaying)
      {
        if (!audioEnabled_)
          source.Stop();


        yield return 1;
      }
	  
	  yield return new WaitForSeconds(1.0f);
      UnityEngine.Object.Destroy(source);
    }
  }

	//* -----------------------------------------------*
	private void musicStyleDidChange(SoundPack style)
	{
		// Restarts the background loop so the new pack's backgroundLoop plays. Step clips switch
		// packs at the next step, because clipForStepType reads soundPack when each list is built.
		soundPack = style;
		killAllBackgroundAudio();
		queueBackgroundAudio();
	}
	
	//* -----------------------------------------------*
	private void backgroundVolumeDidChange(float vol)
	{
		// The level is only stored and flagged here; playSamples applies it to the playing
		// background source on its next frame.
		backgroundAudioLevel_ = vol;
		backgroundVolDirty_ = true;

	}
	
	//* -----------------------------------------------*
	private void foregroundVolumeDidChange(float vol)
	{
		// As with the background level, playSamples applies this to the playing foreground source
		// on its next frame.
		foregroundAudioLevel_ = vol;
		foregroundVolDirty_ = true;
	}
	
	//* -----------------------------------------------*
	private void killAllAudio()
	{
		// Clearing the shared list ends any background playSamples loop. Every AudioSource is then
		// stopped and destroyed, and StopAllCoroutines ends the remaining sample, clip and fade
		// coroutines.
		if(backgroundAudio_ != null)
			backgroundAudio_.Clear();
		
		AudioSource[] sources = gameObject.GetComponents<AudioSource>();
		foreach(AudioSource source in sources)
		{
			source.Stop();
			UnityEngine.Object.Destroy(source);
		}

		StopAllCoroutines();
	}
  
  	//* -----------------------------------------------*
	private void killAllBackgroundAudio()
	{
		// Unlike killAllAudio, only sources with the background tag are stopped and none are
		// destroyed here; playClip removes them after they stop.
		if(backgroundAudio_ != null)
			backgroundAudio_.Clear();
		
		AudioSource[] sources = gameObject.GetComponents<AudioSource>();
		foreach(AudioSource source in sources)
		{
			if(source.tag == "background-music")
				source.Stop();
		}
		
	}
	
	//* -----------------------------------------------*
	
	private void queueBackgroundAudio()
	{
		// Requires a workout from workoutDidChange and a pack with a background clip; otherwise
		// nothing is queued. Example: a 30 s loop gets outpoint 29.5.
		if(activeWorkout_ != null && soundPack.backgroundLoop != null)
		{
			float length = soundPack.backgroundLoop.length;
			backgroundAudio_ = new ArrayList();
			backgroundAudio_.Add( iTween.Hash("clip", soundPack.backgroundLoop, "tag","background-music", "fadestyle", "none", "outpoint", (length-0.5f), "vol", 1.0f) );
			
			StartCoroutine(playSamples(backgroundAudio_));
		}
	}
	
	

  //* -----------------------------------------------*
  private IEnumerator fadeMasterAudio()
  {
    // Lowers the listener volume by 0.25 every 0.05 s, so from 1.0 it reaches 0 after four steps,
    // about 0.2 s. Only then is audio disabled and every source stopped.
    while (AudioListener.volume > 0.0f)
    {
      AudioListener.volume -= 0.25f;
      yield return new WaitForSeconds(0.05f);
    }

    audioEnabled_ = false;
    AudioSource[] generators = gameObject.GetComponents<AudioSource>();
    foreach (AudioSource src in generators)
    {
      src.Stop();
    }

    yield return 0;
  }

	
	//* -----------------------------------------------*
	private void workoutDidChange(Workout workout)
	{
		activeWorkout_ = workout;
	}
	
	//* -----------------------------------------------*
	private void workoutDidBegin(Workout workout)
	{
		stopped_ = false;
		audioEnabled_ = true;
		AudioListener.volume = 1.0f;
		// Drops the old list reference; queueBackgroundAudio builds a new list for the fresh loop.
		backgroundAudio_ = null;
		queueBackgroundAudio();
	}
	
	//* -----------------------------------------------*
	private void workoutDidStop(Workout workout)
	{	
		// stopped_ also suppresses the chime in nextExerciseWillStartIn until the next workout
		// begins.
		stopped_ = true;
		audioEnabled_ = false;
		killAllAudio();
	}
	
	//* -----------------------------------------------*
	private void nextExerciseWillStartIn(float delayTimer)
	{
		// The chime plays when the countdown is within 0.05 s of zero, the chime option is 1, the
		// workout is not stopped, and the post-phase handler has set listenToDelay.
		if(stopped_ == false && UserOptionsManager.sharedManager.chimeBetweenExercise == 1 && (delayTimer <= 0.05 && delayTimer >= -0.05) && listenToDelay) 
			{
				// The chime gets its own source at the foreground volume option, and that source
				// is destroyed after the clip's length.
				AudioSource audioSource = (AudioSource)gameObject.AddComponent("AudioSource");
				audioSource.volume = UserOptionsManager.sharedManager.foregroundVolume;
				audioSource.PlayOneShot(endOfExerciseClip);
				UnityEngine.Object.Destroy(audioSource, endOfExerciseClip.length);
			}
	}
	
	

    //* -----------------------------------------------*
    void Update()
    {
		
		 if (Input.GetKeyDown(KeyCode.Escape))
		{
		   Application.Quit();
		}
    	
    }
    
	//* -----------------------------------------------*
	public SoundPack soundPack;
	/// <summary>
	/// Set by begin and resume, and cleared by pause, end and stop.
	/// </summary>
	private bool audioEnabled_;
	private bool listenToDelay;
	/// <summary>
	/// Both dirty flags start true, so the first playing source of each kind receives its stored
	/// level.
	/// </summary>
	private bool backgroundVolDirty_ = true;
	private bool foregroundVolDirty_ = true;
	private float backgroundAudioLevel_;
	private float foregroundAudioLevel_;
	private Workout activeWorkout_;
	private bool stopped_;
	/// <summary>
	/// The same list object is passed to playSamples, so clearing it stops the running background
	/// loop.
	/// </summary>
	private ArrayList backgroundAudio_;


}

/*
 * Runs the course-selection screen of a breathing workout. It lets the user step through stock
 * levels (Beginner, Intermediate, Advanced), custom sessions and an "add custom session" entry,
 * pick a session, duration and difficulty, or edit the inhale, retain, exhale and retain counts of
 * custom exercises. Start builds the option lists and caches pie materials, and appIsReady must
 * run next to restore saved choices and the skin. Every user action changes the shared index
 * fields and then starts the updateVisuals coroutine. That coroutine waits one frame, then clamps
 * indices, toggles view groups, rewrites labels and recomputes step timings through
 * propogateExerciseChange before redrawing the pie shaders.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// All state lives in parallel index/list pairs. levelIdx_ picks an entry of levels_, and that
/// choice also decides which session list sessionIdx_ indexes. exerciseIdx_ is only moved by the
/// user on custom levels.
/// </summary>
public class CoursesViewController : MonoBehaviour
{
	/// <summary>
	/// View groups below are shown or hidden as whole hierarchies, depending on the level and
	/// feature mode.
	/// </summary>
	public GameObject commonViews;
	public GameObject stockCourseViews;
	public GameObject customCourseViews;
	public GameObject editCustomViews;
	public GameObject createNewSessionViews;
	public GameObject liteVersionAdViews;
	
	public GameObject levelSelector;
	public GameObject stockDurationSelector;

	public SpriteText levelLabel;
	public SpriteText durationLabel;
	public SpriteText customDurationLabel;
	public SpriteText customPauseLabel;
	public SpriteText bpmLabel;
	public SpriteText customBpmLabel;
	public SpriteText pieLabel;
	public SpriteText freeVersionLevelLabel;
	public SpriteText freeVersionDurationLabel;

	public GameObject primaryPie;
	private Material primaryPieMaterial_;
	public SpriteText stockInhaleCountLabel;
	public SpriteText stockInhaleRetainCountLabel;
	public SpriteText stockExhaleCountLabel;
	public SpriteText stockExhaleRetainCountLabel;

	public UITextField customSessionNameTextField;
	public SpriteText customSessionNameEntryField;

	public GameObject customEditPie;
	private Material customEditPieMaterial_;
	/// <summary>
	/// Colour set applied to mini pies that have no exercise yet, so empty slots look inactive.
	/// </summary>
	public AppSkin disabledPieSkin_;
	public SpriteText customInhaleCountLabel;
	public SpriteText customInhaleRetainCountLabel;
	public SpriteText customExhaleCountLabel;
	public SpriteText customExhaleRetainCountLabel;

	/// <summary>
	/// Up to six exercise thumbnails for a custom session; the code treats exercise indices 0 to 5
	/// as the usable range.
	/// </summary>
	public GameObject[] miniPies;
	/// <summary>
	/// Per-pie material instances cached in Start, indexed in step with miniPies.
	/// </summary>
	private Material[] miniPiesMaterial_;
	
	// language strings
	public SpriteText inhaleText;
	public SpriteText inhaleRetainText;
	public SpriteText exhaleText;
	public SpriteText exhaleRetainText;
	/// <summary>
	/// The aux labels are optional in the scene. A null auxInhaleText is taken to mean the whole
	/// aux and custom-edit set is absent.
	/// </summary>
	public SpriteText auxInhaleText;
	public SpriteText auxInhaleRetainText;
	public SpriteText auxExhaleText;
	public SpriteText auxExhaleRetainText;
	public SpriteText createText;
	public SpriteText newSessionNameText;

	public UIStateToggleBtn easyButton;
	public UIStateToggleBtn mediumButton;
	public UIStateToggleBtn hardButton;
	public UISlider easyHardSlider;
	
	public UIButton pieLeftArrow;
	public UIButton pieRightArrow;
	
	public GameObject[] miniPieFocusRings;

	/// <summary>
	/// Index into durations_, which holds stock workout lengths in minutes stored as strings.
	/// </summary>
	int durationIdx_;
	List<string> durations_;

	/// <summary>
	/// Scratch index into customDurations_ (1 to 30 minutes); it is re-derived from the exercise's
	/// selectedDuration before each use.
	/// </summary>
	int customDurationIdx_;
	List<string> customDurations_;
	
	/// <summary>
	/// Scratch index into customPauseDurations_ (0 to 120 seconds in steps of 5), re-derived from
	/// pauseDuration before each use.
	/// </summary>
	int customPauseDurationIdx_;
	List<string> customPauseDurations_;

	/// <summary>
	/// Index into levels_. Indices 0 to 2 are stock levels in full mode, then come custom sessions,
	/// and the last entry is the create-new item.
	/// </summary>
	int levelIdx_;
	List<string> levels_;
	
	/// <summary>
	/// For stock levels this selects a session in the level's list. For custom levels it equals
	/// levelIdx_ - 3.
	/// </summary>
	int sessionIdx_;
	List<WorkoutSession> sessionList_;
	
	int exerciseIdx_;
	
	int inhaleIdx_;
	List<string> inhaleCounts_;
	
	int inhaleRetainIdx_;
	List<string> inhaleRetainCounts_;

	int exhaleIdx_;
	List<string> exhaleCounts_;

	int exhaleRetainIdx_;
	List<string> exhaleRetainCounts_;
	
	/// <summary>
	/// Counts per ratio unit for stock sessions: 2 easy, 3 medium, 4 hard. It is persisted as diff_
	/// - 2.
	/// </summary>
	int diff_;
	
	/// <summary>
	/// Stays unset until appIsReady runs, and panelDidBecomeActive uses it as a readiness check.
	/// </summary>
	AppSkin activeSkin_;

  	/// <summary>
  	/// bpm label text captured when the slider is pressed, compared on release to decide whether to
  	/// animate.
  	/// </summary>
  	string bpmBeforeChange_;
	
	ApplicationController appController_;
	
	/// <summary>
	/// When true, the large custom edit pie and its controls replace the mini pie row, and the
	/// focus rings are left untouched.
	/// </summary>
	bool editModeEnabled_;
	
	LanguagePack activeLanguage_;
	
	// Use this for initialization
	public void Start ()
	{
		// Looked up once here, but most later calls look the controller up again by name.
		appController_ = GameObject.Find("Application").GetComponent<ApplicationController>();
		
		editModeEnabled_ = false;
		
		durations_ = new List<string>();
		// Free and lite builds offer a single fixed 7-minute course; the full build offers nine
		// lengths from 5 to 60 minutes.
		if( appController_.appFeatureMode == AppFeatureMode.free ||
		    appController_.appFeatureMode == AppFeatureMode.lite )
		{
			durations_.Add("7");
		}
		else
		{
			durations_.Add("5");
			durations_.Add("10");
			durations_.Add("15");
			durations_.Add("20");
			durations_.Add("25");
		    durations_.Add("30");
			durations_.Add("40");
			durations_.Add("50");
			durations_.Add("60");
		}
		
		customDurations_ = new List<string>();
		// Produces "1" through "30". Lookups later match on selectedDuration.ToString(), so a
		// value outside these strings yields index -1.
		for( int i = 0; i < 30; i++ )
		{
			customDurations_.Add((i + 1).ToString() );
		}
		
		customPauseDurations_ = new List<string>();
		// Produces "0", "5", ..., "120", the pause choices in seconds between exercises.
		for( int i = 0; i < 25; i++ )
		{
			customPauseDurations_.Add((i * 5).ToString() );
		}

		levels_ = new List<string>();
		// These literals are placeholders. languageDidChange overwrites the fixed entries by
		// position, so the order and count here must match the assignments there.
		if( appController_.appFeatureMode == AppFeatureMode.free )
		{
			levels_.Add("Beginner");
		}
		else if( appController_.appFeatureMode == AppFeatureMode.lite )
		{
			levels_.Add("Beginner");
			levels_.Add("Buy full version");
		}
		else
		{
			levels_.Add("Beginner");
			levels_.Add("Intermediate");
			levels_.Add("Advanced");
			// Custom session names sit between Advanced and the create entry, so custom session k
			// appears at levels_ index k + 3. The index arithmetic elsewhere relies on this
			// pairing.
			List<WorkoutSession> customSessions = WorkoutSessionLibrary.sharedManager.customSessions();
			for( int i = 0; i < customSessions.Count; i++ )
			{
				levels_.Add( customSessions[i].name );
			}
			levels_.Add("add custom session");
		}
		
		inhaleCounts_ = new List<string>();
		// Inhale and exhale counts run from 2 to 60, so list index = count - 2. Plus and minus
		// clamp at the ends instead of wrapping.
		for( int i = 2; i < 61; i++ )
		{
			inhaleCounts_.Add( i.ToString() );
		}
		inhaleRetainCounts_ = new List<string>();
		// Retain lists hold "-" at index 0 and then 1 to 60, so list index equals the count. Index
		// 0 means the retain step is removed.
		for( int i = 0; i < 61; i++ )
		{
			inhaleRetainCounts_.Add( i == 0 ? "-" : i.ToString() );
		}
		exhaleCounts_ = new List<string>();
		for( int i = 2; i < 61; i++ )
		{
			exhaleCounts_.Add( i.ToString() );
		}
		exhaleRetainCounts_ = new List<string>();
		for( int i = 0; i < 61; i++ )
		{
			exhaleRetainCounts_.Add( i == 0 ? "-" : i.ToString() );
		}

		easyButton.SetToggleState("unselected");
		mediumButton.SetToggleState("unselected");
		hardButton.SetToggleState("unselected");
		
		// Reading renderer.material gives each renderer its own material instance, so shader
		// properties set later affect only that pie.
		primaryPieMaterial_ = primaryPie.renderer.material;
		customEditPieMaterial_ = customEditPie.renderer.material;
		
		miniPiesMaterial_ = new Material[miniPies.Length];
		
		for( int i = 0; i < miniPies.Length; i++ )
		{
			miniPiesMaterial_[i] = miniPies[i].renderer.material;
		}
	}
	
	/// <summary>
	/// Pushes one skin's four dial colours onto the primary, edit and every mini pie. It needs the
	/// materials cached by Start.
	/// </summary>
	private void setSkinsOnPies(AppSkin skin)
	{
		setSkinOnPie( skin, primaryPieMaterial_ );
		setSkinOnPie( skin, customEditPieMaterial_ );
		for( int i = 0; i < miniPies.Length; i++ )
		{
			setSkinOnPie( skin, miniPiesMaterial_[i] );
		}
	}
	
	/// <summary>
	/// The property names must match those declared by the pie shader; an unknown name is silently
	/// ignored by Unity.
	/// </summary>
	private void setSkinOnPie(AppSkin skin, Material pie)
	{
		pie.SetColor( "_InhaleColor", skin.dialInhaleColor );
		pie.SetColor( "_InhaleRetainColor", skin.dialInhaleRetainColor );
		pie.SetColor( "_ExhaleColor", skin.dialExhaleColor );
		pie.SetColor( "_ExhaleRetainColor", skin.dialExhaleRetainColor );
	}
	
	/// <summary>
	/// Second initialisation stage, run after Start has built the lists. It restores saved
	/// selections, applies the skin and language, and schedules the first redraw.
	/// </summary>
	public void appIsReady()
	{
		activeSkin_ = ((ApplicationController)GameObject.Find("Application").GetComponent("ApplicationController")).activeSkin;
		
		setSkinsOnPies(activeSkin_);
		
		levelIdx_ = UserOptionsManager.sharedManager.workoutLevel;
		sessionIdx_ = UserOptionsManager.sharedManager.workoutPattern_course;
		durationIdx_ = UserOptionsManager.sharedManager.workoutDuration_course;
		
		// The free build has only one level and one duration, so saved indices from another build
		// are reset to zero.
		if( appController_.appFeatureMode == AppFeatureMode.free )
		{
			levelIdx_ = sessionIdx_ = durationIdx_ = 0;
		}
		
		sessionList_ = sessionListFromLevel( levelIdx_ );
		
		exerciseIdx_ = 0;
		customDurationIdx_ = 0;
		customPauseDurationIdx_ = 0;

		// updateVisuals yields a frame before reading state, so diff_ and the language set in the
		// lines below are already in place when it runs.
		StartCoroutine(updateVisuals( UpdateVisualsDescriptor.all) );
		
		// Stored timing 0, 1 or 2 maps to 2, 3 or 4 counts; for example, a saved 1 selects medium.
		diff_ = 2 + UserOptionsManager.sharedManager.workoutTiming_course;
		easyButton.SetToggleState(diff_ == 2 ? "selected" : "unselected");
		mediumButton.SetToggleState(diff_ == 3 ? "selected" : "unselected");
		hardButton.SetToggleState(diff_ == 4 ? "selected" : "unselected");
		
		languageDidChange(((ApplicationController)GameObject.Find("Application").GetComponent("ApplicationController")).activeLanguage);
	}
	
	/// <summary>
	/// Swaps the localised strings into levels_ and the static labels, then schedules a full
	/// redraw. In full mode only indices 0 to 2 and the last entry are replaced, which leaves
	/// user-given custom session names unchanged.
	/// </summary>
	public void languageDidChange(LanguagePack newLang)
	{
		activeLanguage_ = newLang;
		
		if( appController_.appFeatureMode == AppFeatureMode.free )
		{
			levels_[0] = newLang.beginner;
		}
		else if( appController_.appFeatureMode == AppFeatureMode.lite )
		{
			levels_[0] = newLang.beginner;
			levels_[1] = newLang.buyFullVersion;
		}
		else
		{
			levels_[0] = newLang.beginner;
			levels_[1] = newLang.intermediate;
			levels_[2] = newLang.advanced;
			// The create entry is always last, so it is addressed by Count - 1 whatever the number
			// of custom sessions.
			levels_[levels_.Count-1] = newLang.addCustomSession;
		}
		
		inhaleText.Text = newLang.inhale;
		inhaleRetainText.Text = newLang.retain;
		exhaleText.Text = newLang.exhale;
		exhaleRetainText.Text = newLang.sustain;
		if( auxInhaleText != null )
		{
			auxInhaleText.Text = newLang.inhale;
			auxInhaleRetainText.Text = newLang.retain;
			auxExhaleText.Text = newLang.exhale;
			auxExhaleRetainText.Text = newLang.sustain;
		}
		createText.Text = newLang.create;
		newSessionNameText.Text = newLang.newSessionName;
		
		if( appController_.appFeatureMode == AppFeatureMode.free && freeVersionLevelLabel != null )
		{
			freeVersionLevelLabel.Text = newLang.beginner;
		}
		
		StartCoroutine( updateVisuals( UpdateVisualsDescriptor.all ) );
	}
	
	/// <summary>
	/// Re-syncs language and view visibility each time the panel is shown. It only acts once
	/// appIsReady has set the skin.
	/// </summary>
	public void panelDidBecomeActive( UIPanel panel )
	{
		if( activeSkin_ )
		{
		
			languageDidChange(((ApplicationController)GameObject.Find("Application").GetComponent("ApplicationController")).activeLanguage);
			
			// Common controls hide only on the create-new entry. The Count == 1 test keeps them
			// visible in the free build, where the single level is also the last.
			commonViews.SetActiveRecursively( levelIdx_ < levels_.Count - 1 || levels_.Count == 1 );
			
			if( appController_.appFeatureMode == AppFeatureMode.full )
			{
				stockCourseViews.SetActiveRecursively( levelIdx_ < 3 );
				customCourseViews.SetActiveRecursively( levelIdx_ >= 3 && levelIdx_ < levels_.Count - 1 );
				// The extra Count == 1 check stops the create view from showing when the only
				// level is also the last entry.
				createNewSessionViews.SetActiveRecursively( levelIdx_ == (levels_.Count - 1) && !(levels_.Count == 1) );
			}
			else if( appController_.appFeatureMode == AppFeatureMode.lite )
			{
				stockCourseViews.SetActiveRecursively( levelIdx_ < 1 );
				customCourseViews.SetActiveRecursively(false);
				createNewSessionViews.SetActiveRecursively(false);
			}
			else if( appController_.appFeatureMode == AppFeatureMode.free )
			{
				stockCourseViews.SetActiveRecursively( levelIdx_ < 1 );
				customCourseViews.SetActiveRecursively(false);
				createNewSessionViews.SetActiveRecursively(false);
			}
			
			// In lite mode level 1 is the "Buy full version" entry, so the ad replaces the normal
			// controls there.
			liteVersionAdViews.SetActiveRecursively( appController_.appFeatureMode == AppFeatureMode.lite && levelIdx_ == 1 );
			
			if( auxInhaleText != null )
			{
				editCustomViews.SetActiveRecursively( editModeEnabled_ );
			}
			else
			{
				editCustomViews.SetActiveRecursively(false);
			}
			
			for( int i = 0; i < miniPieFocusRings.Length; i++ )
			{
				// Ring i is lit only on a custom session whose selected exercise is i.
				miniPieFocusRings[i].SetActiveRecursively( levelIdx_ >= 3 && levelIdx_ != (levels_.Count - 1) && exerciseIdx_ == i );
			}
		}
		
	}
	
	/// <summary>
	/// Joins step ratios with " : ", so steps with ratios 1, 4, 2 give "1 : 4 : 2". An exercise
	/// with no steps gives an empty string.
	/// </summary>
	public string stringWithPattern( WorkoutExercise ex )
	{
		string str = String.Empty;
		for( int j = 0; j < ex.steps.Count; j++ )
		{
			str += (str.Length > 0 ? " : " : String.Empty) + ex.steps[j].ratio.ToString();
		}
		return str;
	}
	
	public void menuWillAppear() {}
	
	/// <summary>
	/// Commits the choice when the menu closes. Custom sessions are saved, and the selected session
	/// is handed to the application controller as the active one.
	/// </summary>
	public void menuDidDisappear() {
		editCustomViews.SetActiveRecursively(false);
		
		WorkoutSessionLibrary.sharedManager.persistCustomSessions();
		
		if( levelIdx_ < 3 )
		{
			// Reapplied here so activeLanguage_ and levels_ hold current strings before the
			// display name is built.
			languageDidChange(((ApplicationController)GameObject.Find("Application").GetComponent("ApplicationController")).activeLanguage);
			string level = levels_[levelIdx_];
			
			// Builds a name such as "Beginner - 1 : 2 (3 counts)", using only the first exercise's
			// pattern and the chosen difficulty.
			sessionList_[sessionIdx_].scratchName = level + " - " + stringWithPattern( sessionList_[sessionIdx_].exercises[0] ) + " (" + diff_.ToString() + " " + activeLanguage_.counts + ")";
			((ApplicationController)GameObject.Find("Application").GetComponent("ApplicationController")).activeSession = sessionList_[sessionIdx_];
		}
		else if( sessionList_.Count > 0 )
		{
			for( int i = 0; i < sessionList_[sessionIdx_].exercises.Count; i++ )
			{
				// Repetitions are rounded up so the exercise fills at least the chosen minutes.
				// For example, 5 minutes over a 12.5-second cycle gives 300 / 12.5 = 24.
				float newNumReps = sessionList_[sessionIdx_].exercises[i].selectedDuration*60.0f/sessionList_[sessionIdx_].exercises[i].duration();
				sessionList_[sessionIdx_].exercises[i].repetitions = (int)Mathf.Ceil(newNumReps);
			}
			((ApplicationController)GameObject.Find("Application").GetComponent("ApplicationController")).activeSession = sessionList_[sessionIdx_];
		}
	}
	
	/// <summary>
	/// Redraws one mini pie a frame later. Slots past the session's exercises show a default inhale
	/// 2, exhale 3 pattern in the disabled skin.
	/// </summary>
	IEnumerator updateMiniPie( int idx )
	{
		yield return 0;
		
		if( idx < sessionList_[sessionIdx_].exercises.Count )
		{
			updatePieWithExercise(miniPiesMaterial_[idx], sessionList_[sessionIdx_].exercises[idx] );
		}
		else
		{
			updatePieWithExercise( miniPiesMaterial_[idx], WorkoutSessionLibrary.sharedManager.sessionWithHash( iTween.Hash( "stock",false, "name",string.Empty, "scratch_name",string.Empty, "inhale", 2, "exhale", 3 ) ).exercises[0]);
		}
		
		// The first slot past the last exercise stays fully opaque as the next slot that can be
		// added; later slots drop to 0.3 alpha. With two exercises, pies 0 to 2 are opaque and
		// pies 3 to 5 are faded.
		setSkinOnPie(idx < sessionList_[sessionIdx_].exercises.Count ? activeSkin_ : disabledPieSkin_, miniPiesMaterial_[idx]);
		miniPies[idx].renderer.material.color = new Color(0.5f, 0.5f, 0.5f, idx < (sessionList_[sessionIdx_].exercises.Count + 1) ? 1.0f : 0.3f );
		
		yield return 0;
	}

	/// <summary>
	/// Returns the ratio of the first step of the named type, or -1 when there is none or the type
	/// string is not one of the four known names.
	/// </summary>
	private int stepRatioByType( WorkoutExercise ex, string type )
	{
		int retRatio = -1;
		for( int i = 0; i < ex.steps.Count && retRatio == -1; i++ )
		{
			if( type == "inhale" && ex.steps[i] is InhaleActivity )
			{
				retRatio = ex.steps[i].ratio;
			}
			else if( type == "inhaleretain" && ex.steps[i] is InhaleRetainActivity )
			{
				retRatio = ex.steps[i].ratio;
			}
			else if( type == "exhale" && ex.steps[i] is ExhaleActivity )
			{
				retRatio = ex.steps[i].ratio;
			}
			else if( type == "exhaleretain" && ex.steps[i] is ExhaleRetainActivity )
			{
				retRatio = ex.steps[i].ratio;
			}
		}
		return retRatio;
	}
	
	/// <summary>
	/// Linear search that returns the first exact string match, or -1.
	/// </summary>
	private int indexForStringInList( string str, List<string> lst )
	{
		int retIdx = -1;
		for( int i = 0; retIdx == -1 && i < lst.Count; i++ )
		{
			if( lst[i] == str )
			{
				retIdx = i;
			}
		}
		return retIdx;
	}
	
	/// <summary>
	/// Same matching as stepRatioByType, but returns the step's position in the list instead of its
	/// ratio.
	/// </summary>
	private int stepIndexByType( WorkoutExercise ex, string type )
	{
		int retIdx = -1;
		for( int i = 0; i < ex.steps.Count && retIdx == -1; i++ )
		{
			if( type == "inhale" && ex.steps[i] is InhaleActivity )
			{
				retIdx = i;
			}
			else if( type == "inhaleretain" && ex.steps[i] is InhaleRetainActivity )
			{
				retIdx = i;
			}
			else if( type == "exhale" && ex.steps[i] is ExhaleActivity )
			{
				retIdx = i;
			}
			else if( type == "exhaleretain" && ex.steps[i] is ExhaleRetainActivity )
			{
				retIdx = i;
			}
		}
		return retIdx;
	}
	
	/// <summary>
	/// Feeds the shader each phase's share of the cycle. For example, durations inhale 5, exhale 10
	/// (total 15) give (0.333, 0, 0.667, 0). A missing phase stays 0, and a later step of the same
	/// type overwrites an earlier one.
	/// </summary>
	private void updatePieWithExercise( Material pie, WorkoutExercise exercise )
	{
		if( exercise != null )
		{
			float inhalePercent = 0;
			float retainInPercent = 0;
			float exhalePercent = 0;
			float retainOutPercent = 0;
			float duration = exercise.duration();
			foreach( WorkoutStep step in exercise.steps )
			{
				if( step is InhaleActivity )
				{
					inhalePercent = step.duration / duration;
				}
				else if( step is InhaleRetainActivity )
				{
					retainInPercent = step.duration / duration;
				}
				else if( step is ExhaleActivity )
				{
					exhalePercent = step.duration / duration;
				}
				else if( step is ExhaleRetainActivity )
				{
					retainOutPercent = step.duration / duration;
				}
			}
			pie.SetVector( "_Percents", new Vector4( inhalePercent, retainInPercent, exhalePercent, retainOutPercent ) );
		}
	}
	
	/// <summary>
	/// Central refresh run one frame after it is started. The descriptor flags limit which pies are
	/// redrawn, but labels, visibility and timing are recomputed on every call.
	/// </summary>
	IEnumerator updateVisuals( UpdateVisualsDescriptor updateDesc )
	{
		yield return 0;
		
		// Indices can point past the lists after sessions are deleted or loaded from another
		// build, so they fall back to 0.
		levelIdx_ = (levelIdx_ < 0 || levelIdx_ > levels_.Count-1) ? 0 : levelIdx_;
		durationIdx_ = (durationIdx_ < 0 || durationIdx_ > durations_.Count-1) ? 0 : durationIdx_;
		
		levelLabel.Text = levels_[levelIdx_];
		
		commonViews.SetActiveRecursively( levelIdx_ < levels_.Count - 1 || levels_.Count == 1 );
		
		if( appController_.appFeatureMode == AppFeatureMode.full )
		{
			stockCourseViews.SetActiveRecursively( levelIdx_ < 3 );
			customCourseViews.SetActiveRecursively( levelIdx_ >= 3 && levelIdx_ < levels_.Count - 1 );
			createNewSessionViews.SetActiveRecursively( levelIdx_ == (levels_.Count - 1) && !(levels_.Count == 1) );
		}
		else if( appController_.appFeatureMode == AppFeatureMode.lite )
		{
			stockCourseViews.SetActiveRecursively( levelIdx_ < 1 );
			customCourseViews.SetActiveRecursively(false);
			createNewSessionViews.SetActiveRecursively(false);
		}
		else if( appController_.appFeatureMode == AppFeatureMode.free )
		{
			stockCourseViews.SetActiveRecursively( levelIdx_ < 1 );
			customCourseViews.SetActiveRecursively(false);
			createNewSessionViews.SetActiveRecursively(false);
		}
		
		if( auxInhaleText != null )
		{
			editCustomViews.SetActiveRecursively( editModeEnabled_ );
		}
		else
		{
			editCustomViews.SetActiveRecursively(false);
		}
		
		if( levelIdx_ < 3 )
		{
			// Appends "s" only when the number exceeds 1, giving "5 mins" but "1 min".
			durationLabel.Text = durations_[durationIdx_] + " min" + ((int.Parse(durations_[durationIdx_])>1)?"s":string.Empty);
			
			int ratio = stepRatioByType(sessionList_[sessionIdx_].exercises[exerciseIdx_], "inhale");
			// Stock counts are ratio times diff_; ratio 2 on hard shows "8". A missing phase shows
			// "-".
			stockInhaleCountLabel.Text = ratio == -1 ? "-" : (ratio*diff_).ToString();
			ratio = stepRatioByType(sessionList_[sessionIdx_].exercises[exerciseIdx_], "inhaleretain");
			stockInhaleRetainCountLabel.Text = ratio == -1 ? "-" : (ratio*diff_).ToString();
			ratio = stepRatioByType(sessionList_[sessionIdx_].exercises[exerciseIdx_], "exhale");
			stockExhaleCountLabel.Text = ratio == -1 ? "-" : (ratio*diff_).ToString();
			ratio = stepRatioByType(sessionList_[sessionIdx_].exercises[exerciseIdx_], "exhaleretain");
			stockExhaleRetainCountLabel.Text = ratio == -1 ? "-" : (ratio*diff_).ToString();
			
			// On stock levels the arrows page through sessions and stop at the list ends.
			enableUIButtonAtGameObject( pieLeftArrow, sessionIdx_ > 0 );
			enableUIButtonAtGameObject( pieRightArrow, sessionIdx_ < (sessionList_.Count - 1) );
			
			if( freeVersionDurationLabel != null )
			{
				// Without parentheses, && binds tighter than ||, so this reads free || (lite &&
				// level 0).
				freeVersionDurationLabel.gameObject.SetActiveRecursively(appController_.appFeatureMode == AppFeatureMode.free ||
				                                                         appController_.appFeatureMode == AppFeatureMode.lite && levelIdx_ == 0
				                                                         ? true : false );
			}
			stockDurationSelector.SetActiveRecursively(appController_.appFeatureMode == AppFeatureMode.free ||
			                                           appController_.appFeatureMode == AppFeatureMode.lite ? false : true);
		}
		else if( levelIdx_ < levels_.Count - 1 )
		{
			int ratio = stepRatioByType(sessionList_[sessionIdx_].exercises[exerciseIdx_], "inhale");
			// On custom levels the raw ratio is shown, with no difficulty multiplier, on both the
			// stock and the edit labels.
			stockInhaleCountLabel.Text = ratio == -1 ? "-" : ratio.ToString();
			customInhaleCountLabel.Text = ratio == -1 ? "-" : ratio.ToString();
			ratio = stepRatioByType(sessionList_[sessionIdx_].exercises[exerciseIdx_], "inhaleretain");
			stockInhaleRetainCountLabel.Text = ratio == -1 ? "-" : ratio.ToString();
			customInhaleRetainCountLabel.Text = ratio == -1 ? "-" : ratio.ToString();
			ratio = stepRatioByType(sessionList_[sessionIdx_].exercises[exerciseIdx_], "exhale");
			stockExhaleCountLabel.Text = ratio == -1 ? "-" : ratio.ToString();
			customExhaleCountLabel.Text = ratio == -1 ? "-" : ratio.ToString();
			ratio = stepRatioByType(sessionList_[sessionIdx_].exercises[exerciseIdx_], "exhaleretain");
			stockExhaleRetainCountLabel.Text = ratio == -1 ? "-" : ratio.ToString();
			customExhaleRetainCountLabel.Text = ratio == -1 ? "-" : ratio.ToString();
			
			// Shows the stored minutes by locating them in customDurations_, and the pause below
			// the same way.
			int durIdx = indexForStringInList(sessionList_[sessionIdx_].exercises[exerciseIdx_].selectedDuration.ToString(), customDurations_);
			customDurationLabel.Text = customDurations_[durIdx] + " min" + ((int.Parse(customDurations_[durIdx])>1)?"s":string.Empty);
			
			int pauseIdx = indexForStringInList(sessionList_[sessionIdx_].exercises[exerciseIdx_].pauseDuration.ToString(), customPauseDurations_);
			customPauseLabel.Text = customPauseDurations_[pauseIdx] + " sec";
			
			enableUIButtonAtGameObject( pieLeftArrow, exerciseIdx_ > 0 );
			// Custom exercise arrows span indices 0 to 5, the six mini pie slots, regardless of
			// how many exercises exist.
			enableUIButtonAtGameObject( pieRightArrow, exerciseIdx_ < 5 );
			
			if( !editModeEnabled_ )
			{
				for( int i = 0; i < miniPieFocusRings.Length; i++ )
				{
					miniPieFocusRings[i].SetActiveRecursively( exerciseIdx_ == i );
				}
			}
		}
		
		liteVersionAdViews.SetActiveRecursively( appController_.appFeatureMode == AppFeatureMode.lite && levelIdx_ == 1 );

		if( freeVersionLevelLabel != null )
		{
			freeVersionLevelLabel.gameObject.SetActiveRecursively(appController_.appFeatureMode == AppFeatureMode.free ||
			                                                      appController_.appFeatureMode == AppFeatureMode.lite && levelIdx_ == 0
			                                                      ? true : false );
		}

		levelSelector.SetActiveRecursively( appController_.appFeatureMode == AppFeatureMode.free ? false : true );
		
		// Skipped on the create-new entry, where there is no session to time or draw.
		if( levelIdx_ < levels_.Count - 1 || levels_.Count == 1 )
		{
			// Runs before the pie redraw because it rewrites step durations, which the pie
			// percentages are computed from.
			propogateExerciseChange();
			
			if( ( updateDesc & UpdateVisualsDescriptor.session ) == UpdateVisualsDescriptor.session ||
			    ( updateDesc & UpdateVisualsDescriptor.exercise ) == UpdateVisualsDescriptor.exercise ||
			    ( updateDesc & UpdateVisualsDescriptor.pie ) == UpdateVisualsDescriptor.pie )
			{
				updatePieWithExercise(primaryPieMaterial_, sessionList_[sessionIdx_].exercises[exerciseIdx_] );
			}
			
			if( editModeEnabled_ )
			{
				updatePieWithExercise(customEditPieMaterial_, sessionList_[sessionIdx_].exercises[exerciseIdx_] );
			}
			else if( levelIdx_ >= 3 && levelIdx_ < levels_.Count - 1 )
			{
				for( int i = 0; i < miniPies.Length; i++ )
				{
					// A session or exercise change redraws every thumbnail; a pie edit redraws
					// only the selected one.
					if( ( updateDesc & UpdateVisualsDescriptor.session ) == UpdateVisualsDescriptor.session ||
					    ( updateDesc & UpdateVisualsDescriptor.exercise ) == UpdateVisualsDescriptor.exercise ||
					  ( ( updateDesc & UpdateVisualsDescriptor.pie ) == UpdateVisualsDescriptor.pie && exerciseIdx_ == i ) )
					{
						StartCoroutine( updateMiniPie(i) );
					}
				}
			}
		}
		
		yield return 0;
	}
	
	 /// <summary>
	 /// Maps a level index to a session list: 0 to 2 give stock lists, and 3 or more give the
	 /// custom list. A negative index yields null.
	 /// </summary>
	 private List<WorkoutSession> sessionListFromLevel( int level )
	 {
	 	List<WorkoutSession> retList = null;
		if( level == 0 )
		{
			retList = WorkoutSessionLibrary.sharedManager.stockBeginnerSessions();
		}
		else if( level == 1 )
		{
			retList = WorkoutSessionLibrary.sharedManager.stockIntermediateSessions();
		}
		else if( level == 2 )
		{
			retList = WorkoutSessionLibrary.sharedManager.stockAdvancedSessions();
		}
		else if( level >= 3 )
		{
			retList = WorkoutSessionLibrary.sharedManager.customSessions();
		}
		return retList;
	 }
	 
	 /// <summary>
	 /// Recomputes step durations, the breaths-per-minute label, the session's counts and scratch
	 /// name, and for stock sessions the repetition count. Only the currently selected exercise is
	 /// retimed.
	 /// </summary>
	 public void propogateExerciseChange()
	 {
		// Guards against a deleted session or an empty exercise list before indexing into them.
		if( sessionIdx_ < sessionList_.Count && sessionList_[sessionIdx_].exercises.Count > 0 )
		{
		 	for( int i = 0; i < sessionList_[sessionIdx_].exercises[exerciseIdx_].steps.Count; i++ )
		 	{
				if( levelIdx_ < 3 )
				{
		 			// Each ratio unit lasts 1.25 seconds times the difficulty. For example, ratio
		 			// 2 on medium gives 2 × 1.25 × 3 = 7.5 s.
		 			sessionList_[sessionIdx_].exercises[exerciseIdx_].steps[i].duration = sessionList_[sessionIdx_].exercises[exerciseIdx_].steps[i].ratio * (1.25f*diff_);
		 			sessionList_[sessionIdx_].counts = diff_;
				}
				else
				{
		 			sessionList_[sessionIdx_].exercises[exerciseIdx_].steps[i].duration = sessionList_[sessionIdx_].exercises[exerciseIdx_].steps[i].ratio * (1.25f);
		 			// For custom sessions counts ends up as the ratio of the exercise's last step,
		 			// since the loop overwrites it on each step.
		 			sessionList_[sessionIdx_].counts = sessionList_[sessionIdx_].exercises[exerciseIdx_].steps[i].ratio;
				}
			}
			
			// Adds 0.5 s per step between phases. For example, inhale 1 and exhale 2 on easy give
			// 2.5 + 5 + 2 × 0.5 = 8.5 s, so 60 / 8.5 ≈ 7.06 breaths per minute.
			float bpm = 60.0f / (sessionList_[sessionIdx_].exercises[exerciseIdx_].duration() + 0.5f * sessionList_[sessionIdx_].exercises[exerciseIdx_].steps.Count);
			bpmLabel.Text = (bpm).ToString("F") + " " + activeLanguage_.breathsPerMin;
			if( auxInhaleText != null )
			{
				customBpmLabel.Text = (bpm).ToString("F") + " " + activeLanguage_.breathsPerMin;
			}
			
			sessionList_[sessionIdx_].scratchName = levelLabel.Text;
			
			if( levelIdx_ < 3 )
			{
				// Stock repetitions are truncated, not rounded up; 10 minutes at 7.5 s per cycle
				// gives 80.
				sessionList_[sessionIdx_].exercises[exerciseIdx_].repetitions = (int)(float.Parse(durations_[durationIdx_])*60.0f / sessionList_[sessionIdx_].exercises[exerciseIdx_].duration());
			}
		}
	 }
	 
	 /// <summary>
	 /// Slider pointer handler. It snapshots the bpm text on press and throbs the label on release
	 /// only if the value changed.
	 /// </summary>
	 void bpmSliderDelegate(ref POINTER_INFO ptr)
	 {
        if( ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS )
        {
            bpmBeforeChange_ = bpmLabel.Text;
        }
        if( ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE ||
        	ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF )
        {
            if( bpmLabel.Text != bpmBeforeChange_ )
            {
            	StartCoroutine( throbBreathsPerMin() );
	        }
        }
	 }
	 
	/// <summary>
	/// Inserts a retain step right after its matching breath step, with duration ratio × 1.25. If
	/// that breath step is missing nothing is inserted, yet the method still returns true.
	/// </summary>
	private bool addStep( string type, int ratio )
	{
		int idx;
		if( type == "inhaleretain" )
		{
			if( ( idx = stepIndexByType( sessionList_[sessionIdx_].exercises[exerciseIdx_], "inhale" ) ) != -1 )
			{
				sessionList_[sessionIdx_].exercises[exerciseIdx_].steps.Insert(idx+1, new InhaleRetainActivity( "inhaleretain", ratio*(1.25f), ratio ));
			}
		}
		else if( type == "exhaleretain" )
		{
			if( ( idx = stepIndexByType( sessionList_[sessionIdx_].exercises[exerciseIdx_], "exhale" ) ) != -1 )
			{
				sessionList_[sessionIdx_].exercises[exerciseIdx_].steps.Insert(idx+1, new ExhaleRetainActivity( "exhaleretain", ratio*(1.25f), ratio ));
			}
		}
		return true;
	}
	 
	/// <summary>
	/// Removes the first step of the given type and reports whether one was found; the loop ends as
	/// soon as idx is set.
	/// </summary>
	private bool removeStep( string type )
	{
		int idx = -1;
		for( int i = 0; idx == -1 && i < sessionList_[sessionIdx_].exercises[exerciseIdx_].steps.Count; i++ )
		{
			if( type == "inhale" && sessionList_[sessionIdx_].exercises[exerciseIdx_].steps[i] is InhaleActivity )
			{
				idx = i;
			}
			else if( type == "inhaleretain" && sessionList_[sessionIdx_].exercises[exerciseIdx_].steps[i] is InhaleRetainActivity )
			{
				idx = i;
			}
			else if( type == "exhale" && sessionList_[sessionIdx_].exercises[exerciseIdx_].steps[i] is ExhaleActivity )
			{
				idx = i;
			}
			else if( type == "exhaleretain" && sessionList_[sessionIdx_].exercises[exerciseIdx_].steps[i] is ExhaleRetainActivity )
			{
				idx = i;
			}
			if( idx != -1 )
			{
				sessionList_[sessionIdx_].exercises[exerciseIdx_].steps.RemoveAt(idx);
			}
		}
		return idx == -1 ? false : true;
	}
	
	// levels card actions
	private void didSelectLevelLeft()
	{
		// Wraps from the first level to the last. On a custom level, sessionIdx_ becomes levelIdx_
		// - 3 so it matches that session's slot in levels_.
		levelIdx_ = (levelIdx_ - 1) < 0 ? (levels_.Count - 1) : levelIdx_ - 1;
		sessionList_ = sessionListFromLevel( levelIdx_ );
		sessionIdx_ = (levelIdx_ > 2 && levelIdx_ != levels_.Count - 1) ? (levelIdx_ - 3) : 0;
		exerciseIdx_ = 0;
		((ApplicationController)GameObject.Find("Application").GetComponent("ApplicationController")).workoutLevelDidChange(levelIdx_);
		((ApplicationController)GameObject.Find("Application").GetComponent("ApplicationController")).workoutPattern_CourseDidChange(sessionIdx_);
		StartCoroutine(updateVisuals( UpdateVisualsDescriptor.session ));
	}
	
	private void didSelectLevelRight()
	{
		// Same as the left action, but wraps from the last level back to 0.
		levelIdx_ = (levelIdx_ + 1) > (levels_.Count - 1) ? 0 : levelIdx_ + 1;
		sessionIdx_ = (levelIdx_ > 2 && levelIdx_ != levels_.Count - 1) ? (levelIdx_ - 3) : 0;
		sessionList_ = sessionListFromLevel( levelIdx_ );
		exerciseIdx_ = 0;
		((ApplicationController)GameObject.Find("Application").GetComponent("ApplicationController")).workoutLevelDidChange(levelIdx_);
		((ApplicationController)GameObject.Find("Application").GetComponent("ApplicationController")).workoutPattern_CourseDidChange(sessionIdx_);
		StartCoroutine(updateVisuals( UpdateVisualsDescriptor.session ));
	}
	
	/// <summary>
	/// Disables the button's input and dims it to half alpha, so a disabled arrow looks greyed out.
	/// </summary>
	private void enableUIButtonAtGameObject( UIButton obj, bool enable )
	{
		obj.enabled = enable;
		obj.renderer.material.color = new Color(0.5f, 0.5f, 0.5f, enable ? 1.0f : 0.5f);
	}
	
	/// <summary>
	/// Appends a default inhale 2, exhale 3 exercise, taken from a throwaway session built for this
	/// purpose.
	/// </summary>
	private void addNewCustomPie()
	{
		sessionList_[sessionIdx_].exercises.Add( WorkoutSessionLibrary.sharedManager.sessionWithHash( iTween.Hash( "stock",false, "name",string.Empty, "scratch_name",string.Empty, "inhale", 2, "exhale", 3 ) ).exercises[0]);
	}
	
	// pie actions
	private void didSelectPieLeft()
	{
		if( levelIdx_ < 3 )
		{
			// Stock paging clamps at the first session instead of wrapping.
			sessionIdx_ = (sessionIdx_ - 1) < 0 ? 0 : sessionIdx_ - 1;
		}
		else
		{
			exerciseIdx_ = (exerciseIdx_ - 1) < 0 ? 0 : exerciseIdx_ - 1;
			// Reaching an index past the last exercise appends a default one, so the selected
			// index always refers to a real exercise.
			if( exerciseIdx_ > sessionList_[sessionIdx_].exercises.Count - 1 )
			{
				addNewCustomPie();
			}
		}
		((ApplicationController)GameObject.Find("Application").GetComponent("ApplicationController")).workoutPattern_CourseDidChange(sessionIdx_);
		StartCoroutine(updateVisuals( UpdateVisualsDescriptor.exercise ));
	}
	
	private void didSelectPieRight()
	{
		if( levelIdx_ < 3 )
		{
			sessionIdx_ = (sessionIdx_ + 1) > sessionList_.Count-1 ? sessionList_.Count-1 : sessionIdx_ + 1;
		}
		else
		{
			// Past slot 5, the index snaps to the last existing exercise. Otherwise, stepping one
			// past the end appends a new default exercise: with two exercises selected at 1,
			// moving right adds a third.
			exerciseIdx_ = (exerciseIdx_ + 1) > 5 ? (sessionList_[sessionIdx_].exercises.Count-1) : exerciseIdx_ + 1;
			if( exerciseIdx_ > sessionList_[sessionIdx_].exercises.Count - 1 )
			{
				addNewCustomPie();
			}
		}
		((ApplicationController)GameObject.Find("Application").GetComponent("ApplicationController")).workoutPattern_CourseDidChange(sessionIdx_);
		StartCoroutine(updateVisuals( UpdateVisualsDescriptor.exercise ));
	}
	
	// duration actions
	private void didSelectDurationLeft()
	{
		// Duration choices wrap at both ends and are persisted immediately.
		durationIdx_ = (durationIdx_ - 1) < 0 ? (durations_.Count - 1) : durationIdx_ - 1;
		((ApplicationController)GameObject.Find("Application").GetComponent("ApplicationController")).workoutDuration_CourseDidChange(durationIdx_);
		StartCoroutine(updateVisuals( UpdateVisualsDescriptor.duration ));
	}
	
	private void didSelectDurationRight()
	{
		durationIdx_ = (durationIdx_ + 1) > (durations_.Count - 1) ? 0 : durationIdx_ + 1;
		((ApplicationController)GameObject.Find("Application").GetComponent("ApplicationController")).workoutDuration_CourseDidChange(durationIdx_);
		StartCoroutine(updateVisuals( UpdateVisualsDescriptor.duration ));
	}
	
	/// <summary>
	/// Deletes the selected exercise. When the session becomes empty, the session and its level
	/// entry are removed and the view falls back one level; deleting the only custom session at
	/// level 3 lands on Advanced.
	/// </summary>
	private void didSelectClearCustomPie()
	{
		sessionList_[sessionIdx_].exercises.RemoveAt(exerciseIdx_);
		// Keeps the selection on the new last exercise when the removed one was at the end.
		if( exerciseIdx_ > sessionList_[sessionIdx_].exercises.Count - 1 )
		{
			exerciseIdx_ = sessionList_[sessionIdx_].exercises.Count - 1;
		}
		if( sessionList_[sessionIdx_].exercises.Count == 0 )
		{
			sessionList_.RemoveAt(sessionIdx_);
			exerciseIdx_ = 0;
			levels_.RemoveAt( levelIdx_ );
			levelIdx_--;
			sessionIdx_ = levelIdx_ > 2 ? levelIdx_ - 3 : 0;
			sessionList_ = sessionListFromLevel( levelIdx_ );
		}
		editModeEnabled_ = false;
		StartCoroutine(updateVisuals( UpdateVisualsDescriptor.session ));
	}
	
	// custom control actions
	private void didSelectCustomDurationLeft()
	{
		// The current index is recovered from the stored minutes, so an unmatched value (-1) wraps
		// to the last choice here and to the first in the right-hand action.
		customDurationIdx_ = indexForStringInList( sessionList_[sessionIdx_].exercises[exerciseIdx_].selectedDuration.ToString(), customDurations_ );
		customDurationIdx_ = (customDurationIdx_ - 1) < 0 ? (customDurations_.Count - 1) : customDurationIdx_ - 1;
		
		float newNumReps = float.Parse(customDurations_[customDurationIdx_])*60.0f / sessionList_[sessionIdx_].exercises[exerciseIdx_].duration();
		// Repetitions use the new minutes before they are stored; 6 minutes over a 15 s cycle
		// gives 24.
		sessionList_[sessionIdx_].exercises[exerciseIdx_].repetitions = (int)Mathf.Ceil(newNumReps);
		
		sessionList_[sessionIdx_].exercises[exerciseIdx_].selectedDuration = float.Parse( customDurations_[customDurationIdx_] );
		StartCoroutine(updateVisuals( UpdateVisualsDescriptor.duration ));
	}
	
	private void didSelectCustomDurationRight()
	{
		customDurationIdx_ = indexForStringInList( sessionList_[sessionIdx_].exercises[exerciseIdx_].selectedDuration.ToString(), customDurations_ );
		customDurationIdx_ = (customDurationIdx_ + 1) > (customDurations_.Count - 1) ? 0 : customDurationIdx_ + 1;
		
		float newNumReps = float.Parse(customDurations_[customDurationIdx_])*60.0f / sessionList_[sessionIdx_].exercises[exerciseIdx_].duration();
		sessionList_[sessionIdx_].exercises[exerciseIdx_].repetitions = (int)Mathf.Ceil(newNumReps);
		
		sessionList_[sessionIdx_].exercises[exerciseIdx_].selectedDuration = float.Parse( customDurations_[customDurationIdx_] );
		StartCoroutine(updateVisuals( UpdateVisualsDescriptor.duration ));
	}
	
	private void didSelectCustomPauseLeft()
	{
		// Pause choices wrap like durations and are written back in seconds.
		customPauseDurationIdx_ = indexForStringInList( sessionList_[sessionIdx_].exercises[exerciseIdx_].pauseDuration.ToString(), customPauseDurations_ );
		customPauseDurationIdx_ = (customPauseDurationIdx_ - 1) < 0 ? (customPauseDurations_.Count - 1) : customPauseDurationIdx_ - 1;
		sessionList_[sessionIdx_].exercises[exerciseIdx_].pauseDuration = float.Parse( customPauseDurations_[customPauseDurationIdx_] );
		StartCoroutine(updateVisuals( UpdateVisualsDescriptor.duration ));
	}
	
	private void didSelectCustomPauseRight()
	{
		customPauseDurationIdx_ = indexForStringInList( sessionList_[sessionIdx_].exercises[exerciseIdx_].pauseDuration.ToString(), customPauseDurations_ );
		customPauseDurationIdx_ = (customPauseDurationIdx_ + 1) > (customPauseDurations_.Count - 1) ? 0 : customPauseDurationIdx_ + 1;
		sessionList_[sessionIdx_].exercises[exerciseIdx_].pauseDuration = float.Parse( customPauseDurations_[customPauseDurationIdx_] );
		StartCoroutine(updateVisuals( UpdateVisualsDescriptor.duration ));
	}
	
	/// <summary>
	/// Expects the exercise to contain an inhale step. The count rises by one list entry and stops
	/// at 60.
	/// </summary>
	private void didSelectCustomInhalePlus()
	{
		int idx = stepIndexByType( sessionList_[sessionIdx_].exercises[exerciseIdx_], "inhale" );
		int countIdx = indexForStringInList( sessionList_[sessionIdx_].exercises[exerciseIdx_].steps[idx].ratio.ToString(), inhaleCounts_ );
		countIdx = (countIdx + 1) > (inhaleCounts_.Count - 1) ? (inhaleCounts_.Count - 1) : countIdx + 1;
		sessionList_[sessionIdx_].exercises[exerciseIdx_].steps[idx].ratio = int.Parse( inhaleCounts_[countIdx] );
		StartCoroutine(updateVisuals( UpdateVisualsDescriptor.pie ));
	}
	
	private void didSelectCustomInhaleMinus()
	{
		int idx = stepIndexByType( sessionList_[sessionIdx_].exercises[exerciseIdx_], "inhale" );
		int countIdx = indexForStringInList( sessionList_[sessionIdx_].exercises[exerciseIdx_].steps[idx].ratio.ToString(), inhaleCounts_ );
		// Lower bound is index 0, which is a count of 2.
		countIdx = (countIdx - 1) < 0 ? 0 : countIdx - 1;
		sessionList_[sessionIdx_].exercises[exerciseIdx_].steps[idx].ratio = int.Parse( inhaleCounts_[countIdx] );
		StartCoroutine(updateVisuals( UpdateVisualsDescriptor.pie ));
	}
	
	private void didSelectCustomInhaleRetainPlus()
	{
		// Retain index equals the count, since the list starts with "-" at 0.
		int retainIdx = 0;
		int idx = stepIndexByType( sessionList_[sessionIdx_].exercises[exerciseIdx_], "inhaleretain" );
		if( idx == -1 )
		{
			// With no retain step, one is inserted at ratio 0 so the increment below turns it into
			// a count of 1.
			addStep("inhaleretain", 0);
			idx = stepIndexByType( sessionList_[sessionIdx_].exercises[exerciseIdx_], "inhaleretain" );
		}
		else
		{
			retainIdx = indexForStringInList( sessionList_[sessionIdx_].exercises[exerciseIdx_].steps[idx].ratio.ToString(), inhaleRetainCounts_ );
		}
		retainIdx = (retainIdx + 1) > (inhaleRetainCounts_.Count - 1) ? (inhaleRetainCounts_.Count - 1) : retainIdx + 1;
		// An index of 0 means no retain phase, so the step is dropped instead of being set to
		// zero.
		if( retainIdx == 0 )
		{
			removeStep("inhaleretain");
		}
		else
		{
			sessionList_[sessionIdx_].exercises[exerciseIdx_].steps[idx].ratio = retainIdx == 0 ? 0 : int.Parse( inhaleRetainCounts_[retainIdx] );
		}
		StartCoroutine(updateVisuals( UpdateVisualsDescriptor.pie ));
	}
	
	private void didSelectCustomInhaleRetainMinus()
	{
		int retainIdx = 0;
		int idx = stepIndexByType( sessionList_[sessionIdx_].exercises[exerciseIdx_], "inhaleretain" );
		if( idx == -1 )
		{
			// When there is no retain step, minus adds a zero step and then removes it at once,
			// leaving the exercise unchanged.
			addStep("inhaleretain", 0);
			idx = stepIndexByType( sessionList_[sessionIdx_].exercises[exerciseIdx_], "inhaleretain" );
		}
		else
		{
			retainIdx = indexForStringInList( sessionList_[sessionIdx_].exercises[exerciseIdx_].steps[idx].ratio.ToString(), inhaleRetainCounts_ );
		}
		retainIdx = (retainIdx - 1) < 0 ? 0 : retainIdx - 1;
		if( retainIdx == 0 )
		{
			removeStep("inhaleretain");
		}
		else
		{
			sessionList_[sessionIdx_].exercises[exerciseIdx_].steps[idx].ratio = retainIdx == 0 ? 0 : int.Parse( inhaleRetainCounts_[retainIdx] );
		}
		StartCoroutine(updateVisuals( UpdateVisualsDescriptor.pie ));
	}
	
	private void didSelectCustomExhalePlus()
	{
		int idx = stepIndexByType( sessionList_[sessionIdx_].exercises[exerciseIdx_], "exhale" );
		int countIdx = indexForStringInList( sessionList_[sessionIdx_].exercises[exerciseIdx_].steps[idx].ratio.ToString(), exhaleCounts_ );
		// inhaleCounts_ and exhaleCounts_ both hold 59 entries, so this caps the exhale count at
		// 60.
		countIdx = (countIdx + 1) > (inhaleCounts_.Count - 1) ? (inhaleCounts_.Count - 1) : countIdx + 1;
		sessionList_[sessionIdx_].exercises[exerciseIdx_].steps[idx].ratio = int.Parse( exhaleCounts_[countIdx] );
		StartCoroutine(updateVisuals( UpdateVisualsDescriptor.pie ));
	}
	
	private void didSelectCustomExhaleMinus()
	{
		int idx = stepIndexByType( sessionList_[sessionIdx_].exercises[exerciseIdx_], "exhale" );
		int countIdx = indexForStringInList( sessionList_[sessionIdx_].exercises[exerciseIdx_].steps[idx].ratio.ToString(), exhaleCounts_ );
		countIdx = (countIdx - 1) < 0 ? 0 : countIdx - 1;
		sessionList_[sessionIdx_].exercises[exerciseIdx_].steps[idx].ratio = int.Parse( exhaleCounts_[countIdx] );
		StartCoroutine(updateVisuals( UpdateVisualsDescriptor.pie ));
	}
	
	/// <summary>
	/// Mirrors the inhale retain logic for the retain step that follows the exhale.
	/// </summary>
	private void didSelectCustomExhaleRetainPlus()
	{
		int retainIdx = 0;
		int idx = stepIndexByType( sessionList_[sessionIdx_].exercises[exerciseIdx_], "exhaleretain" );
		if( idx == -1 )
		{
			addStep("exhaleretain", 0);
			idx = stepIndexByType( sessionList_[sessionIdx_].exercises[exerciseIdx_], "exhaleretain" );
		}
		else
		{
			retainIdx = indexForStringInList( sessionList_[sessionIdx_].exercises[exerciseIdx_].steps[idx].ratio.ToString(), exhaleRetainCounts_ );
		}
		retainIdx = (retainIdx + 1) > (exhaleRetainCounts_.Count - 1) ? (exhaleRetainCounts_.Count - 1) : retainIdx + 1;
		if( retainIdx == 0 )
		{
			removeStep("exhaleretain");
		}
		else
		{
			sessionList_[sessionIdx_].exercises[exerciseIdx_].steps[idx].ratio = retainIdx == 0 ? 0 : int.Parse( exhaleRetainCounts_[retainIdx] );
		}
		StartCoroutine(updateVisuals( UpdateVisualsDescriptor.pie ));
	}
	
	/// <summary>
	/// Minus from a count of 1 reaches index 0 and removes the exhale retain step entirely.
	/// </summary>
	private void didSelectCustomExhaleRetainMinus()
	{
		int retainIdx = 0;
		int idx = stepIndexByType( sessionList_[sessionIdx_].exercises[exerciseIdx_], "exhaleretain" );
		if( idx == -1 )
		{
			addStep("exhaleretain", 0);
			idx = stepIndexByType( sessionList_[sessionIdx_].exercises[exerciseIdx_], "exhaleretain" );
		}
		else
		{
			retainIdx = indexForStringInList( sessionList_[sessionIdx_].exercises[exerciseIdx_].steps[idx].ratio.ToString(), exhaleRetainCounts_ );
		}
		retainIdx = (retainIdx - 1) < 0 ? 0 : retainIdx - 1;
		if( retainIdx == 0 )
		{
			removeStep("exhaleretain");
		}
		else
		{
			sessionList_[sessionIdx_].exercises[exerciseIdx_].steps[idx].ratio = retainIdx == 0 ? 0 : int.Parse( exhaleRetainCounts_[retainIdx] );
		}
		StartCoroutine(updateVisuals( UpdateVisualsDescriptor.pie ));
	}
	
	/// <summary>
	/// Works only on the create-new entry. An empty name falls back to "My Session".
	/// </summary>
	private void didSelectCreateSession()
	{
		if( levelIdx_ == levels_.Count - 1 )
		{
			string sessionName = customSessionNameEntryField.Text;
			if( sessionName.Length == 0 )
			{
				sessionName = "My Session";
			}
			WorkoutSession newSession = WorkoutSessionLibrary.sharedManager.createNewSession( sessionName );
			
			// Inserting at the current index pushes the create entry one slot later, so the new
			// session takes the current level.
			levels_.Insert(levelIdx_, newSession.name );
			sessionList_ = sessionListFromLevel( levelIdx_ );
			sessionIdx_ = levelIdx_ - 3;
			exerciseIdx_ = 0;
			customSessionNameTextField.Text = string.Empty;
			StartCoroutine(updateVisuals( UpdateVisualsDescriptor.session));
		}
	}
	
	/// <summary>
	/// Switches to the large edit pie for the selected exercise; a full redraw brings in the edit
	/// views.
	/// </summary>
	private void didSelectEditCustomPie()
	{
		editModeEnabled_ = true;
		StartCoroutine(updateVisuals( UpdateVisualsDescriptor.all ));
	}
	
	private void didSelectDoneEditing()
	{
		editModeEnabled_ = false;
		StartCoroutine(updateVisuals( UpdateVisualsDescriptor.all ));
	}
	
	private void didSelectEditSession()
	{
	}
	
	/// <summary>
	/// Second half of the throb; it scales the bpm label back to normal over 0.2 s.
	/// </summary>
	private void throbDidComplete()
	{
       iTween.ScaleTo( bpmLabel.gameObject, iTween.Hash( "time", 0.2f,
        											   	  "looptype", iTween.LoopType.none,
        													   "easetype", iTween.EaseType.linear,
        													   "scale", new Vector3(1f, 1f, 1f)) );
	}
	
	/// <summary>
	/// Grows the bpm label to 1.2× over 0.2 s. The tween calls throbDidComplete by its name string
	/// when it finishes, so renaming that method stops the label shrinking back.
	/// </summary>
	IEnumerator throbBreathsPerMin()
	{
		iTween.ScaleTo( bpmLabel.gameObject, iTween.Hash( "time", 0.2f,
				"looptype", iTween.LoopType.none,
				"easetype", iTween.EaseType.linear,
				"scale", new Vector3(1.2f, 1.2f, 1.2f),
				"oncompletetarget", this.gameObject,
				"oncomplete", "throbDidComplete"));
				yield return 0;
	}
	
	/// <summary>
	/// Sets the difficulty and persists diff_ - 2. Timing and the bpm label are recomputed in
	/// updateVisuals, and the label is throbbed to draw attention.
	/// </summary>
	private void didSelectEasy()
	{
		diff_ = 2;
		easyButton.SetToggleState("selected");
		mediumButton.SetToggleState("unselected");
		hardButton.SetToggleState("unselected");
		((ApplicationController)GameObject.Find("Application").GetComponent("ApplicationController")).workoutTiming_CourseDidChange(diff_-2);
		StartCoroutine(updateVisuals( UpdateVisualsDescriptor.difficulty ));
		StartCoroutine( throbBreathsPerMin() );
	}
	
	private void didSelectMedium()
	{
		diff_ = 3;
		easyButton.SetToggleState("unselected");
		mediumButton.SetToggleState("selected");
		hardButton.SetToggleState("unselected");
		((ApplicationController)GameObject.Find("Application").GetComponent("ApplicationController")).workoutTiming_CourseDidChange(diff_-2);
		StartCoroutine(updateVisuals( UpdateVisualsDescriptor.difficulty ));
		StartCoroutine( throbBreathsPerMin() );
	}
	
	private void didSelectHard()
	{
		diff_ = 4;
		easyButton.SetToggleState("unselected");
		mediumButton.SetToggleState("unselected");
		hardButton.SetToggleState("selected");
		((ApplicationController)GameObject.Find("Application").GetComponent("ApplicationController")).workoutTiming_CourseDidChange(diff_-2);
		StartCoroutine(updateVisuals( UpdateVisualsDescriptor.difficulty ));
		StartCoroutine( throbBreathsPerMin() );
	}
	
	private void easyHardSliderDidChange()
	{
	}
	
	private void didSelectMiniPie1()
	{
		exerciseIdx_ = 0;
		StartCoroutine(updateVisuals( UpdateVisualsDescriptor.pie ));
	}
	
	private void didSelectMiniPie2()
	{
		// Slot k can be chosen only if k is at most the exercise count, meaning an existing
		// exercise or the next free slot. Choosing the next free slot appends a default exercise.
		int count = sessionList_[sessionIdx_].exercises.Count;
		if( count + 1 > 1 )
		{
			if( count < 2 )
			{
				addNewCustomPie();
			}
			exerciseIdx_ = 1;
			StartCoroutine(updateVisuals( UpdateVisualsDescriptor.pie ));
		}
	}
	
	private void didSelectMiniPie3()
	{
		int count = sessionList_[sessionIdx_].exercises.Count;
		// With two exercises this slot (index 2) adds a third; with only one it is ignored.
		if( count + 1 > 2 )
		{
			if( count < 3 )
			{
				addNewCustomPie();
			}
			exerciseIdx_ = 2;
			StartCoroutine(updateVisuals( UpdateVisualsDescriptor.pie ));
		}
	}
	
	private void didSelectMiniPie4()
	{
		int count = sessionList_[sessionIdx_].exercises.Count;
		if( count + 1 > 3 )
		{
			if( count < 4 )
			{
				addNewCustomPie();
			}
			exerciseIdx_ = 3;
			StartCoroutine(updateVisuals( UpdateVisualsDescriptor.pie ));
		}
	}
	
	private void didSelectMiniPie5()
	{
		int count = sessionList_[sessionIdx_].exercises.Count;
		if( count + 1 > 4 )
		{
			if( count < 5 )
			{
				addNewCustomPie();
			}
			exerciseIdx_ = 4;
			StartCoroutine(updateVisuals( UpdateVisualsDescriptor.pie ));
		}
	}
	
	private void didSelectMiniPie6()
	{
		int count = sessionList_[sessionIdx_].exercises.Count;
		if( count + 1 > 5 )
		{
			if( count < 6 )
			{
				addNewCustomPie();
			}
			exerciseIdx_ = 5;
			StartCoroutine(updateVisuals( UpdateVisualsDescriptor.pie ));
		}
	}
	
	/// <summary>
	/// Opens the purchase page in the system browser.
	/// </summary>
	private void didSelectLiteAd()
	{
		Application.OpenURL( "http://fullversion.example/buy" );
	}
}

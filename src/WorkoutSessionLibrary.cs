/*
 * Builds and holds breathing and yoga workout sessions as a singleton reached through
 * sharedManager. The stock breathing lists and the user's custom sessions are built by init() when
 * an accessor first needs them, while yoga sessions are rebuilt from UserOptionsManager settings
 * on each request. Sessions are built either from iTween hashtables through sessionWithHash or
 * round by round through createYogaExercise, which can place timed pauses between breath steps.
 * createNewSession and deleteCustomSessionAtIndex write the custom list back as JSON, and
 * clearForLogout clears the initialized flag so that the next accessor rebuilds everything.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WorkoutSessionLibrary {
	/// <summary>
	/// Set by init() and cleared by clearForLogout; the list accessors check it so that the lists
	/// below exist before they are returned.
	/// </summary>
	private bool                      initialized_;
	/// <summary>
	/// Filled by initStockSessions with two beginner, three intermediate and two advanced sessions,
	/// indexed by position in courseSessionFromUserOptions.
	/// </summary>
	private List<WorkoutSession>      stockBeginnerSessions_;
	private List<WorkoutSession>      stockIntermediateSessions_;
	private List<WorkoutSession>      stockAdvancedSessions_;
	private WorkoutSession            stockYogaBeginnerEasySession_;
	private WorkoutSession            stockYogaBeginnerMediumSession_;
	private WorkoutSession            stockYogaBeginnerHardSession_;
	private WorkoutSession            stockYogaEasySession_;
	private WorkoutSession            stockYogaMediumSession_;
	private WorkoutSession            stockYogaHardSession_;
	/// <summary>
	/// Holds at least one session right after initCustomSessions, because a default "My Session" is
	/// added when nothing usable is stored.
	/// </summary>
	private List<WorkoutSession>      customSessions_;

	private static readonly WorkoutSessionLibrary _sharedInstance = new WorkoutSessionLibrary();
	public static WorkoutSessionLibrary sharedManager { get { return _sharedInstance; } }

	/// <summary>
	/// Maps diff 0, 1 and 2 to newly built easy, medium and hard yoga sessions and returns null for
	/// any other value, so two calls never share step objects.
	/// </summary>
	public WorkoutSession sessionWithDifficultyAndExerciseMode(int diff, int[] mode) {
		WorkoutSession session = null;

		switch(diff) {
		case 0:
			session = createStockYogaEasySession();
			break;
		case 1:
			session = createStockYogaMediumSession();
			break;
		case 2:
			session = createStockYogaHardSession();
			break;
		default:
			break;
		}

		return session;
	}

	public WorkoutSession getLastPerformedSession() {
		if(!initialized_)
			init();

		WorkoutSession session = sessionWithDifficultyAndExerciseMode(UserOptionsManager.sharedManager.breathingDifficulty, UserOptionsManager.sharedManager.exerciseModes);
		return session;
	}

	/// <summary>
	/// Builds a one-exercise custom session with inhale ratio 2 and exhale ratio 3 (durations 2.0
	/// and 3.0 through sessionWithHash), appends it and persists the whole list. customSessions_
	/// must already be loaded by init(), because this method does not call it.
	/// </summary>
	public WorkoutSession createNewSession(string name) {
		WorkoutSession newSession = sessionWithHash (iTween.Hash("stock", false, "name", name, "scratch_name", name, "inhale", 2, "exhale", 3));
		customSessions_.Add(newSession);
		persistCustomSessions();
		return newSession;
	}

	/// <summary>
	/// Only the upper bound is checked: an index at or above Count returns the list unchanged, and
	/// idx must not be negative. The returned list is the live internal list.
	/// </summary>
	public List<WorkoutSession> deleteCustomSessionAtIndex(int idx) {
		if (idx < customSessions_.Count) {
			customSessions_.RemoveAt(idx);
			persistCustomSessions();
		}
		return customSessions_;
	}

	/// <summary>
	/// Picks a stock list by workoutLevel 0, 1 or 2 and indexes it with workoutPattern_course; any
	/// other level gives null. The index must fit the list (below 2 for beginner and advanced,
	/// below 3 for intermediate), and init() must already have run.
	/// </summary>
	private WorkoutSession courseSessionFromUserOptions() {
		WorkoutSession session = null;
		if (UserOptionsManager.sharedManager.workoutLevel < 3) {
			if(UserOptionsManager.sharedManager.workoutLevel == 0)
				session = stockBeginnerSessions_[UserOptionsManager.sharedManager.workoutPattern_course];
			else if (UserOptionsManager.sharedManager.workoutLevel == 1)
				session = stockIntermediateSessions_[UserOptionsManager.sharedManager.workoutPattern_course];
			else if (UserOptionsManager.sharedManager.workoutLevel == 2)
				session = stockAdvancedSessions_[UserOptionsManager.sharedManager.workoutPattern_course];
		}
		return session;
	}

	public void updateDifficultyForYogaSession(WorkoutSession session, int difficulty){

	}

	/// <summary>
	/// Runs init() for the stock and custom lists, then builds a fresh easy yoga session on every
	/// call and caches it in stockYogaEasySession_ before returning it.
	/// </summary>
	public WorkoutSession stockYogaSession() {
		if (!initialized_) {
			init();
		}
		stockYogaEasySession_ = createStockYogaEasySession();
		return stockYogaEasySession_;
	}

	/// <summary>
	/// Serializes one session as a JSON object with name, scratch_name and an exercises array.
	/// Exercise durations are truncated to int (1.9 becomes 1), and each breath step kind writes
	/// its ratio under its own key, so a later step of the same kind overwrites an earlier one.
	/// isStock, stockId and step durations are not written.
	/// </summary>
	public string turnSessionIntoJson(WorkoutSession session) {
		Hashtable sessConvert = new Hashtable();
		sessConvert.Add("name", session.name);
		sessConvert.Add("scratch_name", session.scratchName);
		ArrayList exercises = new ArrayList();

		for(int j = 0; j < session.exercises.Count; j++){
			Hashtable currentExercise = new Hashtable();
			currentExercise.Add("name", string.Empty);
			currentExercise.Add("selectedduration", (int)session.exercises[j].selectedDuration);
			currentExercise.Add("pauseduration", (int)session.exercises[j].pauseDuration);
			for(int i = 0; i < session.exercises[j].steps.Count; i++) {
				if(session.exercises[j].steps[i] is InhaleActivity)
					currentExercise["inhale"] = session.exercises[j].steps[i].ratio;
				if(session.exercises[j].steps[i] is InhaleRetainActivity)
					currentExercise["inhaleretain"] = session.exercises[j].steps[i].ratio;
				if(session.exercises[j].steps[i] is ExhaleActivity)
					currentExercise["exhale"] = session.exercises[j].steps[i].ratio;
				if(session.exercises[j].steps[i] is ExhaleRetainActivity)
					currentExercise["exhaleretain"] = session.exercises[j].steps[i].ratio;
			}
			exercises.Add(currentExercise);
		}
		sessConvert.Add("exercises", exercises);

		return JsonFx.Json.JsonWriter.Serialize(sessConvert);
	}
	
	/// <summary>
	/// Builds a session with exactly one exercise from an iTween hashtable. "name" is required,
	/// "stock" must be a boxed bool and every ratio a boxed int, or the casts throw. Steps follow
	/// inhale, inhale retain, exhale, exhale retain order whatever the key order, and each duration
	/// equals its ratio ("exhale", 3 gives 3.0), without the 1.25 factor used elsewhere.
	/// </summary>
	public WorkoutSession sessionWithHash(Hashtable info) {
		WorkoutSession workoutSession = new WorkoutSession();
		workoutSession.name = info["name"].ToString();
		if(info.ContainsKey("scratch_name"))
			workoutSession.scratchName = info["scratch_name"].ToString();
		if(info.ContainsKey("stock") && (bool)info["stock"]) {
			workoutSession.isStock = true;
			if(info.ContainsKey("stock-id"))
				workoutSession.stockId = (int)info["stock-id"];
		}
		
		WorkoutExercise workoutExercise = new WorkoutExercise ();
		workoutExercise.name = string.Empty;
		workoutExercise.repetitions = 1;
		workoutExercise.selectedDuration = 1.0f; //can specify predefined time dur in mins
		workoutExercise.pauseDuration = 0.0f;
		if (info.ContainsKey("inhale"))
			workoutExercise.steps.Add(new InhaleActivity("inhale", 1.0f * (int)info["inhale"], (int)info["inhale"]));
		if (info.ContainsKey("inhaleretain"))
			workoutExercise.steps.Add(new InhaleRetainActivity("inhale retain", 1.0f * (int)info["inhaleretain"], (int)info["inhaleretain"]));
		if (info.ContainsKey("exhale"))
			workoutExercise.steps.Add(new ExhaleActivity("exhale", 1.0f * (int)info["exhale"], (int)info["exhale"]));
		if (info.ContainsKey("exhaleretain"))
			workoutExercise.steps.Add(new ExhaleRetainActivity("exhale retain", 1.0f * (int)info["exhaleretain"], (int)info["exhaleretain"]));
		workoutSession.exercises.Add(workoutExercise);
		
		return workoutSession;
	}
	
	private void init() {
		initCustomSessions();
		initStockSessions();
		initialized_ = true;
	}

	/// <summary>
	/// Writes the whole custom list as a JSON array of the same objects that turnSessionIntoJson
	/// builds and stores the string on UserOptionsManager.sharedManager.customSessions.
	/// initCustomSessions parses this shape back from the "customSessions" PlayerPrefs key.
	/// </summary>
	public void persistCustomSessions() {
		ArrayList sessions = new ArrayList();

		for(int i = 0; i < customSessions_.Count; i++) {
			Hashtable sessConvert = new Hashtable();
			sessConvert.Add("name", customSessions_[i].name);
			sessConvert.Add("scratch_name", customSessions_[i].scratchName);
			ArrayList exercises = new ArrayList();

			for(int j = 0; j < customSessions_[i].exercises.Count; j++){
				Hashtable currentExercise = new Hashtable();
				currentExercise.Add("name", string.Empty);
				currentExercise.Add("selectedduration", (int)customSessions_[i].exercises[j].selectedDuration);
				currentExercise.Add("pauseduration", (int)customSessions_[i].exercises[j].pauseDuration);
				for(int ii = 0; ii < customSessions_[i].exercises[j].steps.Count; ii++) {
					if(customSessions_[i].exercises[j].steps[ii] is InhaleActivity)
						currentExercise["inhale"] = customSessions_[i].exercises[j].steps[ii].ratio;
					if(customSessions_[i].exercises[j].steps[ii] is InhaleRetainActivity)
						currentExercise["inhaleretain"] = customSessions_[i].exercises[j].steps[ii].ratio;
					if(customSessions_[i].exercises[j].steps[ii] is ExhaleActivity)
						currentExercise["exhale"] = customSessions_[i].exercises[j].steps[ii].ratio;
					if(customSessions_[i].exercises[j].steps[ii] is ExhaleRetainActivity)
						currentExercise["exhaleretain"] = customSessions_[i].exercises[j].steps[ii].ratio;
				}
				exercises.Add(currentExercise);
			}
			sessConvert.Add("exercises", exercises);
			sessions.Add(sessConvert);
		}

		string strRet = JsonFx.Json.JsonWriter.Serialize(sessions);
		UserOptionsManager.sharedManager.customSessions = strRet;
	}

	/// <summary>
	/// Deserializes the reader's input into a dictionary and reports whether the top-level object
	/// has the key.
	/// </summary>
	private bool helper_getAttribute(JsonFx.Json.JsonReader inp, string key) {
		Dictionary<string,object> obj = inp.Deserialize<Dictionary<string,object>>();
		
		return obj.ContainsKey(key);
	}

	/// <summary>
	/// Appends one exercise with inhale and exhale ratio 2 (durations 2.0), taken from a throwaway
	/// session. Nothing is persisted here; the change is saved only when persistCustomSessions next
	/// runs.
	/// </summary>
	public void addExerciseToSession(WorkoutSession sess) {
		WorkoutSession workoutSession = sessionWithHash (iTween.Hash ("name", string.Empty, "inhale", 2, "exhale", 2));
		sess.exercises.Add(workoutSession.exercises[0]);
	}

	/// <summary>
	/// Rebuilds customSessions_ from the stored JSON array, or from a default "My Session" (inhale
	/// 2, exhale 3) when no text is stored. Exercises are renamed "Pattern 1", "Pattern 2" and so
	/// on by position, and any breath or duration key missing from an exercise is skipped.
	/// </summary>
	public void initCustomSessions(){
		customSessions_ = new List<WorkoutSession> ();
		string customSessionString = PlayerPrefs.GetString("customSessions", string.Empty);
		if (customSessionString.Length == 0) {
			customSessions_.Add(sessionWithHash(iTween.Hash("stock", false, "name", "My Session", "scratch_name", "My Session", "inhale", 2, "exhale", 3)));
		} 
		else {
			JsonFx.Json.JsonReader customSessions = new JsonFx.Json.JsonReader(customSessionString);
			// The stored text must be a JSON array of objects, each with name, scratch_name and
			// exercises; a missing key or a different shape makes the lookups or casts throw.
			System.Array cSess = customSessions.Deserialize<System.Array>();
			// An empty stored array also gets the default session, so the list is not empty after
			// loading.
			if (cSess.Length == 0) {
				customSessions_.Add (sessionWithHash(iTween.Hash("stock", false, "name", "My Session", "scratch_name", "My Session", "inhale", 2, "exhale", 3)));
			}
			for(var j = 0; j < cSess.Length; j++) {
				
				Dictionary<string, object> sess = (Dictionary<string, object>)cSess.GetValue(j);
				WorkoutSession workoutSession = new WorkoutSession ();
				workoutSession.name = sess["name"].ToString();
				workoutSession.scratchName = sess["scratch_name"].ToString();
				System.Array exercs = (System.Array)(sess["exercises"]);
				
				//loop through exercises
				
				for(int i = 0; i < exercs.Length; i++) {
					WorkoutExercise workoutExercise = new WorkoutExercise();
					workoutExercise.name = "Pattern " + (i+1);
					workoutExercise.selectedDuration = 1.0f;
					workoutExercise.pauseDuration = 0.0f;
					Dictionary<string, object> activities = (Dictionary<string, object>)exercs.GetValue(i);
					if(activities.ContainsKey("inhale"))
						workoutExercise.steps.Add(new InhaleActivity("inhale", 1.0f, (int)activities["inhale"]));
					if(activities.ContainsKey("inhaleretain"))
						workoutExercise.steps.Add(new InhaleRetainActivity("inhale retain", 1.0f, (int)activities["inhaleretain"]));
					if(activities.ContainsKey("exhale"))
						workoutExercise.steps.Add(new ExhaleActivity("exhale", 1.0f, (int)activities["exhale"]));
					if(activities.ContainsKey("exhaleretain"))
						workoutExercise.steps.Add(new ExhaleRetainActivity("exhale retain", 1.0f, (int)activities["exhaleretain"]));
					if(activities.ContainsKey("selectedduration"))
						workoutExercise.selectedDuration = (int)activities["selectedduration"];
					if(activities.ContainsKey("pauseduration"))
						workoutExercise.pauseDuration = (int)activities["pauseduration"];
					// Stored ratios are rescaled at 1.25 per ratio unit, so exhale 3 becomes 3.75,
					// replacing the 1.0 placeholder passed to each constructor.
					for(int stepCounter = 0; stepCounter < workoutExercise.steps.Count; stepCounter++) {
						workoutExercise.steps[stepCounter].duration = workoutExercise.steps[stepCounter].ratio * 1.25f;
					}
					workoutExercise.repetitions = 1;
					workoutSession.exercises.Add(workoutExercise);
				}
				customSessions_.Add(workoutSession);
			}
		}
	}

	/// <summary>
	/// Rebuilds the three stock lists with fixed sessions, using stock-id values 1–2 for beginner,
	/// 10–12 for intermediate and 20–21 for advanced. Each name spells the session's ratios.
	/// courseSessionFromUserOptions indexes these lists by position, not by id.
	/// </summary>
	public void initStockSessions() {
//		1:2
		stockBeginnerSessions_ = new List<WorkoutSession>();
		stockIntermediateSessions_ = new List<WorkoutSession>();
		stockAdvancedSessions_ = new List<WorkoutSession>();

		stockBeginnerSessions_.Add (sessionWithHash(iTween.Hash("stock", true, "stock-id", 1, "name", "1 : 2", 
		                                          "inhale", 1, "exhale", 2)));
		stockBeginnerSessions_.Add(sessionWithHash(iTween.Hash("stock", true, "stock-id", 2, "name", "1 : 1 : 2", 
		                                         "inhale", 1, "inhaleretain", 1, "exhale", 2)));

//		1:1 : 2 - inhale : inhaleretain : exhale
//		1:2:2
//		1:3:2
//		1:4:2

		stockIntermediateSessions_.Add(sessionWithHash(iTween.Hash("stock", true, "stock-id", 10, "name", "1 : 2 : 2", 
		                                         "inhale", 1, "inhaleretain", 2, "exhale", 2)));
		stockIntermediateSessions_.Add(sessionWithHash(iTween.Hash("stock", true, "stock-id", 11, "name", "1 : 3 : 2", 
		                                         "inhale", 1, "inhaleretain", 3, "exhale", 2)));
		stockIntermediateSessions_.Add(sessionWithHash(iTween.Hash("stock", true, "stock-id", 12, "name", "1 : 4 : 2", 
		                                         "inhale", 1, "inhaleretain", 4, "exhale", 2)));
		
//		1:3:2:1
//		1:4:2:1
		stockAdvancedSessions_.Add(sessionWithHash(iTween.Hash("stock", true, "stock-id", 20, "name", "1 : 3 : 2 : 1", 
		                                         "inhale", 1, "inhaleretain", 3, "exhale", 2, "exhaleretain", 1)));
		stockAdvancedSessions_.Add(sessionWithHash(iTween.Hash("stock", true, "stock-id", 21, "name", "1 : 4 : 2 : 1", 
		                                         "inhale", 1, "inhaleretain", 4, "exhale", 2, "exhaleretain", 1)));

	}

	private WorkoutExercise createDelayExercise(string name, float duration) {
		WorkoutExercise exercise = new WorkoutExercise();
		exercise.name = name;
		exercise.repetitions = 1;
		exercise.steps.Add(new DelayTransitionStep(duration));
		return exercise;
	}

	/// <summary>
	/// Builds an exercise in rounds. In round k it adds an inhale, inhale retain, exhale and exhale
	/// retain step, each only while k is below that step's count, and each step's duration is 1.25
	/// times its ratio. The loop runs one more round than the largest count, and that last round
	/// adds nothing. Example: counts 7,0,7,0 with ratios 2,0,3,0 give 14 steps, seven alternating
	/// pairs of inhale 2.5 and exhale 3.75.
	/// </summary>
	private WorkoutExercise createYogaExercise(string name, int inhaleCount, int retainCount, int exhaleCount, int sustainCount, int reps, float preExerciseDuration, float postExerciseDuration, int inhaleRatio, int retainRatio, int exhaleRatio, int suspendRatio) {
		WorkoutExercise exercise = new WorkoutExercise();
		exercise.name = name;
		exercise.repetitions = reps;
		exercise.preExerciseDuration = preExerciseDuration;
		exercise.postExerciseDuration = postExerciseDuration;
		
		int inhaleCounter = 0;
		bool keepLooping = true;
		while(keepLooping) {
			if(inhaleCounter < inhaleCount)
				exercise.steps.Add(new InhaleActivity("inhale" + (inhaleCounter+1), 1.25f*inhaleRatio, inhaleRatio));
			if(inhaleCounter < retainCount)
				exercise.steps.Add(new InhaleRetainActivity("inhaleretain" + (inhaleCounter+1), 1.25f*retainRatio, retainRatio));
			if(inhaleCounter < exhaleCount)
				exercise.steps.Add(new ExhaleActivity("exhale" + (inhaleCounter+1), 1.25f*exhaleRatio, exhaleRatio));
			if(inhaleCounter < sustainCount)
				exercise.steps.Add(new ExhaleRetainActivity("exhaleretain" + (inhaleCounter+1), 1.25f*suspendRatio, suspendRatio));
			inhaleCounter++;
			if(inhaleCounter > inhaleCount && inhaleCounter > exhaleCount && inhaleCounter > retainCount && inhaleCounter > sustainCount)
				keepLooping = false;
		}

		// When all counts are zero there are no steps, so a zero-length delay step keeps the
		// exercise from being empty.
		if(exercise.steps.Count == 0) {
			exercise.steps.Add(new DelayTransitionStep(0f));
		}
		return exercise;
	}

	/// <summary>
	/// Uses the same rounds as the other overload, but a pause may follow each breath step. Pauses
	/// come from pauseLocations and pauseDurations matched by position, so pauseDurations needs at
	/// least as many entries. A location reads "&lt;phase&gt;:&lt;round&gt;", where 'i', 'r', 'e'
	/// or 's' picks the step it follows, and "i:p" places its pause before the first inhale.
	/// </summary>
	private WorkoutExercise createYogaExercise(string name, int inhaleCount, int retainCount, int exhaleCount, int sustainCount, float[] pauseDurations, int reps, float preExerciseDuration, float postExerciseDuration, int inhaleRatio, int retainRatio, int exhaleRatio, int suspendRatio, string[] pauseLocations) {
		WorkoutExercise exercise = new WorkoutExercise();
		exercise.name = name;
		exercise.repetitions = reps;
		exercise.preExerciseDuration = preExerciseDuration;
		exercise.postExerciseDuration = postExerciseDuration;
		
		int inhaleCounter = 0;
		bool keepLooping = true;
		
		Dictionary<string, PauseActivity> inhalePauses = new Dictionary<string, PauseActivity>();
		Dictionary<string, PauseActivity> inhaleRetainPauses = new Dictionary<string, PauseActivity>();
		Dictionary<string, PauseActivity> exhalePauses = new Dictionary<string, PauseActivity>();
		Dictionary<string, PauseActivity> exhaleRetainPauses = new Dictionary<string, PauseActivity>();
		
		for(int i=0; i < pauseLocations.Length; i++) {
			string tmp;
			// Only characters 2 and 3 form the key, so rounds 0 to 99 can be addressed: "i:24"
			// gives key "24" and "e:0" gives "0". A string shorter than three characters throws.
			if(pauseLocations[i].Length > 3)
				tmp = pauseLocations[i][2].ToString() + pauseLocations[i][3].ToString();
			else 
				tmp = pauseLocations[i][2].ToString();
			// A location with any other phase letter is dropped, and a repeated location keeps
			// only the later pause.
			if(pauseLocations[i][0] == 'i'){
				inhalePauses[tmp] = new PauseActivity("pause" + (i+1), pauseDurations[i], 1, pauseLocations[i]);	
			}
			else if(pauseLocations[i][0] == 'r'){
				inhaleRetainPauses[tmp] = new PauseActivity("pause" + (i+1), pauseDurations[i], 1, pauseLocations[i]);	
			}
			else if(pauseLocations[i][0] == 'e'){
				exhalePauses[tmp] = new PauseActivity("pause" + (i+1), pauseDurations[i], 1, pauseLocations[i]);	
			}
			else if(pauseLocations[i][0] == 's'){
				exhaleRetainPauses[tmp] = new PauseActivity("pause" + (i+1), pauseDurations[i], 1, pauseLocations[i]);	
			}
			
		}
		
		while(keepLooping) {
			if(inhaleCounter == 0 && inhalePauses.ContainsKey("p")) { //plank exercise
				exercise.steps.Add(inhalePauses["p"]);
			}
			if(inhaleCounter < inhaleCount)
				exercise.steps.Add(new InhaleActivity("inhale" + (inhaleCounter+1), 1.25f*inhaleRatio, inhaleRatio));
			// A pause keyed to round k follows that round's step of its phase; "i:6" in a
			// seven-inhale exercise lands after the seventh inhale. A key for the extra final
			// round still inserts its pause even though no breath step is added there.
			if(inhalePauses.ContainsKey(inhaleCounter.ToString()))
				exercise.steps.Add(inhalePauses[inhaleCounter.ToString()]);
			if(inhaleCounter < retainCount)
				exercise.steps.Add(new InhaleRetainActivity("inhaleretain" + (inhaleCounter+1), 1.25f*retainRatio, retainRatio));
			if(inhaleRetainPauses.ContainsKey(inhaleCounter.ToString()))
				exercise.steps.Add(inhaleRetainPauses[inhaleCounter.ToString()]);
			if(inhaleCounter < exhaleCount)
				exercise.steps.Add(new ExhaleActivity("exhale" + (inhaleCounter+1), 1.25f*exhaleRatio, exhaleRatio));
			if(exhalePauses.ContainsKey(inhaleCounter.ToString()))
				exercise.steps.Add(exhalePauses[inhaleCounter.ToString()]);
			if(inhaleCounter < sustainCount)
				exercise.steps.Add(new ExhaleRetainActivity("exhaleretain" + (inhaleCounter+1), 1.25f*suspendRatio, suspendRatio));
			if(exhaleRetainPauses.ContainsKey(inhaleCounter.ToString()))
				exercise.steps.Add(exhaleRetainPauses[inhaleCounter.ToString()]);
			inhaleCounter++;
			if(inhaleCounter > inhaleCount && inhaleCounter > exhaleCount && inhaleCounter > retainCount && inhaleCounter > sustainCount)
				keepLooping = false;
		}
		
		if(exercise.steps.Count == 0) {
			exercise.steps.Add(new DelayTransitionStep(0f));
		}
		return exercise;
	}

	/// <summary>
	/// Builds the easy yoga session from five exercises using the pause overload. Most exercises
	/// add the user's delay option to their post-exercise duration, but the last ("bhu") uses a
	/// fixed 4. Example "ust": 7 inhales at 2.5 and 7 exhales at 3.75, with a 0.7 pause after the
	/// first exhale and a 1.4 pause after the seventh inhale.
	/// </summary>
	private WorkoutSession createStockYogaEasySession() {
		float delay = UserOptionsManager.sharedManager.delay;
		WorkoutSession session = new WorkoutSession();
		session.name = "Stock Yoga Easy";
		session.scratchName = session.name;
		//exercise (reps) (poststart pause) (preend pause) (ststick stuff 1-4) (ratio 1-4)
		session.exercises.Add(createYogaExercise("ust", 7, 0, 7, 0, new float[]{0.7f, 1.4f}, 1, 6f, 6f + delay, 2, 0, 3, 0, new string[]{"e:0", "i:6"}));
		session.exercises.Add(createYogaExercise("pav", 25, 0, 25, 0, new float[]{1.0f}, 1, 9f, 9f + delay, 2, 0, 3, 0, new string[]{"i:24"}));
		session.exercises.Add(createYogaExercise("flo", 13, 0, 13, 0, new float[]{0.3f}, 1, 10f, 9f + delay, 2, 0, 3, 0, new string[]{"e:0"}));
		session.exercises.Add(createYogaExercise("bri", 7, 0, 7, 0, new float[]{0.3f}, 1, 8f, 8f + delay, 2, 0, 3, 0, new string[]{"i:0"}));
		session.exercises.Add(createYogaExercise("bhu", 7, 0, 7, 0, new float[]{1.2f}, 1, 7f, 4f, 2, 0, 3, 0, new string[]{"i:0"}));
		return session;
	}
	
	/// <summary>
	/// Builds the medium session from nine exercises: eight with pauses, then "sha" from the
	/// overload without pauses, whose post-exercise duration of 9 leaves out the delay. Example
	/// "veer": 17 inhale-exhale pairs with a 1.0 pause after the ninth exhale ("e:8").
	/// </summary>
	private WorkoutSession createStockYogaMediumSession() {
		WorkoutSession session = new WorkoutSession();
		float delay = UserOptionsManager.sharedManager.delay;
		session.name = "Stock Yoga Medium";
		session.scratchName = session.name;
		//exercise (reps) (poststart pause) (preend pause) (ststick stuff 1-4) (ratio 1-4)
		session.exercises.Add(createYogaExercise("veer", 17, 0, 17, 0, new float[]{1.0f}, 1, 5f, 3f + delay, 2, 0, 3, 0, new string[]{"e:8"}));
		session.exercises.Add(createYogaExercise("utk", 9, 0, 9, 0, new float[]{1.9f, 0.5f}, 1, 5f, 5f + delay, 2, 0, 3, 0, new string[]{"i:0", "e:8"}));
		session.exercises.Add(createYogaExercise("adv_ust", 9, 0, 9, 0, new float[]{0.7f, 1.4f}, 1, 6f, 6f + delay, 2, 0, 3, 0, new string[]{"e:0", "i:8"}));
		session.exercises.Add(createYogaExercise("adv_pav", 31, 0, 31, 0, new float[]{1.0f}, 1, 9f, 9f + delay, 2, 0, 3, 0, new string[]{"i:30"}));
		session.exercises.Add(createYogaExercise("adv_flo", 17, 0, 17, 0, new float[]{0.3f}, 1, 10f, 9f + delay, 2, 0, 3, 0, new string[]{"e:0"}));
		session.exercises.Add(createYogaExercise("adv_bri", 9, 0, 9, 0, new float[]{0.3f}, 1, 8f, 8f + delay, 2, 0, 3, 0, new string[]{"i:0"}));
		session.exercises.Add(createYogaExercise("adv_bhu", 9, 0, 9, 0, new float[]{1.2f}, 1, 7f, 4f + delay, 2, 0, 3, 0, new string[]{"i:0"}));
		session.exercises.Add(createYogaExercise("dhan", 9, 0, 9, 0, new float[]{2.3f, 0.75f}, 1, 9f, 9f + delay, 2, 0, 3, 0, new string[]{"i:0", "e:8"}));
		session.exercises.Add(createYogaExercise("sha", 7, 0, 7, 0, 1, 9f, 9f, 2, 0, 3, 0));
		return session;
	}
	
	private WorkoutSession createStockYogaHardSession() {
		WorkoutSession session = new WorkoutSession();
		float delay = UserOptionsManager.sharedManager.delay;
		session.name = "Stock Yoga Hard";
		session.scratchName = session.name;
		return session;
	}

	/// <summary>
	/// Each list accessor runs init() on first use or after clearForLogout and returns the live
	/// internal list, so a caller's edits change the library's state directly.
	/// </summary>
	public List<WorkoutSession> stockBeginnerSessions() {
		if(!initialized_)
			init();
		return stockBeginnerSessions_;
	}

	public List<WorkoutSession> stockIntermediateSessions() {
		if(!initialized_)
			init();
		return stockIntermediateSessions_;
	}

	public List<WorkoutSession> stockAdvancedSessions() {
		if(!initialized_)
			init();
		return stockAdvancedSessions_;
	}

	public List<WorkoutSession> customSessions() {
		if(!initialized_)
			init();
		return customSessions_;
	}

	public WorkoutSession stockSessionByName(string name) {
		return null;
	}

	/// <summary>
	/// Only the flag is reset. The next accessor call then builds new lists, so list references
	/// obtained earlier are no longer the ones the library uses.
	/// </summary>
	public void clearForLogout() {
		initialized_ = false;
	}
}

/*
 * Central MonoBehaviour that owns the active workout, skin, language and sound pack, turns UI and
 * AR events into calls on a WorkoutProcessor, and relays state changes to notificationTarget
 * through BroadcastMessage with DontRequireReceiver, so no listener is required. Start creates the
 * processor and applies stored user options, and finishStartingApplication builds the first
 * workout from the last performed session and announces readiness. Settings handlers write to
 * UserOptionsManager.sharedManager before broadcasting, and several rebuild the active session.
 * The askedFirst and askedSecond flags gate the surveys, and AR entry and exit swap cameras and
 * reparent the instructor model behind a fade.
 */
using UnityEngine;
using System.Collections;
using System;

public class ApplicationController : MonoBehaviour
{
    
    private const string app_name = "backpain_yoga";

    
    private SoundPack activeSoundPack_;
    private WorkoutProcessor workoutProcessor_;
    private Workout activeWorkout_;
    private GameObject activeScene_;
    /// <summary>
    /// Persistent per-install id from getAppUniqueId, unlike instance_app_id, which Start
    /// regenerates on every launch.
    /// </summary>
    private string guid_ = null;

    
    /// <summary>
    /// Root object that receives every broadcast this controller sends.
    /// </summary>
    public GameObject notificationTarget;
    public AppSkin[] skins;
    public int defaultSkinIndex;
    /// <summary>
    /// Looked up by languageName; Awake and initApplicationSettings both pick the entry whose name
    /// matches the stored language.
    /// </summary>
    public LanguagePack[] languages;
    public int defaultLanguageIndex;
    private LanguagePack activeLanguage_ = null;
    private AppSkin activeSkin_;

    
    
    
    public SoundPack[] soundPacks;

    
    public GameObject warningPopupMessage;
    public TextAsset strings;
    public GameObject surveyPanel;
    public ClientServerAPI clientServerAPI;
    public ServerEventController eventManager;

    public GameObject sceneObject;
    public GameObject arCamObject;
    public GameObject[] imageTargetObjects;

    /// <summary>
    /// Both results are forced to -1 by loadSurveyAnswers when surveys are switched off.
    /// </summary>
    private int preWorkoutSurveyResult_;
    private int postWorkoutSurveyResult_;
    public int preWorkoutSurveyResult { get { return preWorkoutSurveyResult_; } }
    public int postWorkoutSurveyResult { get { return postWorkoutSurveyResult_; } }

    private int answerNumber;
    private string question;

    /// <summary>
    /// Set once the matching survey has been shown or skipped, so each survey appears at most once
    /// until Start clears them.
    /// </summary>
    private bool askedFirst;
    private bool askedSecond;

    /// <summary>
    /// Static, so the mode is shared by every instance and readable without a reference.
    /// </summary>
    public static AppFeatureMode appFeatureMode_ = AppFeatureMode.full;
    public AppFeatureMode appFeatureMode { get { return appFeatureMode_; } }

    public static string version_ = "1.9";
    public string version { get { return version_; } }

    private bool firstTimeARSetup_;
    public string instance_app_id;

    public string guid{ get { return guid_; }}

    private GameObject instructorObject_;

    
    
    /// <summary>
    /// Subscribes to the static tracker events, so trackerFound and trackerLost run for any image
    /// target that is found or lost.
    /// </summary>
    void Awake()
    {
        activeLanguage_ = languages[languageIndexFromName(UserOptionsManager.sharedManager.language)];

        DefaultTrackableEventHandler.foundTracker += trackerFound;
        DefaultTrackableEventHandler.lostTracker += trackerLost;

        instructorObject_ = GameObject.Find("instructor");
    }

    /// <summary>
    /// Follows only the two landscape device orientations; portrait, face-up and unknown readings
    /// leave the screen orientation unchanged.
    /// </summary>
    void FixedUpdate () 
    {
        if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft && Screen.orientation != ScreenOrientation.LandscapeLeft)
        {
            Screen.orientation = ScreenOrientation.LandscapeLeft;
        }
        if (Input.deviceOrientation == DeviceOrientation.LandscapeRight && Screen.orientation != ScreenOrientation.LandscapeRight)
        {
            Screen.orientation = ScreenOrientation.LandscapeRight;
        }
	}

    void Update() 
    {
        // On Android the hardware back button arrives as Escape, so it quits the app.
        if(Input.GetKeyDown(KeyCode.Escape)) {
            Application.Quit();
        }
    }

    
    
    public AppSkin activeSkin {
        get { return activeSkin_; }
        set {
            activeSkin_ = value;
            notificationTarget.BroadcastMessage("skinDidChange", activeSkin_, SendMessageOptions.DontRequireReceiver);            
        }
    }


    public AppSkin[] availableSkins {
        get { return skins; }
    }

    /// <summary>
    /// Unlike activeSkin, assigning here broadcasts nothing; languageDidChange does the broadcast.
    /// </summary>
    public LanguagePack activeLanguage {
        get { return activeLanguage_; }
        set {
            activeLanguage_ = value;
        }
    }

    /// <summary>
    /// If both surveys were already handled, it re-sends the stored post-workout result through
    /// surveyAfterDidFinish; with surveys disabled that result is -1. Otherwise it raises the
    /// post-workout survey before broadcasting completion.
    /// </summary>
    private void workoutDidComplete(Workout workout) 
    {
        if (askedFirst && askedSecond)
        {
            Debug.Log("done asking");
            notificationTarget.BroadcastMessage("workoutDidComplete", workout, SendMessageOptions.DontRequireReceiver);
            surveyAfterDidFinish(postWorkoutSurveyResult_);
            return;
        }
        else {
            bringUpSurvey(false);
            notificationTarget.BroadcastMessage("workoutDidComplete", workout, SendMessageOptions.DontRequireReceiver);
            return;
        }
    }

    /// <summary>
    /// The setter reads workoutProcessor_, so it only works after Start has created the processor,
    /// and value must be non-null because its session is read at once. A workout that is in
    /// progress or paused is stopped first, and workoutDidChange is broadcast only when the new
    /// session has at least one exercise.
    /// </summary>
    public Workout activeWorkout {
        get { return activeWorkout_; }
        set 
        {
            Debug.Log("aw:" + value.session.scratchName);
            if (activeWorkout_ != null && workoutProcessor_.processingState == WorkoutProcessingState.inprocess || workoutProcessor_.processingState == WorkoutProcessingState.paused)
            {
                 workoutDidStop(activeWorkout_);
                workoutProcessor_.end();
            }     
            activeWorkout_ = value;
            
            if(activeWorkout_.session.exercises.Count > 0)
            {

                notificationTarget.BroadcastMessage("workoutDidChange", activeWorkout_, SendMessageOptions.DontRequireReceiver);

            }
 
        }
    }


    public WorkoutSession activeSession {
        get { return activeWorkout_.session; }
        // Reassigning the same workout runs the activeWorkout setter again, which stops any
        // running workout and re-broadcasts workoutDidChange; an active workout must already
        // exist, because activeWorkout_ is passed back into that setter.
        set {
            if (activeWorkout_ != null) {
                activeWorkout_.session = value;
            }
            activeWorkout = activeWorkout_;
        }
    }



    public IEnumerator activateSession( WorkoutSession s ) {
        activeSession = s;
        yield return 0;
    }



    /// <summary>
    /// Destroys the popup object outright rather than deactivating it.
    /// </summary>
    private void didCloseWarningPopupMessage() {
        Destroy( warningPopupMessage );
    }


    private WorkoutOptions workoutOptionsFromUserOptions() {
        UserOptionsManager umgr = UserOptionsManager.sharedManager;
        return new WorkoutOptions() { 
            primaryVisualCue = umgr.primaryVisualCue,
            audioTheme = umgr.audioTheme
        };
    }

	/// <summary>
	/// On the first call the default is a new GUID, which is then stored, so every later call
	/// returns that same value.
	/// </summary>
	private string getAppUniqueId()
	{
		string appIdKey = "instanceid";
		string appId = PlayerPrefs.GetString(appIdKey, System.Guid.NewGuid().ToString());
		PlayerPrefs.SetString(appIdKey, appId);

		return appId;
	}

    /// <summary>
    /// Order matters: the skin broadcast, language and stored settings come first, and the
    /// processor must exist before any code assigns activeWorkout.
    /// </summary>
    public IEnumerator Start() {
        askedFirst = false;
        askedSecond = false;
        firstTimeARSetup_ = true;
        instance_app_id = System.Guid.NewGuid().ToString();
        guid_ = getAppUniqueId();

        activeSkin = skins[defaultSkinIndex];
        // Replaced almost at once by initApplicationSettings, which picks the language by its
        // stored name.
        activeLanguage = languages[defaultLanguageIndex];
        initApplicationSettings();

        workoutProcessor_ = (WorkoutProcessor)gameObject.AddComponent("WorkoutProcessor");
        workoutProcessor_.notificationTarget = notificationTarget;

        clientServerAPI.setUpInformation();
        eventManager.GetComponent<ServerEventController>().getPreferencesFromServer();
        yield return 1;
    }


    /// <summary>
    /// The first_time_run key defaults to 1 and is set to 0 here, so the warning popup appears only
    /// on the first launch. appIsReady is broadcast before activateSetters.
    /// </summary>
    public IEnumerator finishStartingApplication()
    {
        yield return 1;

        WorkoutOptions options = workoutOptionsFromUserOptions();
        WorkoutSession session = WorkoutSessionLibrary.sharedManager.getLastPerformedSession();
        activeWorkout = WorkoutManager.sharedManager.createWorkout(session, options);
        
        yield return 1;
        
        if (PlayerPrefs.GetInt("first_time_run", 1) == 1)
        {
            PlayerPrefs.SetInt("first_time_run", 0);
            warningPopupMessage.SetActiveRecursively(true);
        }

        notificationTarget.BroadcastMessage("appIsReady", SendMessageOptions.DontRequireReceiver);
        notificationTarget.BroadcastMessage("activateSetters", SendMessageOptions.DontRequireReceiver);

        yield return 0;
    }

    /// <summary>
    /// Brings listeners in line with stored values by broadcasting both volumes and the chosen
    /// sound pack; the language is set but not broadcast.
    /// </summary>
    public void initApplicationSettings() {
        activeSoundPack_ = soundPacks[soundPackIndexFromName(UserOptionsManager.sharedManager.musicStyle)];
        activeLanguage_ = languages[languageIndexFromName(UserOptionsManager.sharedManager.language)];

        notificationTarget.BroadcastMessage("foregroundVolumeDidChange", UserOptionsManager.sharedManager.foregroundVolume, SendMessageOptions.DontRequireReceiver);
        notificationTarget.BroadcastMessage("backgroundVolumeDidChange", UserOptionsManager.sharedManager.backgroundVolume, SendMessageOptions.DontRequireReceiver);
		notificationTarget.BroadcastMessage("musicStyleDidChange", activeSoundPack_, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Broadcasts activeWorkout_, not the workout argument.
    /// </summary>
    public void workoutDidEnd(Workout workout)
    {
        notificationTarget.BroadcastMessage("workoutDidEnd", activeWorkout_, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Tells the survey panel about the stop after the broadcast.
    /// </summary>
    private void workoutDidStop(Workout workout) {

        notificationTarget.BroadcastMessage( "workoutDidStop", activeWorkout_, SendMessageOptions.DontRequireReceiver );
        surveyPanel.GetComponent<surveyPanelResponder>().workoutStopped();
    }

    private void loadCamerasFromString(string cameraSettingsString) {
    }

    private void didSelectCameraLeft() {
        // These camera notifications carry a null payload.
        notificationTarget.BroadcastMessage( "cameraAngleWasDecremented", null, SendMessageOptions.DontRequireReceiver); 
    }

    private void didSelectCameraRight() {
        notificationTarget.BroadcastMessage( "cameraAngleWasIncremented", null, SendMessageOptions.DontRequireReceiver );
    }

    private void didSelectCameraReset() {
        notificationTarget.BroadcastMessage( "cameraAngleWasReset", null,SendMessageOptions.DontRequireReceiver );
    }

    private void skipPrevButtonWasSelected() {
        workoutProcessor_.skipPrevExercise();
    }

    private void skipNextButtonWasSelected() {
        workoutProcessor_.skipNextExercise();
    }
    /// <summary>
    /// Linear search that stops at the first match, so with duplicate names the lowest index wins;
    /// returns -1 when no packName equals nm.
    /// </summary>
    private int soundPackIndexFromName(string nm) {
        int packIdx = -1;
        for(int i=0; packIdx==-1 && i<soundPacks.Length; ++i) {
            if (soundPacks[i].packName == nm) {
                packIdx = i;
            }
        }
        return packIdx;
    }

    private int languageIndexFromName(string nm) {
        int languageIdx = -1;
        for (int i = 0; languageIdx == -1 && i < languages.Length; ++i) {
            if (languages[i].languageName == nm) {
                languageIdx = i;
            }
        }
        return languageIdx;
    }

    /// <summary>
    /// An unknown name yields -1 and is ignored entirely: no state change, nothing persisted, no
    /// broadcast.
    /// </summary>
    public void languageDidChange( string lang ) {
       
            int languageIdx = languageIndexFromName(lang);
            if (languageIdx != -1) {
                activeLanguage = languages[languageIdx];

                UserOptionsManager.sharedManager.language = lang;
                
                notificationTarget.BroadcastMessage("languageDidChange", activeLanguage_, SendMessageOptions.DontRequireReceiver);
            }
        
    }

    public void startWorkout() {

        // The local start time is saved even when there is no workout to begin.
        PlayerPrefs.SetString("workoutStartTime", System.DateTime.Now.ToString());
        if (activeWorkout != null) {
            workoutProcessor_.begin(activeWorkout, 0);
        }
    }

    /// <summary>
    /// The first press never starts the workout: askedFirst is still false, so the pre-workout
    /// survey is shown and askedFirst becomes true. A second press starts it if the instructor mesh
    /// renderer is enabled, and bringUpSurvey(true) then shows nothing.
    /// </summary>
    public void beginButtonWasSelected() {
         SkinnedMeshRenderer instructorSMR = instructorObject_.GetComponentInChildren<SkinnedMeshRenderer>();

         if (askedFirst && instructorSMR.enabled)
         {
             startWorkout();
         }

        bringUpSurvey(true);


    }

    public void pauseButtonWasSelected() {
        if (activeWorkout != null && workoutProcessor_.processingState == WorkoutProcessingState.inprocess) {
            workoutProcessor_.pause();
        }
    }

    /// <summary>
    /// In AR the instructor renderers are disabled until a target is tracked, so resume is ignored
    /// while no target is visible.
    /// </summary>
    public void resumeButtonWasSelected() 
    {
         SkinnedMeshRenderer instructorSMR = instructorObject_.GetComponentInChildren<SkinnedMeshRenderer>();
   
         if (activeWorkout != null && instructorSMR.enabled && workoutProcessor_.processingState == WorkoutProcessingState.paused)
         {
            workoutProcessor_.resume();
         }
    }
    private void exitArButtonWasSelected()
    {
        StartCoroutine("closeAREnvironment");
    }

    /// <summary>
    /// Pauses, then scales the screenHide cover up over one second and waits a further quarter
    /// second, so the camera swap happens behind it. The instructor goes back under
    /// notificationTarget with its renderers on and each direct child's scale reset to 1, and one
    /// frame later the cover scales back to 0.
    /// </summary>
    private IEnumerator closeAREnvironment()
    {
        GameObject hider = notificationTarget.transform.FindChild("screenHide").gameObject;
        float time = 1.0f;

        firstTimeARSetup_ = false;
        pauseButtonWasSelected();
        iTween.ScaleTo(hider, iTween.Hash("z", 1.241232, "time", time, "easetype", iTween.EaseType.linear));
        
        yield return new WaitForSeconds(time + 0.25f);
        
        notificationTarget.BroadcastMessage("exitARButtonHit", SendMessageOptions.DontRequireReceiver);

        arCamObject.SetActive(false);
        sceneObject.SetActive(true);

        instructorObject_.transform.parent = notificationTarget.transform;
        instructorObject_.SetActive(true);

        Renderer[] renders = instructorObject_.GetComponentsInChildren<Renderer>();

        foreach (Renderer rend in renders)
            rend.enabled = true;

        for (int i = 0; i < instructorObject_.transform.childCount; i++)
        {
            instructorObject_.transform.GetChild(i).localScale = new Vector3(1, 1, 1);
        }
        

        yield return 1;
        iTween.ScaleTo(hider, iTween.Hash("z", 0.0f, "time", 1.0f, "easetype", iTween.EaseType.linear));

    }

    private void enterArButtonWasSelected()
    {
        StartCoroutine("setUpAREnvironment");
    }

    /// <summary>
    /// Parents the instructor to the found target and shows it. Each grandchild of the target gets
    /// the target's localScale divided by 2.25, so a target at scale (1,1,1) gives about (0.444,
    /// 0.444, 0.444).
    /// </summary>
    private void trackerFound(GameObject gObj)
    {
        instructorObject_.transform.parent = gObj.transform;

        Renderer[] renders = instructorObject_.GetComponentsInChildren<Renderer>();

        foreach (Renderer rend in renders)
            rend.enabled = true;

        for (int i = 0; i < gObj.transform.childCount; i++)
        {
            for (int j = 0; j < gObj.transform.GetChild(i).childCount; j++)
            {
                gObj.transform.GetChild(i).GetChild(j).localScale = gObj.transform.localScale / 2.25f;
            }
        }

    }

    /// <summary>
    /// Passing true also collects renderers on inactive children, so they are hidden as well.
    /// Grandchild scales go back to 1 and the instructor returns under notificationTarget. The
    /// pause then holds, because resume needs a visible instructor.
    /// </summary>
    private void trackerLost(GameObject gObj)
    {
        if (instructorObject_ != null)
        {
            Renderer[] renders = instructorObject_.GetComponentsInChildren<Renderer>(true);

            foreach (Renderer rend in renders)
                rend.enabled = false;

            for (int i = 0; i < gObj.transform.childCount; i++)
            {
                for (int j = 0; j < gObj.transform.GetChild(i).childCount; j++)
                {
                    gObj.transform.GetChild(i).GetChild(j).localScale =  new Vector3(1, 1, 1);
                }
            }

            instructorObject_.transform.parent = notificationTarget.transform;
            pauseButtonWasSelected();
        }

    }

    /// <summary>
    /// Same cover-and-wait sequence as closeAREnvironment, after one frame's delay. It enables the
    /// AR camera and every image target, and hides the instructor renderers so the model stays
    /// invisible until trackerFound shows it.
    /// </summary>
    private IEnumerator setUpAREnvironment()
    {
        yield return 0;
      
        GameObject hider = notificationTarget.transform.FindChild("screenHide").gameObject;
        float time = 1.0f;
        pauseButtonWasSelected();

        iTween.ScaleTo(hider, iTween.Hash("z", 1.241232, "time", time, "easetype", iTween.EaseType.linear));

        yield return new WaitForSeconds(time + 0.25f);

        notificationTarget.BroadcastMessage("enterArButtonHit", SendMessageOptions.DontRequireReceiver);

        arCamObject.SetActive(true);

        foreach (GameObject gObj in imageTargetObjects)
        {
            gObj.SetActive(true);
        }

        Renderer[] rendererComponents = instructorObject_.GetComponentsInChildren<Renderer>();
        foreach (Renderer component in rendererComponents)
        {
            component.enabled = false;
        }
          
        sceneObject.SetActive(false);
   
        yield return 1;
        iTween.ScaleTo(hider, iTween.Hash("z", 0.0f, "time", 1.0f, "easetype", iTween.EaseType.linear));

    }

    /// <summary>
    /// Does nothing without an active workout; otherwise stop listeners and the survey panel are
    /// told before the processor ends.
    /// </summary>
    public void stopButtonWasSelected() {
        if (activeWorkout != null) {
            workoutDidStop(activeWorkout);
            workoutProcessor_.end();
        }
    }

    /// <summary>
    /// The panel opens only if this survey has not been asked yet, but the flag is set either way,
    /// so a later call for the same survey shows nothing.
    /// </summary>
    public void bringUpSurvey(bool preSurvey)
    {
        if (preSurvey && !askedFirst || !preSurvey && !askedSecond)
        {
            surveyPanel.SetActiveRecursively(true);
            surveyPanel.GetComponent<surveyPanelResponder>().setUpSurvey(answerNumber, question);
        }
        if (preSurvey)
            askedFirst = true;
        else
            askedSecond = true;
    }

    public void surveyAfterDidFinish(int result)
    {
        postWorkoutSurveyResult_ = result;
        notificationTarget.BroadcastMessage("postWorkoutSurveyComplete", result, SendMessageOptions.DontRequireReceiver);
        askedSecond = true;
    }

    /// <summary>
    /// Does not touch askedFirst; bringUpSurvey already set it when the survey was raised.
    /// </summary>
    public void surveyBeforeDidFinish(int result)
    {
        preWorkoutSurveyResult_ = result;

        notificationTarget.BroadcastMessage("preWorkoutSurveyComplete", result, SendMessageOptions.DontRequireReceiver);
    }

    public void foregroundVolumeDidChange( float level ) {
        UserOptionsManager.sharedManager.foregroundVolume = level;
        notificationTarget.BroadcastMessage( "foregroundVolumeDidChange", level, SendMessageOptions.DontRequireReceiver );
    }

    public void backgroundVolumeDidChange( float level ) {
        UserOptionsManager.sharedManager.backgroundVolume = level;
        notificationTarget.BroadcastMessage( "backgroundVolumeDidChange", level, SendMessageOptions.DontRequireReceiver );
    }



    /// <summary>
    /// Stored as 1 or 0 rather than as a bool.
    /// </summary>
    public void chimeAtEndOfWorkoutDidChange(bool shouldChime) {
        UserOptionsManager.sharedManager.chimeAtEndOfWorkout = shouldChime ? 1 : 0;
        notificationTarget.BroadcastMessage( "chimeAtEndOfWorkoutDidChange", shouldChime, SendMessageOptions.DontRequireReceiver );
    }

    public void chimeBetweenExerciseDidChange(bool shouldChime) {
        UserOptionsManager.sharedManager.chimeBetweenExercise = shouldChime ? 1 : 0;
        notificationTarget.BroadcastMessage( "chimeBetweenExerciseDidChange", shouldChime, SendMessageOptions.DontRequireReceiver );
    }

    public void voiceBetweenExerciseDidChange(bool cue)
    {
        UserOptionsManager.sharedManager.voiceOverEnabled = cue;
        // The broadcast name is voiceOverDidChange, not the name of this handler.
        notificationTarget.BroadcastMessage("voiceOverDidChange", cue, SendMessageOptions.DontRequireReceiver);
    }

    public void musicStyleDidChange( string style ) {
        UserOptionsManager.sharedManager.musicStyle = style;
        // The style must match a packName, since the index from soundPackIndexFromName is used
        // directly.
        activeSoundPack_ = soundPacks[soundPackIndexFromName(UserOptionsManager.sharedManager.musicStyle)];
        notificationTarget.BroadcastMessage( "musicStyleDidChange", activeSoundPack_, SendMessageOptions.DontRequireReceiver );
    }

    public void poseModeDidChangeForExerciseAtIndex(WorkoutExercise ex, int index, int mode) {

        // Changes one slot of the stored mode array and writes the array back; index must lie
        // inside that array. The session rebuilt from it goes through activeSession, which stops
        // any running workout before posesDidChange is sent.
        int[] modes = UserOptionsManager.sharedManager.exerciseModes;
        modes[index] = mode;
        UserOptionsManager.sharedManager.exerciseModes = modes;
        activeSession = WorkoutSessionLibrary.sharedManager.sessionWithDifficultyAndExerciseMode(UserOptionsManager.sharedManager.breathingDifficulty, UserOptionsManager.sharedManager.exerciseModes);
        notificationTarget.BroadcastMessage("posesDidChange", SendMessageOptions.DontRequireReceiver);
    }

    public void breathingDifficultyDidChange( int level ) {
        UserOptionsManager.sharedManager.breathingDifficulty = level;
        // Rebuilding the session through activeSession stops any running workout.
        activeSession = WorkoutSessionLibrary.sharedManager.sessionWithDifficultyAndExerciseMode( level, UserOptionsManager.sharedManager.exerciseModes );
        notificationTarget.BroadcastMessage( "breathingDifficultyDidChange", level, SendMessageOptions.DontRequireReceiver );
    }

    /// <summary>
    /// These course and opacity handlers only persist the value and broadcast nothing.
    /// </summary>
    public void workoutLevelDidChange(int level)
    {
        
        UserOptionsManager.sharedManager.workoutLevel = level;
    }
    public void workoutPattern_CourseDidChange(int pattern)
    {
        UserOptionsManager.sharedManager.workoutPattern_course = pattern;
    }

    public void workoutTiming_CourseDidChange(int timing)
    {
        UserOptionsManager.sharedManager.workoutTiming_course = timing;
    }

    public void workoutDuration_CourseDidChange(int duration)
    {
        UserOptionsManager.sharedManager.workoutDuration_course = duration;
    }

    public void anatomicalOpacityDidChange(float opacity)
    {
        UserOptionsManager.sharedManager.anatomicalOpacity = opacity;
    }

    /// <summary>
    /// Broadcasts before stopping, while poseInfoWillDisappear stops first and broadcasts
    /// afterwards.
    /// </summary>
    public void poseInfoWillAppear() {
        notificationTarget.BroadcastMessage( "poseInfoWillAppear", SendMessageOptions.DontRequireReceiver );
        stopButtonWasSelected();
    }

    public void poseInfoDidAppear(string name) {
        notificationTarget.BroadcastMessage("poseInfoDidAppear", name, SendMessageOptions.DontRequireReceiver);
        notificationTarget.BroadcastMessage("poseInfoWillShowPose", name, SendMessageOptions.DontRequireReceiver);
    }

    public void poseInfoWillDisappear() {
        stopButtonWasSelected();
        notificationTarget.BroadcastMessage("poseInfoWillDisappear", SendMessageOptions.DontRequireReceiver);
    }

    public void poseInfoDidDisappear() {
        notificationTarget.BroadcastMessage("poseInfoDidDisappear", SendMessageOptions.DontRequireReceiver);
    }   

    public void detailDifficultyWasChange(int index)
    {
        // Only relays the index; the broadcast name ends in Changed.
        notificationTarget.BroadcastMessage( "detailDifficultyWasChanged", index, SendMessageOptions.DontRequireReceiver );
    }

    /// <summary>
    /// The delay is not passed to the session lookup; the session is rebuilt from the stored
    /// difficulty and modes after the broadcast.
    /// </summary>
    public void delayDidChange(int index) {
        
        UserOptionsManager.sharedManager.delay = index;
        notificationTarget.BroadcastMessage( "delayDidChange", index, SendMessageOptions.DontRequireReceiver );

        activeSession = WorkoutSessionLibrary.sharedManager.sessionWithDifficultyAndExerciseMode( UserOptionsManager.sharedManager.breathingDifficulty, UserOptionsManager.sharedManager.exerciseModes );
    }
    /// <summary>
    /// A negative count turns surveys off: both flags become true and both results -1, so a later
    /// beginButtonWasSelected starts the workout on the first press if the instructor is visible.
    /// </summary>
    private void loadSurveyAnswers(int num)
    {
        answerNumber = num;
        if (answerNumber < 0)
        {
            askedFirst = true;
            askedSecond = true;
            preWorkoutSurveyResult_ = -1;
            postWorkoutSurveyResult_ = -1;
        }
    }

    private void loadSurveyQuestion(string question_)
    {
        question = question_;
    }

    /// <summary>
    /// Returns the username held by clientServerAPI.
    /// </summary>
    public string getEmail()
    {
        return clientServerAPI.getUsername();
    }
}

// Level 1: the app itself, reached after a paid login. "Application" holds the ApplicationController;
// every responder that the workout's messages are for sits under the notification target.
using UnityEngine;
using Qualcomm.Vuforia;

public static partial class Levels
{
    /// <summary>
    /// The order of the steps matters. BuildLevel1Data runs first, because the instructor needs its
    /// definitions and the main camera looks up its "Exercises" root by name. The server object
    /// comes before BuildLevel1Menu, because the log page reads app.eventManager. The cameras also
    /// come before BuildLevel1Menu, which finds "Cameras/Menu" and "Cameras/detailTexture" under
    /// the target.
    /// </summary>
    private static void BuildLevel1()
    {
        // Every responder below is parented under this object, so Host paths to them begin with
        // "notifications/".
        GameObject target = Obj("notifications", null);
        GameObject application = Obj("Application", null, typeof(ApplicationController));
        var app = application.GetComponent<ApplicationController>();
        // This fills app's skins, language packs and sound packs, and returns the exercise
        // definitions that the instructor and its model's clips are built from.
        ExerciseDefinition[] exercises = BuildLevel1Data(app);
        app.notificationTarget = target;

        GameObject server = Obj("server", target, typeof(ClientServerAPI), typeof(ServerEventController));
        app.clientServerAPI = server.GetComponent<ClientServerAPI>();
        app.eventManager = server.GetComponent<ServerEventController>();
        // The API and the event controller point at each other, and the Application object is the
        // only notifier in the event controller's list, so the ApplicationController is reached
        // from both directions.
        app.clientServerAPI.serverEventController = app.eventManager;
        app.eventManager.clientScript = app.clientServerAPI;
        app.eventManager.notifiers = new[] { application };

        GameObject popup = Obj("warningPopupMessage", null, typeof(MeshRenderer));
        // The close button is made under the popup while the popup is still active, and its
        // handler goes to app; hiding the popup afterwards also hides the button, since it is a
        // child.
        Control<UIButton>("close", popup, app, "didCloseWarningPopupMessage");
        popup.SetActive(false);
        app.warningPopupMessage = popup;

        Text("phaseLabel", target).AddComponent<PhaseLabelResponder>();
        Obj("phaseDuration", target, typeof(MeshRenderer), typeof(UIProgressBar), typeof(PhaseDurationResponder));
        Text("repetitionCounter", target).AddComponent<RepetitionCounterResponder>();
        Text("workoutDuration", target).AddComponent<WorkoutDurationResponder>();
        Text("workoutDescription", target).AddComponent<WorkoutDescriptionResponder>();
        Text("workoutDescriptionDuration", target).AddComponent<WorkoutDescriptionDurationResponder>();
        // The countdown responder holds two labels made as its own children: "label" and "timer".
        GameObject countDown = Obj("countDown", target, typeof(CountDownLabelResponder));
        countDown.GetComponent<CountDownLabelResponder>().label = Text("label", countDown);
        countDown.GetComponent<CountDownLabelResponder>().timer = Text("timer", countDown);

        GameObject cues = Obj("visualCues", target, typeof(VisualCueRotisserie));
        // The dial and anatomical cues carry colliders, and social gets one added below, so Host's
        // tap command can touch every cue through OnMouseDown and OnMouseUp.
        GameObject dial = Obj("dial", cues, typeof(MeshRenderer), typeof(BoxCollider), typeof(DialIndicatorResponder));
        GameObject anatomy = Obj("anatomical", cues, typeof(MeshRenderer), typeof(BoxCollider), typeof(SuperSprite), typeof(AnatomicalIndicatorResponder));
        // The idle, inhale and exhale sprites sit under the anatomical cue next to lungs, but only
        // lungs is handed to the responder.
        foreach (string sprite in new[] { "idle", "inhale", "exhale" }) Obj(sprite, anatomy, typeof(MeshRenderer), typeof(PackedSprite));
        var anatomical = anatomy.GetComponent<AnatomicalIndicatorResponder>();
        anatomical.lungs = Obj("lungs", anatomy, typeof(MeshRenderer), typeof(PackedSprite)).GetComponent<PackedSprite>();
        Control<UIButton>("options", anatomy, anatomical, "showOptions");
        GameObject options = Obj("optionsPanel", anatomy, typeof(UIPanel));
        anatomical.opacitySlider = Control<UISlider>("opacitySlider", options, anatomical, "didChangeOpacity");
        options.SetActive(false);
        GameObject social = Text("social", cues);
        social.AddComponent<BoxCollider>();
        social.AddComponent<SocialIndicatorResponder>().rotationalSpeed = 30f;
        var rotisserie = cues.GetComponent<VisualCueRotisserie>();
        // "left" sends rotateLeft and "right" sends rotateRight to the rotisserie.
        Buttons(cues, rotisserie, "left", "rotateLeft", "right", "rotateRight");
        rotisserie.animationDuration = 0.5f;
        // The anatomical cue is first in the order and is not moved here; only dial and social go
        // to Left and Right, the places that SetPaths pairs with Vector3.zero as the primary one.
        rotisserie.cue = new[] { anatomy, dial, social };
        dial.transform.position = Left;
        social.transform.position = Right;

        GameObject audio = Obj("audio", target, typeof(AudioResponder));
        // The two clips are blank, 1.5 s for the end of an exercise and 3 s for the end of the
        // workout.
        audio.GetComponent<AudioResponder>().endOfExerciseClip = new AudioClip("endOfExercise", 1.5f);
        audio.GetComponent<AudioResponder>().endOfWorkoutClip = new AudioClip("endOfWorkout", 3f);
        Obj("voiceOver", target, typeof(VoiceOverResponder));
        Obj("exerciseLogger", target, typeof(ExerciseLoggerResponder));
        Obj("analytics", target, typeof(AnalyticsResponder));
        Obj("debug", target, typeof(DebugResponder));
        Text("sharing", target).AddComponent<SharingIndicatorResponder>();

        GameObject instructor = Obj("instructor", target, typeof(InstructorResponder));
        GameObject model = Obj("model", instructor, typeof(SkinnedMeshRenderer), typeof(Animation));
        // Each name from AnimationNames becomes a 2 s clip on the model under that same name. With
        // the stock data this gives 38 clips.
        foreach (string clip in AnimationNames(exercises)) model.animation.AddClip(new AnimationClip(clip, 2f), clip);
        var instructorResponder = instructor.GetComponent<InstructorResponder>();
        instructorResponder.characterModel = model;
        // The instructor gets the same array that BuildLevel1Data returned, so its order follows
        // the stock table.
        instructorResponder.exercises = exercises;

        Button<BeginButtonResponder>("beginButton", target, app, "beginButtonWasSelected");
        Button<PauseButtonResponder>("pauseButton", target, app, "pauseButtonWasSelected");
        Button<ResumeButtonResponder>("resumeButton", target, app, "resumeButtonWasSelected");
        Button<StopButtonResponder>("stopButton", target, app, "stopButtonWasSelected");
        Button<SkipNextButtonResponder>("skipNextButton", target, app, "skipNextButtonWasSelected");
        Button<SkipPrevButtonResponder>("skipPrevButton", target, app, "skipPrevButtonWasSelected");
        // Of the workout buttons, only the two AR ones get a BoxCollider besides their UIButton.
        Button<OpenArButtonResponder>("openArButton", target, app, "enterArButtonWasSelected").gameObject.AddComponent<BoxCollider>();
        // Outside AR mode the exit control is switched off, as ExitArButtonResponder leaves it.
        UIButton exitAr = Button<ExitArButtonResponder>("exitArButton", target, app, "exitArButtonWasSelected");
        // The chained assignment first switches the renderer off, then adds a collider and
        // switches it off too. With either one off, Host's Shown rejects the button, so tap
        // reports it as not shown until both are switched back on.
        exitAr.gameObject.AddComponent<BoxCollider>().enabled = exitAr.renderer.enabled = false;

        Obj("backdrop", target, typeof(GUITexture), typeof(BackdropResponder));
        Obj("screenHide", target, typeof(MeshRenderer));

        GameObject locations = Obj("camera locations", null);
        Obj("start", locations).transform.position = new Vector3(0, 1.5f, -6f);
        // Each path's pathName equals its object's name, and SetPaths finds the child by that
        // name.
        foreach (string path in new[] { "primaryToLeft", "leftToRight", "rightToPrimary", "primaryToRight", "rightToLeft", "leftToPrimary" })
            Obj(path, locations, typeof(iTweenPath)).GetComponent<iTweenPath>().pathName = path;
        // The primary place is Vector3.zero, and Left and Right are the same vectors the dial and
        // social cues stand at.
        SetPaths(locations, Vector3.zero, Left, Right);

        GameObject cameras = Obj("Cameras", target);
        GameObject detail = Obj("detailTexture", cameras, typeof(Camera));
        instructorResponder.textureRenderCamera = detail.GetComponent<Camera>();
        GameObject main = Obj("Main", cameras, typeof(Camera), typeof(BlurEffect), typeof(MainCameraResponder), typeof(CameraController));
        // The tag is what Unity's Camera.main looks for.
        main.tag = "MainCamera";
        Obj("FadePlane", main, typeof(MeshRenderer));
        main.GetComponent<MainCameraResponder>().instructor = instructor;
        main.GetComponent<MainCameraResponder>().detailTextureRenderer = detail;
        // This finds the "Exercises" root that BuildLevel1Data made above; if that call were moved
        // below this line, Find would return null.
        main.GetComponent<CameraController>().exercise = GameObject.Find("Exercises");
        GameObject menuCamera = Obj("Menu", cameras, typeof(Camera), typeof(MenuCameraResponder));
        menuCamera.GetComponent<MenuCameraResponder>().instructor = instructor;

        GameObject survey = Obj("surveyPanel", target, typeof(surveyPanelResponder));
        var surveyResponder = survey.GetComponent<surveyPanelResponder>();
        surveyResponder.questionText = Label("question", survey);
        surveyResponder.submitText = Label("submitLabel", survey, "Submit");
        GameObject answers = Obj("answers", survey);
        // The five radio buttons, named "1" to "5" under answers, each send their own handler to
        // the survey responder.
        surveyResponder.button1 = Control<UIRadioBtn>("1", answers, surveyResponder, "radioButtonOneWasPressed");
        surveyResponder.button2 = Control<UIRadioBtn>("2", answers, surveyResponder, "radioButtonTwoWasPressed");
        surveyResponder.button3 = Control<UIRadioBtn>("3", answers, surveyResponder, "radioButtonThreeWasPressed");
        surveyResponder.button4 = Control<UIRadioBtn>("4", answers, surveyResponder, "radioButtonFourWasPressed");
        surveyResponder.button5 = Control<UIRadioBtn>("5", answers, surveyResponder, "radioButtonFiveWasPressed");
        Control<UIButton>("submit", survey, surveyResponder, "didSelectSubmitSurvey");
        // The survey is hidden only after all its children exist, so the whole panel starts off
        // screen and is reachable through app.surveyPanel.
        survey.SetActive(false);
        app.surveyPanel = survey;

        // Both builders hang their views on the target; the menu looks up the cameras made above,
        // so these calls must stay after them.
        BuildLevel1Menu(target, app);
        BuildLevel1SessionEdit(target, app);

        app.sceneObject = Obj("scene", null, typeof(MeshRenderer));
        app.arCamObject = Obj("ARCamera", null, typeof(Camera));
        app.arCamObject.SetActive(false);
        // ImageTargetBehaviour is a Vuforia TrackableBehaviour, so Host's track command can set
        // its status. Host.Find also finds inactive objects, so this works while the target is
        // hidden.
        GameObject imageTarget = Obj("ImageTarget", null, typeof(ImageTargetBehaviour), typeof(DefaultTrackableEventHandler));
        imageTarget.SetActive(false);
        // The hidden image target is the only entry in the list.
        app.imageTargetObjects = new[] { imageTarget };
    }

    /// <summary>Where the left and right visual cues stand; the primary one stands at the origin.</summary>
    private static readonly Vector3 Left = new Vector3(-2, 0, 1), Right = new Vector3(2, 0, 1);

    /// <summary>A workout button: a control that sends its method to Application, with its responder.</summary>
    private static UIButton Button<T>(string name, GameObject parent, MonoBehaviour app, string method) where T : Component
    {
        // The control carries the handler to app, and T is added beside it on the same object as
        // the button's responder.
        UIButton button = Control<UIButton>(name, parent, app, method);
        button.gameObject.AddComponent<T>();
        return button;
    }

    /// <summary>The visual cues' paths between the primary, left and right places.</summary>
    private static void SetPaths(GameObject locations, Vector3 primary, Vector3 left, Vector3 right)
    {
        // This looks up the child made with that pathName. FindChild returns null for a missing
        // name, and then GetComponent throws.
        void Path(string name, Vector3 from, Vector3 to)
        {
            var nodes = locations.transform.FindChild(name).GetComponent<iTweenPath>().nodes;
            nodes.Add(from);
            // The middle node is the midpoint pushed 1 back along z. For primaryToLeft, (0,0,0) to
            // (-2,0,1) gives (-1,0,0.5) + (0,0,1) = (-1,0,1.5); for leftToRight it gives (0,0,2).
            nodes.Add((from + to) / 2 + new Vector3(0, 0, 1));
            nodes.Add(to);
        }
        // These are six paths, both directions between each pair of the three places. Nodes are
        // only appended, so calling SetPaths twice would double every path.
        Path("primaryToLeft", primary, left);
        Path("leftToRight", left, right);
        Path("rightToPrimary", right, primary);
        Path("primaryToRight", primary, right);
        Path("rightToLeft", right, left);
        Path("leftToPrimary", left, primary);
    }
}

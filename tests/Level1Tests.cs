// Level 1: the app's start and the workout, behind the subscription check.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("app")]
public class Level1Tests
{
    /// <summary>
    /// The survey question the default account gets before a workout.
    /// </summary>
    private const string Question = "How is your back feeling right now?";
    private readonly ServerFixture server;
    public Level1Tests(ServerFixture server) { this.server = server; }

    /// <summary>
    /// Begun looks for the exact output line, not a prefix.
    /// </summary>
    private static bool Begun(Game game) { return game.Output.Contains("Workout did begin"); }
    [Fact]
    public void StartAppliesTheServersPreferencesAndShowsTheEasySessionAndTheWarningOnce()
    {
        var first = new Game(server).StartLevel1();
        first.App.musicStyleDidChange("Harmony");
        first.Do("wait 0.2");

        var game = new Game(server).StartLevel1();
        Assert.Equal("Harmony", UserOptionsManager.sharedManager.musicStyle);
        Assert.Equal("Harmony", game.Find("notifications/audio").GetComponent<AudioResponder>().soundPack.packName);
        Assert.Equal(new[] { "ust", "pav", "flo", "bri", "bhu" }, game.App.activeWorkout.session.exercises.Select(e => e.name));
        Assert.Equal("6:13", game.Text("notifications/workoutDescriptionDuration"));
        Assert.Contains(game.Output, l => l.EndsWith("/application-start"));
        // ServerLog asks the server for the events stored under the session id in login_info, so
        // both the appDidStart event and this run's instance id must have been sent.
        Assert.Contains("\"appDidStart\",\"timestamp\"", game.ServerLog());
        Assert.Contains(game.App.instance_app_id, game.ServerLog());
        Assert.Equal("https://health-tools.example/media/splash/demo-clinic.png", game.Find("notifications/server").GetComponent<ClientServerAPI>().getInformationFromOrganization("customizations", "splash", false));
        // Closing the warning destroys it, so Find returns null afterwards.
        Assert.True(game.Shown("warningPopupMessage"));
        game.Do("tap warningPopupMessage/close");
        Assert.Null(game.Find("warningPopupMessage"));

        // Loading level 1 again without a new Game keeps the data folder, and the warning must not
        // come back.
        Engine.LoadLevel(1);
        game.Do("wait 1");
        Assert.False(game.Shown("warningPopupMessage"));
        Assert.Empty(game.Exceptions());
    }

    [Fact]
    public void OnAServerErrorTheCachedLoginGivesTheSurvey()
    {
        // A normal login stores login_info, then the server URL is pointed at port 1, where
        // nothing answers, and level 1 is loaded directly; the preferences request fails, yet the
        // cached login still leads to the survey. The URL is left like this, and the next Game's
        // constructor sets it back.
        var game = new Game(server).Start().LogIn();
        Engine.ServerUrl = "http://127.0.0.1:1";
        Engine.LoadLevel(1);
        game.Do("wait 1", "tap notifications/beginButton");
        Assert.Contains("error getting preferences", game.Output);
        Assert.True(game.Shown("notifications/surveyPanel"));
        Assert.Equal(Question, game.Text("notifications/surveyPanel/question"));
    }

    [Fact]
    public void SurveyBeforeTheWorkoutNeedsAnAnswerThenStartsAfterItsDelay()
    {
        var game = new Game(server).StartLevel1().Do("tap notifications/beginButton");
        Assert.Equal(Question, game.Text("notifications/surveyPanel/question"));
        // Submitting without an answer keeps the panel open.
        game.Do("tap notifications/surveyPanel/submit");
        Assert.True(game.Shown("notifications/surveyPanel"));
        game.Do("tap notifications/surveyPanel/answers/3", "tap notifications/surveyPanel/submit");
        // After a valid answer the submit label shows the language's "starting" text, and the
        // workout begins only after a delay, which the 1.5-second wait covers.
        Assert.Equal(game.App.activeLanguage.starting, game.Text("notifications/surveyPanel/submitLabel"));
        Assert.False(Begun(game));
        game.Do("wait 1.5");
        Assert.True(Begun(game));
        Assert.False(game.Shown("notifications/surveyPanel"));
        Assert.Equal(3, game.App.preWorkoutSurveyResult);
    }

    [Fact]
    public void WithoutAQuestionTheWorkoutStartsAtOnce()
    {
        // One account has no question at all and the other has an empty one; in both cases begin
        // starts the workout with no survey panel.
        var game = new Game(server).StartLevel1("sam@example.com", "stretch456").Do("tap notifications/beginButton");
        Assert.True(Begun(game));
        Assert.False(game.Shown("notifications/surveyPanel"));
        var empty = new Game(server).StartLevel1("lee@example.com", "breathe789").Do("tap notifications/beginButton"); // a survey whose question is empty
        Assert.True(Begun(empty));
        Assert.False(empty.Shown("notifications/surveyPanel"));
    }

    [Fact]
    public void TheWorkoutRunsToItsEndThenTheSurveyAnswerReachesTheServer()
    {
        var game = new Game(server).StartLevel1().Do("tap notifications/beginButton", "tap notifications/surveyPanel/answers/2", "tap notifications/surveyPanel/submit");
        AudioSource.Played.Clear();
        var seen = new Dictionary<string, HashSet<string>>();
        // See keeps each distinct value seen under a key, so the checks below ask which values
        // appeared at some point in the run, not in what order.
        void See(string key, string value) { if (!seen.ContainsKey(key)) seen[key] = new HashSet<string>(); seen[key].Add(value); }
        Animation model = game.Find("notifications/instructor/model").animation;
        // At 0.5 seconds per step, 1400 steps allow 700 seconds of engine time, well over the 6:13
        // session, before the loop gives up.
        for (int i = 0; i < 1400 && !game.Output.Contains("Workout did end"); i++)
        {
            Engine.Run(0.5f);
            foreach (string text in new[] { "phaseLabel", "repetitionCounter", "workoutDuration", "countDown/timer" }) See(text, game.Text("notifications/" + text));
            See("progress", game.Find("notifications/phaseDuration").GetComponent<UIProgressBar>().Value.ToString("0.0"));
            See("camera", Camera.main.transform.position.ToString());
            // Enumerating an Animation gives its states; the enabled ones are recorded as the
            // animations seen.
            foreach (AnimationState s in model) if (s.enabled) See("animation", s.name);
        }
        Assert.Equal(5, game.Output.Count(l => l.StartsWith("Workout exercise did end")));
        Assert.Superset(new HashSet<string> { "Inhale", "Exhale" }, seen["phaseLabel"]);
        Assert.Contains("1/1", seen["repetitionCounter"]);
        // The duration label shows "pausing 0:05" during a break between exercises and plain times
        // such as "6:00" during the workout.
        Assert.Contains("pausing 0:05", seen["workoutDuration"]);
        Assert.Contains("6:00", seen["workoutDuration"]);
        Assert.Superset(new HashSet<string> { "5", "1" }, seen["countDown/timer"]);
        Assert.Superset(new HashSet<string> { "0.0", "0.5", "1.0" }, seen["progress"]);
        Assert.True(seen["camera"].Count > 10);
        Assert.Superset(new HashSet<string> { "ust_pre", "pav_inhale", "bhu_exhale", "walk" }, seen["animation"]);
        Assert.Superset(new HashSet<string> { "Serenity/backgroundLoop", "ust_prep", "bhu_exhale7" }, new HashSet<string>(AudioSource.Played));

        Assert.True(game.Shown("notifications/surveyPanel"));
        // The post-workout answer 4 is sent together with the pre-workout answer 2 given at the
        // start, and this run's instance id follows them in the stored event.
        game.Do("tap notifications/surveyPanel/answers/4", "tap notifications/surveyPanel/submit", "wait 0.5");
        string log = game.ServerLog();
        Assert.Contains("\"workoutDidEnd\"", log);
        Assert.Contains("\"pre_survey\":2,\"post_survey\":4,\"instance_id\":\"" + game.App.instance_app_id, log);
        System.DateTime today = System.DateTime.Now;
        Assert.Contains(game.Output, l => l.EndsWith("/workout-did-end/Stock Yoga Easy"));
        // The workout log keys each day as ddMMyyyy; the data folder is new, so today's count must
        // be exactly 1.
        Assert.Equal(1, WorkoutLog.getCurrentCount(today.ToString("ddMMyyyy"), WorkoutLog.getLogData()));
        Assert.Empty(game.Exceptions());
    }

    [Fact]
    public void ABreathingCourseAfterAYogaWorkoutRunsToItsEndWithNoPoseOrVoiceCue()
    {
        var game = new Game(server).StartLevel1("sam@example.com", "stretch456").Do("tap notifications/beginButton", "wait 3", "tap notifications/stopButton");
        Assert.Contains("ust_prep", AudioSource.Played);
        // Opening and closing the menu applies the course picked in it, here the "1 : 2" breathing
        // session.
        game.Do("tap notifications/menuBar/menuTitle", "wait 0.5", "tap notifications/menuBar/menuTitle", "wait 0.5");
        Assert.Equal("1 : 2", game.App.activeWorkout.session.name);
        AudioSource.Played.Clear();
        game.Output.Clear();
        game.Do("tap notifications/beginButton");
        // 700 steps of 0.5 seconds allow 350 seconds of engine time for the breathing course to
        // end.
        for (int i = 0; i < 700 && !game.Output.Contains("Workout did end"); i++) Engine.Run(0.5f);
        Assert.Contains("Workout did end", game.Output);
        Assert.Contains("Serenity/backgroundLoop", AudioSource.Played);
        Assert.DoesNotContain(AudioSource.Played, clip => clip.Contains('_')); // voice cues are named exercise_cue
        Assert.Empty(game.Exceptions());
    }

    [Fact]
    public void PauseResumeStopAndSkip()
    {
        var game = new Game(server).StartLevel1("sam@example.com", "stretch456").Do("tap notifications/beginButton", "wait 8");
        // The label reads minutes and seconds, so "0:" is put in front to parse it as
        // hours:minutes:seconds; for example "5:52" becomes "0:5:52", five minutes and 52 seconds.
        System.TimeSpan left = System.TimeSpan.Parse("0:" + game.Text("notifications/workoutDuration"));
        game.Do("tap notifications/pauseButton", "wait 61"); // longer than the background loop
        Assert.Equal(game.App.activeLanguage.paused, game.Text("notifications/phaseLabel"));
        Assert.Equal(WorkoutProcessingState.paused, game.WorkoutState);
        AudioSource.Played.Clear();
        game.Do("tap notifications/resumeButton");
        // The 61-second pause must not add to the time left, and resuming restarts the background
        // loop.
        Assert.True(System.TimeSpan.Parse("0:" + game.Text("notifications/workoutDuration")) <= left);
        Assert.Contains("Serenity/backgroundLoop", AudioSource.Played);
        game.Do("wait 1");
        Assert.Equal(WorkoutProcessingState.inprocess, game.WorkoutState);
        // Skipping forward begins the next exercise, pav; skipping back begins ust again, so two
        // "did begin: ust" lines must be logged.
        game.Do("tap notifications/skipNextButton", "wait 1");
        Assert.Contains(game.Output, l => l.StartsWith("Workout exercise did begin: pav"));
        game.Do("tap notifications/skipPrevButton", "wait 1");
        Assert.Equal(2, game.Output.Count(l => l.StartsWith("Workout exercise did begin: ust")));
        game.Do("tap notifications/stopButton", "wait 1");
        Assert.NotEqual(WorkoutProcessingState.inprocess, game.WorkoutState);
        Assert.Empty(game.Exceptions());
    }

    [Fact]
    public void EscapeQuitsAndTurningTheDeviceTurnsTheScreen()
    {
        var game = new Game(server).StartLevel1().Do("turn LandscapeRight");
        Assert.Equal(ScreenOrientation.LandscapeRight, Screen.orientation);
        // Host.Show starts its report with the current orientation.
        Assert.StartsWith("orientation LandscapeRight", Host.Show());
        game.Do("turn LandscapeLeft");
        Assert.Equal(ScreenOrientation.LandscapeLeft, Screen.orientation);
        game.Do("key Escape");
        Assert.True(Engine.QuitRequested);
        // Engine is static and shared by every test, so the quit flag is set back to false for the
        // ones that follow.
        Engine.QuitRequested = false;
    }
}

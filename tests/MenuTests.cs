// Level 1's menu and its pages, through the level as the app builds it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("app")]
public class MenuTests
{
    /// <summary>
    /// M is the menu's path, C the courses page inside it, and Title the tap that opens or closes
    /// the menu.
    /// </summary>
    private const string M = "notifications/menu/", C = M + "courses/", Title = "tap notifications/menuBar/menuTitle";
    private readonly ServerFixture server;
    public MenuTests(ServerFixture server) { this.server = server; }

    /// <summary>Level 1 with the menu open; a fresh program holds no custom sessions of an earlier one.</summary>
    private Game Open(string email = "demo@example.com", string password = "yoga123")
    {
        // WorkoutSessionLibrary.sharedManager is static and outlives each Game, so it is cleared
        // before the new Game is built.
        WorkoutSessionLibrary.sharedManager.clearForLogout();
        return new Game(server).StartLevel1(email, password).Do(Title, "wait 0.5");
    }

    private static string[] Tap(params string[] paths) { return paths.Select(p => "tap " + p).ToArray(); }
    /// <summary>
    /// Reads the first row of the list's scroller; First() throws if the list is empty.
    /// </summary>
    private static string First(Game game, string list) { return game.Find(list + "/TextScroller").GetComponent<UIScrollList>().Items().First().Text; }

    [Fact]
    public void TheMenuTitleOpensAndClosesThePanelAndTheSelectorShowsOnePageAtATime()
    {
        var game = new Game(server).StartLevel1();
        BlurEffect blur = game.Find("notifications/Cameras/Main").GetComponent<BlurEffect>();
        Assert.False(game.Shown("notifications/menuBar/menuPanel"));
        game.Do(Title, "wait 0.5");
        Assert.True(game.Shown("notifications/menuBar/menuPanel"));
        Assert.True(blur.enabled); // menuWillAppear
        Assert.Equal("1. Camel", game.Text("notifications/setup/poseSelector/name")); // menuDidAppear
        string[] pages = { "courses", "log", "music", "community", "info", "account" };
        // Going through the pages in reverse ends on courses; after each tap exactly one page and
        // its selection indicator may be active.
        foreach (string page in pages.Reverse())
        {
            game.Do(Tap(M + page + "Button"));
            foreach (string other in pages)
            {
                Assert.Equal(other == page, game.Shown(M + other));
                Assert.Equal(other == page, game.Shown(M + other + "Button/selIndicator"));
            }
        }
        game.Do("tap " + M + "accountButton", Title, "wait 0.5");
        Assert.False(game.Shown("notifications/menuBar/menuPanel"));
        Assert.False(blur.enabled); // menuWillDisappear
        Assert.True(game.Shown(M + "courses"));
        Assert.Empty(game.Exceptions());
    }

    [Fact]
    public void CoursesStepThroughLevelsPatternsDurationsAndDifficultyAndClosingTheMenuAppliesTheCourse()
    {
        var game = Open();
        var levels = new List<string>();
        // Five steps right pass all five cards and come back to Beginner, so the course cards wrap
        // around.
        for (int i = 0; i < 5; i++) levels.Add(game.Do(Tap(C + "level/right")).Text(C + "level/label"));
        Assert.Equal(new[] { "Intermediate", "Advanced", "My Session", "Add custom session", "Beginner" }, levels);
        // Left from Beginner wraps to the add card.
        Assert.Equal("Add custom session", game.Do(Tap(C + "level/left")).Text(C + "level/label"));
        // Right from the add card goes back to Beginner, whose retain count shows "-"; pieRight
        // sets it to 2 and pieLeft brings back "-".
        Assert.Equal("-", game.Do(Tap(C + "level/right")).Text(C + "common/inhaleRetainCount"));
        Assert.Equal("2", game.Do(Tap(C + "common/pieRight")).Text(C + "common/inhaleRetainCount"));
        Assert.Equal("-", game.Do(Tap(C + "common/pieLeft")).Text(C + "common/inhaleRetainCount"));
        Assert.Equal("10 mins", game.Do(Tap(C + "stock/duration/right")).Text(C + "stock/duration/label"));
        Assert.Equal("5 mins", game.Do(Tap(C + "stock/duration/left")).Text(C + "stock/duration/label"));
        Assert.Equal("7.06 breaths/min", game.Text(C + "common/bpm"));
        // Picking medium difficulty changes the rate from 7.06 to 4.90 breaths per minute and
        // marks the medium toggle as selected.
        Assert.Equal("4.90 breaths/min", game.Do(Tap(C + "stock/medium")).Text(C + "common/bpm"));
        Assert.Equal("selected", game.Find(C + "stock/medium").GetComponent<UIStateToggleBtn>().StateName);
        // Closing the menu applies the course: session "1 : 2", 26 repetitions for its first
        // exercise and a duration of 4:52.
        game.Do(Title, "wait 0.5");
        Assert.Equal("1 : 2", game.App.activeWorkout.session.name);
        Assert.Equal(26, game.App.activeWorkout.session.exercises[0].repetitions);
        Assert.Equal("4:52", game.Text("notifications/workoutDescriptionDuration"));
        Assert.Empty(game.Exceptions());
    }

    [Fact]
    public void CustomSessionsAreCreatedEditedAndClearedAway()
    {
        // Left from Beginner lands on the add card, which shows the create panel in place of the
        // common one.
        var game = Open().Do(Tap(C + "level/left"));
        Assert.True(game.Shown(C + "create") && !game.Shown(C + "common"));
        // Creating with no name gives "My Session"; right from it goes back to the add card, where
        // "Morning" is typed and created.
        Assert.Equal("My Session", game.Do(Tap(C + "create/create")).Text(C + "level/label"));
        Assert.Equal("Morning", game.Do("tap " + C + "level/right", "type " + C + "create/name Morning", "tap " + C + "create/create").Text(C + "level/label"));
        Assert.True(game.Shown(C + "custom") && game.Shown(C + "custom/miniPie1/focusRing"));
        // One tap on each control; the counts must then read 3, 1, 2 and 1.
        game.Do(Tap(C + "custom/edit", C + "edit/Inhale/plus", C + "edit/InhaleRetain/plus", C + "edit/Exhale/minus", C + "edit/ExhaleRetain/plus"));
        Assert.Equal(new[] { "3", "1", "2", "1" }, new[] { "Inhale", "InhaleRetain", "Exhale", "ExhaleRetain" }.Select(p => game.Text(C + "edit/" + p + "/count")));
        // Done closes the editor; one step right sets the duration to 2 mins and the pause to 5
        // sec.
        game.Do(Tap(C + "edit/done", C + "custom/duration/right", C + "custom/pause/right"));
        Assert.False(game.Shown(C + "edit"));
        Assert.Equal(new[] { "2 mins", "5 sec" }, new[] { "duration", "pause" }.Select(p => game.Text(C + "custom/" + p + "/label")));
        // Tapping the second pie adds a second exercise to the newest custom session and moves the
        // focus ring to it.
        game.Do(Tap(C + "custom/miniPie2"));
        Assert.Equal(2, WorkoutSessionLibrary.sharedManager.customSessions().Last().exercises.Count);
        Assert.True(game.Shown(C + "custom/miniPie2/focusRing") && !game.Shown(C + "custom/miniPie1/focusRing"));
        // The first clear removes the second pie; the second clear removes the last pie, and with
        // it the whole session, so the label steps back to "My Session".
        game.Do(Tap(C + "custom/clear", C + "custom/clear"));
        Assert.Equal("My Session", game.Text(C + "level/label"));
        Assert.DoesNotContain("Morning", WorkoutSessionLibrary.sharedManager.customSessions().Select(s => s.name));
        Assert.Empty(game.Exceptions());
    }

    [Fact]
    public void ClearingTheLastPieOfASessionStepsBackToThePreviousSessionWithItsOwnPattern()
    {
        var game = Open().Do("tap " + C + "level/left", "type " + C + "create/name Morning", "tap " + C + "create/create");
        game.Do(Tap(C + "custom/edit", C + "edit/Inhale/plus", C + "edit/done", C + "level/right"));
        game.Do("type " + C + "create/name Evening", "tap " + C + "create/create", "tap " + C + "custom/clear");
        // After Evening is cleared, Morning must show its own inhale count of 3, not Evening's
        // pattern.
        Assert.Equal(("Morning", "3"), (game.Text(C + "level/label"), game.Text(C + "common/inhaleCount")));
        game.Do(Title, "wait 0.5");
        Assert.Equal("Morning", game.App.activeWorkout.session.name);
        Assert.Equal(new[] { "My Session", "Morning" }, WorkoutSessionLibrary.sharedManager.customSessions().Select(x => x.scratchName));
        Assert.Empty(game.Exceptions());
        // The two lefts pass the add card to the custom session before it; clearing its one pie
        // removes it, and the menu then closes on the add card with no custom session left.
        var none = Open().Do(Tap(C + "level/left", C + "level/left", C + "custom/clear", C + "level/right")).Do(Title, "wait 0.5"); // no custom session left, the menu closed on the add card
        Assert.Empty(WorkoutSessionLibrary.sharedManager.customSessions());
        Assert.Empty(none.Exceptions());
    }

    [Fact]
    public void CustomSessionsComeBackOnTheNextStart()
    {
        // Closing the menu makes Evening the active session; the menu is then opened again to log
        // out from the account page.
        var game = Open().Do("tap " + C + "level/left", "type " + C + "create/name Evening", "tap " + C + "create/create", Title, "wait 0.5");
        Assert.Equal("Evening", game.App.activeWorkout.session.name);
        game.Do(Title, "wait 0.5", "tap " + M + "accountButton", "tap " + M + "account/logout");
        // StartLevel1 on the same Game keeps the data folder, and the library is not cleared as in
        // Open, so Evening must be the course card shown.
        Assert.Equal("Evening", game.StartLevel1().Do(Title, "wait 0.5").Text(C + "level/label"));
        Assert.Empty(game.Exceptions());
    }

    [Fact]
    public void MusicAndSettingsAreStoredSentToTheServerAndAppliedOnTheNextStart()
    {
        const string S = M + "music/";
        // Three steps right from Beginner reach "My Session", before the music page is opened.
        var game = Open("sam@example.com", "stretch456").Do(Tap(C + "level/right", C + "level/right", C + "level/right", M + "musicButton"));
        game.DoWithDecimalComma(Tap(S + "style/right", S + "delay/right", S + "foregroundVolume/left", S + "backgroundVolume/left", S + "chimeBetween", S + "chimeAtEnd", S + "voiceCues"));
        Assert.Equal(new[] { "Harmony", "6 sec" }, new[] { "style/value", "delay/value" }.Select(p => game.Text(S + p)));
        Assert.Equal("Stock Yoga Easy", game.App.activeWorkout.session.name); // a delay change rebuilds the session from the breathing difficulty
        game.Do(Tap(S + "language/right"));
        Assert.Equal(new[] { "deutsch", "Stil" }, new[] { "language/value", "style/text" }.Select(p => game.Text(S + p)));
        Assert.Equal("Einatmen", game.Do(Tap(M + "coursesButton")).Text(C + "common/inhaleText"));
        UserOptionsManager o = UserOptionsManager.sharedManager;
        Assert.Equal((0, "deutsch"), (o.chimeAtEndOfWorkout, o.language));
        // Stored leaves out the language and the chime at the end, so only these six values must
        // come back after the next start.
        void Stored() { Assert.Equal(("Harmony", 6, 0.9f, 0.9f, 0, false), (o.musicStyle, o.delay, o.foregroundVolume, o.backgroundVolume, o.chimeBetweenExercise, o.voiceOverEnabled)); }
        Stored();
        var next = Open("sam@example.com", "stretch456").Do(Tap(M + "musicButton")); // the next start fetches them from the server
        Stored();
        Assert.Equal(new[] { "Harmony", "6 sec" }, new[] { "style/value", "delay/value" }.Select(p => next.Text(S + p)));
        // These taps set the shared server back; the breathing-course and pause tests in
        // Level1Tests use this same account and expect the Serenity background loop.
        next.Do(Tap(S + "style/left", S + "delay/left", S + "foregroundVolume/right", S + "backgroundVolume/right", S + "chimeBetween", S + "voiceCues")); // the server's defaults again
        Assert.Empty(game.Exceptions().Concat(next.Exceptions()));
    }

    /// <summary>Today's cell of the log page's calendar.</summary>
    private static string Today(string grid)
    {
        // i is the cell of today counted from the grid's start: the weekday of the first of the
        // month (Sunday is 0) plus the day minus one; for a month that starts on a Wednesday (3),
        // day 10 gives i = 12, so the cell is named "15", row 1 and column 5.
        int i = (int)new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).DayOfWeek + DateTime.Today.Day - 1;
        return M + "log/" + grid + "/" + i / 7 + i % 7;
    }

    [Fact]
    public void TheLogCountsTheServersFinishedWorkoutsByDayAndTurnsTheMonth()
    {
        var game = Open().Do(Tap(M + "logButton"));
        Assert.Equal(DateTime.Today.Day.ToString(), game.Text(Today("DayNumbers")));
        // An empty cell counts as 0.
        int before = int.TryParse(game.Text(Today("DayCounts")), out int n) ? n : 0;
        // The message is sent as a finished workout sends it; turning the month forward and back
        // makes the page read the counts again, so today's cell must show one more.
        game.Find("notifications/server").SendMessage("postWorkoutSurveyComplete", 3); // as a finished workout sends it
        DateTime next = DateTime.Today.AddMonths(1);
        // The month label is compared in the invariant culture's "MMMM yyyy" format.
        Assert.Equal(next.ToString("MMMM yyyy", System.Globalization.CultureInfo.InvariantCulture), game.Do(Tap(M + "log/month/right")).Text(M + "log/month/label"));
        game.Do(Tap(M + "log/month/left"));
        Assert.Equal((before + 1).ToString(), game.Text(Today("DayCounts")));
        Assert.Empty(game.Exceptions());
    }

    [Fact]
    public void AFinishedCourseGrowsItsLotusAndResetEmptiesTheLog()
    {
        var game = Open().Do(Title, "wait 0.5"); // closing the menu makes Beginner 1 : 2 at 2 counts the active session
        WorkoutLog.logWorkout(game.App.activeWorkout); // what ExerciseLoggerResponder does when a workout ends
        WorkoutSession second = WorkoutSessionLibrary.sharedManager.stockBeginnerSessions()[1];
        second.counts = 2;
        // A second beginner course at 2 counts is logged as well, so two courses have been
        // finished.
        WorkoutLog.logWorkout(WorkoutManager.sharedManager.createWorkout(second, new WorkoutOptions()));
        game.Do(Title, "wait 0.5", "tap " + M + "logButton");
        // The two courses light cells 00 and 10 and leave 01 dark; the first lotus uses the
        // "lotus0" material.
        Renderer lotus = game.Find(M + "log/lotuses/00").GetComponent<Renderer>();
        Assert.True(lotus.enabled);
        Assert.Equal("lotus0", lotus.material.name);
        Assert.False(game.Find(M + "log/lotuses/01").GetComponent<Renderer>().enabled);
        Assert.True(game.Find(M + "log/lotuses/10").GetComponent<Renderer>().enabled);
        // Reset hides the lotus and stores the log as "{ }".
        game.Do(Tap(M + "log/reset"));
        Assert.False(lotus.enabled);
        Assert.Equal("{ }", PlayerPrefs.GetString("log"));
        Assert.Empty(game.Exceptions());
    }

    [Fact]
    public void LogWorkoutAddsTheDurationUnderItsCourseAndCountsTheDay()
    {
        // A Game is built only to set a fresh data folder and the engine's paths; no level is
        // loaded.
        new Game(server);
        WorkoutSession course = WorkoutSessionLibrary.sharedManager.stockIntermediateSessions()[1];
        course.counts = 3;
        Workout workout = WorkoutManager.sharedManager.createWorkout(course, new WorkoutOptions());
        WorkoutLog.logWorkout(workout);
        WorkoutLog.logWorkout(workout);
        var log = WorkoutLog.getLogData().Deserialize<Dictionary<string, object>>();
        // Logging the same workout twice adds its duration twice under the course's key and counts
        // today twice.
        Assert.Equal(2 * (int)workout.duration(), log["11-3"]);
        Assert.Equal(2, log[DateTime.Today.ToString("ddMMyyyy")]);
    }

    [Fact]
    public void WhenTheServerFailsTheLogShowsItsErrorAndTheBlogTheLanguagesBlogError()
    {
        var game = Open().Do(Tap(M + "logButton"));
        Engine.ServerUrl = "http://127.0.0.1:1"; // nothing answers there
        // The finally puts the server URL back even if an assertion fails, so later tests still
        // reach the shared server.
        try
        {
            game.Do(Tap(M + "log/month/left"));
            // A failed request shows the error text and hides the day counts.
            Assert.True(game.Shown(M + "log/errorText") && !game.Shown(M + "log/DayCounts"));
            Assert.Equal("Please log in to see your practice log.", game.Text(M + "log/errorText"));
            Engine.ServerUrl = server.Url;
            Assert.True(game.Do(Tap(M + "log/month/right")).Shown(M + "log/DayCounts")); // the next request gets through
            Engine.ServerUrl = "http://127.0.0.1:1";
            game.Do(Tap(M + "infoButton", M + "info/blogTab"));
        }
        finally { Engine.ServerUrl = server.Url; }
        // The blog list was filled while the server was out of reach, so its first row holds the
        // error message.
        Assert.Equal("The blog could not be loaded. Please try again later.", First(game, M + "info/blog"));
        Assert.Empty(game.Exceptions());
    }

    [Fact]
    public void InfoPagesComeFromTheLanguagePackScrollAndTheBlogListsTheFeed()
    {
        const string I = M + "info/";
        var game = Open().Do(Tap(M + "infoButton"));
        Assert.StartsWith("Pranayama is the guiding", First(game, I + "poses"));
        UIScrollList poses = game.Find(I + "poses/TextScroller").GetComponent<UIScrollList>();
        game.Do(Tap(I + "poses/scrollDownButton"));
        // One step down moves the scroll position by 0.07; scrolling up brings it back to 0 before
        // the breathing tab opens.
        Assert.Equal(0.07f, poses.ScrollPosition, 3);
        game.Do(Tap(I + "poses/scrollUpButton", I + "breathingTab"));
        Assert.Equal(0f, poses.ScrollPosition, 3);
        Assert.True(game.Shown(I + "breathing") && !game.Shown(I + "poses"));
        Assert.StartsWith("Breathe through the nose", First(game, I + "breathing"));
        Assert.StartsWith("The music follows your breath", First(game.Do(Tap(I + "musicTab")), I + "music"));
        Assert.Equal("Five gentle stretches for a stiff lower back", First(game.Do(Tap(I + "blogTab")), I + "blog"));
        game.Do(Tap(I + "blog/TextScroller/buttonItem", I + "sendEmail"));
        // Only these two links may be opened, in this order: the blog item's page, then the mail
        // link.
        Assert.Equal(new[] { "OpenURL: http://www.practice-blog.example/blog/five-gentle-stretches", "OpenURL: mailto:info@practice-blog.example" }, game.Output.Where(l => l.StartsWith("OpenURL")));
        Assert.Empty(game.Exceptions());
    }

    [Fact]
    public void SetupStepsThroughThePosesShowsTheirDetailAndSetsPoseModeAndBreathingDifficulty()
    {
        const string S = "notifications/setup/";
        var game = Open("sam@example.com", "stretch456");
        // Right from pose 1 gives pose 2; two steps left give 1, then 5, so the selector wraps
        // over the session's five poses.
        Assert.Equal("2. Knees to Chest", game.Do(Tap(S + "poseSelector/right")).Text(S + "poseSelector/name"));
        Assert.Equal("5. Cobra", game.Do(Tap(S + "poseSelector/left", S + "poseSelector/left")).Text(S + "poseSelector/name"));
        Animation model = game.Find("notifications/instructor/model").GetComponent<Animation>();
        // Opening the detail hides the menu title; the model plays the Cobra inhale or exhale, and
        // the label must name whichever half is playing, still in step two seconds later.
        game.Do("tap " + S + "pose", "wait 0.5");
        Assert.True(game.Shown(S + "ExerciseDetail") && !game.Shown("notifications/menuBar/menuTitle"));
        Assert.Equal("Cobra", game.Text(S + "ExerciseDetail/titleLabel"));
        Assert.StartsWith("Lie on your front", First(game, S + "ExerciseDetail"));
        Assert.True(model.IsPlaying("bhu_inhale") || model.IsPlaying("bhu_exhale"));
        Assert.Equal(model.IsPlaying("bhu_inhale") ? "Inhale" : "Exhale", game.Text(S + "ExerciseDetail/poseLabel"));
        game.Do("wait 2");
        Assert.Equal(model.IsPlaying("bhu_inhale") ? "Inhale" : "Exhale", game.Text(S + "ExerciseDetail/poseLabel"));
        game.Do("tap " + S + "ExerciseDetail/close", "wait 0.5");
        Assert.True(!game.Shown(S + "ExerciseDetail") && game.Shown("notifications/menuBar/menuTitle"));
        Assert.True(model.IsPlaying("Idle"));
        // exerciseModes[4] belongs to the fifth pose, Cobra: beginner sets it to 0 and normal to
        // 1.
        game.Do(Tap(S + "beginner"));
        Assert.Equal(0, UserOptionsManager.sharedManager.exerciseModes[4]);
        game.Do(Tap(S + "normal", S + "medium"));
        Assert.Equal(1, UserOptionsManager.sharedManager.exerciseModes[4]);
        // Picking medium difficulty loads "Stock Yoga Medium" and sets the selector back to its
        // first pose.
        Assert.Equal(("Stock Yoga Medium", "1. Warrior"), (game.App.activeWorkout.session.name, game.Text(S + "poseSelector/name")));
        game.Do(Tap(S + "easy"));
        Assert.Equal("Stock Yoga Easy", game.App.activeWorkout.session.name);
        Assert.Empty(game.Exceptions());
    }

    [Fact]
    public void ThePoseDetailsEasyAndNormalDemonstrateTheExerciseThatTheirIndexNames()
    {
        const string S = "notifications/setup/", D = S + "ExerciseDetail/";
        var game = Open("sam@example.com", "stretch456");
        Animation model = game.Find("notifications/instructor/model").GetComponent<Animation>();
        ExerciseDefinition[] exercises = game.Find("notifications/instructor").GetComponent<InstructorResponder>().exercises;
        for (int pose = 0; pose < 5; pose++)
        {
            game.Do("tap " + S + "pose", "wait 2.5"); // the pose's own demonstration is at its exhale
            game.Do("tap " + D + "easy");
            // For pose p, easy plays exercises[p + 7]'s first inhale and normal plays
            // exercises[p]'s; for the first pose that is exercises[7] and then exercises[0].
            Assert.True(model.IsPlaying(exercises[pose + 7].inhales[0].animName));
            game.Do("wait 2.5", "tap " + D + "normal");
            Assert.True(model.IsPlaying(exercises[pose].inhales[0].animName));
            game.Do("tap " + D + "close", "wait 0.5", "tap " + S + "poseSelector/right");
        }
        game.Do(Tap(S + "medium"));
        // The medium session has nine poses; each one is opened, switched both ways and closed,
        // and only logged exceptions are checked.
        for (int pose = 0; pose < 9; pose++) game.Do(Tap(S + "pose", D + "easy", D + "normal", D + "close", S + "poseSelector/right"));
        game.Do(Tap(S + "easy"));
        Assert.Empty(game.Exceptions());
    }

    [Fact]
    public void TheMediumSessionsLastPosesTakeBeginnerAndNormalAndTheServerKeepsThem()
    {
        const string S = "notifications/setup/";
        // In medium, left from pose 1 gives 9, which is set to beginner; left again gives 8, set
        // to beginner and then to normal, so only the ninth mode is 0.
        var game = Open("sam@example.com", "stretch456").Do(Tap(S + "medium", S + "poseSelector/left", S + "beginner", S + "poseSelector/left", S + "beginner", S + "normal"));
        Assert.Equal("8. Bow", game.Text(S + "poseSelector/name"));
        var next = Open("sam@example.com", "stretch456"); // the next start fetches the modes from the server
        Assert.Equal(new[] { 1, 1, 1, 1, 1, 1, 1, 1, 0 }, UserOptionsManager.sharedManager.exerciseModes);
        next.Do(Tap(S + "medium", S + "poseSelector/left", S + "normal", S + "easy", S + "normal")); // the server's defaults again
        Assert.Empty(game.Exceptions().Concat(next.Exceptions()));
    }

    [Fact]
    public void AccountShowsTheEmailAndLogsOutToTheLoginPanelAndCommunityShowsItsLabel()
    {
        var game = Open().Do(Tap(M + "communityButton"));
        Assert.Equal("community", game.Text(M + "community/label"));
        Assert.Equal("demo@example.com", game.Do(Tap(M + "accountButton")).Text(M + "account/email"));
        game.Do("tap " + M + "account/logout", "wait 1");
        // Logout clears login_info and loads level 0, where the login button shows again.
        Assert.Equal(("", 0), (PlayerPrefs.GetString("login_info"), Application.loadedLevel));
        Assert.True(game.Shown("loginPanel/loginButton"));
        Assert.Empty(game.Exceptions());
    }
}

// Level 1: AR mode, camera editing, the visual cues, the anatomical indicator and analytics.
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The "app" collection gives every test class here the one ServerFixture, so all of them talk to
/// the same server process and append to the same Log; the assembly turns off test parallelization,
/// so only one Game drives the engine at a time.
/// </summary>
[Collection("app")]
public class ArAndCuesTests
{
    private readonly ServerFixture server;
    public ArAndCuesTests(ServerFixture server) { this.server = server; }

    /// <summary>
    /// The AR tests use the second test account, whose session starts with no survey
    /// (Level1Tests.WithoutAQuestionTheWorkoutStartsAtOnce), so tapping begin starts the workout at
    /// once and the tracking and phase checks need no survey answer first.
    /// </summary>
    private static Game Level1(ServerFixture server) { return new Game(server).StartLevel1("sam@example.com", "stretch456"); }

    /// <summary>
    /// Gathers every SkinnedMeshRenderer under the notification target and under ImageTarget,
    /// inactive ones included; Single() throws unless exactly one turns up in the two places
    /// together, so each call also checks that the instructor has exactly one parent, and the
    /// result is the renderer's enabled flag, not whether its GameObject is active.
    /// </summary>
    private static bool InstructorShown(Game game) { return game.App.notificationTarget.GetComponentsInChildren<SkinnedMeshRenderer>(true).Concat(game.Find("ImageTarget").GetComponentsInChildren<SkinnedMeshRenderer>(true)).Single().enabled; }

    /// <summary>
    /// Steps the engine a frame at a time until the phase label shows the given text, for at most
    /// 1000 frames; reaching the cap returns with no error, so the caller's next assertion is what
    /// fails if the phase never comes.
    /// </summary>
    private static void RunUntil(Game game, string phase)
    {
        for (int i = 0; i < 1000 && game.Text("notifications/phaseLabel") != phase; i++) Engine.Frame();
    }

    /// <summary>
    /// Takes the Log lock because the server process's output handler adds lines on another thread;
    /// null lines, which the handler records when the output stream ends, are skipped by the
    /// filter.
    /// </summary>
    private int ServerLines(string part) { lock (server.Log) return server.Log.Count(l => l != null && l.Contains(part)); }

    /// <summary>The server prints its lines a little after it answers: waits until no more come.</summary>
    private void Settle()
    {
        // count starts at -1, so the first read can never match and at least one half-second sleep
        // always happens; with counts of 10, then 12, then 12, it returns after two sleeps, once
        // two reads in a row agree.
        for (int count = -1; ; System.Threading.Thread.Sleep(500))
            lock (server.Log) { if (server.Log.Count == count) return; count = server.Log.Count; }
    }

    [Fact]
    public void ArModeShowsTheInstructorOnTheTrackedTargetOnly()
    {
        var game = Level1(server);
        GameObject exit = game.Find("notifications/exitArButton");
        Assert.False(exit.renderer.enabled || exit.GetComponent<Collider>().enabled); // outside AR mode it takes no tap
        // The 1.5-second wait comes before the checks that exit is visible and tappable, ARCamera
        // and ImageTarget are shown and the scene is hidden.
        game.Do("tap notifications/openArButton", "wait 1.5");
        Assert.True(exit.renderer.enabled && exit.GetComponent<Collider>().enabled);
        Assert.True(game.Shown("ARCamera"));
        Assert.True(game.Shown("ImageTarget"));
        Assert.False(game.Shown("scene"));
        // With the target not yet tracked, the instructor's renderer stays disabled even though
        // ImageTarget itself is active.
        Assert.False(InstructorShown(game));

        // Finding the tracker moves the instructor under ImageTarget, which the next line confirms
        // through its parent's name.
        game.Do("track ImageTarget found");
        Assert.Equal("ImageTarget", game.Find("ImageTarget/instructor").transform.parent.name);
        Assert.True(InstructorShown(game));
        // Losing the target once the workout has begun must pause it; the resume tap after it
        // leaves the state at paused, because the target is still lost.
        game.Do("tap notifications/beginButton", "wait 2", "track ImageTarget lost");
        Assert.False(InstructorShown(game));
        Assert.Equal(WorkoutProcessingState.paused, game.WorkoutState);
        game.Do("tap notifications/resumeButton");
        Assert.Equal(WorkoutProcessingState.paused, game.WorkoutState);

        // Leaving AR mode brings the instructor back under notifications with its renderer on,
        // even though the target was lost when AR mode ended.
        game.Do("tap notifications/exitArButton", "wait 1.5");
        Assert.True(game.Shown("scene"));
        Assert.False(game.Shown("ARCamera"));
        Assert.True(InstructorShown(game));
        Assert.Equal("notifications", game.Find("notifications/instructor").transform.parent.name);
        Assert.Empty(game.Exceptions());
    }

    [Fact]
    public void CameraEditingMovesPointsAndStoresTheSettings()
    {
        var game = Level1(server);
        Transform start = game.Find("camera locations/start").transform;
        Vector3 before = start.position;
        game.Do("tap notifications/beginButton", "wait 2", "tap notifications/pauseButton", "gui pos x+", "tap notifications/resumeButton");
        // Holding LeftAlt while tapping pause turns on camera editing, after which the GUI draws
        // its "pos" control.
        game.Do("key LeftAlt down", "tap notifications/pauseButton", "key LeftAlt up");
        Assert.Contains("pos", GUI.Drawn);
        Assert.Equal(before, start.position);
        Settle();
        int posts = ServerLines("/persist_custom_camera.php");

        game.DoWithDecimalComma("gui pos x+", "gui rot y+");
        // One "pos x+" step moves the start point by 0.005 along x, compared to four decimal
        // places.
        Assert.Equal(before.x + 0.005f, start.position.x, 4);
        Assert.NotEqual(0f, start.localEulerAngles.x);
        Assert.Contains("\"start_position\":{ \"x\":0.005", PlayerPrefs.GetString("custom_camera_backpain_yoga"));

        ExerciseDefinition ust = game.Find("Exercises/ust").GetComponent<ExerciseDefinition>();
        Vector3 point = ust.cameras[0].transform.position;
        // "gui pos1" picks the exercise's first camera point, so the nudge and the undo act on
        // ust.cameras[0]; undo must restore it exactly.
        game.Do("gui pos1", "gui pos x+");
        Assert.NotEqual(point, ust.cameras[0].transform.position);
        game.Do("gui undo");
        Assert.Equal(point, ust.cameras[0].transform.position);

        int points = ust.cameras.Count;
        game.Do("gui add a position");
        Assert.Equal(points + 1, ust.cameras.Count);
        game.Do("gui copy", "gui del");
        Assert.Equal(points, ust.cameras.Count);
        game.Do("gui paste");
        Assert.Equal(points + 1, ust.cameras.Count);
        // The stored num_of_points is a quoted string, and it must match the list count right
        // after the paste.
        Assert.Contains("\"num_of_points\":\"" + (points + 1) + "\"", PlayerPrefs.GetString("custom_camera_backpain_yoga"));
        game.Do("gui copy", "gui add a position", "gui paste"); // the added position is selected; the clipboard holds one fewer
        // Traced: the count is points + 1 before the copy, points + 2 after the add, and the paste
        // brings it back to points + 1.
        Assert.Equal(points + 1, ust.cameras.Count);
        Settle();
        Assert.True(ServerLines("/persist_custom_camera.php") > posts);
        Assert.Empty(game.Exceptions());
    }

    [Fact]
    public void RotatingTheCuesMovesThemAlongTheirPathsAndMovesThePrimaryOne()
    {
        var game = Level1(server);
        GameObject dial = game.Find("notifications/visualCues/dial");
        // The one-second wait lets the left rotation finish before the dial's position is read at
        // (2, 0, 1).
        game.Do("tap notifications/visualCues/left", "wait 1");
        Assert.Equal(new Vector3(2, 0, 1), dial.transform.position);
        foreach (string cue in new[] { "anatomical", "dial", "social" }) game.Do("tap notifications/visualCues/" + cue);
        // Of the three taps only one may log a press, so after this rotation only the social cue
        // responds.
        Assert.Equal(new[] { "social indicator was pressed" }, game.Output.Where(l => l.EndsWith("was pressed")));

        // Rotating right brings the dial to (-2, 0, 1), and now the anatomical cue is the one
        // whose tap is logged.
        game.Do("tap notifications/visualCues/right", "wait 1", "tap notifications/visualCues/anatomical");
        Assert.Equal(new Vector3(-2, 0, 1), dial.transform.position);
        Assert.Contains("anatomical indicator was pressed", game.Output);
    }

    [Fact]
    public void TheAnatomicalIndicatorSetsItsOpacityAndBreathesWithTheLungs()
    {
        const string A = "notifications/visualCues/anatomical/";
        var game = Level1(server).Do("slide " + A + "optionsPanel/opacitySlider 0.3");
        Assert.NotEqual(0.3f, UserOptionsManager.sharedManager.anatomicalOpacity, 3); // the panel is closed: its slider takes no touch
        game.Do("tap " + A + "options", "slide " + A + "optionsPanel/opacitySlider 0.3");
        Assert.Equal(Vector3.one, game.Find(A + "optionsPanel").transform.localScale);
        Assert.Equal(0.3f, UserOptionsManager.sharedManager.anatomicalOpacity, 3);
        // The opacity is applied as the alpha of the inhale sprite's material colour.
        Assert.Equal(0.3f, game.Find(A + "inhale").renderer.material.color.a, 3);
        game.Do("tap " + A + "options");
        Assert.False(game.Shown(A + "optionsPanel"));

        var lungs = game.Find(A + "lungs").GetComponent<PackedSprite>();
        game.Do("tap notifications/beginButton");
        // RunUntil returns at the first frame labelled Inhale, so the lungs are checked while the
        // inhale phase is running.
        RunUntil(game, "Inhale");
        Assert.True(lungs.playing);
        Assert.Equal("inhale", lungs.animationName);
        Assert.False(lungs.reversed);
        RunUntil(game, "Exhale");
        // Exhale plays the same "inhale" animation, reversed, rather than another one.
        Assert.True(lungs.reversed);
    }

    [Fact]
    public void PageViewsReachTheAnalyticsServer()
    {
        // The begin page ends with a slash because more follows it in the logged line (as with
        // "/workout-did-end/Stock Yoga Easy" in Level1Tests), and ServerLines matches by Contains.
        string[] pages = { "/application-start", "/workout-did-begin/", "/workout-did-stop-manually" };
        // The Log is shared by the whole collection, so the test compares counts before and after
        // and settles first so no earlier test's late lines land in the difference.
        Settle();
        int[] before = pages.Select(ServerLines).ToArray();
        Level1(server).Do("tap notifications/beginButton", "wait 1", "tap notifications/stopButton");
        Settle();
        // Each page must get exactly one more line: level 1's start logs application-start, begin
        // logs the begin page and stop logs the manual stop.
        Assert.Equal(before.Select(n => n + 1), pages.Select(ServerLines));
    }
}

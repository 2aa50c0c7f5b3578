// Level 1's pattern renderers: the session editor's pattern pie and the bar of an exercise's steps.
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests in the "app" collection share one ServerFixture instance and, under xUnit's collection
/// rules, never run in parallel with each other.
/// </summary>
[Collection("app")]
public class RendererTests
{
    private readonly ServerFixture server;
    public RendererTests(ServerFixture server) { this.server = server; }

    /// <summary>An exercise of inhale 2 : exhale 3, as the app's session library makes a new one.</summary>
    private static WorkoutExercise NewExercise()
    {
        return WorkoutSessionLibrary.sharedManager.sessionWithHash(iTween.Hash("stock", false, "name", "Mine", "scratch_name", "Mine", "inhale", 2, "exhale", 3)).exercises[0];
    }

    private static AppSkin Skin(Game game) { return game.App.activeSkin; }

    /// <summary>Each colour's share of 1000 points on a ring inside the pie, going clockwise from +x.</summary>
    private static float[] Shares(Texture2D t, params Color[] colors)
    {
        // The ring has 1000 sample points at 0.3 of the texture size from the centre. The angle is
        // negated so the samples go clockwise in Unity's bottom-up pixel space. For example, i =
        // 250 gives angle -π/2, which is the point directly below the centre.
        Color[] ring = Enumerable.Range(0, 1000).Select(i => t.GetPixel(
            Mathf.RoundToInt(t.width / 2 + t.width * 0.3f * Mathf.Cos(-i * 2 * Mathf.PI / 1000)),
            Mathf.RoundToInt(t.height / 2 + t.height * 0.3f * Mathf.Sin(-i * 2 * Mathf.PI / 1000)))).ToArray();
        // Colours must match exactly, so blended edge pixels count for no colour and the shares
        // can sum to less than 1.
        return colors.Select(c => ring.Count(p => p == c) / 1000f).ToArray();
    }

    [Fact]
    public void TheEditorsControlsChangeThePatternAndRedrawThePie()
    {
        var game = new Game(server).StartLevel1();
        AppSkin skin = Skin(game);
        WorkoutExercise ex = NewExercise();
        GameObject editor = game.Find("notifications/sessionEdit");
        Assert.False(editor.activeSelf); // it waits for a caller, who shows it and hands it an exercise
        editor.SetActive(true);
        editor.GetComponent<SessionEditViewController>().setExercise("Mine", 1, ex);
        var texture = (Texture2D)game.Find("notifications/sessionEdit/patternPie").renderer.material.mainTexture;
        string Label(string name) { return game.Text("notifications/sessionEdit/" + name + "Label"); }
        Assert.Equal(new[] { "Mine - Exercise 1", "2", "-", "3", "-", "1 minutes", "0 seconds" },
            new[] { "session", "inhaleCount", "inhaleRetainCount", "exhaleCount", "exhaleRetainCount", "duration", "pauseDuration" }.Select(Label));
        // With inhale 2 and exhale 3 the ratios total 5, so the expected shares are 2/5 = 0.4 and
        // 3/5 = 0.6, each with a 0.01 margin.
        float[] shares = Shares(texture, skin.dialInhaleColor, skin.dialExhaleColor);
        Assert.InRange(shares[0], 0.39f, 0.41f);
        Assert.InRange(shares[1], 0.59f, 0.61f);
        Assert.Equal(skin.dialInhaleColor, texture.GetPixel(147, 71));

        game.Do("tap notifications/sessionEdit/inhaleRight", "tap notifications/sessionEdit/inhaleRetainRight",
            "tap notifications/sessionEdit/exhaleRetainLeft", "tap notifications/sessionEdit/durationLeft", "tap notifications/sessionEdit/pauseRight");
        Assert.Equal(new[] { "3", "2", "3", "12", "30 minutes", "5 seconds" },
            new[] { "inhaleCount", "inhaleRetainCount", "exhaleCount", "exhaleRetainCount", "duration", "pauseDuration" }.Select(Label));
        // The step ratios follow the label counts, and the retain steps are now present. The total
        // is 3 + 2 + 3 + 12 = 20.
        Assert.Equal(new[] { 3, 2, 3, 12 }, ex.steps.Select(s => s.ratio));
        shares = Shares(texture, skin.dialInhaleColor, skin.dialInhaleRetainColor, skin.dialExhaleColor, skin.dialExhaleRetainColor);
        // Each expected share is its ratio over 20: 3/20 = 0.15, 2/20 = 0.10, 3/20 = 0.15 and
        // 12/20 = 0.60. The 0.015 tolerance absorbs sampling at slice borders.
        Assert.Equal(new[] { 0.15f, 0.10f, 0.15f, 0.60f }, shares, (a, b) => System.Math.Abs(a - b) < 0.015f);

        // This tap drops the exhale-retain step, leaving three steps and no exhale-retain colour
        // on the ring.
        game.Do("tap notifications/sessionEdit/exhaleRetainRight");
        Assert.Equal(3, ex.steps.Count);
        Assert.Equal(0f, Shares(texture, skin.dialExhaleRetainColor)[0]);
        WorkoutExercise odd = WorkoutSessionLibrary.sharedManager.sessionWithHash(iTween.Hash("name", "", "inhale", 1, "inhaleretain", 13, "exhale", 2)).exercises[0];
        editor.GetComponent<SessionEditViewController>().setExercise("Mine", 2, odd); // ratios that the editor's choices lack
        Assert.Equal("Mine - Exercise 2", Label("session"));
        Assert.Empty(game.Exceptions());
    }

    [Fact]
    public void TheBarShowsEachStepsColourInItsShare()
    {
        var game = new Game(server).StartLevel1();
        AppSkin skin = Skin(game);
        var bar = new BarRenderer(100, 2) { skin = skin, exercise = NewExercise() };
        bar.render();
        // Inhale takes 2/5 of 100 columns, so columns 0–39 are inhale colour.
        Assert.All(Enumerable.Range(0, 40), x => Assert.Equal(skin.dialInhaleColor, bar.texture.GetPixel(x, 2)));
        // Range(41, 59) covers columns 41–99 as exhale colour. Column 40, the border between the
        // two, is left unchecked.
        Assert.All(Enumerable.Range(41, 59), x => Assert.Equal(skin.dialExhaleColor, bar.texture.GetPixel(x, 2)));
        // Pixels outside the painted band stay fully transparent.
        Assert.Equal(0f, bar.texture.GetPixel(50, 50).a);
        Assert.Empty(game.Exceptions());
    }
}

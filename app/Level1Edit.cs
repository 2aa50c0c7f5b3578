// Level 1's session editor: SessionEditViewController with its labels, its left/right controls and
// the pattern pie, whose material shows the texture that the controller's DialRenderer draws. It is
// built hidden, a panel that waits for its caller to show it and hand it an exercise (setExercise).
using UnityEngine;

public static partial class Levels
{
    internal static void BuildLevel1SessionEdit(GameObject target, ApplicationController app)
    {
        GameObject edit = Obj("sessionEdit", target, typeof(SessionEditViewController));
        var controller = edit.GetComponent<SessionEditViewController>();
        controller.sessionLabel = Label("sessionLabel", edit);
        controller.durationLabel = Label("durationLabel", edit);
        controller.pauseDurationLabel = Label("pauseDurationLabel", edit);
        controller.inhaleCountLabel = Label("inhaleCountLabel", edit);
        controller.inhaleRetainCountLabel = Label("inhaleRetainCountLabel", edit);
        controller.exhaleCountLabel = Label("exhaleCountLabel", edit);
        controller.exhaleRetainCountLabel = Label("exhaleRetainCountLabel", edit);
        controller.patternPie = Obj("patternPie", edit, typeof(MeshRenderer));
        // inhaleLeft sends didSelectInhaleLeft, inhaleRetainRight didSelectInhaleRetainRight, and so on.
        foreach (string part in new[] { "Inhale", "InhaleRetain", "Exhale", "ExhaleRetain", "Duration", "Pause" })
            foreach (string side in new[] { "Left", "Right" })
                Control<UIButton>(char.ToLower(part[0]) + part.Substring(1) + side, edit, controller, "didSelect" + part + side);
        edit.SetActive(false);
    }
}

// Level 1's data: the skins, language packs and sound packs on Application, and the exercise
// definitions under "Exercises". Art is blank placeholders: clips with names and lengths.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static partial class Levels
{
    /// <summary>The application's data: skins, language packs and sound packs on the Application object, and the "Exercises" root holding an ExerciseDefinition for every exercise that the stock sessions name.</summary>
    internal static ExerciseDefinition[] BuildLevel1Data(ApplicationController app)
    {
        // The skin objects are made under the Application object.
        GameObject skins = Obj("skins", app.gameObject);
        // dial must hold at least four colours, in the order inhale, inhale retain, exhale, exhale
        // retain; fewer throws IndexOutOfRangeException. The backdrop and begin-button textures
        // are blank 4×4 textures.
        AppSkin Skin(string name, Color text, params Color[] dial)
        {
            var skin = Obj(name, skins, typeof(AppSkin)).GetComponent<AppSkin>();
            skin.skinName = name;
            skin.backdrop = new Texture2D(4, 4);
            skin.beginButton = new Texture2D(4, 4);
            skin.phaseTextColor = text;
            skin.dialInhaleColor = dial[0];
            skin.dialInhaleRetainColor = dial[1];
            skin.dialExhaleColor = dial[2];
            skin.dialExhaleRetainColor = dial[3];
            return skin;
        }
        // The order fixes the indices. 0 is "default", which defaultSkinIndex picks, and 1 is
        // "disabled", which BuildCourses reads as app.skins[1] for its disabled pie skin.
        app.skins = new[]
        {
            Skin("default", Color.white, new Color(0.2f, 0.5f, 0.9f), new Color(0.5f, 0.8f, 1f), new Color(0.9f, 0.5f, 0.1f), new Color(1f, 0.8f, 0.3f)),
            Skin("disabled", Color.gray, new Color(0.3f, 0.3f, 0.3f), new Color(0.45f, 0.45f, 0.45f), new Color(0.6f, 0.6f, 0.6f), new Color(0.75f, 0.75f, 0.75f)),
        };
        app.defaultSkinIndex = 0;

        // The values fill a pack's fields in declared order; a detail's lines split at '|' (the
        // scripts join them, so each but the last ends with a space).
        GameObject languages = Obj("languages", app.gameObject);
        // The first value names the pack's object and also fills the first field. A string field
        // takes its value as is; every other field gets the value split at '|' and must accept a
        // string array, or SetValue throws. Fewer values than fields throws
        // IndexOutOfRangeException, and extra values are ignored.
        LanguagePack Language(params string[] values)
        {
            var pack = Obj(values[0], languages, typeof(LanguagePack)).GetComponent<LanguagePack>();
            // DeclaredOnly leaves out inherited public fields, so only LanguagePack's own fields
            // are matched against the values.
            FieldInfo[] fields = typeof(LanguagePack).GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            for (int i = 0; i < fields.Length; i++)
                fields[i].SetValue(pack, fields[i].FieldType == typeof(string) ? values[i] : values[i].Split('|'));
            return pack;
        }
        // The two packs must list their values in the same order and number, because position, not
        // name, picks the field; the Cobra detail, for example, splits into three lines. english
        // is index 0 and deutsch is index 1.
        app.languages = new[]
        {
            Language("english",
                "Pranayama is the guiding of the breath. In every pose you move with your breath: lift and open as you inhale, fold and release as you exhale. <br> Move slowly and only as far as feels good for your back. If a pose hurts, stop and rest.",
                "Breathe through the nose, slowly and evenly. The dial shows each phase: inhale, hold, exhale and rest. <br> The stock sessions breathe in a ratio of 2 : 3, so each exhale is longer than the inhale. A long exhale calms the body and relaxes the muscles along the spine.",
                "Practise on a mat, in comfortable clothes and with an empty stomach. Start with the easy session and move on when it feels light. <br> If you have an injury or strong back pain, ask your doctor before you start.",
                "The music follows your breath: one sound for the inhale, another for the exhale, and a calm background. <br> Choose a style and the volume of the breath sounds and of the background in the settings. A chime can mark the end of each exercise and of the workout.",
                "The instructor shows each pose in time with your breath. Use the arrows to watch a pose from another side.",
                "Beginner", "Intermediate", "Advanced", "Add custom session", "breaths/min", "Inhale", "Hold", "Exhale", "Rest",
                "Create", "New session", "Paused", "counts", "Reset", "Time spent", "at level", "Style", "Breath volume",
                "Background volume", "Chime between exercises", "Chime at end of workout", "Buy the full version",
                "Cobra", "Bridge", "Bow", "Floor Twist", "Knees to Chest", "Relaxation", "Camel", "Chair", "Warrior",
                "Lie on your front, hands under the shoulders. |Inhale and lift the chest, the hips stay down. |Exhale and lower slowly.",
                "Lie on your back, knees bent, feet flat. |Inhale and lift the hips. |Exhale and roll the spine down.",
                "Lie on your front and hold your ankles. |Inhale and lift chest and knees. |Exhale and lower.",
                "Lie on your back with the knees bent. |Inhale at the centre. |Exhale and lower the knees to one side, then to the other.",
                "Lie on your back. |Inhale and stretch one leg long. |Exhale and hug the knee to the chest. Change legs.",
                "Lie on your back, arms by your sides. |Let the body grow heavy. |Breathe slowly and rest.",
                "Kneel with the hands on the hips. |Inhale, open the chest and lean gently back. |Exhale and come back up.",
                "Stand with the feet together. |Inhale and raise the arms. |Exhale and bend the knees as if to sit.",
                "Step one foot back, front knee bent. |Inhale and raise the arms. |Exhale and sink into the front leg.",
                "Language", "The blog could not be loaded. Please try again later.", "Easy", "Normal",
                "Please log in to see your practice log.", "Username", "Password", "Starting...", "Submit"),
            Language("deutsch",
                "Pranayama ist die Lenkung des Atems. In jeder Übung bewegen Sie sich mit dem Atem: beim Einatmen heben und öffnen, beim Ausatmen beugen und lösen. <br> Bewegen Sie sich langsam und nur so weit, wie es Ihrem Rücken guttut. Wenn eine Übung schmerzt, hören Sie auf und ruhen Sie sich aus.",
                "Atmen Sie ruhig und gleichmäßig durch die Nase. Die Scheibe zeigt jede Phase: Einatmen, Halten, Ausatmen und Ruhen. <br> Die Standard-Einheiten atmen im Verhältnis 2 : 3, die Ausatmung ist also länger als die Einatmung. Eine lange Ausatmung beruhigt den Körper und entspannt die Muskeln entlang der Wirbelsäule.",
                "Üben Sie auf einer Matte, in bequemer Kleidung und mit leerem Magen. Beginnen Sie mit der leichten Einheit und steigern Sie sich, wenn sie Ihnen leichtfällt. <br> Wenn Sie verletzt sind oder starke Rückenschmerzen haben, fragen Sie vorher Ihren Arzt.",
                "Die Musik folgt Ihrem Atem: ein Klang für das Einatmen, ein anderer für das Ausatmen und ein ruhiger Hintergrund. <br> Wählen Sie in den Einstellungen einen Stil und die Lautstärke von Atemklängen und Hintergrund. Ein Gong kann das Ende jeder Übung und des Trainings anzeigen.",
                "Die Figur zeigt jede Übung im Takt Ihres Atems. Mit den Pfeilen sehen Sie eine Übung von einer anderen Seite.",
                "Anfänger", "Fortgeschrittene", "Experten", "Eigene Einheit hinzufügen", "Atemzüge/Min.", "Einatmen", "Halten", "Ausatmen", "Ruhen",
                "Erstellen", "Neue Einheit", "Pause", "Zählzeiten", "Zurücksetzen", "Übungszeit", "auf Stufe", "Stil", "Lautstärke Atem",
                "Lautstärke Hintergrund", "Gong zwischen Übungen", "Gong am Ende des Trainings", "Vollversion kaufen",
                "Kobra", "Brücke", "Bogen", "Bodendrehung", "Knie zur Brust", "Entspannung", "Kamel", "Stuhl", "Krieger",
                "Auf den Bauch legen, Hände unter die Schultern. |Einatmen und die Brust heben, die Hüfte bleibt unten. |Ausatmen und langsam senken.",
                "Auf den Rücken legen, Knie gebeugt, Füße flach. |Einatmen und das Becken heben. |Ausatmen und die Wirbelsäule abrollen.",
                "Auf den Bauch legen und die Fußgelenke fassen. |Einatmen und Brust und Knie heben. |Ausatmen und senken.",
                "Auf den Rücken legen, Knie gebeugt. |In der Mitte einatmen. |Ausatmen und die Knie zur einen Seite senken, dann zur anderen.",
                "Auf den Rücken legen. |Einatmen und ein Bein lang strecken. |Ausatmen und das Knie zur Brust ziehen. Beine wechseln.",
                "Auf den Rücken legen, Arme neben dem Körper. |Den Körper schwer werden lassen. |Langsam atmen und ruhen.",
                "Knien, die Hände auf den Hüften. |Einatmen, die Brust öffnen und sanft nach hinten lehnen. |Ausatmen und aufrichten.",
                "Mit geschlossenen Füßen stehen. |Einatmen und die Arme heben. |Ausatmen und die Knie beugen, als ob Sie sich setzen.",
                "Einen Fuß nach hinten setzen, vorderes Knie gebeugt. |Einatmen und die Arme heben. |Ausatmen und in das vordere Bein sinken.",
                "Sprache", "Der Blog konnte nicht geladen werden. Bitte versuchen Sie es später noch einmal.", "Leicht", "Normal",
                "Bitte melden Sie sich an, um Ihr Übungsprotokoll zu sehen.", "Benutzername", "Passwort", "Start...", "Senden"),
        };
        app.defaultLanguageIndex = 0;

        // Loops and the 1.25 s clips fill the 1.25 s slots AudioResponder plays them in; fades are
        // 1 s (short) or 2 s (long); the background repeats its loop.
        GameObject packs = Obj("soundPacks", app.gameObject);
        // Each style name becomes one SoundPack under "soundPacks", and the array keeps the order
        // Serenity, Harmony.
        app.soundPacks = new[] { "Serenity", "Harmony" }.Select(style =>
        {
            var pack = Obj(style, packs, typeof(SoundPack)).GetComponent<SoundPack>();
            pack.packName = style;
            // GetFields() with no flags returns the public fields, and the filter keeps those
            // typed AudioClip. Each clip is named style/field, so Serenity's background becomes
            // "Serenity/backgroundLoop" at 60 s. The tests run in order and are case-sensitive: a
            // name holding "Long" gets 2 s even if it also holds "Short", one holding "Short" gets
            // 1 s, and any other gets 1.25 s.
            foreach (FieldInfo f in typeof(SoundPack).GetFields().Where(f => f.FieldType == typeof(AudioClip)))
                f.SetValue(pack, new AudioClip(style + "/" + f.Name,
                    f.Name == "backgroundLoop" ? 60f : f.Name.Contains("Long") ? 2f : f.Name.Contains("Short") ? 1f : 1.25f));
            return pack;
        }).ToArray();

        // Each stock exercise: its lookup name, its breaths (every inhale and exhale is numbered
        // 1..breaths, as the stock sessions make them) and whether the instructor walks in and out
        // (only where the post phase outlasts the walk back, 4.5 s + 1 s).
        string[] poses = { "ust", "pav", "flo", "bri", "bhu", "veer", "utk", "dhan", "sha" };
        string[] sanskrit = { "Ustrasana", "Pavanamuktasana", "Jathara Parivartanasana", "Setu Bandhasana", "Bhujangasana",
            "Virabhadrasana", "Utkatasana", "Dhanurasana", "Savasana" };
        // Each entry is a lookup name, a breath count and a walk cycle count.
        var stock = new (string name, int breaths, int walk)[]
        {
            ("ust", 7, 1), ("pav", 25, 1), ("flo", 13, 1), ("bri", 7, 1), ("bhu", 7, 0),
            ("veer", 17, 0), ("utk", 9, 0), ("adv_ust", 9, 1), ("adv_pav", 31, 1), ("adv_flo", 17, 1),
            ("adv_bri", 9, 1), ("adv_bhu", 9, 0), ("dhan", 9, 1), ("sha", 7, 1),
        };
        // This root is what Level1 looks up with GameObject.Find("Exercises"), and each definition
        // becomes its child under its lookup name.
        GameObject root = Obj("Exercises", null);
        var defs = new List<ExerciseDefinition>();
        foreach (var (name, breaths, walk) in stock)
        {
            // Advanced variants share their base pose. adv_pav becomes pav, so it gets sprite
            // frame 1 and the name Pavanamuktasana, while lookupName keeps adv_pav.
            string pose = name.Replace("adv_", "");
            var def = Obj(name, root, typeof(ExerciseDefinition)).GetComponent<ExerciseDefinition>();
            def.lookupName = name;
            // IndexOf gives -1 for a pose missing from poses, and sanskrit[-1] would then throw.
            // Every base name in the stock table is listed in poses.
            def.spriteFrameIndex = Array.IndexOf(poses, pose);
            def.sanskritName = sanskrit[def.spriteFrameIndex];
            // Both walks use the one "walk" animation, and both directions are 1.
            def.preWalkAnimation = def.postWalkAnimation = "walk";
            // The stock values are 0 or 1, and one value sets both the walk in and the walk out.
            def.preExerciseWalkCycles = def.postExerciseWalkCycles = walk;
            // These are per-pose names such as "bhu_pre" and "bhu_post", so adv_bhu uses the same
            // clips as bhu.
            def.preExerciseAnim = pose + "_pre";
            def.postExerciseAnim = pose + "_post";
            def.preAnimDirection = def.postAnimDirection = 1;
            // There is one entry per breath and all share a clip name, so pav gets 25 inhales and
            // 25 exhales named "pav_inhale" and "pav_exhale".
            def.inhales = Enumerable.Range(0, breaths).Select(i => new AnimationDefintion { animName = pose + "_inhale", animDir = 1 }).ToArray();
            def.exhales = Enumerable.Range(0, breaths).Select(i => new AnimationDefintion { animName = pose + "_exhale", animDir = 1 }).ToArray();
            // Both fields share one empty array, so these phases add no animation names and no
            // entries.
            def.retains = def.sustains = Array.Empty<AnimationDefintion>();
            def.voiceOverSets = new[]
            {
                new VoiceOverSet
                {
                    // There is only an English set. The clip names use the lookup name, not the
                    // pose, so adv_ust's clips are adv_ust_inhale1 to adv_ust_inhale9 and stay
                    // apart from ust's. Each inhale is 2 s and each exhale 3 s.
                    language = "english",
                    prepClip = new AudioClip(name + "_prep", 4f),
                    inhaleClips = Enumerable.Range(1, breaths).Select(i => new AudioClip(name + "_inhale" + i, 2f)).ToArray(),
                    exhaleClips = Enumerable.Range(1, breaths).Select(i => new AudioClip(name + "_exhale" + i, 3f)).ToArray(),
                    exitClip = new AudioClip(name + "_exit", 3f),
                },
            };
            // Two views from the front left and front right, looking at the mat.
            def.cameras = new List<GameObject>();
            // x = -3 makes camera1 and x = 3 makes camera2, because Count is read before each Add.
            foreach (float x in new[] { -3f, 3f })
            {
                GameObject cam = Obj("camera" + (def.cameras.Count + 1), def.gameObject, typeof(PointInSpace));
                var point = cam.GetComponent<PointInSpace>();
                point.position = new Vector3(x, 1f, -3f);
                // The camera is tilted 10° and turned +45° on the left and -45° on the right, so
                // both face in toward x = 0.
                point.rotation = new Vector3(10f, x < 0 ? 45f : -45f, 0f);
                point.scale = Vector3.one;
                // The transform copies the stored position and rotation.
                cam.transform.position = point.position;
                cam.transform.eulerAngles = point.rotation;
                def.cameras.Add(cam);
            }
            defs.Add(def);
        }
        return defs.ToArray();
    }

    /// <summary>Every animation that the definitions name, and "Idle": the clips the character model needs.</summary>
    internal static string[] AnimationNames(ExerciseDefinition[] defs)
    {
        // This collects the pre, post and walk names and every phase clip name, adds "Idle", drops
        // null and empty names, and keeps the first of any duplicates. For the stock data, nine
        // poses × four clips, plus walk and Idle, gives 38 names.
        return defs.SelectMany(d => new[] { d.preExerciseAnim, d.postExerciseAnim, d.preWalkAnimation, d.postWalkAnimation }
                .Concat(d.inhales.Concat(d.exhales).Concat(d.retains).Concat(d.sustains).Select(a => a.animName)))
            .Append("Idle").Where(n => !string.IsNullOrEmpty(n)).Distinct().ToArray();
    }
}

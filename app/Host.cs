// The host's input and screen: the typed commands of shared/DESIGN.md (tap, type, slide, key, gui,
// track, turn, wait, show, quit), each followed by a short run of frames.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using Qualcomm.Vuforia;

public static class Host
{
    /// <summary>Simulated time that runs after each command, so that its effects show.</summary>
    public const float SettleSeconds = 0.1f;

    /// <summary>The object at that path of names from a root of the loaded level, active or not.</summary>
    public static GameObject Find(string path)
    {
        string[] steps = path.Trim('/').Split('/');
        foreach (GameObject root in Engine.AllObjects().Where(go => go.transform.parent == null))
        {
            if (root.name != steps[0]) continue;
            if (steps.Length == 1) return root;
            Transform t = root.transform.Find(string.Join("/", steps.Skip(1)));
            if (t != null) return t.gameObject;
        }
        return null;
    }

    public static void Command(string line)
    {
        string[] parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0) return;
        string arg = parts.Length > 1 ? parts[1] : null;
        try
        {
            switch (parts[0])
            {
                case "tap": Tap(Shown(arg)); break;
                case "type": Shown(arg).GetComponent<UITextField>().Type(parts.Length > 2 ? parts[2] : string.Empty); break;
                case "slide": Shown(arg).GetComponent<UISlider>().Slide(float.Parse(parts[2], CultureInfo.InvariantCulture)); break;
                case "key":
                    var key = (KeyCode)Enum.Parse(typeof(KeyCode), arg, true);
                    if (parts.Length < 3) Input.PressKey(key);
                    else if (parts[2] == "down") Input.HoldKey(key);
                    else if (parts[2] == "up") Input.ReleaseKey(key);
                    else throw new ArgumentException("a key goes down or up");
                    break;
                case "gui": GUI.Press(line.Trim().Substring(4)); break;
                case "track":
                    Control(arg).GetComponent<TrackableBehaviour>().SetStatus(parts[2] == "found" ? TrackableBehaviour.Status.TRACKED : TrackableBehaviour.Status.NOT_FOUND);
                    break;
                case "turn": Input.deviceOrientation = (DeviceOrientation)Enum.Parse(typeof(DeviceOrientation), arg, true); break;
                case "wait": Engine.Run(float.Parse(arg, CultureInfo.InvariantCulture)); return;
                case "show": Console.Write(Show(arg)); return;
                case "quit": Application.Quit(); return;
                default: Console.WriteLine("Unknown command: " + parts[0]); return;
            }
        }
        catch (Exception e) when (e is ArgumentException || e is FormatException || e is InvalidOperationException || e is NullReferenceException || e is IndexOutOfRangeException)
        {
            Console.WriteLine("Can't do '" + line.Trim() + "': " + e.Message);
            return;
        }
        Engine.Run(SettleSeconds);
    }

    private static GameObject Control(string path)
    {
        GameObject go = path == null ? null : Find(path);
        if (go == null) throw new ArgumentException("the level holds no " + path);
        return go;
    }

    /// <summary>A control that the screen shows: active, with its renderer and collider (where it has them) switched on.</summary>
    private static GameObject Shown(string path)
    {
        GameObject go = Control(path);
        Renderer renderer = go.GetComponent<Renderer>();
        Collider collider = go.GetComponent<Collider>();
        if (!go.activeInHierarchy || (renderer != null && !renderer.enabled) || (collider != null && !collider.enabled))
            throw new InvalidOperationException(go.name + " is not shown");
        return go;
    }

    /// <summary>A touch: an EZ GUI control sends its method, an object with a collider gets OnMouseDown and OnMouseUp.</summary>
    private static void Tap(GameObject go)
    {
        var control = go.GetComponent<AutoSpriteControlBase>();
        if (control != null) { control.Tap(); return; }
        if (go.GetComponent<Collider>() == null) throw new ArgumentException(go.name + " takes no touch");
        go.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
        go.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>The screen: the tree under PATH (or the screen's orientation and the whole level) with active flags and what each control shows.</summary>
    public static string Show(string path = null)
    {
        var sb = new StringBuilder();
        if (path != null) Describe(Control(path), 0, sb);
        else
        {
            sb.AppendLine("orientation " + Screen.orientation);
            foreach (GameObject root in Engine.AllObjects().Where(go => go.transform.parent == null)) Describe(root, 0, sb);
        }
        return sb.ToString();
    }

    private static void Describe(GameObject go, int depth, StringBuilder sb)
    {
        sb.Append(new string(' ', depth * 2)).Append(go.name).Append(go.activeSelf ? "" : " (hidden)");
        foreach (Component c in go.GetComponents<Component>())
        {
            switch (c)
            {
                case SpriteText t: sb.Append(" text=\"").Append(t.Text).Append('"'); break;
                case UITextField f: sb.Append(" field=\"").Append(f.Text).Append('"'); break;
                case UIStateToggleBtn b: sb.Append(" state=").Append(b.StateName); break;
                case UIRadioBtn r: sb.Append(" selected=").Append(r.Value); break;
                case UISlider s: sb.Append(" value=").Append(s.Value.ToString(CultureInfo.InvariantCulture)); break;
                case UIProgressBar p: sb.Append(" progress=").Append(p.Value.ToString("0.00", CultureInfo.InvariantCulture)); break;
                case Renderer r when r.material.mainTexture != null:
                    sb.Append(" texture=").Append(r.material.mainTexture.width).Append('x').Append(r.material.mainTexture.height);
                    break;
            }
        }
        sb.AppendLine();
        foreach (Transform child in go.transform) Describe(child.gameObject, depth + 1, sb);
    }
}

// Stand-in for iTween (the tweening add-on for Unity) and its iTweenPath component: only the calls that
// the scripts make. Tweens move, turn, scale and fade objects over the engine's simulated time, one step
// a frame, and send onstart/oncomplete (to their targets, with their params) at their start and end.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class iTween
{
    public enum EaseType { linear, easeInQuad, easeOutQuad, easeInOutQuad, easeInSine, easeOutSine, easeInOutSine, spring, punch }
    public enum LoopType { none, loop, pingPong }

    /// <summary>Name/value pairs as a Hashtable; names are not case-sensitive.</summary>
    public static Hashtable Hash(params object[] args)
    {
        var hash = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) hash[args[i].ToString().ToLowerInvariant()] = args[i + 1];
        return hash;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        Transform t = target.transform;
        if (args["path"] is Vector3[] path)
        {
            var nodes = new List<Vector3> { t.position };
            nodes.AddRange(path);
            // The path is followed as straight segments at even speed from the current position,
            // whereas iTween moves along a smoothed curve through the nodes.
            iTweenHost.Add(target, args, () => t.position, p => t.position = Along(nodes, p));
            return;
        }
        Vector3 to = args["position"] is Transform goal ? goal.position : args["position"] is Vector3 v3 ? v3 : t.position;
        iTweenHost.Add(target, args, () => t.position, p => t.position = Vector3.Lerp(p.from, Axes(args, to), p.eased));
    }

    public static void MoveBy(GameObject target, Hashtable args)
    {
        Transform t = target.transform;
        Vector3 amount = Axes(args, args["amount"] is Vector3 a ? a : Vector3.zero);
        Vector3 done = Vector3.zero;
        iTweenHost.Add(target, args, () => t.position, p =>
        {
            Vector3 now = amount * p.eased;
            t.Translate(now - done, Space.Self);
            done = now;
        });
    }

    public static void RotateTo(GameObject target, Hashtable args)
    {
        Transform t = target.transform;
        Vector3 to = args["rotation"] is Transform goal ? goal.rotation.eulerAngles : args["rotation"] is Vector3 v3 ? v3 : t.rotation.eulerAngles;
        iTweenHost.Add(target, args, () => t.rotation.eulerAngles,
            p => t.rotation = Quaternion.Euler(LerpAngles(p.from, Axes(args, to), p.eased)));
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Transform t = target.transform;
        Vector3 to = args["scale"] is Vector3 v3 ? v3 : t.localScale;
        iTweenHost.Add(target, args, () => t.localScale, p => t.localScale = Vector3.Lerp(p.from, Axes(args, to), p.eased));
    }

    public static void ScaleFrom(GameObject target, Hashtable args)
    {
        Transform t = target.transform;
        Vector3 end = t.localScale;
        Vector3 from = Axes(args, args["scale"] is Vector3 v3 ? v3 : end);
        t.localScale = from;
        iTweenHost.Add(target, args, () => from, p => t.localScale = Vector3.Lerp(from, end, p.eased));
    }

    public static void FadeTo(GameObject target, float alpha, float time) { FadeTo(target, Hash("alpha", alpha, "time", time)); }

    /// <summary>Fades the alpha of the renderers on the object and its children.</summary>
    public static void FadeTo(GameObject target, Hashtable args)
    {
        Renderer[] renderers = target.GetComponentsInChildren<Renderer>(true);
        float to = Convert.ToSingle(args["alpha"] ?? 0f);
        float[] from = new float[renderers.Length];
        iTweenHost.Add(target, args, () =>
        {
            for (int i = 0; i < renderers.Length; i++) from[i] = renderers[i].material.color.a;
            return Vector3.zero;
        }, p =>
        {
            for (int i = 0; i < renderers.Length; i++)
            {
                Color c = renderers[i].material.color;
                c.a = Mathf.Lerp(from[i], to, p.eased);
                renderers[i].material.color = c;
            }
        });
    }

    public static void Stop(GameObject target) { iTweenHost.ForEach(target, tw => tw.stopped = true); }
    public static void Pause(GameObject target) { iTweenHost.ForEach(target, tw => tw.paused = true); }
    public static void Resume(GameObject target) { iTweenHost.ForEach(target, tw => tw.paused = false); }

    /// <summary>The goal with any single axes ("x", "y", "z") that the args give.</summary>
    private static Vector3 Axes(Hashtable args, Vector3 v)
    {
        if (args.ContainsKey("x")) v.x = Convert.ToSingle(args["x"]);
        if (args.ContainsKey("y")) v.y = Convert.ToSingle(args["y"]);
        if (args.ContainsKey("z")) v.z = Convert.ToSingle(args["z"]);
        return v;
    }

    private static Vector3 LerpAngles(Vector3 a, Vector3 b, float t)
    {
        return new Vector3(LerpAngle(a.x, b.x, t), LerpAngle(a.y, b.y, t), LerpAngle(a.z, b.z, t));
    }

    private static float LerpAngle(float a, float b, float t)
    {
        float delta = ((b - a) % 360 + 540) % 360 - 180;
        return a + delta * t;
    }

    /// <summary>The point at that share of the polyline's length.</summary>
    private static Vector3 Along(List<Vector3> nodes, UnityEngine.iTweenProgress p)
    {
        float total = 0;
        for (int i = 1; i < nodes.Count; i++) total += Vector3.Distance(nodes[i - 1], nodes[i]);
        float left = total * p.eased;
        for (int i = 1; i < nodes.Count; i++)
        {
            float d = Vector3.Distance(nodes[i - 1], nodes[i]);
            if (left <= d && d > 0) return Vector3.Lerp(nodes[i - 1], nodes[i], left / d);
            left -= d;
        }
        return nodes[nodes.Count - 1];
    }
}

/// <summary>A named path of nodes that the level holds; iTween moves objects along it.</summary>
public class iTweenPath : MonoBehaviour
{
    public string pathName = string.Empty;
    public List<Vector3> nodes = new List<Vector3>();

    public static Vector3[] GetPath(string requestedName)
    {
        iTweenPath path = Engine.AllObjects().SelectMany(go => go.GetComponents<iTweenPath>())
            .FirstOrDefault(p => p.pathName.Equals(requestedName, StringComparison.OrdinalIgnoreCase));
        if (path == null) { Debug.Log("No path with that name (" + requestedName + ") exists! Are you sure you wrote it correctly?"); return null; }
        return path.nodes.ToArray();
    }
}

namespace UnityEngine
{
    /// <summary>How far a tween has gone: the eased share of its time, from its starting value.</summary>
    public sealed class iTweenProgress
    {
        public float eased;
        internal Vector3 from;
    }

    /// <summary>The running tweens, stepped once a frame by the engine.</summary>
    internal static class iTweenHost
    {
        internal sealed class Tween
        {
            public GameObject target;
            public Hashtable args;
            public float time, delay, elapsed;
            public bool started, stopped, paused;
            public iTween.EaseType ease;
            public Func<Vector3> begin;
            public Action<iTweenProgress> apply;
            public readonly iTweenProgress progress = new iTweenProgress();
        }

        private static readonly List<Tween> tweens = new List<Tween>();

        internal static void Add(GameObject target, Hashtable args, Func<Vector3> begin, Action<iTweenProgress> apply)
        {
            // Only "time", "delay" and "easetype" given as an EaseType value are read here, so
            // "speed", "looptype" and ease names given as strings are ignored and every tween
            // plays once. Without an ease, this stub uses easeOutQuad, where iTween defaults to
            // easeOutExpo.
            tweens.Add(new Tween
            {
                target = target,
                args = args,
                time = Convert.ToSingle(args["time"] ?? 1f),
                delay = Convert.ToSingle(args["delay"] ?? 0f),
                ease = args["easetype"] is iTween.EaseType e ? e : iTween.EaseType.easeOutQuad,
                begin = begin,
                apply = apply,
            });
        }

        internal static void ForEach(GameObject target, Action<Tween> action)
        {
            foreach (Tween tw in tweens.Where(tw => tw.target == target).ToArray()) action(tw);
        }

        internal static void Reset() { tweens.Clear(); }

        internal static void Step()
        {
            foreach (Tween tw in tweens.ToArray())
            {
                if (tw.stopped || !tw.target) { tweens.Remove(tw); continue; }
                if (tw.paused || !tw.target.activeInHierarchy) continue;
                tw.elapsed += Time.deltaTime;
                if (tw.elapsed < tw.delay) continue;
                if (!tw.started)
                {
                    tw.started = true;
                    tw.progress.from = tw.begin();
                    Callback(tw, "onstart");
                }
                float raw = tw.time <= 0 ? 1f : Mathf.Clamp01((tw.elapsed - tw.delay) / tw.time);
                tw.progress.eased = Ease(tw.ease, raw);
                try { tw.apply(tw.progress); }
                catch (Exception e) { Engine.LogException(e); raw = 1f; }
                if (raw >= 1f)
                {
                    tweens.Remove(tw);
                    Callback(tw, "oncomplete");
                }
            }
        }

        private static void Callback(Tween tw, string name)
        {
            if (!(tw.args[name] is string method)) return;
            GameObject to = tw.args[name + "target"] as GameObject ?? tw.target;
            if (to) to.SendMessage(method, tw.args[name + "params"], SendMessageOptions.DontRequireReceiver);
        }

        private static float Ease(iTween.EaseType ease, float t)
        {
            switch (ease)
            {
                case iTween.EaseType.linear: return t;
                case iTween.EaseType.easeInQuad: return t * t;
                case iTween.EaseType.easeInOutQuad: return t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t);
                case iTween.EaseType.easeInSine: return 1 - Mathf.Cos(t * Mathf.PI / 2);
                case iTween.EaseType.easeOutSine: return Mathf.Sin(t * Mathf.PI / 2);
                case iTween.EaseType.easeInOutSine: return -0.5f * (Mathf.Cos(Mathf.PI * t) - 1);
                // spring, punch and any other type fall back to easeOutQuad here, where iTween
                // gives them their own curves.
                default: return 1 - (1 - t) * (1 - t);
            }
        }
    }
}

// Stand-in for Unity's runtime services: Time, Debug, Input, Screen, Application, PlayerPrefs
// (a JSON file in the data folder), WWW (synchronous HttpClient requests, every http(s) host sent
// to the server stand-in that Engine.ServerUrl names), WWWForm, GUI (buttons that the host presses
// by label) and AudioListener.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Both deltas are a fixed 0.02 s in this stub, so every frame counts as 20 ms, whereas
        /// Unity measures deltaTime afresh each frame.
        /// </summary>
        public static float deltaTime { get { return 0.02f; } }
        public static float fixedDeltaTime { get { return 0.02f; } }
        public static float time { get; private set; }
        /// <summary>
        /// timeScale changes nothing here, since deltaTime and time ignore it, while in Unity it
        /// scales both.
        /// </summary>
        public static float timeScale = 1f;
        internal static void Advance() { time = (float)Math.Round(time + deltaTime, 4); }
    }

    public static class Debug
    {
        public static void Log(object message) { Engine.Print(message == null ? "Null" : message.ToString()); }
        public static void LogWarning(object message) { Engine.Print("Warning: " + message); }
        public static void LogError(object message) { Engine.Print("Error: " + message); }
        public static void LogException(Exception e) { Engine.LogException(e); }
    }

    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space, LeftShift, RightShift, LeftAlt, RightAlt, LeftControl, RightControl,
        UpArrow, DownArrow, LeftArrow, RightArrow,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
    }

    public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }
    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }

    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> releaseNext = new HashSet<KeyCode>();

        public static DeviceOrientation deviceOrientation = DeviceOrientation.Unknown;
        /// <summary>
        /// This stub reports no touches and a mouse fixed at the origin, unlike Unity, which
        /// reports the device.
        /// </summary>
        public static int touchCount { get { return 0; } }
        public static Vector3 mousePosition { get { return Vector3.zero; } }

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        public static bool GetKey(KeyCode key) { return held.Contains(key); }

        /// <summary>The host presses a key: down on the next frame, up on the one after.</summary>
        public static void PressKey(KeyCode key) { held.Add(key); down.Add(key); releaseNext.Add(key); }
        /// <summary>The host holds a key down until ReleaseKey.</summary>
        public static void HoldKey(KeyCode key) { held.Add(key); down.Add(key); }
        public static void ReleaseKey(KeyCode key) { held.Remove(key); up.Add(key); }

        internal static void EndFrame()
        {
            up.Clear();
            down.Clear();
            foreach (KeyCode k in releaseNext) { held.Remove(k); up.Add(k); }
            releaseNext.Clear();
        }
    }

    public static class Screen
    {
        /// <summary>
        /// These are plain fields starting at 1024 by 768 here, while Unity reports the real screen
        /// size through read-only properties.
        /// </summary>
        public static int width = 1024;
        public static int height = 768;
        public static bool fullScreen;
        public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
    }

    public enum RuntimePlatform { WindowsPlayer, OSXPlayer, LinuxPlayer, IPhonePlayer, Android, WindowsWebPlayer }

    public static class Application
    {
        public static int targetFrameRate = 60;
        /// <summary>
        /// This stub always reports LinuxPlayer, whatever the host runs on, whereas Unity gives the
        /// platform the player was built for.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static string persistentDataPath { get { Directory.CreateDirectory(Engine.DataPath); return Engine.DataPath; } }
        public static string srcValue { get { return Engine.PageUrl; } }
        public static int loadedLevel { get { return Engine.loadedLevel; } }
        public static void LoadLevel(int index) { Engine.RequestLevel(index); }
        /// <summary>
        /// OpenURL and ExternalCall only print here, whereas Unity opens the URL in a browser and
        /// ExternalCall calls a function in the hosting web page.
        /// </summary>
        public static void OpenURL(string url) { Engine.Print("OpenURL: " + url); }
        public static void ExternalCall(string functionName, params object[] args)
        {
            Engine.Print("ExternalCall: " + functionName + "(" + string.Join(", ", args) + ")");
        }
        public static void Quit() { Engine.QuitRequested = true; }
    }

    public sealed class PlayerPrefs
    {
        private PlayerPrefs() { }
        private static Dictionary<string, JsonElement> values;
        private static string loadedFrom;

        private static string FilePath { get { return Path.Combine(Engine.DataPath, "PlayerPrefs.json"); } }

        private static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, JsonElement>();
                }
                return values;
            }
        }

        private static void Set(string key, object value)
        {
            // Each Set, DeleteKey and DeleteAll writes the JSON file at once in this stub, whereas
            // Unity keeps changes in memory until Save is called or the application quits.
            Values[key] = JsonSerializer.SerializeToElement(value);
            Save();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Engine.DataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }

        public static string GetString(string key) { return GetString(key, string.Empty); }
        public static string GetString(string key, string defaultValue)
        {
            return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
        }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out int i) ? i : defaultValue;
        }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue)
        {
            return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? e.GetSingle() : defaultValue;
        }
        public static void SetString(string key, string value) { Set(key, value ?? string.Empty); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
    }

    public class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
        public byte[] data
        {
            get
            {
                return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value ?? ""))));
            }
        }
    }

    public class WWW : IDisposable
    {
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        private Texture2D texture_;
        private readonly float startedAt = Time.time;

        public string url { get; private set; }
        /// <summary>As on the engine, never in the frame that made the request: done from the next frame on.</summary>
        public bool isDone { get { return Time.time > startedAt; } }
        public float progress { get { return isDone ? 1f : 0f; } }
        public string error { get; private set; }
        public byte[] bytes { get; private set; } = new byte[0];
        public string text { get { return Encoding.UTF8.GetString(bytes); } }

        public WWW(string url) : this(url, (byte[])null) { }
        public WWW(string url, WWWForm form) : this(url, form.data) { }
        public WWW(string url, byte[] postData)
        {
            this.url = url;
            // The request runs to its end inside the constructor and blocks the caller, whereas
            // Unity's WWW downloads in the background; a failure lands in error rather than
            // escaping.
            try { Fetch(url, postData); }
            catch (Exception e) { error = e.Message; }
        }

        public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }

        /// <summary>Where a request for that URL goes: every http(s) host to the server stand-in, path and query kept.</summary>
        public static string Redirect(string url)
        {
            if (string.IsNullOrEmpty(Engine.ServerUrl)) return url;
            var u = new Uri(url);
            return Engine.ServerUrl.TrimEnd('/') + u.PathAndQuery;
        }

        private void Fetch(string url, byte[] postData)
        {
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                string path = url.Substring("file://".Length);
                if (!File.Exists(path)) { error = "Couldn't open file " + path; return; }
                bytes = File.ReadAllBytes(path);
                return;
            }
            var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, Redirect(url));
            if (postData != null)
            {
                request.Content = new ByteArrayContent(postData);
                request.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded");
            }
            using (HttpResponseMessage response = client.Send(request))
            {
                using (var ms = new MemoryStream())
                {
                    response.Content.ReadAsStream().CopyTo(ms);
                    bytes = ms.ToArray();
                }
                if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
        }

        /// <summary>The answer decoded as PNG; the 8x8 error texture when it is not one.</summary>
        public Texture2D texture
        {
            get
            {
                if (texture_ == null) texture_ = Texture2D.FromPng(bytes) ?? Texture2D.ErrorTexture();
                return texture_;
            }
        }

        /// <summary>
        /// This does nothing here because the request has already finished, whereas Unity's Dispose
        /// aborts a running download and frees it.
        /// </summary>
        public void Dispose() { }
    }

    public static class GUI
    {
        private static string pressed;
        private static bool pressedSeen;

        /// <summary>The host presses the OnGUI button or grid cell with that label (or "GROUP LABEL", GROUP being
        /// the last label drawn before it) on the next OnGUI pass.</summary>
        public static void Press(string label) { pressed = label; pressedSeen = false; }

        /// <summary>Labels drawn on the last OnGUI pass (buttons, grid cells and labels).</summary>
        public static List<string> Drawn = new List<string>();
        private static List<string> drawing = new List<string>();
        private static string group;

        private static bool Hit(string label)
        {
            drawing.Add(label);
            if (pressed == null || (pressed != label && pressed != group + " " + label) || pressedSeen) return false;
            pressedSeen = true;
            return true;
        }

        internal static void EndPass()
        {
            Drawn = drawing;
            drawing = new List<string>();
            group = null;
            pressed = null;
        }

        public static void Label(Rect position, string text) { drawing.Add(text); group = text; }
        public static bool Button(Rect position, string text) { return Hit(text); }
        public static bool RepeatButton(Rect position, string text) { return Hit(text); }
        public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount)
        {
            int result = selected;
            for (int i = 0; i < texts.Length; i++) if (Hit(texts[i])) result = i;
            return result;
        }
    }

    public static class AudioListener
    {
        public static float volume = 1f;
    }
}

// Runs the program as its start does: the server stand-in on a free loopback port, a fresh data
// folder, level 0 built by the app's Levels, commands typed through Host, output collected.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class ServerFixture : IDisposable
{
    private readonly Process server;
    public readonly string Url;
    /// <summary>What the server stand-in has printed: a line for each request and each page view.</summary>
    public readonly List<string> Log = new List<string>();

    public ServerFixture()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        Url = "http://127.0.0.1:" + port;
        string dll = Directory.GetFiles(Path.Combine(Root(), "stubs", "Server", "bin"), "Server.dll", SearchOption.AllDirectories)
            .OrderByDescending(File.GetLastWriteTimeUtc).First();
        server = Process.Start(new ProcessStartInfo("dotnet") { ArgumentList = { dll, "--urls", Url }, RedirectStandardOutput = true, RedirectStandardError = true });
        server.OutputDataReceived += (s, e) => { lock (Log) Log.Add(e.Data); };
        server.BeginOutputReadLine();
        server.BeginErrorReadLine();
        using var http = new HttpClient();
        for (int i = 0; i < 100; i++)
        {
            try { http.GetAsync(Url + "/blog?format=feed&type=rss").Result.EnsureSuccessStatusCode(); return; }
            catch (Exception) { Thread.Sleep(100); }
        }
        throw new InvalidOperationException("the server stand-in did not start");
    }

    private static string Root()
    {
        string dir = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "BackpainYoga.slnx"))) dir = Path.GetDirectoryName(dir);
        return dir;
    }

    public void Dispose() { server.Kill(true); server.Dispose(); }
}

[CollectionDefinition("app")]
public class AppCollection : ICollectionFixture<ServerFixture> { }

/// <summary>The program from its start, with a fresh data folder.</summary>
public sealed class Game
{
    private static Game current;
    public readonly List<string> Output = new List<string>();

    public Game(ServerFixture server, string pageUrl = "")
    {
        Engine.ServerUrl = server.Url;
        Engine.DataPath = Path.Combine(Path.GetTempPath(), "yoga-test-" + Guid.NewGuid().ToString("N"));
        Engine.PageUrl = pageUrl;
        if (current != null) Engine.Output -= current.Output.Add;
        current = this;
        Engine.Output += Output.Add;
        Levels.Register();
    }

    /// <summary>Builds level 0 and lets it settle, as the program's start does.</summary>
    public Game Start()
    {
        Engine.LoadLevel(0);
        Engine.Run(Host.SettleSeconds);
        return this;
    }

    public Game Do(params string[] commands)
    {
        foreach (string c in commands) Host.Command(c);
        return this;
    }

    /// <summary>Types the commands as on a device whose decimal separator is a comma (de-DE).</summary>
    public Game DoWithDecimalComma(params string[] commands)
    {
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try { return Do(commands); }
        finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
    }

    public Game LogIn(string email = "demo@example.com", string password = "yoga123")
    {
        return Do("type loginPanel/usernameField " + email, "type loginPanel/passwordField " + password, "tap loginPanel/loginButton");
    }

    /// <summary>Behind the subscription check: logs in against the server stand-in (the unpaid answer
    /// still stores login_info), then loads level 1 itself and lets the app start.</summary>
    public Game StartLevel1(string email = "demo@example.com", string password = "yoga123")
    {
        Start().LogIn(email, password);
        // As in a new run of the program, the app's static events hold no listener from an earlier level.
        foreach (string e in new[] { "foundTracker", "lostTracker" })
            typeof(DefaultTrackableEventHandler).GetField(e, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Engine.LoadLevel(1);
        Engine.Run(1f);
        return this;
    }

    /// <summary>The session id of the stored login.</summary>
    public string SessionId()
    {
        return JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>>(PlayerPrefs.GetString("login_info"))["session_id"].ToString();
    }

    /// <summary>The events that the server stand-in stores for the logged-in user.</summary>
    public string ServerLog()
    {
        using var http = new HttpClient();
        var body = new StringContent("{\"session_id\":\"" + SessionId() + "\",\"app\":\"backpain_yoga\"}");
        return http.PostAsync(Engine.ServerUrl + "/api/get_log", body).Result.Content.ReadAsStringAsync().Result;
    }

    public ApplicationController App { get { return Find("Application").GetComponent<ApplicationController>(); } }
    public WorkoutProcessingState WorkoutState { get { return Find("Application").GetComponent<WorkoutProcessor>().processingState; } }

    public GameObject Find(string path) { return Host.Find(path); }
    public string Text(string path) { return Find(path).GetComponent<SpriteText>().Text; }
    public bool Shown(string path) { return Find(path).activeInHierarchy; }

    /// <summary>Logged exceptions: a job that logs one does not work.</summary>
    public IEnumerable<string> Exceptions() { return Output.Where(l => l.Contains("Exception")); }
}

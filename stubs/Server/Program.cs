// Stand-in for the maker's web services (account API, camera settings, ads, splash images, blog
// feed and analytics hits), so the app can run without them. The host program redirects every
// http(s) host here, keeping path and query. All state lives in memory; users and blog posts
// come from users.json and posts.json beside the program.
// Run: dotnet run --project stubs/Server -- --urls http://127.0.0.1:PORT
using System.Collections.Concurrent;
using System.Globalization;
using System.IO.Compression;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json.Nodes;
using System.Xml.Linq;

// Answers the app's HTTP calls from memory. Each POST handler reads the raw body as JSON, and
// Session finds the user by the session_id that login stored in sessions. Json sends its fields
// after an empty error, while Error sends only a message. Record builds the user data for login
// and get_sessioninfo without the password, and the two constants set every app's subscription
// dates in the past. Preferences and events are keyed by lowercased email and app name. The events
// and hits lists are guarded by lock; sessions, prefs and camera are ConcurrentDictionaries.
const int ExpiredDaysAgo = 30, CreatedDaysAgo = 395; // the login stand-in always answers UNPAID

var builder = WebApplication.CreateBuilder(args);
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning); // one line per request is logged below
builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping);
var app = builder.Build();

JsonArray Load(string file) => JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, file)))!.AsArray();
var users = Load("users.json").OfType<JsonObject>().ToList();
var posts = Load("posts.json").OfType<JsonObject>().ToList();
var sessions = new ConcurrentDictionary<string, JsonObject>();          // session_id -> user
var prefs = new ConcurrentDictionary<string, (string Prefs, DateTime Modified)>(); // "email|app"
var events = new List<(string Key, string Name, DateTime Time, JsonNode? Data)>();
var camera = new ConcurrentDictionary<string, string>();                // app -> posted data
var hits = new List<string>();
var png = Png(16, 16);
var gif = Convert.FromBase64String("R0lGODlhAQABAIAAAAAAAP///yH5BAEAAAAALAAAAAABAAEAAAIBRAA7");

static string Str(JsonNode? n, string key) =>
    n is JsonObject o && o[key] is JsonValue v && v.TryGetValue<string>(out var s) ? s : "";
static string Key(JsonObject user, string appName) => Str(user, "email").ToLowerInvariant() + "|" + appName;
static DateTime? When(string s) =>
    DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : null;
static IResult Json(JsonObject o) // every answer starts with "error", empty on success
{
    var r = new JsonObject { ["error"] = "" };
    foreach (var (k, v) in o.ToList()) { o.Remove(k); r[k] = v; }
    return Results.Json(r);
}
static IResult Error(string message) => Results.Json(new JsonObject { ["error"] = message });

// The app posts JSON as the raw ASCII body, whatever the content type says.
static async Task<JsonObject?> Body(HttpRequest req)
{
    var text = await new StreamReader(req.Body, Encoding.UTF8).ReadToEndAsync();
    try { return JsonNode.Parse(text) as JsonObject; } catch { return null; }
}

JsonObject Record(JsonObject user, string sid)
{
    var r = new JsonObject { ["session_id"] = sid };
    foreach (var (k, v) in user) if (k != "password") r[k] = v?.DeepClone();
    var now = DateTime.UtcNow;
    foreach (var a in r["organization"]?["apps"]?.AsArray().OfType<JsonObject>() ?? [])
    {
        a["sub_created"] = now.AddDays(-CreatedDaysAgo).ToString("u");
        a["sub_expires"] = now.AddDays(-ExpiredDaysAgo).ToString("u");
        a["pref_last_modified"] = prefs.TryGetValue(Key(user, Str(a, "name")), out var p) ? p.Modified.ToString("u") : "";
    }
    return r;
}

// Reads the body and finds the user behind its session_id; Error is the answer to give when that fails.
async Task<(JsonObject? Body, JsonObject? User, IResult? Error)> Session(HttpRequest req)
{
    var b = await Body(req);
    if (b == null) return (null, null, Error("Invalid request."));
    return sessions.TryGetValue(Str(b, "session_id"), out var u) ? (b, u, null) : (b, null, Error("Invalid session."));
}

app.Use(async (ctx, next) =>
{
    await next();
    app.Logger.LogInformation("{Method} {Path}{Query} -> {Status}", ctx.Request.Method, ctx.Request.Path, ctx.Request.QueryString, ctx.Response.StatusCode);
});

app.MapPost("/api/login", async (HttpRequest req) =>
{
    var b = await Body(req);
    var user = users.FirstOrDefault(u => b != null && Str(b, "password") != ""
        && string.Equals(Str(u, "email"), Str(b, "email").Trim(), StringComparison.OrdinalIgnoreCase)
        && Str(u, "password") == Str(b, "password"));
    if (user == null) return Error("Username or password is incorrect.");
    var sid = Guid.NewGuid().ToString("N");
    sessions[sid] = user;
    return Json(Record(user, sid));
});

app.MapPost("/api/get_sessioninfo", async (HttpRequest req) =>
{
    var (b, u, err) = await Session(req);
    return err ?? Json(Record(u!, Str(b, "session_id")));
});

app.MapPost("/api/logout.php", async (HttpRequest req) =>
{
    var (b, _, err) = await Session(req);
    return err ?? (sessions.TryRemove(Str(b, "session_id"), out _) ? Json(new()) : Error("Invalid session."));
});

app.MapPost("/api/get_preferences", async (HttpRequest req) =>
{
    var (b, u, err) = await Session(req);
    if (err != null) return err;
    return Json(new() { ["prefs"] = prefs.TryGetValue(Key(u!, Str(b, "app")), out var p) ? p.Prefs : "{}" });
});

app.MapPost("/api/set_preferences", async (HttpRequest req) =>
{
    var (b, u, err) = await Session(req);
    if (err != null) return err;
    var node = b!["prefs"];
    if (node == null) return Error("No prefs were sent.");
    prefs[Key(u!, Str(b, "app"))] = (node is JsonValue v && v.TryGetValue<string>(out var s) ? s : node.ToJsonString(), DateTime.UtcNow);
    return Json(new());
});

app.MapPost("/api/send_event", async (HttpRequest req) =>
{
    var (b, u, err) = await Session(req);
    if (err != null) return err;
    // "data" normally arrives as an object holding event_array; accept it as a JSON string or at the top level too.
    var data = b!["data"] is JsonValue v && v.TryGetValue<string>(out var s) ? TryParse(s) : b["data"];
    if ((data?["event_array"] ?? b["event_array"]) is not JsonArray list) return Error("No event_array was sent.");
    var key = Key(u!, Str(b, "app"));
    lock (events)
        foreach (var e in list.OfType<JsonObject>())
            events.Add((key, Str(e, "name"), When(Str(e, "timestamp")) ?? DateTime.Now, e["data"]?.DeepClone()));
    return Json(new());
});

app.MapPost("/api/get_log", async (HttpRequest req) =>
{
    var (b, u, err) = await Session(req);
    if (err != null) return err;
    var (key, start, end) = (Key(u!, Str(b, "app")), When(Str(b, "start")) ?? DateTime.MinValue, When(Str(b, "end")) ?? DateTime.MaxValue);
    var list = new JsonArray();
    lock (events)
        foreach (var e in events.Where(e => e.Key == key && e.Time >= start && e.Time <= end).OrderBy(e => e.Time))
            list.Add(new JsonObject { ["name"] = e.Name, ["timestamp"] = e.Time.ToString("yyyy-MM-dd HH:mm"), ["data"] = e.Data?.DeepClone() });
    return Json(new() { ["events"] = list });
});

app.MapPost("/persist_custom_camera.php", async (HttpRequest req) =>
{
    var form = req.HasFormContentType ? await req.ReadFormAsync() : null;
    camera[form?["app"].ToString() ?? ""] = form?["data"].ToString() ?? "";
    return Json(new());
});

app.MapGet("/mobile/ads/image.php", () => Results.File(png, "image/png"));
app.MapGet("/media/splash/{file}", (string file) => Results.File(png, "image/png"));

app.MapGet("/blog", () =>
{
    var items = posts.Select(p => new XElement("item",
        new XElement("title", Str(p, "title")), new XElement("link", Str(p, "link")),
        new XElement("description", Str(p, "description")),
        Str(p, "category") is { Length: > 0 } c ? new XElement("category", c) : null,
        new XElement("pubDate", (When(Str(p, "date"))?.ToUniversalTime() ?? DateTime.UtcNow).ToString("r"))));
    var rss = new XElement("rss", new XAttribute("version", "2.0"), new XElement("channel",
        new XElement("title", "Practice Blog"), new XElement("link", "http://www.practice-blog.example/blog"),
        new XElement("description", "Notes on yoga for back pain"), items));
    return Results.Text("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" + rss.ToString(SaveOptions.DisableFormatting), "application/rss+xml", Encoding.UTF8);
});

// Analytics page view (Google.logPageView): GET /collect?v=1&t=pageview&cid=...&dp=PAGE
app.MapGet("/collect", (string? dp) =>
{
    lock (hits) hits.Add(dp ?? "");
    app.Logger.LogInformation("page view {Page}", dp);
    return Results.File(gif, "image/gif");
});

app.Run();

static JsonNode? TryParse(string s) { try { return JsonNode.Parse(s); } catch { return null; } }

// A blank white RGB PNG: signature, IHDR, zlib-compressed IDAT (filter byte 0 per row), IEND.
static byte[] Png(int w, int h)
{
    var raw = new byte[h * (w * 3 + 1)];
    for (int i = 0; i < raw.Length; i++) raw[i] = i % (w * 3 + 1) == 0 ? (byte)0 : (byte)255;
    using var z = new MemoryStream();
    using (var zs = new ZLibStream(z, CompressionLevel.Optimal)) zs.Write(raw);
    var ihdr = new byte[13];
    BE(ihdr, 0, (uint)w); BE(ihdr, 4, (uint)h); ihdr[8] = 8; ihdr[9] = 2;
    var ms = new MemoryStream();
    ms.Write([137, 80, 78, 71, 13, 10, 26, 10]);
    Chunk(ms, "IHDR", ihdr); Chunk(ms, "IDAT", z.ToArray()); Chunk(ms, "IEND", []);
    return ms.ToArray();
}
static void Chunk(Stream s, string type, byte[] data)
{
    var buf = new byte[data.Length + 12];
    BE(buf, 0, (uint)data.Length);
    Encoding.ASCII.GetBytes(type).CopyTo(buf, 4);
    data.CopyTo(buf, 8);
    BE(buf, data.Length + 8, Crc32(buf.AsSpan(4, data.Length + 4)));
    s.Write(buf);
}
static void BE(byte[] b, int at, uint v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }
static uint Crc32(ReadOnlySpan<byte> data)
{
    uint c = 0xFFFFFFFF;
    foreach (var x in data) { c ^= x; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1; }
    return ~c;
}


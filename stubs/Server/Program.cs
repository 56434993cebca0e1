// Stands in for the course server the app calls at GeneralData.URL_HEADER: each endpoint answers from what Store.cs keeps.
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.AspNetCore.WebUtilities;

int port = 5080;
string dataDir = Path.Combine(Path.GetTempPath(), "course-server");
for (int i = 0; i + 1 < args.Length; i++)
{
    if (args[i] == "--port")
        port = int.Parse(args[i + 1]);
    else if (args[i] == "--data")
        dataDir = args[i + 1];
}
string server = "http://127.0.0.1:" + port;
string sampleDir = Path.Combine(AppContext.BaseDirectory, "SampleData");
string filesDir = Path.Combine(AppContext.BaseDirectory, "files");
JsonObject sample = JsonNode.Parse(File.ReadAllText(Path.Combine(sampleDir, "courses.json")).Replace("{server}", server)).AsObject();
string hubMnemonic = (string)sample["hub_mnemonic"];
string[] resetKinds = { "logout", "videos", "subtitles", "questions", "local_data" };
Store store = Store.Load(Path.Combine(dataDir, "store.json"));

WebApplicationBuilder builder = WebApplication.CreateBuilder();
builder.Logging.SetMinimumLevel(LogLevel.Warning);
WebApplication app = builder.Build();
app.Urls.Add(server);

// Sign-in: registers the e-mail, makes the course's public_id, e-mails (prints) a PIN, answers with the
// course app's FirstTimeLoginData and the hub's HUB_CourseList in one body.
Route("POST", "/player_registrations", (r, f) =>
{
    string email = f.GetValueOrDefault("email", "").Trim();
    string mnemonic = f.GetValueOrDefault("course_mnemonic");
    JsonObject course = mnemonic == null || mnemonic == hubMnemonic ? null : Course(mnemonic);
    if (email == "")
        return Json(422, new { status = "unprocessable", error = "An e-mail address is needed.", username = email, code = "422" });
    if (mnemonic != null && mnemonic != hubMnemonic && course == null)
        return Json(404, new { status = "not_found", error = "There is no course " + mnemonic + ".", username = email, code = "404" });
    Store.Player player = store.FindPlayer(email);
    bool existing = player != null;
    if (!existing)
    {
        player = store.AddPlayer(email);
        foreach (JsonNode c in sample["courses"].AsArray())
        {
            if ((bool?)c["everyone"] == true)
                player.registrations.Add(new Store.Registration { mnemonic = (string)c["mnemonic"], enrolled = DateTime.UtcNow });
        }
    }
    if (f.GetValueOrDefault("name", "") != "")
        player.name = f["name"];
    if (player.refused)
        return Refused(player, player.email + " has no licence. Use Contact us to ask for a trial.");
    Store.Registration reg = course != null ? player.registrations.Find(x => x.mnemonic == mnemonic) : player.registrations.Find(x => x.public_id != "");
    if (course != null && reg == null)
        return Refused(player, player.email + " has no licence for " + (string)course["name"] + ".");
    if (course != null && DateTime.UtcNow > reg.enrolled.AddDays(365))
        return Refused(player, "The licence for " + (string)course["name"] + " ended on " + reg.enrolled.AddDays(365).ToString("yyyy-MM-dd") + ".");
    bool created = course != null && reg.public_id == "";
    if (created)
        reg.public_id = NewId();
    if (course != null)
        reg.device = new Dictionary<string, string>(f);
    if (f.GetValueOrDefault("send_pin_confirm") == "true" || (!existing && f.GetValueOrDefault("suppress_pin_confirm") != "true"))
    {
        player.pin = RandomNumberGenerator.GetInt32(100000, 1000000).ToString();
        Console.WriteLine("PIN for " + player.email + ": " + player.pin);
    }
    return Json(created ? 201 : 200, LoginBody(player, reg, existing));
});

Route("PUT", "/player_registrations/{id}", (r, f) => ForReg(Id(r), (reg, player) =>
{
    if (player.pin == null || f.GetValueOrDefault("confirmation_code_response") != player.pin)
        return Json(406, new { status = "not_acceptable", error = "The pin code is not correct." });
    return Json(201, LoginBody(player, reg, true));
}, 404));

Route("GET", "/session/{id}", (r, f) => ForReg(Id(r), (reg, player) => Json(200, reg.session ?? "{}"), 404));
Route("PUT", "/session/{id}", (r, f) => ForReg(Id(r), (reg, player) =>
{
    if (!f.ContainsKey("session"))
        return Json(422, new { status = "unprocessable", error = "session is needed." });
    reg.session = f["session"];
    return Ok();
}));

Route("GET", "/questions/version/{id}", (r, f) => ForReg(Id(r), (reg, player) =>
{
    JsonObject data = QuizData(reg);
    return Json(200, new { version = (int)data["version"], score_version = (int?)data["score_version"] ?? 0, min_app_version = (string)data["min_app_version"], date = (string)data["date"] });
}));
Route("GET", "/questions/{id}", (r, f) => ForReg(Id(r), (reg, player) =>
{
    JsonObject data = QuizData(reg);
    if (f.GetValueOrDefault("version") == data["version"].ToJsonString())
        return Results.StatusCode(204);
    return Json(200, data.ToJsonString(Store.Options));
}));
Route("PUT", "/questions/{qid}/{id}", (r, f) => ForReg(Id(r), (reg, player) =>
{
    JsonObject data = QuizData(reg);
    if (Id(r, "qid") != data["id"].ToJsonString())
        return Json(406, new { status = "not_acceptable", error = "Question set " + Id(r, "qid") + " is not this course's." });
    string quiz = f.GetValueOrDefault("question[quiz]");
    try
    {
        if (JsonNode.Parse(quiz)["topic"] is not JsonArray)
            throw new JsonException();
    }
    catch (Exception)
    {
        return Json(422, new { status = "unprocessable", error = "question[quiz] holds no quiz." });
    }
    int version = (int)data["version"] + 1;
    store.questions[reg.mnemonic] = new Store.Questions { version = version, date = DateTime.UtcNow.ToString("yyyy-MM-dd"), quiz = quiz.Replace(server, "{server}"), description = f.GetValueOrDefault("question[description]"), dataWeek = f.GetValueOrDefault("question[dataWeek]")?.Replace(server, "{server}") };
    return Json(200, new { status = "ok", version });
}));

foreach (string board in new[] { "scores", "topic_scores" })
{
    Route("PUT", "/" + board, (r, f) => ForReg(f.GetValueOrDefault("public_id"), (reg, player) =>
    {
        if (board == "scores")
            f["topic_id"] = "0";
        store.Add(board, f);
        return Ok();
    }));
    Route("GET", "/" + board, (r, f) => ForReg(f.GetValueOrDefault("public_id"), (reg, player) => Board(board, reg, f)));
}

Route("POST", "/stats", (r, f) => ForReg(f.GetValueOrDefault("public_id"), (reg, player) => Keep("stats", f)));

Route("POST", "/avatars", (r, f) => ForReg(f.GetValueOrDefault("public_id"), (reg, player) =>
{
    reg.avatar = f.GetValueOrDefault("avatar_name");
    return Ok();
}));
Route("GET", "/avatars/{id}", (r, f) => ForReg(Id(r), (reg, player) => Json(200, new { avatar_name = reg.avatar ?? "" }), 404));

Route("GET", "/preferences/{id}", (r, f) => ForReg(Id(r), (reg, player) =>
{
    JsonObject preferences = JsonNode.Parse(reg.preferences ?? "{}").AsObject();
    preferences["avatarName"] = reg.avatar ?? "";
    return Json(200, preferences.ToJsonString(Store.Options));
}, 404));
Route("POST", "/preferences/{id}", (r, f) => ForReg(Id(r), (reg, player) =>
{
    JsonObject preferences = ParseObject(f.GetValueOrDefault("preferences"));
    if (preferences == null)
        return Json(422, new { status = "unprocessable", error = "preferences is not a JSON object." });
    reg.preferences = preferences.ToJsonString(Store.Options);
    if ((string)preferences["avatarName"] is string avatar && avatar != "")
        reg.avatar = avatar;
    return Ok();
}));

Route("GET", "/progress/{id}", (r, f) => ForReg(Id(r), (reg, player) =>
{
    if (reg.progress == null)
        return Results.StatusCode(404);
    // The score and the rank are the server's, from the course's board, not what the app posted.
    JsonObject progress = JsonNode.Parse(reg.progress).AsObject();
    var board = Ranked("scores", "0", reg.mnemonic);
    int rank = board.FindIndex(x => x.reg == reg);
    progress["score"] = rank < 0 ? 0 : Int(board[rank].row, "score");
    progress["ranking"] = rank + 1;
    return Json(200, progress.ToJsonString(Store.Options));
}, 404));
Route("POST", "/progress/{id}", (r, f) => ForReg(Id(r), (reg, player) =>
{
    if (ParseObject(f.GetValueOrDefault("progress")) == null)
        return Json(422, new { status = "unprocessable", error = "progress is not a JSON object." });
    reg.progress = f["progress"];
    return Ok();
}));

Route("POST", "/player_registration_results", (r, f) => ForReg(f.GetValueOrDefault("public_id"), (reg, player) => Keep("results", f)));
Route("GET", "/player_registration_results/{id}", (r, f) => ForReg(Id(r), (reg, player) =>
{
    // Each result counts for its mode (ninja or normal); the app's own completed_/passed_ fields add to that.
    List<Dictionary<string, string>> results = store.Rows("results").FindAll(x => x.GetValueOrDefault("public_id") == reg.public_id);
    Dictionary<string, bool> flags = new Dictionary<string, bool> { ["completed_ninja"] = false, ["completed_normal"] = false, ["passed_ninja"] = false, ["passed_normal"] = false };
    foreach (Dictionary<string, string> row in results)
    {
        string mode = Bool(row, "ninja") ? "ninja" : "normal";
        flags["completed_" + mode] = true;
        flags["passed_" + mode] |= Bool(row, "passed");
        foreach (string key in flags.Keys.ToList())
            flags[key] |= Bool(row, key);
    }
    return Json(200, new
    {
        course_complete = results.Count > 0,
        course_passed = results.Exists(x => Bool(x, "passed")),
        last_completed_at = results.Count > 0 ? results[^1]["at"] : "",
        completed_ninja = flags["completed_ninja"] ? "true" : "false",
        completed_normal = flags["completed_normal"] ? "true" : "false",
        passed_ninja = flags["passed_ninja"] ? "true" : "false",
        passed_normal = flags["passed_normal"] ? "true" : "false",
    });
}));

Route("POST", "/survey/{id}", (r, f) => ForReg(Id(r), (reg, player) =>
{
    f["public_id"] = reg.public_id;
    return Keep("survey", f);
}));

Route("PUT", "/user_messages/{token}", (r, f) =>
{
    if (!store.sessionTokens.TryGetValue(Id(r, "token"), out string account))
        return Json(404, new { status = "not_found", error = "Unknown session token." });
    f["session_token"] = Id(r, "token");
    f["account"] = account;
    store.Add("user_messages", f);
    string subject = f.GetValueOrDefault("subject", "message").Replace('_', ' ');
    return Json(201, new { status = "created", response_text = "Thank you " + f.GetValueOrDefault("name", "") + ". We have your " + subject + " and will answer at " + f.GetValueOrDefault("email", account) + "." });
});

Route("GET", "/contact", (r, f) => Json(200, sample["contact"].ToJsonString(Store.Options)));

Route("GET", "/device_reset/{id}/{uid}", (r, f) => ForReg(Id(r), (reg, player) =>
{
    Store.ResetOrder order = store.resets.GetValueOrDefault(reg.public_id);
    if (order == null)
        return Results.StatusCode(204);
    return Json(200, new { order.notification_id, reset = new { order.logout, delete = new { order.videos, order.subtitles, order.questions, order.local_data } } });
}));
Route("PUT", "/device_reset/{id}/{uid}", (r, f) => ForReg(Id(r), (reg, player) =>
{
    f["public_id"] = reg.public_id;
    f["uid"] = Id(r, "uid");
    if (store.resets.GetValueOrDefault(reg.public_id)?.notification_id == f.GetValueOrDefault("notification_id"))
        store.resets.Remove(reg.public_id);
    return Keep("reset_confirmations", f);
}));
Route("POST", "/clearReset", (r, f) => ForReg(f.GetValueOrDefault("public_id"), (reg, player) =>
{
    store.resets.Remove(reg.public_id);
    return Keep("clear_reset", f);
}));

Route("POST", "/player/onesignal_registration", (r, f) => ForReg(f.GetValueOrDefault("public_id"), (reg, player) => Keep("onesignal", f)));
Route("GET", "/ping", (r, f) => Ok());
Route("POST", "/log", (r, f) => Keep("log", f));

app.MapGet("/files/{name}", (string name) =>
{
    string file = Path.Combine(filesDir, Path.GetFileName(name));
    if (!File.Exists(file))
        return Results.StatusCode(404);
    return Results.File(file, new FileExtensionContentTypeProvider().TryGetContentType(file, out string type) ? type : "application/octet-stream");
});
// A file that the server fails to give: it answers the status in its address, e.g. /failing/500/topic3.mp4.
app.MapGet("/failing/{status:int}/{name}", (int status) => Results.Text("Server error", statusCode: status));

Route("GET", "/admin/state", (r, f) => Json(200, store.ToJson()));
Route("POST", "/admin/{command}", (r, f) =>
{
    string command = Id(r, "command");
    string[] words = command switch
    {
        "register" => new[] { f.GetValueOrDefault("email", ""), f.GetValueOrDefault("mnemonic", "") },
        "refuse" => new[] { f.GetValueOrDefault("email", "") },
        "reset" => new[] { f.GetValueOrDefault("public_id", "") }.Concat(f.GetValueOrDefault("types", "").Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries)).ToArray(),
        _ => new string[0],
    };
    (bool ok, string message) = Admin(command, words);
    return Json(ok ? 200 : 400, new { status = ok ? "ok" : "error", message });
});

// The admin's console: one command a line; when standard input ends the server just goes on.
new Thread(() =>
{
    string line;
    while ((line = Console.ReadLine()) != null)
    {
        string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            continue;
        lock (store)
        {
            (bool ok, string message) = Admin(words[0], words.Skip(1).ToArray());
            store.Save();
            Console.WriteLine(message);
        }
    }
}) { IsBackground = true }.Start();

app.Start();
Console.WriteLine("Course server stand-in listening on " + server + " (data: " + dataDir + ")");
app.WaitForShutdown();

(bool, string) Admin(string command, string[] a)
{
    if (a.Any(x => x == ""))
        return (false, "missing argument for " + command);
    if (command == "register" && a.Length == 2)
    {
        if (Course(a[1]) == null)
            return (false, "there is no course " + a[1]);
        Store.Player player = store.FindPlayer(a[0]) ?? store.AddPlayer(a[0]);
        player.refused = false;
        if (player.registrations.Exists(x => x.mnemonic == a[1]))
            return (true, player.email + " already has " + a[1]);
        player.registrations.Add(new Store.Registration { mnemonic = a[1], enrolled = DateTime.UtcNow });
        return (true, "registered " + player.email + " for " + a[1]);
    }
    if (command == "refuse" && a.Length == 1)
    {
        Store.Player player = store.FindPlayer(a[0]) ?? store.AddPlayer(a[0]);
        player.refused = true;
        return (true, "refusing " + player.email);
    }
    if (command == "reset" && a.Length >= 2 && a.Skip(1).All(x => resetKinds.Contains(x)))
    {
        if (store.Find(a[0], out _) == null)
            return (false, "there is no registration " + a[0]);
        Store.ResetOrder order = store.resets.GetValueOrDefault(a[0]) ?? new Store.ResetOrder();
        order.notification_id = NewId();
        order.logout |= a.Contains("logout") ? 1 : 0;
        order.videos |= a.Contains("videos") ? 1 : 0;
        order.subtitles |= a.Contains("subtitles") ? 1 : 0;
        order.questions |= a.Contains("questions") ? 1 : 0;
        order.local_data |= a.Contains("local_data") ? 1 : 0;
        store.resets[a[0]] = order;
        return (true, "reset " + order.notification_id + " ordered for " + a[0]);
    }
    return (false, "commands: register EMAIL MNEMONIC | refuse EMAIL | reset PUBLIC_ID logout|videos|subtitles|questions|local_data [more...]");
}

object LoginBody(Store.Player player, Store.Registration reg, bool existing)
{
    return new
    {
        existing_player = existing,
        licence_expiry = reg == null ? null : Date(reg.enrolled.AddDays(365)),
        player_registration = reg == null ? null : new { reg.public_id, rapid_response_code = "", licence_code = (string)null, target_completed_at = Date(reg.enrolled.AddDays(90)) },
        player_name = player.name,
        player_registrations = player.registrations.Where(x => Course(x.mnemonic) != null)
            .Select(x => new { x.public_id, course = new { name = (string)Course(x.mnemonic)["name"], x.mnemonic, icon_colour = (string)Course(x.mnemonic)["icon_colour"] } }),
        hub_download_url = (string)sample["hub_download_url"],
    };
}

IResult Refused(Store.Player player, string error)
{
    string token = NewId();
    store.sessionTokens[token] = player.email;
    return Json(401, new { status = "unauthorized", session_token = token, error });
}

// The course's GameDataJSON: the sample file (URLs on this server's port), the last quiz PUT for the course,
// and the sizes and MD5s of the media files this server serves.
JsonObject QuizData(Store.Registration reg)
{
    JsonObject course = Course(reg.mnemonic);
    JsonObject data = JsonNode.Parse(File.ReadAllText(Path.Combine(sampleDir, (string)course["questions"])).Replace("{server}", server)).AsObject();
    data["id"] = (int)course["id"];
    if (store.questions.TryGetValue(reg.mnemonic, out Store.Questions edit))
    {
        data["version"] = edit.version;
        data["date"] = edit.date;
        data["quiz"] = JsonNode.Parse(edit.quiz.Replace("{server}", server));
        if (edit.dataWeek != null)
            data["dataWeek"] = JsonNode.Parse(edit.dataWeek.Replace("{server}", server));
    }
    foreach (JsonNode topic in data["quiz"]?["topic"]?.AsArray() ?? new JsonArray())
    {
        foreach (JsonNode media in topic?["mediaAssets"]?.AsArray() ?? new JsonArray())
        {
            FillMedia(media, "video_download_url", "video_download_url_md5", "video_download_url_length");
            FillMedia(media, "video_download_HQ_url", "video_download_HQ_md5", "video_download_HQ_length");
            FillMedia(media, "subtitles_url", "subtitles_url_md5", null);
        }
    }
    return data;
}

void FillMedia(JsonNode media, string urlKey, string md5Key, string lengthKey)
{
    string url = (string)media?[urlKey];
    string file = url != null && url.StartsWith(server + "/files/") ? Path.Combine(filesDir, Path.GetFileName(url)) : null;
    if (file == null || !File.Exists(file))
        return;
    byte[] bytes = File.ReadAllBytes(file);
    media[md5Key] = Convert.ToHexStringLower(MD5.HashData(bytes));
    if (lengthKey != null)
        media[lengthKey] = bytes.Length;
}

// A leaderboard of the asker's course: each player's latest row for the table, best score first, then quickest.
IResult Board(string board, Store.Registration me, Dictionary<string, string> f)
{
    string topic = board == "scores" ? "0" : f.GetValueOrDefault("topic_id");
    if (!uint.TryParse(topic, out uint topicId))
        return Json(400, new { status = "bad_request", error = "topic_id is needed." });
    var scores = Ranked(board, topic, me.mnemonic)
        .Select(x => new { i = x.reg.public_id, p = x.player.name, a = x.reg.avatar ?? "", s = Int(x.row, "score"), n = Bool(x.row, "ninja"), t = (uint)Math.Max(0, Int(x.row, "app_duration")) })
        .Skip(int.TryParse(f.GetValueOrDefault("offset"), out int offset) ? offset : 0)
        .Take(int.TryParse(f.GetValueOrDefault("results"), out int results) ? results : 100);
    return Json(200, new { topic_id = topicId, scores });
}

// Each player's latest row of the course's table, best score first, then quickest.
List<(Dictionary<string, string> row, Store.Registration reg, Store.Player player)> Ranked(string board, string topic, string mnemonic)
{
    Dictionary<string, Dictionary<string, string>> latest = new Dictionary<string, Dictionary<string, string>>();
    foreach (Dictionary<string, string> row in store.Rows(board))
    {
        if (row.GetValueOrDefault("topic_id") == topic)
            latest[row["public_id"]] = row;
    }
    return latest.Values
        .Select(row => (row, reg: store.Find(row["public_id"], out Store.Player player), player))
        .Where(x => x.reg != null && x.reg.mnemonic == mnemonic)
        .OrderByDescending(x => Int(x.row, "score")).ThenBy(x => Math.Max(0, Int(x.row, "app_duration")))
        .ToList();
}

IResult ForReg(string publicId, Func<Store.Registration, Store.Player, IResult> then, int unknown = 401)
{
    Store.Registration reg = store.Find(publicId, out Store.Player player);
    return reg == null ? Json(unknown, new { status = "unknown", error = "No registration " + publicId + "." }) : then(reg, player);
}

IResult Keep(string kind, Dictionary<string, string> f)
{
    store.Add(kind, f);
    return Ok();
}

void Route(string method, string pattern, Func<HttpRequest, Dictionary<string, string>, IResult> handler)
{
    app.MapMethods(pattern, new[] { method }, async (HttpRequest request) =>
    {
        Dictionary<string, string> fields = await Fields(request);
        lock (store)
        {
            IResult result = handler(request, fields);
            if (method != "GET")
                store.Save();
            return result;
        }
    });
}

// Query fields, then the body's form fields: multipart, url-encoded (whatever Content-Type says) or a JSON object.
async Task<Dictionary<string, string>> Fields(HttpRequest request)
{
    Dictionary<string, string> fields = request.Query.ToDictionary(x => x.Key, x => x.Value.ToString());
    if (request.ContentType != null && request.ContentType.StartsWith("multipart/"))
    {
        foreach (var field in await request.ReadFormAsync())
            fields[field.Key] = field.Value.ToString();
        return fields;
    }
    string body = await new StreamReader(request.Body).ReadToEndAsync();
    JsonObject json = body.TrimStart().StartsWith("{") ? ParseObject(body) : null;
    if (json != null)
    {
        foreach (var field in json)
            fields[field.Key] = field.Value?.GetValueKind() == JsonValueKind.String ? (string)field.Value : field.Value?.ToJsonString();
        return fields;
    }
    foreach (var field in QueryHelpers.ParseQuery(body))
        fields[field.Key] = field.Value.ToString();
    return fields;
}

JsonObject ParseObject(string text)
{
    try
    {
        return JsonNode.Parse(text) as JsonObject;
    }
    catch (Exception)
    {
        return null;
    }
}

JsonObject Course(string mnemonic)
{
    foreach (JsonNode c in sample["courses"].AsArray())
    {
        if ((string)c["mnemonic"] == mnemonic)
            return c.AsObject();
    }
    return null;
}

IResult Json(int status, object body)
{
    return Results.Text(body as string ?? JsonSerializer.Serialize(body, Store.Options), "application/json", null, status);
}

IResult Ok()
{
    return Json(200, new { status = "ok" });
}

string Id(HttpRequest request, string key = "id")
{
    return (string)request.RouteValues[key];
}

string NewId()
{
    return Guid.NewGuid().ToString("N");
}

string Date(DateTime date)
{
    return date.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'");
}

int Int(Dictionary<string, string> row, string key)
{
    return int.TryParse(row.GetValueOrDefault(key), out int value) ? value : 0;
}

bool Bool(Dictionary<string, string> row, string key)
{
    return bool.TryParse(row.GetValueOrDefault(key), out bool value) && value;
}

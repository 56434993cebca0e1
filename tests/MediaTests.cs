// The course app's media jobs through the player and the server stand-in: topic videos and subtitles, error reporting.
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;
using Xunit;

public class MediaTests
{
    /// <summary>
    /// Signs in, prints the screen, then quits and taps the quit dialog's button so the run ends.
    /// </summary>
    static readonly string SignIn = Session.SignIn() + "\nshow\nquit\ntap quit";

    /// <summary>
    /// No sign-in steps: the run starts from whatever an earlier run left in the data folder.
    /// </summary>
    const string Restart = "wait 3\nshow\nquit\ntap quit";

    /// <summary>
    /// Lowercase hex of the file's MD5, the same form as the video_download_url_md5 values, so a
    /// saved file can be matched byte for byte with the served one.
    /// </summary>
    static string Md5(string file) => Convert.ToHexStringLower(MD5.HashData(File.ReadAllBytes(file)));

    static string Served(string name) => Path.Combine(AppContext.BaseDirectory, "files", name);

    [Fact]
    public void DownloadsTheTopicsVideosOnceAndFetchesAgainOnlyABadOne()
    {
        using var server = new Server();
        string data = Session.TempDir();
        var (screen, _) = Session.Play(server, data, "core", SignIn);
        Assert.Contains("panelContinueWelcome/userName \"Ann Lee\"", screen);
        foreach (string name in new[] { "topic1.mp4", "topic1.srt", "topic2.mp4" })
            Assert.Equal(Md5(Served(name)), Md5(Path.Combine(data, name)));
        // The key ends in "_bin", so the topic media data was saved base64 encoded.
        Assert.NotNull(Session.Prefs(data)["TopicAnimationsData_bin"]);

        string topic1 = Path.Combine(data, "topic1.mp4"), topic2 = Path.Combine(data, "topic2.mp4");
        // A restart that finds topic1.mp4 intact must not write it again, so its write time must
        // stay the same.
        DateTime kept = File.GetLastWriteTimeUtc(topic1);
        // Spoils only topic2.mp4, so its MD5 no longer matches and the restart has to fetch that
        // one file again.
        File.WriteAllText(topic2, "damaged");
        (screen, _) = Session.Play(server, data, "core", Restart);
        Assert.Contains("panelContinueWelcome/userName \"Ann Lee\"", screen);
        Assert.Equal(kept, File.GetLastWriteTimeUtc(topic1));
        Assert.Equal(Md5(Served("topic2.mp4")), Md5(topic2));

        // Topic 2 now uses topic 1's video and a third topic has none: both count as done and home opens.
        string id = (string)Session.Registration(server)["public_id"];
        // The player's quiz is read back, edited and stored again under the question[quiz] form
        // field.
        var quiz = JObject.Parse(server.Send(HttpMethod.Get, "/questions/" + id + "?public_id=" + id));
        var topics = (JArray)quiz["quiz"]["topic"];
        topics[1]["mediaAssets"] = topics[0]["mediaAssets"].DeepClone();
        topics.Add(topics[1].DeepClone());
        // The clone gets its own topicID so that it counts as a third topic and not as a second
        // copy of topic 2.
        topics[2]["topicID"] = 3;
        topics[2]["mediaAssets"] = new JArray();
        server.Send(HttpMethod.Put, "/questions/" + quiz["id"] + "/" + id, "question[quiz]", quiz["quiz"].ToString());
        // A fresh data folder, so nothing on disk comes from the earlier runs.
        data = Session.TempDir();
        (screen, _) = Session.Play(server, data, "core", SignIn);
        Assert.Contains("panelContinueWelcome/userName \"Ann Lee\"", screen);
        Assert.Equal(Md5(Served("topic1.mp4")), Md5(Path.Combine(data, "topic1.mp4")));
        // No topic names topic2.mp4 any more, so it is never downloaded.
        Assert.False(File.Exists(Path.Combine(data, "topic2.mp4")));

        // Topic 1's video in two parts, the second being topic2.mp4: both parts are fetched.
        ((JArray)topics[0]["mediaAssets"]).Add(new JObject { ["video_download_url"] = server.Url + "/files/topic2.mp4" });
        server.Send(HttpMethod.Put, "/questions/" + quiz["id"] + "/" + id, "question[quiz]", quiz["quiz"].ToString());
        data = Session.TempDir();
        (screen, _) = Session.Play(server, data, "core", SignIn);
        Assert.Contains("panelContinueWelcome/userName \"Ann Lee\"", screen);
        Assert.Equal(Md5(Served("topic2.mp4")), Md5(Path.Combine(data, "topic2.mp4")));
    }

    // A video the server does not have (404), also when a second topic shares it and its MD5 is given, or that it
    // fails to give (500), is skipped and not saved; the download ends and home opens.
    [Fact]
    public void AMissingVideoIsSkippedAndHomeOpens()
    {
        using var server = new Server();
        Session.Play(server, Session.TempDir(), "core", SignIn);
        string id = (string)Session.Registration(server)["public_id"];
        var quiz = JObject.Parse(server.Send(HttpMethod.Get, "/questions/" + id + "?public_id=" + id));
        var topics = (JArray)quiz["quiz"]["topic"];
        // The MD5 given is that of a real file, but the server has no missing.mp4 and answers 404.
        topics[1]["mediaAssets"] = new JArray(new JObject { ["video_download_url"] = server.Url + "/files/missing.mp4", ["video_download_url_md5"] = Md5(Served("topic2.mp4")) });
        // Two clones: topic 3 shares the missing video, and topic 4 gets a URL that answers 500.
        topics.Add(topics[1].DeepClone());
        topics.Add(topics[1].DeepClone());
        topics[2]["topicID"] = 3;
        topics[3]["topicID"] = 4;
        topics[3]["mediaAssets"] = new JArray(new JObject { ["video_download_url"] = server.Url + "/failing/500/topic4.mp4" });
        server.Send(HttpMethod.Put, "/questions/" + quiz["id"] + "/" + id, "question[quiz]", quiz["quiz"].ToString());

        string data = Session.TempDir();
        var (screen, _) = Session.Play(server, data, "core", Session.SignIn() + "\n" + Restart);
        Assert.Contains("panelContinueWelcome/userName \"Ann Lee\"", screen);
        Assert.True(File.Exists(Path.Combine(data, "topic1.mp4")));
        Assert.False(File.Exists(Path.Combine(data, "missing.mp4")));
        Assert.False(File.Exists(Path.Combine(data, "topic4.mp4")));
    }

    [Fact]
    public void ReportsTheAppsErrorsToTheServerWithTheUsersEmailAndARisingNumber()
    {
        using var server = new Server();
        // The server is set to refuse this e-mail, so the sign-in fails and the app has errors to
        // report.
        server.Admin("refuse", "email", "eve@example.com");
        Session.Play(server, Session.TempDir(), "core", "type email eve@example.com\ntap next\ntap next\nwait 1\nquit\ntap continue\nquit\ntap quit");
        var entries = server.State()["rows"]["log"].Select(r => JObject.Parse((string)r["json"])).Where(e => (string)e["user"] == "eve@example.com").ToList();
        Assert.True(entries.Count >= 2);
        Assert.All(entries, e => Assert.Equal("amll", (string)e["mnemonic"]));
        var numbers = entries.Select(e => (int)e["messageNumber"]).ToList();
        // Passes only when the numbers have no repeats and are already in ascending order: [3, 4,
        // 6] passes, while [3, 3] or [4, 3] fails.
        Assert.Equal(numbers.Distinct().Order(), numbers);  // each one new, rising in the order sent

        // What is logged while the server is down reaches it once it is back.
        server.Dispose();
        using (var app = new Live(server, "core"))
        {
            // The sign-in is tried while nothing is listening, so the connection error is logged
            // and held.
            app.Do("type email ann.lee@example.com\ntap next\ntype userEnteredPin Ann Lee\ntap next\nwait 2");
            server.Start();
            app.Do("wait 3");
        }
        // The held entry must arrive after the restart and carry both the user's e-mail and the
        // refused connection.
        Assert.Contains(server.State()["rows"]["log"], r => ((string)r["json"]).Contains("ann.lee@example.com") && ((string)r["json"]).Contains("Connection refused"));
    }
}

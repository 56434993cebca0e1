// The course app's media jobs through the player and the server stand-in: topic videos and subtitles, error reporting.
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;
using Xunit;

public class MediaTests
{
    const string SignIn = @"
        type email ann.lee@example.com
        tap next
        type userEnteredPin Ann Lee
        tap next
        wait 3
        show
        quit
        tap quit";

    const string Restart = "wait 3\nshow\nquit\ntap quit";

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
        Assert.NotNull(JObject.Parse(File.ReadAllText(Path.Combine(data, "PlayerPrefs.json")))["TopicAnimationsData_bin"]);

        string topic1 = Path.Combine(data, "topic1.mp4"), topic2 = Path.Combine(data, "topic2.mp4");
        DateTime kept = File.GetLastWriteTimeUtc(topic1);
        File.WriteAllText(topic2, "damaged");
        (screen, _) = Session.Play(server, data, "core", Restart);
        Assert.Contains("panelContinueWelcome/userName \"Ann Lee\"", screen);
        Assert.Equal(kept, File.GetLastWriteTimeUtc(topic1));
        Assert.Equal(Md5(Served("topic2.mp4")), Md5(topic2));
    }

    // A video the server does not have (404) is skipped; the download ends and home opens.
    [Fact]
    public void AMissingVideoIsSkippedAndHomeOpens()
    {
        using var server = new Server();
        Session.Play(server, Session.TempDir(), "core", SignIn);
        string id = (string)server.State()["players"]["ann.lee@example.com"]["registrations"].First(r => (string)r["mnemonic"] == "amll")["public_id"];
        using var http = new HttpClient();
        var quiz = JObject.Parse(http.GetStringAsync(server.Url + "/questions/" + id + "?public_id=" + id).Result);
        quiz["quiz"]["topic"][1]["mediaAssets"][0]["video_download_url"] = server.Url + "/files/missing.mp4";
        var form = new FormUrlEncodedContent(new Dictionary<string, string> { ["question[quiz]"] = quiz["quiz"].ToString() });
        http.PutAsync(server.Url + "/questions/" + quiz["id"] + "/" + id, form).Result.EnsureSuccessStatusCode();

        string data = Session.TempDir();
        var (screen, _) = Session.Play(server, data, "core", SignIn);
        Assert.Contains("panelContinueWelcome/userName \"Ann Lee\"", screen);
        Assert.True(File.Exists(Path.Combine(data, "topic1.mp4")));
        Assert.False(File.Exists(Path.Combine(data, "missing.mp4")));
    }

    [Fact]
    public void ReportsTheAppsErrorsToTheServerWithTheUsersEmailAndARisingNumber()
    {
        using var server = new Server();
        server.Admin("refuse", "email", "eve@example.com");
        Session.Play(server, Session.TempDir(), "core", "type email eve@example.com\ntap next\ntap next\nwait 1\nquit\ntap continue\nquit\ntap quit");
        var entries = server.State()["rows"]["log"].Select(r => JObject.Parse((string)r["json"])).Where(e => (string)e["user"] == "eve@example.com").ToList();
        Assert.True(entries.Count >= 2);
        Assert.All(entries, e => Assert.Equal("amll", (string)e["mnemonic"]));
        var numbers = entries.Select(e => (int)e["messageNumber"]).OrderBy(n => n).ToList();
        Assert.Equal(numbers.Count, numbers.Distinct().Count());
    }
}

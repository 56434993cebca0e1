// The course app's jobs through the player and the server stand-in: start, sign-in, progress and quiz data to home.
using Newtonsoft.Json.Linq;
using Xunit;

public class CoreTests
{
    [Fact]
    public void StartsOnSignInAndQuitsThroughItsDialog()
    {
        using var server = new Server();
        var (screen, _) = Session.Play(server, Session.TempDir(), "core", "show\nquit\nshow\ntap quit\nshow");
        Assert.Contains("signInPanel/signIn/email [input \"\"]", screen);
        Assert.Contains("quitDialog/quit [button]", screen);
        Assert.Equal(2, Session.Count(screen, "signIn/email"));
    }

    [Fact]
    public void SignsInFromTheCommandLineWithoutTyping()
    {
        using var server = new Server();
        string[] args = { "--UserName", "carl.berg@example.com", "--CourseMnemonic", "amll" };
        var (fresh, _) = Session.Play(server, Session.TempDir(), "core", "wait 3\ntap avatarSelectPanel/next\nwait 3\nshow", args);
        Assert.Contains("panelContinueWelcome/userName \"Carl Berg\"", fresh);  // the name made from the e-mail
        Assert.Equal("Carl Berg", (string)server.State()["players"]["carl.berg@example.com"]["name"]);

        // On a device where the player signed in before, the silent sign-in sends the name typed then.
        string data = Session.TempDir();
        Session.Play(server, data, "core", Session.SignIn("carl.berg@example.com", "Carl B") + "\nquit\ntap quit");
        var (again, _) = Session.Play(server, data, "core", "wait 3\ntap avatarSelectPanel/next\nwait 3\nshow", args);
        Assert.Contains("panelContinueWelcome/userName \"Carl B\"", again);

        // Two dots in a row in the e-mail still make a name; a course the server doesn't have shows its failure, no trial request.
        var (dots, _) = Session.Play(server, Session.TempDir(), "core", "wait 3\nshow", "--UserName", "ann..lee@example.com", "--CourseMnemonic", "amll");
        Assert.Contains("avatarSelectPanel/userName \"Ann Lee\"", dots);
        var (unknown, _) = Session.Play(server, Session.TempDir(), "core", "wait 3\nshow", "--UserName", "carl.berg@example.com", "--CourseMnemonic", "zzz");
        Assert.Contains("serverErrorScreen/errorText \"There is no course zzz.\\n(not_found/404/carl.berg@example.com)\"", unknown);
        Assert.DoesNotContain("optionalButton", unknown);
    }

    [Fact]
    public void ReachesHomeWithTheTopicsAndComesBackSignedIn()
    {
        using var server = new Server();
        string data = Session.TempDir();
        var topics = Session.Sample("questions.json")["quiz"]["topic"];
        var (first, _) = Session.Play(server, data, "core", Session.SignIn() + "\ntap scheduleButton\nshow\nquit\ntap quit");
        foreach (var topic in topics)
            Assert.Contains("courseName \"" + (string)topic["heading"] + "\"", first);
        Assert.Contains("progressRatio \"0/" + topics.Count() + "\"", first);
        Assert.Contains("panelContinueWelcome/userName \"Ann Lee\"", first);
        Assert.Equal((string)Session.Registration(server)["public_id"], (string)Session.Prefs(data)["public_id"]);

        var (again, _) = Session.Play(server, data, "core", "wait 3\nshow");
        Assert.Contains("panelContinueWelcome/userName \"Ann Lee\"", again);
        Assert.DoesNotContain("signIn/email", again);

        // Quiz data with no round-one questions and no extra settings is kept as the saved quiz data.
        var quiz = (JObject)Session.Sample("questions.json")["quiz"];
        quiz["extraSettings"] = null;
        foreach (var topic in quiz["topic"]) topic["round"][0]["questionGroup"] = new JArray();
        server.Send(HttpMethod.Put, "/questions/101/" + (string)Session.Registration(server)["public_id"], "question[quiz]", quiz.ToString());
        string noRoundOne = Session.TempDir();
        Session.Play(server, noRoundOne, "core", Session.SignIn("bo.ek@example.com", "Bo Ek") + "\nquit\ntap quit");
        Assert.Equal(2, (int)JObject.Parse((string)Session.Prefs(noRoundOne)["GameDataJSON"])["version"]);

        // With the server down at start the progress load offers Retry; once the server is back, Retry reaches home.
        server.Dispose();
        var (_, downLog) = Session.Play(server, data, "core", "wait 3");
        Assert.DoesNotContain("NullReferenceException", downLog);  // the reset check's request failed with no response
        using var app = new Live(server, "core", data);
        string down = app.Do("wait 3");
        server.Start();
        string back = app.Do("tap retry\nwait 3");
        Assert.Contains("errorScreen/retry [button]", down);
        Assert.DoesNotContain("panelContinueWelcome", down);
        Assert.Contains("panelContinueWelcome/userName \"Ann Lee\"", back);
        Assert.DoesNotContain("errorScreen", back);
    }
}

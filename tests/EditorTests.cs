using Newtonsoft.Json.Linq;
using Xunit;

public class EditorTests
{
    // The editor asks for the course with the public_id the course app's sign-in left in the prefs of the same data folder.
    static string SignedIn(Server server)
    {
        string data = Session.TempDir();
        Session.Play(server, data, "core", Session.SignIn("editor@example.com", "Ed Itor") + "\nquit\ntap quit");
        return data;
    }

    [Fact]
    public void EditSaveExportAndSendTheQuestions()
    {
        using var server = new Server();
        string data = SignedIn(server);
        string export = Path.Combine(Directory.GetCurrentDirectory(), "Output", "amll", "questions.json.txt");
        if (File.Exists(export)) File.Delete(export);

        var (screen, log) = Session.Play(server, data, "editor", @"
            show
            tap okButton
            tap infobox OnClickRound1
            show
            tap round1 OnClickNextQuestion
            show
            tap round1 OnClickPrevQuestion
            type questionText Laundering makes dirty money look clean.
            type button1 Not at all
            type button0
            type button0 Right
            tap infobox OnClickSaveLocal
            tap okButton
            tap okButton
            tap infobox OnClickExportJSON
            tap okButton
            tap infobox OnClickSendToServer
            tap okButton
            show
            quit");
        Assert.Contains("popupText \"Questions retrieved from Server correctly\"", screen);
        Assert.Contains("round1/questionText [input \"Money laundering makes criminal money look legitimate.\"]", screen);
        Assert.Contains("round1/questionText [input \"Which of these is a warning sign?\"]", screen);
        Assert.Contains("popupText \"Completed OK\"", screen);
        Assert.Contains("Laundering makes dirty money look clean.", (string)Session.Prefs(data)["GameDataJSON"]);
        Assert.Contains("Laundering makes dirty money look clean.", File.ReadAllText(export));
        Assert.Equal(2, (int)server.State()["questions"]["amll"]["version"]);

        // A restart pulls the course again (the editor starts with no questions): the sent version with the change.
        (screen, log) = Session.Play(server, data, "editor", "tap okButton\ntap infobox OnClickRound1\nshow");
        Assert.Contains("round1/questionText [input \"Laundering makes dirty money look clean.\"]", screen);
        Assert.Contains("round1/button1 [input \"Not at all\"]", screen);
        Assert.Contains("round1/button0 [input \"Right\"]", screen);  // the correct answer cleared, then typed again
        Assert.Contains("versionInfo \"Local is V:2(", screen);
    }

    // Each view reads the selected round when it is shown; switching back must show that round's question.
    [Fact]
    public void SwitchingRoundsShowsThatRoundsQuestion()
    {
        using var server = new Server();
        var (screen, log) = Session.Play(server, SignedIn(server), "editor", @"
            tap okButton
            tap infobox OnClickRound1
            tap infobox OnClickRound2
            tap infobox OnClickRound1
            show");
        Assert.Contains("round1/questionText [input \"Money laundering makes criminal money look legitimate.\"]", screen);
        Assert.DoesNotContain("Exception", log);
    }

    [Fact]
    public void NoServerLeavesTheEditorWithoutAnException()
    {
        var server = new Server();
        string data = SignedIn(server);
        server.Dispose();
        var (screen, log) = Session.Play(server, data, "editor", "tap infobox GetServerData\nshow\ntap okButton\ntap infobox OnClickSendToServer\ntap okButton\nshow");
        Assert.Contains("popupText \"Failed to get data from the server (Error)\"", screen);
        Assert.Contains("popupText \"Failed to send data to the server (Error)\"", screen);
        Assert.DoesNotContain("NullReferenceException", log);

        // A server that doesn't know the player refuses the pull; the popup says so and can be closed.
        using var other = new Server();
        (screen, log) = Session.Play(other, data, "editor", "show");
        Assert.Contains("popupText \"Failed to get data from the server (error code 401)\"", screen);
        Assert.Contains("popupDialog/okButton [button]", screen);
    }
}

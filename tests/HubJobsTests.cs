// The hub's jobs after sign-in, through the player and the server stand-in: the course list, the cards' progress,
// launching courses and coming back, and the debug menu that the debug PIN turns on.
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

public class HubJobsTests
{
    /// <summary>
    /// The PIN is read from the server for this e-mail. The trailing newline lets callers append
    /// further commands directly.
    /// </summary>
    static string SignIn(Server server, string email) => "type userEnteredPin " + Session.Pin(server, email) + "\ntap panelEnterPin/next\nwait 3\n";

    // The button of the question on screen whose answer the sample data calls wrong, e.g. "trueFalse/answer1".
    static string WrongAnswer(string screen)
    {
        var quiz = Session.Sample("questions.json");
        // The recursive descent collects every answer under any "wrong" list in the sample. The
        // set ignores duplicates.
        var wrong = quiz.SelectTokens("$..wrong[*].answer").Select(a => (string)a).ToHashSet();
        // Group 1 is the button path and group 2 its label. First throws if no shown label is a
        // known wrong answer.
        return Regex.Matches(screen, @"quiz/(\w+/answer\d) \[button\] ""(.*)""").First(m => wrong.Contains(m.Groups[2].Value)).Groups[1].Value;
    }

    [Fact]
    public void CourseListFiltersSortsPollsForANewCourseAndRollsItsInfo()
    {
        using var server = new Server();
        var (output, _) = Session.Play(server, Session.TempDir(), "hub", "type email list@example.com\ntap panelSignin/next", () =>
        {
            // The callback runs after the e-mail step, so a PIN exists. Registering cyber_security
            // only now means the course is added after sign-in, and the hub must find it by
            // polling.
            string signIn = SignIn(server, "list@example.com");
            server.Admin("register", "email", "list@example.com", "mnemonic", "cyber_security");
            return signIn + "show\ntap core\nshow\ntap alphabetical\nwait 6\nshow\nwait 60\nshow\nquit\ntap quit";
        });
        // Entries 1 to 4 are the four shows in order: after sign-in, after the core filter, after
        // alphabetical sorting, and after the 60-second wait.
        string[] screens = Session.Screens(output);

        Assert.Equal(3, Session.Count(screens[1], "/courseNameText"));
        Assert.Contains("HUB_Main/filters/progress [x]", screens[1]);
        Assert.Contains("rollingInfo/textObject/title \"Welcome\"", screens[1]);
        Assert.Equal(1, Session.Count(screens[2], "/courseNameText"));
        Assert.Contains("gridLayout/amll/courseNameText", screens[2]);
        Assert.Contains("HUB_Main/filters/core [x]", screens[2]);
        Assert.Equal(3, Session.Count(screens[3], "/courseNameText"));
        // Comparing the cards' positions checks the alphabetical order amll, gdpr_primer, pulse.
        Assert.True(screens[3].IndexOf("gridLayout/amll/") < screens[3].IndexOf("gridLayout/gdpr_primer/"));
        Assert.True(screens[3].IndexOf("gridLayout/gdpr_primer/") < screens[3].IndexOf("gridLayout/pulse/"));
        // By this screen, the rolling info has moved on from its Welcome title.
        Assert.DoesNotContain("title \"Welcome\"", screens[3]);
        Assert.Contains("rollingInfo/textObject/title", screens[3]);
        Assert.Contains("gridLayout/cyber_security/courseNameText \"Cyber Security\"", screens[4]);
        Assert.NotEqual("", (string)Session.Registration(server, "list@example.com", "cyber_security")["public_id"]);
    }

    [Fact]
    public void CardsShowEachCoursesProgressDaysAndStatusFromTheServer()
    {
        using var server = new Server();
        string data = Session.TempDir();
        var (output, _) = Session.Play(server, data, "hub", "type email cards@example.com\ntap panelSignin/next", () =>
            SignIn(server, "cards@example.com") + "show\ntap amll/launchButton\nwait 8\ntap returnToHub\nwait 3\nshow\nquit\ntap quit");
        string[] screens = Session.Screens(output);
        // An unlaunched card shows no score. After amll is launched and the player returns, its
        // card gains a score of 0, a days count and a Start button, while gdpr_primer stays
        // without a score.
        Assert.DoesNotContain("gridLayout/amll/score", screens[1]);
        Assert.Contains("gridLayout/amll/score \"0\"", screens[2]);
        Assert.Contains("gridLayout/amll/daysRemaining \"Days Remaining", screens[2]);
        Assert.Contains("gridLayout/amll/launchButton/buttonText \"Start\"", screens[2]);
        Assert.DoesNotContain("gridLayout/gdpr_primer/score", screens[2]);

        // More played elsewhere (the course app on a phone sends its progress as the home does).
        void Progress(string mnemonic, string json) => server.Send(HttpMethod.Post, "/progress/" + (string)Session.Registration(server, "cards@example.com", mnemonic)["public_id"], "progress", json);
        // The day is 10.5 days ahead in ticks. That keeps the displayed whole number, 10, away
        // from a boundary the test's running time could cross.
        Progress("amll", "{\"mnemonic\":\"amll\",\"appType\":0,\"progress\":50,\"score\":0,\"ranking\":0,\"status\":1,\"day\":" + DateTime.Now.AddDays(10.5).Ticks + "}");
        // A progress of 100 and status 2 are expected to show PASSED and a "Play More" button.
        Progress("gdpr_primer", "{\"mnemonic\":\"gdpr_primer\",\"appType\":1,\"progress\":100,\"score\":0,\"ranking\":0,\"status\":2,\"day\":0}");
        // The same data directory reopens the hub signed in, so the cards are rebuilt from the
        // server's progress.
        var (again, _) = Session.Play(server, data, "hub", "wait 2\nshow");
        Assert.Contains("gridLayout/amll/progress \"Progress: 50%\"", again);
        Assert.Contains("gridLayout/amll/daysRemaining \"Days Remaining 10\"", again);
        Assert.Contains("gridLayout/gdpr_primer/status \"PASSED\"", again);
        Assert.Contains("gridLayout/gdpr_primer/launchButton/buttonText \"Play More\"", again);
    }

    [Fact]
    public void LaunchesACourseWithoutSignInReturnsToTheHubAndLaunchesASecondWithItsOwnData()
    {
        using var server = new Server();
        using (var hub = new Live(server, "hub"))
        {
            hub.Do("type email launch@example.com\ntap panelSignin/next\nwait 2");
            hub.Do(SignIn(server, "launch@example.com"));
            string first = hub.Do("tap amll/launchButton\nwait 8");
            // Answers all of amll's first round correctly, so home then shows "1/2".
            ResultsTests.Play(hub, "tap panelContinueWelcome/continue\nwait 2\ntap topicIntro/start\nwait 3", true);
            Assert.Contains("panelContinueWelcome/progressRatio \"1/2\"", hub.Do("tap continue\nwait 2\ntap exit\nwait 3"));

            // Another player of the course scores more: the card's score and rank are the server's, from its board.
            var other = JObject.Parse(server.Send(HttpMethod.Post, "/player_registrations", "email", "zoe@example.com", "name", "Zoe", "course_mnemonic", "amll"));
            server.Send(HttpMethod.Put, "/scores", "public_id", (string)other["player_registration"]["public_id"], "score", "400");
            string cards = hub.Do("tap returnToHub\nwait 3");
            string second = hub.Do("tap gdpr_primer/launchButton\nwait 8");
            string question = hub.Do("tap panelContinueWelcome/continue\nwait 2\ntap topicIntro/start\nwait 3");
            // No debug setting is on here, so a wrong answer brings the wrong-answer dialog.
            string wrong = hub.Do("tap " + WrongAnswer(question) + "\nwait 3");
            // Both homes were reached straight from the hub, with no sign-in, hub or avatar screen
            // in between.
            foreach (string home in new[] { first, second })
            {
                Assert.DoesNotContain("SignIn_Hub", home);
                Assert.DoesNotContain("signInPanel/", home);
                Assert.DoesNotContain("HUB_Main", home);
                Assert.DoesNotContain("avatarSelectPanel", home);
            }
            Assert.Contains("panelContinueWelcome/progressRatio \"0/2\"", first);
            Assert.Contains("gridLayout/amll/progress \"Progress: 50%\"", cards);
            Assert.Contains("gridLayout/amll/score \"150\"", cards);
            Assert.Contains("gridLayout/amll/ranking \"2nd\"", cards);
            Assert.Contains("panelContinueWelcome/progressRatio \"0/2\"", second);  // its own registration's data, not amll's
            Assert.Contains("scoreText \"0\"", second);
            Assert.Contains("QuestionNumber \"Question 1 of 3\"", question);
            Assert.Contains("wrongOrDontKnowDialog/ok", wrong);
        }

        // After the hub closes, the server still holds a separate registration per course, each
        // with progress naming its own mnemonic.
        JToken gdpr = Session.Registration(server, "launch@example.com", "gdpr_primer");
        Assert.NotNull((string)gdpr["session"]);
        Assert.Equal("gdpr_primer", (string)JObject.Parse((string)gdpr["progress"])["mnemonic"]);
        Assert.Equal(0, (int)JObject.Parse((string)gdpr["progress"])["progress"]);
        Assert.Equal("amll", (string)JObject.Parse((string)Session.Registration(server, "launch@example.com", "amll")["progress"])["mnemonic"]);
    }

    [Fact]
    public void DebugPinShowsTheDebugMenuWhoseAlwaysCorrectIsKeptAndResetProgressZeroesTheScore()
    {
        using var server = new Server();
        string data = Session.TempDir();
        string id;
        using (var hub = new Live(server, "hub", data))
        {
            // The first PIN is refused with the server error screen. After try again and the
            // server's real PIN, the course home shows the Debug button.
            Assert.Contains("serverErrorScreen/errorText", hub.Do("type email debug@example.com\ntap panelSignin/next\nwait 2\ntype userEnteredPin 67933\ntap panelEnterPin/next\nwait 3"));
            hub.Do("tap tryAgain\n" + SignIn(server, "debug@example.com"));
            Assert.Contains("panelContinueWelcome/debugButton [button] \"Debug\"", hub.Do("tap amll/launchButton\nwait 8"));
            id = (string)Session.Registration(server, "debug@example.com", "amll")["public_id"];

            string menu = hub.Do("tap debugButton\nwait 1\ntap debugMenu/info\nwait 1");
            // AlwaysCorrect starts unticked. The info dialog shows this player's e-mail, public id
            // and question file.
            Assert.Contains("debugMenu/AlwaysCorrect [ ]", menu);
            Assert.Contains("DebugInfo1Dialogue/Email \"debug@example.com\"", menu);
            Assert.Contains("DebugInfo1Dialogue/PublicID \"" + id + "\"", menu);
            Assert.Contains("DebugInfo1Dialogue/QuestionsJSONFile \"amll.json\"", menu);
            Assert.DoesNotContain("DebugInfo1Dialogue", hub.Do("tap DebugInfo1Dialogue/exit"));

            // Ticks AlwaysCorrect and resets progress. The reset shows at home and also as a score
            // row of 0 for this public id on the server.
            string home = hub.Do("tap AlwaysCorrect\ntap forceResetProgress\nwait 1\ntap debugMenu/exit\nwait 3");
            Assert.Contains("panelContinueWelcome/progressRatio \"0/2\"", home);
            Assert.Contains("scoreText \"0\"", home);
            Assert.Contains(server.State()["rows"]["scores"], row => (string)row["public_id"] == id && (string)row["score"] == "0");

            string question = hub.Do("tap panelContinueWelcome/continue\nwait 2\ntap topicIntro/start\nwait 3");
            // With AlwaysCorrect on, a wrong answer scores 50 and moves on like a right one.
            string next = hub.Do("tap " + WrongAnswer(question) + "\nwait 3");
            Assert.Contains("scoreText \"50\"", next);
            Assert.Contains("QuestionNumber \"Question 2 of 3\"", next);
        }

        // Started again (no debug PIN this time): the saved debug settings still count a wrong answer correct.
        using (var hub = new Live(server, "hub", data))
        {
            // The same data directory reopens the hub without any PIN entry. The assertions show
            // that the AlwaysCorrect setting was kept.
            hub.Do("wait 2\ntap amll/launchButton\nwait 8");
            string question = hub.Do("tap panelContinueWelcome/continue\nwait 2\ntap topicIntro/start\nwait 3");
            Assert.Contains("QuestionNumber \"Question 1 of 3\"", question);
            string next = hub.Do("tap " + WrongAnswer(question) + "\nwait 3");
            Assert.Contains("scoreText \"50\"", next);
            Assert.Contains("QuestionNumber \"Question 2 of 3\"", next);
            Assert.DoesNotContain("wrongOrDontKnowDialog/ok", next);
        }
    }
}

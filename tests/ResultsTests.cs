// End-of-topic results, the uploads and the pass/fail report, the high scores and the replay list, through the player and the server stand-in.
using Newtonsoft.Json.Linq;
using Xunit;

public class ResultsTests
{
    static readonly JObject Questions = Session.Sample("questions.json");

    /// <summary>
    /// Returns rows of one kind for one public id. A kind the server has no rows for gives an empty
    /// list.
    /// </summary>
    static List<JToken> Rows(Server server, string kind, string publicId) =>
        (server.State()["rows"][kind] ?? new JArray()).Where(r => (string)r["public_id"] == publicId).ToList();

    // Runs the commands, then answers the round's questions, each rightly or wrongly, until its end, picking each answer
    // from the screen as a user would; `beforeLast` runs before the last answer.
    internal static void Play(Live player, string commands, bool right, Action beforeLast = null)
    {
        string screen = player.Do(commands);
        // Loops while a question is on screen. The final answer leads to a screen without one,
        // which ends the loop.
        while (screen.Contains("/QuestionText \""))
        {
            // Takes the text after the marker on the first question line and drops the closing
            // quote.
            string question = screen.Split('\n').First(l => l.Contains("/QuestionText \"")).Split("/QuestionText \"")[1].TrimEnd('"');
            // Matches the sample's question text exactly. An unknown question fails with the text
            // and screen for diagnosis.
            string correct = (string)Questions.SelectTokens("$.quiz.topic[*].round[*].questionGroup[*].question[*]").FirstOrDefault(q => (string)q["question"] == question)?["correct"]["answer"] ?? throw new Exception("Q[" + question + "]\n" + screen);
            string answer = screen.Split('\n').Where(l => l.Contains("/answer"))
                .FirstOrDefault(l => l.EndsWith(" \"" + correct + "\"") == right)?.Split("/answer")[1].Split(' ')[0] ?? throw new Exception("A[" + correct + "]\n" + screen);
            var number = screen.Split('\n').First(l => l.Contains("/QuestionNumber \"")).Split(' ');
            // For `QuestionNumber "Question 3 of 3"`, the last token trimmed of its quote is "3"
            // and the third from last is "3", so this is the last question.
            if (number[^1].TrimEnd('"') == number[^3])
                beforeLast?.Invoke();
            // After a wrong answer, the dialog is closed with OK before the next screen is read.
            screen = player.Do("tap answer" + answer + "\nwait 1" + (right ? "" : "\ntap ok\nwait 1"));
        }
    }

    [Fact]
    public void FinishesEachTopicToItsResultsAndTheUploadsArriveOnceAfterAStopAndARestart()
    {
        using var server = new Server();
        string data = Session.TempDir();
        string results;
        using (var ann = new Live(server, "core", data))
        {
            // Disposing the server just before the last answer means the round's uploads cannot be
            // sent.
            Play(ann, Session.SignIn() + "\ntap continue\ntap start\nwait 2", true, server.Dispose);  // the server stops before the round's uploads
            results = ann.Do("tap continue\nwait 1");
        }  // quits with the uploads queued
        Assert.Contains("Panel_TopicResults2/title \"Spotting money laundering\"", results);
        Assert.Equal(3, Session.Count(results, "/correct \"CORRRECT\""));
        Assert.Contains("Panel_TopicResults2/round1/totalScore \"150\"", results);

        // The server restarts before the player does, so the queued uploads can arrive on the
        // second start.
        server.Start();  // again on the same address with what it kept
        string id = (string)Session.Registration(server)["public_id"];
        using (var ann = new Live(server, "core", data))
        {
            string replay = ann.Do("wait 5\ntap replay\nwait 1");  // home's replay list: topic 1 played, topic 2 not
            // Three stats rows, one per question, show the queued uploads arrived once.
            Assert.Equal(3, Rows(server, "stats", id).Count);
            Assert.All(Rows(server, "scores", id), row => Assert.Equal("150", (string)row["score"]));
            // Assert.All passes on an empty list, so this checks that score rows exist at all.
            Assert.NotEmpty(Rows(server, "scores", id));
            Assert.Contains("\"scoresList\"", (string)Session.Registration(server)["session"]);

            foreach (string row in new[] { "1/topicName \"Spotting money laundering\"", "1/stars \"3\"", "1/score \"150\"", "2/topicName \"Reporting suspicions\"", "2/score \"0\"" })
                Assert.Contains("Panel_ReplayLevel/ProgressItemList/scrollRect/Viewport/Content/Item " + row, replay);
            Assert.Contains("ProgressItemList/FailedText \"You have not passed every topic yet.\"", replay);

            Play(ann, "tap continueButton\nwait 1\ntap continue\ntap start\nwait 2", true);
            Assert.Contains("Panel_TopicResults2/title \"Reporting suspicions\"", ann.Do("tap continue\nwait 3"));
        }
        JToken report = Rows(server, "results", id).Single();
        Assert.Equal("True", (string)report["passed"]);
        Assert.Equal("True", (string)report["completed_normal"]);
        // 300 is 150 for each of the two topics.
        Assert.Equal("300", (string)report["score"]);  // both topics' rounds, also across the restart
    }

    [Fact]
    public void HighScoresListBothPlayersBestFirstWithThePlayersOwnRowMarked()
    {
        using var server = new Server();
        string annData = Session.TempDir(), bobData = Session.TempDir();
        // Ann answers rightly. Bob answers wrongly, which adds the practice round.
        foreach (var (data, email, name, right) in new[] { (annData, "ann.lee@example.com", "Ann Lee", true), (bobData, "bob.roe@example.com", "Bob Roe", false) })
        {
            using var player = new Live(server, "core", data);
            Play(player, Session.SignIn(email, name) + "\ntap continue\ntap start\nwait 2", right);
            if (!right) Play(player, "tap continue\nwait 2", false);  // the practice round
            player.Do("tap continue\nwait 1\ntap exit\nwait 3");
        }
        string Board(string data)
        {
            using var player = new Live(server, "core", data);
            // Keeps only the board's lines and the part after each row's prefix, so each line is
            // one field of a row.
            return string.Join("\n", player.Do("wait 3\ntap highScoresButton\nwait 2").Split('\n').Where(l => l.Contains("highScorePanel/scores/")).Select(l => l.Split("/row(Clone)/")[1]));
        }
        // Rows are listed by rank. "(you)" follows the row of the player whose data opened the
        // board.
        Assert.Equal("rank \"1\"\nplayerName \"Ann Lee\"\nscore \"150\"\navatar [image]\nme \"(you)\"\nrank \"2\"\nplayerName \"Bob Roe\"\nscore \"-135\"\navatar [image]", Board(annData));
        Assert.Equal("rank \"1\"\nplayerName \"Ann Lee\"\nscore \"150\"\navatar [image]\nrank \"2\"\nplayerName \"Bob Roe\"\nscore \"-135\"\navatar [image]\nme \"(you)\"", Board(bobData));
    }

    // A wrong answer brings the practice round (round 3), after which the topic is complete; with every topic so, the report
    // says failed.
    [Fact]
    public void FinishingTheCourseWithWrongAnswersStoresPassedFalse()
    {
        using var server = new Server();
        using (var ann = new Live(server, "core"))
        {
            string commands = Session.SignIn() + "\ntap continue\ntap start\nwait 2";
            foreach (string topic in new[] { "Spotting money laundering", "Reporting suspicions" })
            {
                Play(ann, commands, false);
                Play(ann, "tap continue\nwait 2", false);  // the practice round
                Assert.Contains("Panel_TopicResults2/title \"" + topic + "\"", ann.Do("tap continue\nwait 3"));
                commands = "tap exit\nwait 2\ntap continue\ntap start\nwait 2";
            }
            // Leaving to home and opening the replay list shows the recalculated results.
            string replay = ann.Do("tap exit\nwait 2\ntap replay\nwait 1");  // home recalculates the topics' results
            Assert.Contains("ProgressItemList/FailedText \"You have not passed every topic yet.\"", replay);
            Assert.Contains("Content/Item 1/stars \"0\"", replay);
        }
        // The course's single results row must say not passed.
        Assert.Equal("False", (string)Rows(server, "results", (string)Session.Registration(server)["public_id"]).Single()["passed"]);
    }
}

// End-of-topic results, the uploads and the pass/fail report, and the high scores, through the player and the server stand-in.
using System.Collections.Concurrent;
using System.Diagnostics;
using Newtonsoft.Json.Linq;
using Xunit;

public class ResultsTests
{
    static readonly HttpClient http = new HttpClient();

    static readonly JObject Questions = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "SampleData", "questions.json")));

    static string SignIn(string email, string name) => $"type email {email}\ntap next\ntype userEnteredPin {name}\ntap next\nwait 3";

    static string Send(HttpMethod method, string url, params string[] fields)
    {
        var form = new Dictionary<string, string>();
        for (int i = 0; i + 1 < fields.Length; i += 2) form[fields[i]] = fields[i + 1];
        return http.SendAsync(new HttpRequestMessage(method, url) { Content = new FormUrlEncodedContent(form) }).Result.EnsureSuccessStatusCode().Content.ReadAsStringAsync().Result;
    }

    // The course as the question editor sends it with round one off, as the course server's courses have it (a topic is then
    // complete once its graded round is played; the stand-in's sample keeps round one's questions, which the quiz never asks).
    static void RoundOneOff(Server server)
    {
        var login = JObject.Parse(Send(HttpMethod.Post, server.Url + "/player_registrations", "email", "editor@example.com", "name", "Editor", "course_mnemonic", "amll"));
        string id = (string)login["player_registration"]["public_id"];
        var data = JObject.Parse(http.GetStringAsync(server.Url + "/questions/" + id).Result);
        data["quiz"]["extraSettings"] = new JObject { ["noRoundOne"] = true };
        Send(HttpMethod.Put, server.Url + "/questions/" + data["id"] + "/" + id, "question[quiz]", data["quiz"].ToString());
    }

    // The server stand-in started again on the same address with what it kept.
    static Process Restart(Server server)
    {
        Process process = Session.Start("Server.dll", "--port", new Uri(server.Url).Port.ToString(), "--data", server.Data);
        process.StandardInput.Close();
        string line;
        while ((line = process.StandardOutput.ReadLine()) != null && !line.Contains("listening")) { }
        process.StandardOutput.ReadToEndAsync();
        process.StandardError.ReadToEndAsync();
        return process;
    }

    static JToken Registration(Server server, string email) =>
        server.State()["players"][email]["registrations"].First(r => (string)r["mnemonic"] == "amll");

    static List<JToken> Rows(Server server, string kind, string publicId) =>
        (server.State()["rows"][kind] ?? new JArray()).Where(r => (string)r["public_id"] == publicId).ToList();

    // The player driven a command at a time, so that each answer is picked from the screen as a user would.
    sealed class Player : IDisposable
    {
        readonly Process process;
        readonly BlockingCollection<string> lines = new BlockingCollection<string>();

        public Player(Server server, string data)
        {
            process = Session.Start("player.dll", "--app", "core", "--server", server.Url, "--data", data, "--step", "0.1");
            process.StandardError.ReadToEndAsync();
            Task.Run(() => { string line; while ((line = process.StandardOutput.ReadLine()) != null) lines.Add(line); lines.CompleteAdding(); });
        }

        public void Do(string commands) => process.StandardInput.Write(commands.Trim() + "\n");

        // The screen now: `show`, then a tap on nothing, whose error line ends it.
        public string Show()
        {
            Do("show\ntap end-of-screen");
            var screen = new List<string>();
            foreach (string line in lines.GetConsumingEnumerable(new CancellationTokenSource(60000).Token))
            {
                if (line.Contains("'end-of-screen'"))
                    break;
                screen.Add(line);
            }
            return string.Join("\n", screen);
        }

        // Answers the round's questions, each rightly or wrongly, until its end; `beforeLast` runs before the last answer.
        public void Play(bool right, Action beforeLast = null)
        {
            string screen;
            while ((screen = Show()).Contains("/QuestionText \""))
            {
                string question = screen.Split('\n').First(l => l.Contains("/QuestionText \"")).Split("/QuestionText \"")[1].TrimEnd('"');
                string correct = (string)Questions.SelectTokens("$.quiz.topic[*].round[*].questionGroup[*].question[*]").FirstOrDefault(q => (string)q["question"] == question)?["correct"]["answer"] ?? throw new Exception("Q[" + question + "]\n" + screen);
                string answer = screen.Split('\n').Where(l => l.Contains("/answer"))
                    .FirstOrDefault(l => l.EndsWith(" \"" + correct + "\"") == right)?.Split("/answer")[1].Split(' ')[0] ?? throw new Exception("A[" + correct + "]\n" + screen);
                var number = screen.Split('\n').First(l => l.Contains("/QuestionNumber \"")).Split(' ');
                if (number[^1].TrimEnd('"') == number[^3])
                    beforeLast?.Invoke();
                Do("tap answer" + answer + "\nwait 1" + (right ? "" : "\ntap ok\nwait 1"));
            }
        }

        public void Dispose()
        {
            Do("quit\ntap quit");
            process.StandardInput.Close();
            if (!process.WaitForExit(60000))
                process.Kill(true);
        }
    }

    [Fact]
    public void FinishesEachTopicToItsResultsAndTheUploadsArriveOnceAfterAStopAndARestart()
    {
        var server = new Server();
        bool stopped = false;
        Process restarted = null;
        try
        {
            RoundOneOff(server);
            string data = Session.TempDir();
            string results;
            using (var ann = new Player(server, data))
            {
                ann.Do(SignIn("ann.lee@example.com", "Ann Lee") + "\ntap continue\ntap start\nwait 2");
                ann.Play(true, () => { server.Dispose(); stopped = true; });  // the server stops before the round's uploads
                ann.Do("tap continue\nwait 1");
                results = ann.Show();
            }  // quits with the uploads queued
            Assert.Contains("Panel_TopicResults2/title \"Spotting money laundering\"", results);
            Assert.Equal(3, results.Split("/correct \"CORRRECT\"").Length - 1);
            Assert.Contains("Panel_TopicResults2/round1/totalScore \"150\"", results);

            restarted = Restart(server);
            string id = (string)Registration(server, "ann.lee@example.com")["public_id"];
            using (var ann = new Player(server, data))
            {
                ann.Do("wait 5");
                ann.Show();
                Assert.Equal(3, Rows(server, "stats", id).Count);
                Assert.All(Rows(server, "scores", id), row => Assert.Equal("150", (string)row["score"]));
                Assert.NotEmpty(Rows(server, "scores", id));
                Assert.Contains("\"scoresList\"", (string)Registration(server, "ann.lee@example.com")["session"]);

                ann.Do("tap continue\ntap start\nwait 2");
                ann.Play(true);
                ann.Do("tap continue\nwait 3");
                Assert.Contains("Panel_TopicResults2/title \"Reporting suspicions\"", ann.Show());
            }
            JToken report = Rows(server, "results", id).Single();
            Assert.Equal("True", (string)report["passed"]);
            Assert.Equal("True", (string)report["completed_normal"]);
        }
        finally
        {
            if (!stopped)
                server.Dispose();
            restarted?.Kill(true);
        }
    }

    [Fact]
    public void HighScoresListBothPlayersBestFirstWithThePlayersOwnRowMarked()
    {
        using var server = new Server();
        RoundOneOff(server);
        string annData = Session.TempDir(), bobData = Session.TempDir();
        foreach (var (data, email, name, right) in new[] { (annData, "ann.lee@example.com", "Ann Lee", true), (bobData, "bob.roe@example.com", "Bob Roe", false) })
        {
            using var player = new Player(server, data);
            player.Do(SignIn(email, name) + "\ntap changeAvatar\ntap next\nwait 1\ntap continue\ntap start\nwait 2");
            player.Play(right);
            player.Do("tap continue\nwait 1\ntap exit\nwait 3");
        }
        string Board(string data)
        {
            using var player = new Player(server, data);
            player.Do("wait 3\ntap highScoresButton\nwait 2");
            return string.Join("\n", player.Show().Split('\n').Where(l => l.Contains("highScorePanel/scores/")).Select(l => l.Split("/row(Clone)/")[1]));
        }
        Assert.Equal("rank \"1\"\nplayerName \"Ann Lee\"\nscore \"150\"\nme \"(you)\"\nrank \"2\"\nplayerName \"Bob Roe\"\nscore \"-75\"", Board(annData));
        Assert.Equal("rank \"1\"\nplayerName \"Ann Lee\"\nscore \"150\"\nrank \"2\"\nplayerName \"Bob Roe\"\nscore \"-75\"\nme \"(you)\"", Board(bobData));
    }
}

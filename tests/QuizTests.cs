// Playing a topic through the player and the server stand-in: the question rounds, and the card quiz (--app cards).
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

public class QuizTests
{
    /// <summary>
    /// Every question of every topic, round and group, flattened once for the helpers below.
    /// </summary>
    static readonly JToken[] Questions = Session.Sample("questions.json")["quiz"]["topic"]
        .SelectMany(t => t["round"]).SelectMany(r => r["questionGroup"]).SelectMany(g => g["question"]).ToArray();

    // The shown button (its name in the pattern's group) that is, or is not, the correct answer of the question shown as `label "…"`.
    static string Pick(string screen, string label, string button, bool right)
    {
        // Reads the shown question text that follows the label.
        string question = Regex.Match(screen, label + " \"(.*)\"").Groups[1].Value;
        // The sample question whose text before its first '%' begins the shown text is taken. That
        // way, anything the app fills in after that point does not stop the match.
        string correct = (string)Questions.First(q => question.StartsWith(((string)q["question"]).Split('%')[0]))["correct"]["answer"];
        // The button pattern must hold one capture group for the button's name, so the label falls
        // in group 2. First throws if no button fits.
        return Regex.Matches(screen, button + " \\[button\\] \"(.*)\"").First(m => (m.Groups[2].Value == correct) == right).Groups[1].Value;
    }

    static string Answer(string screen, bool right) => Pick(screen, "QuestionText", "/(\\w+/answer\\d)", right);

    static string Select(string screen, bool right) => Pick(screen, "cards/question/question", "/(select\\d)", right);

    /// <summary>
    /// The pattern allows a minus sign, since scores can go below zero.
    /// </summary>
    static int Score(string screen) => int.Parse(Regex.Match(screen, "scoreText \"(-?\\d+)\"").Groups[1].Value);

    [Fact]
    public void PlaysATopicsRoundsWithEveryKindOfAnswer()
    {
        using var server = new Server();
        using (var app = new Live(server, "core"))
        {
            app.Do(Session.SignIn());
            string first = app.Do("tap continue\nwait 1\ntap start\nwait 1");
            Assert.Contains("QuestionNumber \"Question 1 of 3\"", first);
            Assert.Contains("dontKnow [button] \"I don't know\"", first);

            string second = app.Do("tap " + Answer(first, true) + "\nwait 4");
            // A right answer scores 50.
            Assert.Contains("scoreText \"50\"", second);
            Assert.Contains("QuestionNumber \"Question 2 of 3\"", second);

            string wrong = app.Do("tap " + Answer(second, false) + "\nwait 3");
            // The wrong answer takes the score from 50 to 25, and the don't-know answer leaves it
            // at 25.
            Assert.Contains("scoreText \"25\"", wrong);
            Assert.Contains("wrongOrDontKnowDialog/ok [button] \"OK\"", wrong);
            Assert.Contains("QuestionNumber \"Question 3 of 3\"", app.Do("tap ok\nwait 1"));

            string dontKnow = app.Do("tap dontKnow\nwait 3");
            Assert.Contains("wrongOrDontKnowDialog/explanationText", dontKnow);
            Assert.Contains("scoreText \"25\"", dontKnow);
            Assert.Contains("roundEnd/continue [button]", app.Do("tap ok\nwait 1"));

            // The wrong and the don't-know questions come again in the practice round: one runs out of time.
            string late = app.Do("tap roundEnd/continue\nwait 21");
            Assert.Contains("wrongOrDontKnowDialog/headingText \"Out Of Time\"", late);
            string next = app.Do("tap ok\nwait 1");
            Assert.Contains("practiceEnd/continue [button]", app.Do("tap " + Answer(next, true) + "\nwait 5"));
            Assert.Contains("Panel_TopicResults2/", app.Do("tap practiceEnd/continue\nwait 1"));
        }
        var rows = server.State()["rows"];
        // Five stats rows in the order of the answers given: right, wrong, don't know, out of
        // time, right.
        Assert.Equal(new[] { "1", "0", "3", "2", "1" }, rows["stats"].Select(r => (string)r["result"]));
        // Distinct reduces every score row to one value, so all uploads must agree.
        Assert.Equal(new[] { "30" }, rows["scores"].Select(r => (string)r["score"]).Distinct());
    }

    [Fact]
    public void PlaysTheCardQuiz()
    {
        using var server = new Server();
        string score;
        using (var app = new Live(server, "cards"))
        {
            app.Do(Session.SignIn());
            Assert.Contains("cards/cardQuestion/showAnswer [button]", app.Do("tap continue\nwait 1\ntap start\nwait 1"));
            Assert.Contains("cards/cardAnswer/question", app.Do("tap showAnswer\nwait 1"));
            // Three cards are shown and turned, then the quiz question appears.
            string question = app.Do("tap nextCard\nwait 1\ntap showAnswer\nwait 1\ntap nextCard\nwait 1\ntap showAnswer\nwait 1\ntap nextCard\nwait 1");
            Assert.Contains("cards/question/hint/explanation", app.Do("tap showHint\nwait 1"));

            string next = app.Do("tap " + Select(question, true) + "\nwait 3");
            // A right choice must move the score off 0.
            Assert.DoesNotContain("scoreText \"0\"", next);
            string explain = app.Do("tap " + Select(next, false) + "\nwait 3");
            Assert.Contains("explain/intruction \"Sorry, you have answered incorrectly\"", explain);
            string late = app.Do("tap explainNext\nwait 62");
            Assert.Contains("explain/intruction \"Sorry, you ran out of timed\"", late);
            Assert.True(Score(late) < Score(explain));  // running out of time earns no points
            string end = app.Do("tap nextCard\nwait 3");
            // The final score is kept for the results screen and the server check.
            score = Regex.Match(end, "scoreText \"(-?\\d+)\"").Groups[1].Value;
            string results = app.Do("tap roundEnd/continue\nwait 3");
            Assert.Contains("summary/round2Row/score \"" + score + "\"", results);  // the round the cards play
            Assert.Contains("round1/question3/correct", results);
        }
        // The last score row on the server is the final upload and must match the score on screen.
        Assert.Equal(score, (string)server.State()["rows"]["scores"].Last()["score"]);
    }
}

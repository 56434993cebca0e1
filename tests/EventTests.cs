// The event's jobs through the player and the server stand-in: the schedule, speakers and exhibitors; the pulse survey; contact us.
using Newtonsoft.Json.Linq;
using Xunit;

public class EventTests
{
    /// <summary>
    /// Path prefix of the schedule's scroll content in the screen dump; each day row sits under it
    /// by day name, and each session row under its day, as Day/Session/child.
    /// </summary>
    const string Row = "schedulePanel/scrollRect/Viewport/Content/";

    [Fact]
    public void ShowsTheScheduleWithSpeakersAndTheExhibitorsAndOpensWhatIsTapped()
    {
        using var server = new Server();
        string data = Session.TempDir();
        // One run dumps the screen twice, once on the schedule and once after the exhibitor tap;
        // the single screen string holds both dumps.
        var (screen, log) = Session.Play(server, data, "core", Session.SignIn() + @"
            tap scheduleButton
            show
            tap ""Reporting workshop""
            tap ""companyURL#4""
            tap exhibitorButton
            tap ""dayPrefab(Clone)#2""
            show
            quit
            tap quit");
        Assert.True(screen.IndexOf(Row + "Monday/dayText \"Monday\"") < screen.IndexOf(Row + "Tuesday/dayText \"Tuesday\""));
        Assert.Contains(Row + "Monday/Spotting money laundering/courseTime \"09:00 - 10:00\"", screen);
        // The event's days are past, and Monday is the 30th of a month.
        Assert.Contains(Row + "Monday/Spotting money laundering/courseStatus \"Finished\"", screen);
        Assert.Contains(Row + "Tuesday/Reporting workshop/speakerPrefab(Clone)/nameText \"Sam Okafor\"", screen);
        // Sorting the names makes the check independent of download order and of the subfolder
        // each image lands in; exactly these three images must exist under the data folder.
        Assert.Equal(new[] { "exhibitor.png", "representative.png", "speaker.png" },
            Directory.GetFiles(data, "*.png", SearchOption.AllDirectories).Select(Path.GetFileName).Order());
        Assert.Contains("beaconConnect/courseName \"Reporting workshop\"", screen);
        // The company link is checked through the log, where the opened URL appears with a [url]
        // tag.
        Assert.Contains("[url] https://www.example.com/northgate", log);
        Assert.Contains("exhibitorSelect/company \"TraceWise\"", screen);

        // An exhibitor with no logo: home opens and the exhibitor is listed.
        string id = (string)Session.Registration(server)["public_id"];
        // The course is fetched as the server holds it, the second exhibitor (index 1) loses its
        // logo URL, and the course goes back with both its quiz and dataWeek fields.
        var course = JObject.Parse(server.Send(HttpMethod.Get, "/questions/" + id + "?public_id=" + id));
        course["dataWeek"]["exhibitors"][1]["logoURL"] = "";
        server.Send(HttpMethod.Put, "/questions/" + course["id"] + "/" + id, "question[quiz]", course["quiz"].ToString(), "question[dataWeek]", course["dataWeek"].ToString());
        (screen, _) = Session.Play(server, Session.TempDir(), "core", Session.SignIn() + @"
            show
            tap exhibitorButton
            tap ""dayPrefab(Clone)#2""
            show
            quit
            tap quit");
        // A new data folder starts empty, so this run meets the empty logo URL with no image from
        // the earlier run.
        Assert.Contains("panelContinueWelcome/userName \"Ann Lee\"", screen);
        Assert.Contains("exhibitorSelect/company \"TraceWise\"", screen);
    }

    // The pulse survey's team and its first sheet's three ratings.
    const string TeamAndFirstRatings = @"
            tap Team/dropdown set_value 1
            tap buttonNext
            tap ""star(Clone)#3""
            tap ""star(Clone)#8""
            tap ""star(Clone)#15""
            tap buttonNext";

    [Fact]
    public void AnswersThePulseSurveyOfASessionAndEarnsItsPoints()
    {
        using var server = new Server();
        string data = Session.TempDir();
        // Two Nexts come before a team is chosen; after the team and first ratings come one more
        // rating, a radio answer, a Back and Next over the radios, the scale with its comment and
        // the final sends.
        var (screen, _) = Session.Play(server, data, "core", Session.SignIn() + @"
            tap scheduleButton
            tap ""Spotting money laundering/survey""
            tap buttonNext
            tap buttonNext
            show" + TeamAndFirstRatings + @"
            show
            tap ""star(Clone)#4""
            tap buttonNext
            tap ""answer(Clone)#2""
            tap buttonNext
            tap buttonBack
            show
            tap buttonNext
            tap point4
            type inputField More examples please
            tap buttonNext
            tap buttonNext
            wait 5
            show
            quit
            tap quit");
        var screens = Session.Screens(screen);
        // screens[1] to [4] are the four dumps in script order; the first still shows the team
        // prompt because no team had been chosen yet.
        Assert.Contains("select/selectors/Team/unanswered \"Please select your team\"", screens[1]);
        Assert.Contains("stars/question \"How was the venue?\"", screens[2]);
        Assert.Contains("radios/question \"Would you recommend this session?\"", screens[3]);
        Assert.Contains(Row + "Monday/Spotting money laundering/complete \"Surveyed\"", screens[4]);
        // The fourth dump opens with the point total 250 earned by the finished survey.
        Assert.StartsWith(" \"250\"", screens[4]);

        var sent = JObject.Parse((string)server.State()["rows"]["survey"].Single()["survey_data"]);
        Assert.Equal("Operations", (string)sent["selector"]["selectors"][0]["answer"]);
        // The star taps map to ratings as rows of five: #3, #8 and #15 give 3, 8−5 = 3 and 15−10 =
        // 5, and #4 on the next sheet gives 4.
        Assert.Equal(new[] { 3, 3, 5, 4 }, sent["stars"].Select(s => (int)s["answer"]));
        Assert.Equal("Maybe", (string)sent["radio"][0]["answer"]);
        Assert.Equal(4, (int)sent["scale"][0]["answer"]);
        Assert.Equal("More examples please", (string)sent["scale"][0]["comment"]);

        // After a restart the row still shows it surveyed, and the ended validated session offers its quiz.
        var (again, _) = Session.Play(server, data, "core", @"wait 3
            tap scheduleButton
            show
            tap ""Reporting suspicions/survey""
            tap start
            show
            quit
            tap quit");
        // This run has no sign-in step, so the saved state alone must bring back the surveyed mark
        // and the quiz offer.
        Assert.Contains(Row + "Monday/Spotting money laundering/complete \"Surveyed\"", again);
        Assert.DoesNotContain("Take Survey", again);
        Assert.Contains(Row + "Monday/Reporting suspicions/survey/buttonText \"Play Quiz\"", again);
        Assert.Contains("playPanel/quiz/QuestionTitleMotion/QuestionTitle \"Reporting suspicions\"", again);

        // Bob attended two sessions, as the server holds them. On a new device his first survey's send, with the
        // server down, offers Retry; once sent, the second survey asks its questions again.
        Session.Play(server, Session.TempDir(), "core", Session.SignIn("bob@example.com", "Bob Ray") + "\nquit\ntap quit");
        var bob = Session.Registration(server, "bob@example.com");
        var session = JObject.Parse((string)bob["session"]);
        // The edited statuses go back as the session form field under Bob's public_id, so the next
        // sign-in reads them from the server.
        session["courseStatus"] = new JArray("completed", "validated", "completed");
        server.Send(HttpMethod.Put, "/session/" + (string)bob["public_id"], "session", session.ToString());
        // Live keeps one app running across Do calls, so the server can be stopped and restarted
        // between its steps.
        using var app = new Live(server, "core");
        app.Do(Session.SignIn("bob@example.com", "Bob Ray") + @"
            tap scheduleButton
            tap ""Spotting money laundering/survey""
            tap buttonNext" + TeamAndFirstRatings + @"
            tap ""star(Clone)#4""
            tap buttonNext
            tap ""answer(Clone)#2""
            tap buttonNext
            tap point4
            tap buttonNext");
        server.Dispose();
        // The server stops just before the Next that sends the survey, so that send fails and the
        // error screen with Retry appears.
        string down = app.Do("tap buttonNext\nwait 2");
        server.Start();
        string sentOnRetry = app.Do("tap retry\nwait 3");
        string second = app.Do("tap \"Reporting workshop/survey\"\ntap buttonNext\ntap Team/dropdown set_value 2\ntap buttonNext");
        Assert.Contains("errorScreen/retry [button]", down);
        Assert.Contains(Row + "Monday/Spotting money laundering/complete \"Surveyed\"", sentOnRetry);
        Assert.Contains("stars/question \"How was the session?\"", second);
        // Skip(1) passes over Ann's row from earlier in this test; Bob adds exactly one row, for
        // the first session, so the failed attempt stored nothing and the second survey is not
        // sent yet.
        Assert.Equal(new[] { "Spotting money laundering" }, server.State()["rows"]["survey"].Skip(1)
            .Select(r => (string)JObject.Parse((string)r["survey_data"])["courseName"]));
    }

    // The refusal, the contact form, and a Send with no name.
    const string RefusedContact = @"
            wait 1
            show
            tap optionalButton
            wait 1
            tap send
            show";

    [Fact]
    public void ContactsUsAfterARefusedSignIn()
    {
        using var server = new Server();
        // The server is told to refuse this address, so sign-in ends on the server error screen
        // with its Contact us button.
        server.Admin("refuse", "email", "eve@example.com");
        var (screen, _) = Session.Play(server, Session.TempDir(), "core", @"
            type email eve@example.com
            tap next
            tap next" + RefusedContact + @"
            type nameField/inputField Eve Stone
            type phoneField/inputField +44 1234 5678
            type messageField/inputField Please give me a trial.
            tap send
            wait 2
            show
            tap popupButton
            show
            quit
            tap quit");
        // The four dumps are the refusal, the form after a nameless Send, the thank-you popup, and
        // the screen after closing it.
        var screens = Session.Screens(screen);
        Assert.Contains("eve@example.com has no licence", screens[1]);
        Assert.Contains("serverErrorScreen/optionalButton [button] \"Contact us\"", screens[1]);
        // The form's texts are the server's (GET /contact).
        Assert.Contains("contact/nameField/intructionText \"Please enter your name\"", screens[2]);
        Assert.Contains("contact/popup/text \"Thank you Eve Stone. We have your trial request and will answer at eve@example.com.\"", screens[3]);
        // Single() shows that the nameless Send stored no message and only the filled form reached
        // the server.
        var message = server.State()["rows"]["user_messages"].Single();
        Assert.Equal("trial_request", (string)message["subject"]);
        Assert.Equal("Please give me a trial.", (string)message["content"]);
        Assert.DoesNotContain("contact/", screens[4]);
        // Closing the popup removes the form and returns to the core app's sign-in at its enterPin
        // panel.
        Assert.Contains("signInPanel/enterPin/next", screens[4]);

        // The hub's form is the same; its Back reopens the hub's sign-in and closes the form.
        server.Admin("refuse", "email", "bob@example.com");
        (screen, _) = Session.Play(server, Session.TempDir(), "hub", @"
            type email bob@example.com
            tap next" + RefusedContact + @"
            type nameField/inputField Bob Ray
            type messageField/inputField Help me.
            tap send
            wait 2
            show
            tap contactPanel/back
            show
            quit
            tap quit");
        screens = Session.Screens(screen);
        Assert.Contains("contactPanel/nameField/intructionText \"Please enter your name\"", screens[2]);
        Assert.Contains("contactPanel/popup/text \"Thank you Bob Ray. We have your trial request and will answer at bob@example.com.\"", screens[3]);
        // Both runs share one server, so its messages hold Eve's and then Bob's, in that order;
        // Bob's form was accepted with no phone typed.
        Assert.Equal(new[] { "Please give me a trial.", "Help me." }, server.State()["rows"]["user_messages"].Select(m => (string)m["content"]));
        Assert.DoesNotContain("contactPanel/", screens[4]);
        // Back leaves no contactPanel element and shows the hub's sign-in panel again.
        Assert.Contains("SignIn_Hub/panelSignin/next", screens[4]);
    }
}

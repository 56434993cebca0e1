// The course app's home screen jobs through the player and the server stand-in: home, choosing an avatar, quit/sign out/log out and the server's reset.
using Newtonsoft.Json.Linq;
using Xunit;

public class HomeTests
{
    /// <summary>
    /// Each test that signs in uses this script: the session's sign-in commands, then a five-second
    /// wait as a separate command.
    /// </summary>
    static readonly string SignIn = Session.SignIn() + "\nwait 5";

    // Waits until the player has reached home once (its first visit saves the session on the server).
    static JToken AtHome(Server server)
    {
        // The loop polls up to 300 times, 100 ms apart, so it waits about 30 seconds. The sleep
        // sits in the increment, so it runs only after a failed check. The pattern fails both when
        // there is no registration (the null from ?.) and when "session" is missing or not a
        // string. The registration is fetched again for the return value.
        for (int i = 0; i < 300; i++, Thread.Sleep(100))
            if (Session.Registration(server)?["session"] is JValue { Value: string })
                return Session.Registration(server);
        // If no string session appears within the polls, this fails the test instead of letting it
        // hang.
        throw new TimeoutException("never reached home");
    }

    [Fact]
    public void HomeShowsProgressTabsAndTheUpdateThenContinuesToTheIntro()
    {
        using var server = new Server();
        using var app = new Live(server, "core");
        string home = app.Do(SignIn);
        // The question editor publishes a newer quiz that keeps only the first topic.
        var quiz = (JObject)Session.Sample("questions.json")["quiz"];
        ((JArray)quiz["topic"]).RemoveAt(1);
        // The form fields go in as alternating name and value arguments. The path ends with the
        // public_id that AtHome returns, so the update is sent only after home has saved the
        // session.
        server.Send(HttpMethod.Put, "/questions/101/" + (string)AtHome(server)["public_id"], "question[id]", "101", "question[quiz]", quiz.ToString(), "question[active]", "false", "question[description]", "v2");
        // The initializer runs the commands in order. The six screens are: home before the update,
        // after six seconds (update button shown), after the update, the schedule panel, the
        // exhibitor panel, and after continue.
        string[] shows = { home, app.Do("wait 6"), app.Do("tap updateNowInfo\nwait 10"), app.Do("tap scheduleButton"), app.Do("tap exhibitorButton"), app.Do("tap continue\nwait 2") };
        Assert.Contains("panelContinueWelcome/userName \"Ann Lee\"", shows[0]);
        Assert.Contains("panelContinueWelcome/daysRemainingText \"Days Remaining : ", shows[0]);
        Assert.Contains("progressRatio \"0/2\"", shows[0]);
        Assert.Contains("[button] \"Schedule\"", shows[0]);
        Assert.DoesNotContain("updateNowInfo", shows[0]);
        Assert.Equal(1, Session.Count(shows[0], "/awards/award"));  // the sample's one completed session
        Assert.Contains("updateNowInfo [button] \"Update now\"", shows[1]);
        Assert.Contains("progressRatio \"0/1\"", shows[2]);
        Assert.DoesNotContain("updateNowInfo", shows[2]);
        Assert.Contains("schedulePanel/scrollRect/Viewport/Content/Monday/Spotting money laundering/courseName", shows[3]);
        Assert.DoesNotContain("exhibitorPanel", shows[3]);
        Assert.Contains("exhibitorPanel/", shows[4]);
        Assert.DoesNotContain("schedulePanel", shows[4]);
        Assert.Contains("topicIntro/start [button]", shows[5]);
        Assert.DoesNotContain("panelContinueWelcome", shows[5]);
    }

    [Fact]
    public void ChoosesAnAvatarFromHomeAndTheServerKeepsIt()
    {
        using var server = new Server();
        string data = Session.TempDir();
        // Item 2 is tapped and then Item 3. The assertions below expect avatar3, so the later tap
        // is the one that is kept.
        var (screen, _) = Session.Play(server, data, "core", SignIn + @"
            tap changeAvatar
            wait 1
            show
            tap ""Item 2""
            tap ""Item 3""
            tap avatarSelectPanel/next
            wait 2
            show
            quit
            tap quit");
        Assert.Contains("avatarSelectPanel/gridLayout/Item 4 [button]", screen);
        // Index 1 is the text after the first listing of the next button, which must be home
        // again.
        Assert.Contains("panelContinueWelcome/changeAvatar", screen.Split("avatarSelectPanel/next")[1]);
        // The choice is checked in three places: the registration's preferences JSON string
        // (parsed a second time), its avatar field, and the saved local prefs in the data
        // directory.
        Assert.Equal("avatar3", (string)JObject.Parse((string)Session.Registration(server)["preferences"])["avatarName"]);
        Assert.Equal("avatar3", (string)Session.Registration(server)["avatar"]);
        Assert.Equal("avatar3", (string)JObject.Parse((string)Session.Prefs(data)["GeneralData_SavedData"])["avatarSprite"]);
    }

    [Fact]
    public void QuitsSignsOutLogsOutAndFollowsTheServersReset()
    {
        using var server = new Server();
        string data = Session.TempDir();
        var (first, _) = Session.Play(server, data, "core", SignIn + "\nkey Escape\nshow\ntap quitDialog/continue\nshow\nkey Escape\ntap quitDialog/quit");
        // Splitting at the continue button gives the first show, which lists sign out, and the
        // second show, after continue, where the dialog is gone.
        Assert.Contains("quitDialog/signOut [button]", first.Split("quitDialog/continue [button]")[0]);
        Assert.DoesNotContain("quitDialog", first.Split("quitDialog/continue [button]")[1]);

        // Reusing the data directory keeps the sign-in, so after eight seconds the player is home
        // without signing in. Tapping sign out then prepares the next run.
        var (kept, _) = Session.Play(server, data, "core", "wait 8\nshow\nkey Escape\ntap quitDialog/signOut");
        Assert.Contains("panelContinueWelcome/userName \"Ann Lee\"", kept);

        var (signedOut, _) = Session.Play(server, data, "core", "wait 2\nshow\n" + SignIn + "\nwait 4\ntap logoutButton\ntap logoutDialog/yes\nwait 1\nshow");
        // The empty e-mail input must appear exactly twice: after the earlier sign-out and after
        // the logout. The part after the second one, the final screen, must not show home.
        string[] parts = signedOut.Split("signInPanel/signIn/email [input \"\"]");
        Assert.Equal(3, parts.Length);
        Assert.DoesNotContain("panelContinueWelcome", parts[2]);

        // The admin orders a logout that deletes the saved questions: home's poll signs the player out; the next
        // sign-in deletes them, acknowledges the order (POST /clearReset) and confirms what it did (PUT /device_reset).
        using var fresh = new Server();
        // The callback runs after the first script. It waits until home has saved the session,
        // orders the reset for that public_id, and returns the commands that follow. The 12-second
        // wait gives home's poll time to see the order.
        var (reset, log) = Session.Play(fresh, Session.TempDir(), "core", SignIn, () =>
        {
            fresh.Admin("reset", "public_id", (string)AtHome(fresh)["public_id"], "types", "logout questions");
            return "wait 12\nshow\n" + SignIn + "\nshow";
        });
        // Before the home name first appears, the sign-in panel must have shown. That means the
        // poll signed the player out before the second sign-in.
        Assert.Contains("signInPanel/signIn/email", reset.Split("panelContinueWelcome/userName")[0]);
        Assert.Contains("panelContinueWelcome/userName \"Ann Lee\"", reset.Split("signInPanel/signIn/email")[1]);
        Assert.Contains("Performing delete questions", log);
        var rows = fresh.State()["rows"];
        // Joining every confirmation's data lets both reset types be found however the server
        // split them into rows.
        string confirmed = string.Join(" ", rows["reset_confirmations"].Select(r => (string)r["data"]));
        Assert.Contains("\"logout\"", confirmed);
        Assert.Contains("\"questions\"", confirmed);
        // Exactly one acknowledgement row, and no pending resets left on the server, means the
        // order was taken once and not repeated.
        Assert.Single(rows["clear_reset"]);
        Assert.Empty((JObject)fresh.State()["resets"]);
    }
}

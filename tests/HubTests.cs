// The hub's jobs through the player and the server stand-in: signing in with e-mail and the PIN the server sends.
using Newtonsoft.Json.Linq;
using Xunit;

public class HubTests
{
    [Fact]
    public void SignsInWithEmailAndThePrintedPinAndComesBackToTheHub()
    {
        using var server = new Server();
        string data = Session.TempDir();
        // The callback runs after the e-mail step, so Session.Pin can read the PIN the server made
        // for this address.
        var (screen, _) = Session.Play(server, data, "hub", @"
            show
            type email hub.user@example.com
            tap panelSignin/next", () => @"
            type userEnteredPin " + Session.Pin(server, "hub.user@example.com") + @"
            tap panelEnterPin/next
            wait 3
            show
            quit
            tap quit");
        // The first show comes before sign-in. It must be the hub's own sign-in panel, not the
        // course app's, and must have no logout button.
        string start = Session.Screens(screen)[1];
        Assert.Contains("SignIn_Hub/panelSignin/email [input \"\"]", start);
        Assert.DoesNotContain("signInPanel/signIn/email", start);
        Assert.DoesNotContain("logoutButton", start);
        screen = Session.Screens(screen)[2];
        // The expected cards are the sample courses marked for everyone. Each must appear, and the
        // count must match, so no other course is listed.
        var courses = Session.Sample("courses.json")["courses"].Where(c => (bool)c["everyone"]);
        foreach (var course in courses)
            Assert.Contains("HUB_Main/gridLayout/" + (string)course["mnemonic"] + "/courseNameText", screen);
        Assert.Equal(courses.Count(), Session.Count(screen, "/courseNameText"));
        Assert.DoesNotContain("SignIn_Hub", screen);

        // A second run on the same data goes straight to the hub.
        var (again, _) = Session.Play(server, data, "hub", "wait 2\nshow");
        Assert.Contains("HUB_Main/gridLayout/amll/courseNameText \"Anti Money Laundering\"", again);
        Assert.DoesNotContain("SignIn_Hub", again);
    }

    [Fact]
    public void RefusesAnEmptyEmailAndAWrongPinWithTheCodesMessages()
    {
        using var server = new Server();
        // The e-mail is left empty first. Try again clears that error. Then the PIN 000000 is
        // entered, which is not the server's PIN for this address.
        var (screen, _) = Session.Play(server, Session.TempDir(), "hub", @"
            tap panelSignin/next
            wait 1
            show
            tap tryAgain
            type email hub.user@example.com
            tap panelSignin/next
            wait 1
            type userEnteredPin 000000
            tap panelEnterPin/next
            wait 1
            show");
        Assert.Contains("serverErrorScreen/errorText \"Please enter your e-mail address.\"", screen);
        Assert.Contains("serverErrorScreen/errorText \"The pin you entered was incorrect. Please check the email sent to you for the correct pin number and try again.\"", screen);
        // Both messages appear in the output, and the final screen is still the PIN panel, never
        // the hub.
        Assert.Contains("panelEnterPin/userEnteredPin", screen);
        Assert.DoesNotContain("HUB_Main", screen);
    }
}

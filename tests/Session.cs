// Starts the server stand-in and the player as a user would, and hands back what they printed and what the server holds.
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json.Linq;

public sealed class Server : IDisposable
{
    static readonly HttpClient http = new HttpClient();
    public readonly string Url;
    public readonly string Data = Session.TempDir();
    Process process;

    public Server()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        Url = "http://127.0.0.1:" + port;
        Start();
    }

    /// <summary>Starts the server stand-in on its address with its data folder; after Dispose, again with what it kept.</summary>
    public void Start()
    {
        process = Session.Start("Server.dll", "--port", new Uri(Url).Port.ToString(), "--data", Data);
        process.StandardInput.Close();
        string line;
        while ((line = process.StandardOutput.ReadLine()) != null && !line.Contains("listening")) { }
        process.StandardOutput.ReadToEndAsync();
        process.StandardError.ReadToEndAsync();
    }

    public JObject State() => JObject.Parse(http.GetStringAsync(Url + "/admin/state").Result);

    public void Admin(string command, params string[] fields) => Send(HttpMethod.Post, "/admin/" + command, fields);

    /// <summary>Sends the form of `fields` (name, value, …) to the server's `path`; returns its answer.</summary>
    public string Send(HttpMethod method, string path, params string[] fields)
    {
        var form = new Dictionary<string, string>();
        for (int i = 0; i + 1 < fields.Length; i += 2) form[fields[i]] = fields[i + 1];
        return http.SendAsync(new HttpRequestMessage(method, Url + path) { Content = new FormUrlEncodedContent(form) }).Result.EnsureSuccessStatusCode().Content.ReadAsStringAsync().Result;
    }

    public void Dispose()
    {
        process.Kill(true);
        process.WaitForExit();
    }
}

public static class Session
{
    /// <summary>The course app's sign-in with e-mail and name, the new player's avatar choice, and the wait for home.</summary>
    public static string SignIn(string email = "ann.lee@example.com", string name = "Ann Lee") =>
        "type email " + email + "\ntap next\ntype userEnteredPin " + name + "\ntap next\nwait 3\ntap avatarSelectPanel/next\nwait 3";

    /// <summary>The player's registration on a course as the server holds it; null before there is one.</summary>
    public static JToken Registration(Server server, string email = "ann.lee@example.com", string mnemonic = "amll") =>
        server.State()["players"][email]?["registrations"]?.FirstOrDefault(r => (string)r["mnemonic"] == mnemonic);

    /// <summary>The PIN the server has e-mailed (printed) for this address, once it has.</summary>
    public static string Pin(Server server, string email)
    {
        for (int i = 0; i < 200; i++, Thread.Sleep(100))
            if (server.State()["players"][email]?["pin"] is JValue { Value: string pin })
                return pin;
        throw new TimeoutException("no PIN for " + email);
    }

    /// <summary>A file of the server stand-in's sample data.</summary>
    public static JObject Sample(string file) => JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "SampleData", file)));

    /// <summary>What the app keeps in PlayerPrefs in the data folder.</summary>
    public static JObject Prefs(string data) => JObject.Parse(File.ReadAllText(Path.Combine(data, "PlayerPrefs.json")));

    public static int Count(string text, string part) => text.Split(part).Length - 1;

    /// <summary>Each `show` starts with the header's score, so a run's output splits into its screens (index 1 is the first).</summary>
    public static string[] Screens(string output) => output.Split("GeneralData/header/score/scoreText");

    public static string TempDir()
    {
        string dir = Path.Combine(Path.GetTempPath(), "quizapp-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    public static Process Start(string dll, params string[] args)
    {
        var info = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
        info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, dll));
        foreach (string a in args) info.ArgumentList.Add(a);
        return Process.Start(info);
    }

    /// <summary>Runs the player on `script` (one command a line) with a fixed frame step; returns what it printed on
    /// standard output (the screen) and standard error (the app's log).</summary>
    public static (string Out, string Log) Play(Server server, string data, string app, string script, params string[] extra) =>
        Play(server, data, app, script, null, extra);

    /// <summary>As above; once the script is sent, `then` gives the commands that follow it (e.g. with the PIN the
    /// server has printed meanwhile).</summary>
    public static (string Out, string Log) Play(Server server, string data, string app, string script, Func<string> then, params string[] extra)
    {
        var args = new List<string> { "--app", app, "--server", server.Url, "--data", data, "--step", "0.1" };
        args.AddRange(extra);
        Process p = Start("player.dll", args.ToArray());
        var log = p.StandardError.ReadToEndAsync();
        p.StandardInput.Write(script.Replace("\n    ", "\n").Trim() + "\n");
        if (then != null) p.StandardInput.Write(then().Replace("\n    ", "\n").Trim() + "\n");
        p.StandardInput.Close();
        string output = p.StandardOutput.ReadToEnd();
        if (!p.WaitForExit(120000)) p.Kill(true);
        return (output, log.Result);
    }
}

/// <summary>The player run a step at a time, so that a test reads each screen before it picks what to tap.</summary>
public sealed class Live : IDisposable
{
    readonly Process player;

    public Live(Server server, string app, string data = null)
    {
        player = Session.Start("player.dll", "--app", app, "--server", server.Url, "--data", data ?? Session.TempDir(), "--step", "0.1");
        player.StandardError.ReadToEndAsync();
    }

    /// <summary>Runs the commands and `show`; the unknown command after them marks the end of what they printed.</summary>
    public string Do(string commands)
    {
        player.StandardInput.Write(commands.Replace("\n    ", "\n").Trim() + "\nshow\nend-of-screen\n");
        player.StandardInput.Flush();
        var screen = new StringBuilder();
        for (string line; (line = player.StandardOutput.ReadLine()) != null && !line.Contains("'end-of-screen'");)
            screen.AppendLine(line);
        return screen.ToString();
    }

    /// <summary>Quits through the app's quit dialog.</summary>
    public void Dispose()
    {
        player.StandardInput.Write("quit\ntap quit\n");
        player.StandardInput.Close();
        if (!player.WaitForExit(60000)) player.Kill(true);
    }
}

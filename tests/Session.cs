// Starts the server stand-in and the player as a user would, and hands back what they printed and what the server holds.
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json.Linq;

public sealed class Server : IDisposable
{
    static readonly HttpClient http = new HttpClient();
    public readonly string Url;
    public readonly string Data = Session.TempDir();
    readonly Process process;

    public Server()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        Url = "http://127.0.0.1:" + port;
        process = Session.Start("Server.dll", "--port", port.ToString(), "--data", Data);
        process.StandardInput.Close();
        string line;
        while ((line = process.StandardOutput.ReadLine()) != null && !line.Contains("listening")) { }
        process.StandardOutput.ReadToEndAsync();
        process.StandardError.ReadToEndAsync();
    }

    public JObject State() => JObject.Parse(http.GetStringAsync(Url + "/admin/state").Result);

    public void Admin(string command, params string[] fields)
    {
        var form = new Dictionary<string, string>();
        for (int i = 0; i + 1 < fields.Length; i += 2) form[fields[i]] = fields[i + 1];
        http.PostAsync(Url + "/admin/" + command, new FormUrlEncodedContent(form)).Result.EnsureSuccessStatusCode();
    }

    public void Dispose()
    {
        process.Kill(true);
        process.WaitForExit();
    }
}

public static class Session
{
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

// The start: sets what a build would have set, builds the scene's objects for the chosen app, and runs the frames.
using System;
using System.IO;
using UnityEngine;

static class Program
{
    static string Arg(string[] args, string name, string fallback)
    {
        int i = Array.IndexOf(args, name);
        // Returns the fallback when the flag is absent or is the last argument with no value after
        // it.
        return i >= 0 && i + 1 < args.Length ? args[i + 1] : fallback;
    }

    static int Main(string[] args)
    {
        string app = Arg(args, "--app", "core");
        GeneralData.URL_HEADER = Arg(args, "--server", GeneralData.URL_HEADER);
        // Runs after --server is applied, so the default log address follows the chosen server: a
        // server value S gives "S/log".
        GeneralData.ErrorLogURL = Arg(args, "--log", GeneralData.URL_HEADER + "/log");
        Host.DataPath = Arg(args, "--data", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".quizapp"));
        Directory.CreateDirectory(Host.DataPath);
        // Parsed with the invariant culture so "0.5" reads the same under any locale; a
        // non-numeric value throws here.
        Host.FixedStep = float.Parse(Arg(args, "--step", "0"), System.Globalization.CultureInfo.InvariantCulture);

        Host.BeginScene();
        switch (app)
        {
            case "core": CoreScene.Build(false); break;
            case "cards": CoreScene.Build(true); break;
            case "hub": HubScene.Build(); break;
            case "editor": EditorScene.Build(); break;
            // Exit code 2 returns before EndScene and before any frame runs.
            default: Console.Error.WriteLine("unknown --app " + app + " (core, cards, hub, editor)"); return 2;
        }
        Host.EndScene();

        string script = Arg(args, "--script", null);
        Host.Run(script != null ? File.OpenText(script) : Console.In, Console.Out);
        return 0;
    }
}

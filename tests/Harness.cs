using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;

using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The server stand-in on a free loopback port over a copy of example/server-data, a persistent-data
/// folder wiped for each test, and runs of the example: in this process, or as a new start of the game.
/// </summary>
public static class Harness
{
    public static readonly string Root = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
    public static readonly string Data = Path.Combine(Root, "server");
    public static readonly string Persistent = Path.Combine(Root, "persistent");
    public static readonly string ServerUrl;

    static Harness()
    {
        string dir = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(dir, "example", "server-data"))) dir = Path.GetDirectoryName(dir);
        foreach (string file in Directory.GetFiles(Path.Combine(dir, "example", "server-data"), "*", SearchOption.AllDirectories))
            Write(Path.GetRelativePath(Path.Combine(dir, "example", "server-data"), file), File.ReadAllBytes(file));
        WebApplication app = GameServer.Build(new[] { "--urls", "http://127.0.0.1:0", "--data", Data });
        Microsoft.Extensions.Hosting.HostingAbstractionsHostExtensions.Start(app);
        ServerUrl = app.Urls.First() + "/";
        Environment.SetEnvironmentVariable("SERVER_URL", ServerUrl);
        Environment.SetEnvironmentVariable("DATA_DIR", Persistent);
        AppDomain.CurrentDomain.ProcessExit += (sender, e) => Directory.Delete(Root, true);
    }

    /// <summary>Puts a file into the server's data folder.</summary>
    public static void Write(string path, object content)
    {
        path = Path.Combine(Data, path);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        if (content is byte[]) File.WriteAllBytes(path, (byte[])content);
        else File.WriteAllText(path, (string)content);
    }

    /// <summary>Empties persistent data and the prefs kept beside it.</summary>
    public static void Wipe()
    {
        if (Directory.Exists(Persistent)) Directory.Delete(Persistent, true);
        File.Delete(Persistent + ".prefs.json");
    }

    /// <summary>A clean start in this process: no objects, no prefs, empty persistent data.</summary>
    public static void Fresh()
    {
        Host.Reset();
        Wipe();
        Example.Start();
    }

    /// <summary>What the action printed.</summary>
    public static string Capture(Action action)
    {
        TextWriter console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try { action(); }
        finally { Console.SetOut(console); }
        return output.ToString();
    }

    /// <summary>The example as its own process, a new start of the game on the same persistent data;
    /// a path under the server (such as "down/") makes it ask another data set, "down" a closed port.</summary>
    public static string Run(string serverPath, params string[] args)
    {
        var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
        start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Example.dll"));
        foreach (string arg in args) start.ArgumentList.Add(arg);
        start.Environment["SERVER_URL"] = serverPath == "down" ? "http://127.0.0.1:9/" : ServerUrl + serverPath;
        start.Environment["DATA_DIR"] = Persistent;
        using (Process process = Process.Start(start))
        {
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            Assert.True(process.ExitCode == 0, output);
            return output;
        }
    }
}

public static class Output
{
    /// <summary>What an action of a run printed, from its "> action" line to the next action.</summary>
    public static string Part(this string output, string action)
    {
        int start = output.IndexOf("> " + action + "\n");
        Assert.True(start >= 0, "no action " + action + " in:\n" + output);
        int end = output.IndexOf("\n> ", start + 1);
        return end < 0 ? output.Substring(start) : output.Substring(start, end - start);
    }
}

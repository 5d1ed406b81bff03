// Test helper: starts the WildBears plug-in once per test run, as BepInEx does, in a single-player
// world on the host stand-ins, and keeps what the plug-in logs. The plug-in's state is static, so
// every test shares this one start and runs one at a time.
using System;
using System.IO;
using System.Text;
using System.Threading;
using BepInEx;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WildBears.Tests;

public static class Game
{
    public static readonly string ConfigPath = Path.Combine(Path.GetTempPath(), "wildbears-tests-" + Guid.NewGuid().ToString("N"));
    public static string YamlFolder => Path.Combine(ConfigPath, "WelriDor", "WildBears");
    public static string Yaml(string fileName) => Path.Combine(YamlFolder, fileName);

    public static readonly Terminal Console;
    public static readonly Player Player;

    private static readonly StringBuilder LogText = new();
    private static readonly object LogLock = new();

    static Game()
    {
        var capture = new LogWriter(System.Console.Out);
        System.Console.SetOut(capture);

        Paths.ConfigPath = ConfigPath;
        Directory.CreateDirectory(ConfigPath);
        new GameObject("BepInEx_Manager").AddComponent<WildBearsPlugin>();

        new GameObject("_ZNet").AddComponent<ZNet>();
        new GameObject("_ZNetScene").AddComponent<ZNetScene>();
        new GameObject("_ObjectDB").AddComponent<ObjectDB>();
        new GameObject("_SpawnSystem").AddComponent<SpawnSystem>();
        new GameObject("_MessageHud").AddComponent<MessageHud>();
        Player = new GameObject("Player").AddComponent<Player>();
        Player.OnSpawned(false);
        Console = new GameObject("_Console").AddComponent<Terminal>();
        // The start's own writes may still reach the watcher: let them pass before any test.
        Thread.Sleep(500);
    }

    /// <summary>
    /// Everything logged since the run started.
    /// </summary>
    public static string Log
    {
        get { lock (LogLock) return LogText.ToString(); }
    }

    public static void Ensure() { }

    /// <summary>
    /// Waits for the file watcher or the sync to bring the game to the expected state.
    /// </summary>
    public static bool WaitFor(Func<bool> condition, int milliseconds = 5000)
    {
        var until = DateTime.UtcNow.AddMilliseconds(milliseconds);
        while (DateTime.UtcNow < until)
        {
            if (condition()) return true;
            Thread.Sleep(25);
        }
        return condition();
    }

    /// <summary>
    /// Runs a typed console line and returns what the console answered.
    /// </summary>
    public static string[] Run(string line)
    {
        int shown = Console.m_chatBuffer.Count;
        Console.TryRunCommand(line);
        return Console.m_chatBuffer.GetRange(shown, Console.m_chatBuffer.Count - shown).ToArray();
    }

    private sealed class LogWriter(TextWriter inner) : TextWriter
    {
        public override Encoding Encoding => inner.Encoding;

        public override void Write(char value)
        {
            lock (LogLock) LogText.Append(value);
        }

        public override void Write(string value)
        {
            lock (LogLock) LogText.Append(value);
        }

        public override void WriteLine(string value) => Write(value + Environment.NewLine);
    }
}

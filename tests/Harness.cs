// Starts the program as the player does, in a fresh folder, and runs its frames.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Tobii.StreamEngine;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Harness
{
    public const float Frame = 1f / 60f;

    /// <summary>The player's home folder of this run (StreamingAssets; PersistentData lies beside it).</summary>
    public static string Home { get; private set; }

    public static string StreamingAssets => Application.streamingAssetsPath;

    /// <summary>Resets the engine and the simulated visitor, lets prepare() fill the new folder, then starts the player.</summary>
    public static void Start(Action<string> prepare = null, string product = "Eye Tracking Demos", params string[] args)
    {
        AwaitDisplaySettingsTask();
        EngineLoop.Reset();
        SimulatedVisitor.Reset();
        ResetQuitFlags();
        Home = Path.Combine(Path.GetTempPath(), "player-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(Home, "StreamingAssets"));
        prepare?.Invoke(Home);
        Program.Setup(Home, args.Concat(new[] { "--product", product }).ToArray());
    }

    public static void Run(float seconds)
    {
        for (float t = 0; t < seconds && !EngineLoop.HasQuit; t += Frame) EngineLoop.RunFrame(Frame);
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count && !EngineLoop.HasQuit; i++) EngineLoop.RunFrame(Frame);
    }

    /// <summary>Applies one of the player's input lines, then runs a frame.</summary>
    public static void Input(string line)
    {
        Program.Apply(line);
        Frames(1);
    }

    /// <summary>Runs frames until the condition holds; fails after the given seconds.</summary>
    public static void Until(Func<bool> condition, float seconds = 10f)
    {
        for (float t = 0; t < seconds; t += Frame)
        {
            if (condition()) return;
            EngineLoop.RunFrame(Frame);
        }
        Assert.True(condition(), "condition not reached in " + seconds + " s");
    }

    public static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>(true);

    /// <summary>Waits for the task on which the tracker applies (and may save) its display settings: it runs
    /// beside the frames and reads the configuration, so it must not outlive its run into the next one.</summary>
    public static void AwaitDisplaySettingsTask()
    {
        StreamEngineDevice device = UnityEngine.Object.FindObjectOfType<StreamEngineDevice>(true);
        if (device == null) return;
        var task = (Task)typeof(StreamEngineDevice).GetField("setDisplaySettingTask", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(device);
        if (task != null) Task.WhenAny(task).Wait();
    }

    static void ResetQuitFlags()
    {
        foreach (Type t in typeof(ConfigurationManager).Assembly.GetTypes())
        {
            Type b = t.BaseType;
            if (b == null || !b.IsGenericType || b.GetGenericTypeDefinition() != typeof(Singleton<>)) continue;
            b.GetField("applicationIsQuitting", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        }
    }
}

/*
 * Drives the player through every scene of a generated configuration, one right-arrow press per
 * scene, feeding two gaze and head positions into each. It checks the order of the scenes visited,
 * that no exception was logged and that Escape quits. Prepare builds the visitor's folders and a
 * config.json whose folder, image and video paths all point into them. Harness.Start runs Prepare
 * before the player starts.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class RoundTests
{
    // A visitor's folders as the README describes them: pictures, videos, and the reading
    // assessment's gaze plot and heat map pairs; every path of every section points at them.
    static void Prepare(string home)
    {
        string assets = Path.Combine(home, "StreamingAssets");
        foreach (string folder in new[] { "pictures", "videos", "reading" }) Directory.CreateDirectory(Path.Combine(assets, folder));
        for (int i = 0; i < 3; i++) File.WriteAllBytes(Path.Combine(assets, "pictures", i + ".png"), new Texture2D(8, 6).EncodeToPNG());
        File.WriteAllBytes(Path.Combine(assets, "videos", "0.mp4"), new byte[16]);
        foreach (string name in new[] { "Page GazePlot.mp4", "Page HeatMap.mp4" }) File.WriteAllBytes(Path.Combine(assets, "reading", name), new byte[16]);

        var config = new Configuration();
        // Every field of Configuration except the scene list is taken as a section, and each of
        // its string fields is set by name.
        foreach (FieldInfo section in typeof(Configuration).GetFields().Where(f => f.FieldType != typeof(List<string>)))
        {
            object value = section.GetValue(config);
            foreach (FieldInfo f in value.GetType().GetFields().Where(f => f.FieldType == typeof(string)))
            {
                // A section named VideoThumbnails... gets "videos", one named ReadingAssessment...
                // gets "reading", and any other gets "pictures".
                if (f.Name.EndsWith("FolderPath")) f.SetValue(value, section.Name.StartsWith("ReadingAssessment") ? "reading" : section.Name.StartsWith("VideoThumbnails") ? "videos" : "pictures");
                else if (f.Name == "ImagePath") f.SetValue(value, "pictures/0.png");
                else if (f.Name == "VideoPath") f.SetValue(value, "videos/0.mp4");
            }
        }
        // Every "scene " line of the ordinally sorted scene lists beside the test binaries gives a
        // name, so "scene Intro" gives "Intro". Quit is left out of the order.
        config.SceneOrder = Directory.GetFiles(Path.Combine(System.AppContext.BaseDirectory, "scenes"), "*.txt").OrderBy(f => f, System.StringComparer.Ordinal)
            .SelectMany(File.ReadAllLines).Where(l => l.StartsWith("scene ")).Select(l => l.Substring(6).Trim()).Where(s => s != "Quit").ToList();
        File.WriteAllText(Path.Combine(assets, "config.json"), JsonUtility.ToJson(config));
    }

    [Fact]
    public void EveryScenePlaysInTurnWithoutAnExceptionAndEscapeQuits()
    {
        var exceptions = new List<string>();
        Application.LogCallback keep = (message, trace, type) =>
        {
            // Each exception is tagged with the scene active when it was logged.
            if (type == LogType.Exception) exceptions.Add(SceneManager.GetActiveScene().name + ": " + message);
        };
        Application.logMessageReceived += keep;
        try
        {
            Harness.Start(Prepare);
            Harness.Until(() => StreamEngineDevice.Instance.IsConnected);
            var visited = new List<string> { SceneManager.GetActiveScene().name };
            // Starts at 1 because the first scene is already active and recorded.
            for (int i = 1; i < ConfigurationManager.Instance.LoadedConfig.SceneOrder.Count; i++)
            {
                Harness.Input("key RightArrow");
                // Half a second lets the scene change finish before its name is read.
                Harness.Run(0.5f);
                visited.Add(SceneManager.GetActiveScene().name);
                // Two distinct gaze and head positions per scene give the gaze-driven code moving
                // input.
                Harness.Input("gaze 0.3 0.4");
                Harness.Input("head 30 10 620");
                Harness.Run(1f);
                Harness.Input("gaze 0.7 0.6");
                Harness.Input("head -30 -10 580");
                Harness.Run(1f);
            }

            Assert.Equal(ConfigurationManager.Instance.LoadedConfig.SceneOrder, visited);
            Assert.Empty(exceptions);
            Harness.Input("key Escape");
            // Two frames let the Escape key be handled before the quit flag is read.
            Harness.Frames(2);
            Assert.True(EngineLoop.HasQuit);
        }
        finally
        {
            // Unhooked even on failure, so later tests don't add to this list.
            Application.logMessageReceived -= keep;
        }
    }
}

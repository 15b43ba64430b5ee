/*
 * Checks how ConfigurationManager creates, loads and changes config.json in StreamingAssets,
 * reading the file back after each step. A missing file is created from the build's scene list,
 * while a partial file keeps default values for the sections and fields it leaves out. Inserting
 * and removing scenes saves the file and rebuilds the nav dots, and loading another file replaces
 * the configuration unless the file is missing.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class ConfigurationTests
{
    static string ConfigFile => Path.Combine(Harness.StreamingAssets, "config.json");

    static Configuration ReadFile(string path) => JsonUtility.FromJson<Configuration>(File.ReadAllText(path));

    /// <summary>
    /// Scene file names without extension, in build-index order, so they can be compared as a
    /// sequence with SceneOrder.
    /// </summary>
    static List<string> BuildScenes() =>
        Enumerable.Range(0, SceneManager.sceneCountInBuildSettings)
            .Select(i => Path.GetFileNameWithoutExtension(SceneUtility.GetScenePathByBuildIndex(i))).ToList();

    [Fact]
    public void WithoutConfigFileOneIsCreatedWithTheBuildsScenes()
    {
        Harness.Start();
        Harness.Frames(1);

        Assert.True(File.Exists(ConfigFile));
        // The same list must be in both the file and the loaded configuration.
        Assert.Equal(BuildScenes(), ReadFile(ConfigFile).SceneOrder);
        Assert.Equal(BuildScenes(), ConfigurationManager.Instance.LoadedConfig.SceneOrder);
    }

    [Fact]
    public void ConfigFileIsLoadedAndMissingSectionsKeepTheirDefaults()
    {
        // Only two ConfigConfiguration fields are given; every other value must come from the
        // defaults.
        Harness.Start(home => File.WriteAllText(Path.Combine(home, "StreamingAssets", "config.json"),
            "{\"SceneOrder\":[\"Config Scene\"],\"ConfigConfiguration\":{\"UseLightTheme\":true,\"SceneNameToReturnTo\":\"Off\"}}"));

        Configuration config = ConfigurationManager.Instance.LoadedConfig;
        Assert.Equal(new[] { "Config Scene" }, config.SceneOrder);
        Assert.True(config.ConfigConfiguration.UseLightTheme);
        Assert.Equal("Off", config.ConfigConfiguration.SceneNameToReturnTo);
        // The FOV is absent from the file and keeps its default of 78.
        Assert.Equal(78f, config.ConfigConfiguration.NexusWebCamFov);
        // A section absent from the file is still created, not left null.
        Assert.NotNull(config.CoffeeMachineConfiguration);
    }

    [Fact]
    public void InsertAndRemoveSceneSaveTheFileAndRedrawTheNavDots()
    {
        Harness.Start();
        Harness.Frames(2);
        ConfigurationManager manager = ConfigurationManager.Instance;
        int count = manager.LoadedConfig.SceneOrder.Count;

        // The new scene is inserted at index 1, and the nav dots grow by one, one per scene.
        manager.InsertScene(1, "Extra Scene");
        Harness.Frames(1);
        Assert.Equal("Extra Scene", ReadFile(ConfigFile).SceneOrder[1]);
        Assert.Equal(count + 1, Harness.Find<NavDots>().GetComponentsInChildren<NavDotHandler>().Length);

        manager.RemoveScene("Extra Scene");
        Harness.Frames(1);
        Assert.DoesNotContain("Extra Scene", ReadFile(ConfigFile).SceneOrder);
        Assert.Equal(count, Harness.Find<NavDots>().GetComponentsInChildren<NavDotHandler>().Length);
    }

    [Fact]
    public void LoadConfigFileReplacesTheConfigAndAMissingFileKeepsIt()
    {
        Harness.Start();
        Harness.Frames(1);
        string other = Path.Combine(Harness.Home, "other.json");
        File.WriteAllText(other, "{\"SceneOrder\":[\"Config Scene\",\"Intro\"]}");

        // The loaded file's contents are written into config.json.
        ConfigurationManager.Instance.LoadConfigFile(other);
        Assert.Equal(new[] { "Config Scene", "Intro" }, ReadFile(ConfigFile).SceneOrder);

        // A missing path leaves the loaded configuration as it was.
        ConfigurationManager.Instance.LoadConfigFile(Path.Combine(Harness.Home, "missing.json"));
        Assert.Equal(new[] { "Config Scene", "Intro" }, ConfigurationManager.Instance.LoadedConfig.SceneOrder);
    }
}

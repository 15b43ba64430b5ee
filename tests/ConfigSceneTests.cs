/*
 * Drives the player's configuration scene and checks two things: its lists, panels and dialogs
 * show the stored configuration, and user changes are written back to StreamingAssets/config.json.
 * Each test writes a config.json (and sometimes images or folders) into the fresh home folder
 * before the player starts, then runs frames so the scene can build its UI. It then sends input
 * lines through Harness.Input, which applies one line and runs one frame. Results are checked by
 * re-parsing the file on disk, so each assertion covers what was saved and not only what is in
 * memory.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions.ReorderableList;
using Xunit;

public class ConfigSceneTests
{
    static string ConfigFile => Path.Combine(Harness.StreamingAssets, "config.json");

    /// <summary>
    /// Saved reads and parses the file again on every call, so it sees whatever the latest frame
    /// wrote.
    /// </summary>
    static Configuration Saved() => JsonUtility.FromJson<Configuration>(File.ReadAllText(ConfigFile));

    /// <summary>
    /// The JSON is the only prepared file. Run then gives the scene two seconds of frames, 120 at
    /// 1/60 s, to load before the test looks at it; it stops early if the engine quits.
    /// </summary>
    static void Start(string config)
    {
        Harness.Start(home => File.WriteAllText(Path.Combine(home, "StreamingAssets", "config.json"), config));
        Harness.Run(2f);
    }

    /// <summary>
    /// First throws if no ReorderableList carries that object name. The elements come back in
    /// hierarchy order, which the assertions compare as the list's display order.
    /// </summary>
    static SceneListElement[] Elements(string list) =>
        Object.FindObjectsOfType<ReorderableList>().First(l => l.name == list).GetComponentsInChildren<SceneListElement>();

    static string[] Titles(string list) => Elements(list).Select(e => e.Title).ToArray();

    /// <summary>
    /// A missing child makes Find return null, so the GetComponent call throws instead of returning
    /// an empty result.
    /// </summary>
    static T Child<T>(Component parent, string name) where T : Component => parent.transform.Find(name).GetComponent<T>();

    [Fact]
    public void ScenesAreListedAndMovingThemSavesTheSceneOrder()
    {
        string[] order = { "Config Scene", "Coffee Machine", "Intro" };
        Harness.Start(home =>
        {
            // The join yields {"SceneOrder":["Config Scene","Coffee Machine","Intro"]}.
            File.WriteAllText(Path.Combine(home, "StreamingAssets", "config.json"), "{\"SceneOrder\":[\"" + string.Join("\",\"", order) + "\"]}");
            Directory.CreateDirectory(Path.Combine(home, "Resources"));
            // A 2x2 PNG named after the Intro scene; Coffee Machine gets no image, so the two
            // thumbnails can be told apart below.
            File.WriteAllBytes(Path.Combine(home, "Resources", "Intro.png"), new Texture2D(2, 2).EncodeToPNG());
        });
        // Set before Run, whose frames fill the lists.
        Resources.path = Path.Combine(Harness.Home, "Resources");
        Harness.Run(2f);
        Assert.Equal(order, Titles("_selectedListContent"));
        // Unselected scenes are those from GetAllScenes that are not in SceneOrder, minus "Quit",
        // compared in GetAllScenes order.
        Assert.Equal(ConfigurationManager.GetAllScenes().Except(order).Where(s => s != "Quit"), Titles("_unselectedListContent"));
        SceneListElement[] selected = Elements("_selectedListContent");
        Assert.Null(Child<RawImage>(selected[1], "_thumbnailImage").texture);
        Assert.Equal(2, Child<RawImage>(selected[2], "_thumbnailImage").texture.width);
        // Config Scene has no open-config button while Coffee Machine has one.
        Assert.False(selected[0].OpenConfigButton.activeSelf);
        Assert.True(selected[1].OpenConfigButton.activeSelf);

        // Moving index 2 of the selected list to index 1 of the same list turns [Config Scene,
        // Coffee Machine, Intro] into [Config Scene, Intro, Coffee Machine], and the order is
        // saved at once.
        Harness.Input("send _selectedListContent DropToList \"2 _selectedListContent 1\"");
        Assert.Equal(new[] { "Config Scene", "Intro", "Coffee Machine" }, Saved().SceneOrder);
        // Dropping index 1 (Intro) into the unselected list at 0 removes it from the saved order
        // and puts it first there.
        Harness.Input("send _selectedListContent DropToList \"1 _unselectedListContent 0\"");
        Assert.Equal(new[] { "Config Scene", "Coffee Machine" }, Saved().SceneOrder);
        Assert.Equal("Intro", Titles("_unselectedListContent")[0]);
        // Dropping it back at selected index 0 puts Intro ahead of the others.
        Harness.Input("send _unselectedListContent DropToList \"0 _selectedListContent 0\"");
        Assert.Equal(new[] { "Intro", "Config Scene", "Coffee Machine" }, Saved().SceneOrder);

        Assert.False(Harness.Find<CoffeeMachineConfigurationUI>().gameObject.activeInHierarchy);
        // selected was taken before the drops, so index 1 is the element that was Coffee Machine
        // then.
        selected[1].ConfigurationOpen();
        Assert.True(Harness.Find<CoffeeMachineConfigurationUI>().gameObject.activeInHierarchy);
    }

    [Fact]
    public void GlobalSettingsShowTheConfigAndChangesSaveIt()
    {
        // The stored return scene is Intro, the FOV is 78 and the aspect ratio is "4:3".
        Start("{\"SceneOrder\":[\"Config Scene\",\"Intro\"],\"ConfigConfiguration\":{\"SceneNameToReturnTo\":\"Intro\",\"NexusWebCamFov\":78,\"NexusWebCamAspectRatio\":\"4:3\"}}");
        ConfigurationUI ui = Harness.Find<ConfigurationUI>();
        TMP_Dropdown returnTo = Child<TMP_Dropdown>(ui, "DropDownReturnSceneName");
        // The options are "Off" followed by SceneOrder, so the stored Intro is index 2.
        Assert.Equal(new[] { "Off", "Config Scene", "Intro" }, returnTo.options.Select(o => o.text));
        Assert.Equal(2, returnTo.value);
        Assert.Equal(1, Child<TMP_Dropdown>(ui, "WebCamAspectRatioDropdown").value);

        // Index 0 is "Off", which is saved as that string.
        Harness.Input("send ConfigurationUI OnDropDownPresenceLostReturnToSceneChanged 0");
        Assert.Equal("Off", Saved().ConfigConfiguration.SceneNameToReturnTo);
        TMP_Text restart = Child<TMP_Text>(ui, "textRestartRequired");
        // Sending the FOV already stored (78) leaves the restart text uncoloured; only a changed
        // value, 90 below, is saved and turns it red.
        Harness.Input("send ConfigurationUI OnWebCamFovChanged 78");
        Assert.NotEqual(Color.red, restart.color);
        Harness.Input("send ConfigurationUI OnWebCamFovChanged 90");
        Assert.Equal(90f, Saved().ConfigConfiguration.NexusWebCamFov);
        Assert.Equal(Color.red, restart.color);
    }

    [Fact]
    public void ConfigFilesAreLoadedAndSavedThroughTheDialog()
    {
        Start("{\"SceneOrder\":[\"Config Scene\",\"Intro\"]}");
        string other = Path.Combine(Harness.Home, "other.json");
        File.WriteAllText(other, "{\"SceneOrder\":[\"Config Scene\",\"Outro\"]}");
        ConfigurationUI before = Harness.Find<ConfigurationUI>();

        Harness.Input("send ConfigurationUI LoadConfigFile");
        // A missing file followed by a cancel must leave the saved order unchanged and must not
        // rebuild the scene, which the same ConfigurationUI instance shows.
        Harness.Input("pick " + Path.Combine(Harness.Home, "missing.json"));
        Harness.Input("pick cancel");
        Assert.Equal(new[] { "Config Scene", "Intro" }, Saved().SceneOrder);
        Assert.Same(before, Harness.Find<ConfigurationUI>());

        Harness.Input("send ConfigurationUI LoadConfigFile");
        Harness.Input("pick " + other);
        // Two more frames let the scene reload after the pick. The new ConfigurationUI instance
        // and the Outro entry in the list prove the reload happened.
        Harness.Frames(2);
        Assert.Equal(new[] { "Config Scene", "Outro" }, Saved().SceneOrder);
        Assert.NotSame(before, Harness.Find<ConfigurationUI>());
        Assert.Equal(new[] { "Config Scene", "Outro" }, Titles("_selectedListContent"));

        Harness.Input("send ConfigurationUI SaveConfigFile");
        // A name given without an extension is saved as copy.json, byte for byte the same as
        // config.json.
        Harness.Input("pick " + Path.Combine(Harness.Home, "copy"));
        Assert.Equal(File.ReadAllText(ConfigFile), File.ReadAllText(Path.Combine(Harness.Home, "copy.json")));
    }

    [Fact]
    public void APanelShowsTheConfigAndItsHandlersAndFolderDialogSaveIt()
    {
        Harness.Start(home =>
        {
            // Blur/Set1 exists under StreamingAssets, so both relative folder picks below point at
            // real folders.
            Directory.CreateDirectory(Path.Combine(home, "StreamingAssets", "Blur", "Set1"));
            File.WriteAllText(Path.Combine(home, "StreamingAssets", "config.json"),
                "{\"SceneOrder\":[\"Config Scene\"],\"AngleBlurConfiguration\":{\"ImageFolderPath\":\"Blur\",\"InformationScreenTitle\":\"Tilt\"}}");
        });
        Harness.Run(2f);
        Harness.Input("send \"Angle Blur Panel\" Open");
        AngleBlurConfigurationUI panel = Harness.Find<AngleBlurConfigurationUI>();
        Assert.Equal("Tilt", Child<InputField>(panel, "_informationTitle").text);
        // The stored relative "Blur" is shown as a full path under StreamingAssets.
        Assert.Equal(Path.Combine(Harness.StreamingAssets, "Blur"), Child<InputField>(panel, "_imageFolderPathInput").text);

        Harness.Input("send AngleBlurConfigurationUI OnInformationTitleChanged Lean");
        Harness.Input("send AngleBlurConfigurationUI OnDurationSliderChanged 4");
        Assert.Equal("Lean", Saved().AngleBlurConfiguration.InformationScreenTitle);
        Assert.Equal(4f, Saved().AngleBlurConfiguration.InformationScreenDuration);

        Text error = Child<Text>(panel, "_errorMsg");
        Harness.Input("send AngleBlurConfigurationUI BrowseForImageFolder");
        // The home folder lies outside StreamingAssets: the error shows and the stored "Blur"
        // stays.
        Harness.Input("pick " + Harness.Home);
        Assert.True(error.enabled);
        Assert.Equal("Blur", Saved().AngleBlurConfiguration.ImageFolderPath);
        Harness.Input("send AngleBlurConfigurationUI BrowseForImageFolder");
        // A relative pick clears the error and is saved as given.
        Harness.Input("pick Blur/Set1");
        Assert.False(error.enabled);
        Assert.Equal("Blur/Set1", Saved().AngleBlurConfiguration.ImageFolderPath);
        // The Intro panel saves an absolute path unchanged.
        Harness.Input("send IntroConfigurationUI OnImageFolderPathChanged " + Harness.Home);
        Assert.Equal(Harness.Home, Saved().IntroConfiguration.ImageFolderPath);
    }

    [Fact]
    public void PanelsShowTheStoredDurationAndKeepTheStoredTimeOfDay()
    {
        Start("{\"SceneOrder\":[\"Config Scene\"],\"AccuracyAndPrecisionConfiguration\":{\"InformationScreenDuration\":5},\"DesignGuideConfiguration\":"
              + "{\"InformationScreenDuration\":6},\"AutoScrollConfiguration\":{\"UseCircadianFilter\":true,\"UseSystemTimeOfDay\":true,\"CircadianFilterTimeOfDay\":0.25}}");
        // Each panel is paired with the duration stored for it: 5 s for Accuracy and Precision, 6
        // s for Design Guide.
        foreach ((MonoBehaviour panel, float seconds) in new (MonoBehaviour, float)[] { (Harness.Find<AccuracyAndPrecisionConfigurationUI>(), 5f), (Harness.Find<DesignGuideConfigurationUI>(), 6f) })
        {
            Child<Slider>(panel, "_durationSlider").maxValue = 30f; // the range the scene gives the slider
            panel.GetComponent<SceneConfigPanel>().Open();
            Harness.Frames(1);
            Assert.Equal(seconds, Child<Slider>(panel, "_durationSlider").value);
            // 5 is shown as "5s".
            Assert.Equal(seconds + "s", Child<Text>(panel, "_durationValue").text);
        }

        // The time of day slider reports its changes to the panel, as in the scene.
        AutoScrollConfigurationUI autoScroll = Harness.Find<AutoScrollConfigurationUI>();
        // The listener is added before Open, so any value the panel sets on opening would reach
        // its handler and be saved.
        Child<Slider>(autoScroll, "_circadianFilterTimeOfDaySlider").onValueChanged.AddListener(autoScroll.OnCircadianFilterTimeOfDaySliderChanged);
        Harness.Input("send \"Auto Scroll Panel\" Open");
        // With UseSystemTimeOfDay on, the label reads "System Time" and the stored 0.25 must
        // survive opening.
        Assert.Equal("System Time", Child<Text>(autoScroll, "_circadianFilterTimeOfDayValue").text);
        Assert.Equal(0.25f, Saved().AutoScrollConfiguration.CircadianFilterTimeOfDay);
    }

    [Fact]
    public void AFolderPickedInTheWindowsFormIsSavedRelativeToStreamingAssets()
    {
        Start("{\"SceneOrder\":[\"Config Scene\"]}");
        // ConfigFile is read before the next line changes streamingAssetsPath; afterwards it would
        // point under C:/App.
        string configFile = ConfigFile;
        Application.streamingAssetsPath = "C:/App/StreamingAssets"; // as Unity gives it on Windows; the browser answers C:\App\...
        string[] scenes = { "Computer Aided Design", "Ophthalmology", "Screen Distance Blur", "Shared Gaze", "Simulated Reality" };
        foreach (string scene in scenes)
        {
            Harness.Input("send \"" + scene + " Panel\" Open");
            SceneConfigPanel panel = Object.FindObjectsOfType<SceneConfigPanel>(true).First(p => p.name == scene + " Panel");
            // Setting the text directly fires the field's change handler with a backslash path
            // inside StreamingAssets.
            Child<InputField>(panel, "_imageFolderPathInput").text = @"C:\App\StreamingAssets\Pics\Set1";
            Assert.False(Child<Text>(panel, "_errorMsg").enabled);
        }
        Configuration saved = JsonUtility.FromJson<Configuration>(File.ReadAllText(configFile));
        // Every panel is expected to keep only the part after StreamingAssets, with the backslash
        // as given: Pics\Set1.
        Assert.All(new[] { saved.ComputerAidedDesignConfiguration.ImageFolderPath, saved.OphthalmologyConfiguration.ImageFolderPath,
            saved.ScreenDistanceBlurConfiguration.ImageFolderPath, saved.SharedGazeConfiguration.ImageFolderPath,
            saved.SimulatedRealityConfiguration.ImageFolderPath }, path => Assert.Equal(@"Pics\Set1", path));
    }

    [Fact]
    public void PublishZipsTheHomeFolderAtTheDialogsOwnFolder()
    {
        Start("{\"SceneOrder\":[\"Config Scene\",\"Intro\"]}");
        // A statistics log from an earlier run lies in persistentDataPath; the archive must leave
        // it out.
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "statistics.log"), "earlier run");
        Harness.Input("send ConfigurationUI Publish");
        // A bare file name lands in persistentDataPath, where the zip is opened next.
        Harness.Input("pick demo.zip");
        using (ZipArchive zip = ZipFile.OpenRead(Path.Combine(Application.persistentDataPath, "demo.zip")))
        {
            Assert.Contains("StreamingAssets/config.json", zip.Entries.Select(e => e.FullName));
            Assert.DoesNotContain(zip.Entries, e => e.Name == "statistics.log");
        }
        // After publishing, the saved order is expected to hold only Intro; Config Scene is no
        // longer in it.
        Assert.Equal(new[] { "Intro" }, Saved().SceneOrder);
    }
}

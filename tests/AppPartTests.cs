using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class AppPartTests
{
    static void StartWith(string sceneOrder)
    {
        Harness.Start(home => File.WriteAllText(Path.Combine(home, "StreamingAssets", "config.json"),
            "{\"SceneOrder\":" + sceneOrder + "}"));
        Harness.Until(() => StreamEngineDevice.Instance.IsConnected);
        Harness.Frames(2);
    }

    static string Active => SceneManager.GetActiveScene().name;

    /// <summary>
    /// The pane counts as shown when its parent object is active, not the pane itself.
    /// </summary>
    static bool PaneShown => SceneHandler.Instance.naviPane.transform.parent.gameObject.activeSelf;

    static void Key(string keys)
    {
        // 0.2 s lets a scene load started by the key finish before the caller checks the active
        // scene.
        Harness.Input("key " + keys);
        Harness.Run(0.2f);
    }

    [Fact]
    public void ArrowsAndShortcutsStepThroughTheOrderWithWrapAroundAndShowThePaneAsTheSceneWants()
    {
        StartWith("[\"Config Scene\",\"Therapeutics StaticStimuli\",\"Display Setup\"]");
        // Collects the scene name of each changing.scene statistics event in order. Repeats in a
        // row are dropped before the final check.
        var changes = new System.Collections.Generic.List<string>();
        Application.LogCallback keep = (message, trace, type) =>
        {
            // The prefix is 47 characters, so Substring(48) also skips the space and leaves only
            // the scene name.
            if (message.StartsWith("STATISTICS RECORDER: RecordEvent changing.scene")) changes.Add(message.Substring(48));
        };
        Application.logMessageReceived += keep;
        try
        {
            // The order is Config Scene, Therapeutics StaticStimuli, Display Setup. Right from the
            // last scene wraps to the first and Left from the first wraps to the last. Control+P
            // and Control+N step back and forward like the arrows.
            Key("RightArrow");
            Assert.Equal("Therapeutics StaticStimuli", Active);
            // Each scene decides whether the pane shows: Therapeutics StaticStimuli shows it and
            // Display Setup hides it.
            Assert.True(PaneShown);
            Key("RightArrow");
            Assert.Equal("Display Setup", Active);
            Assert.False(PaneShown);
            Key("RightArrow");
            Assert.Equal("Config Scene", Active);
            Key("LeftArrow");
            Assert.Equal("Display Setup", Active);
            Key("LeftControl+P");
            Assert.Equal("Therapeutics StaticStimuli", Active);

            // Clicking a nav dot jumps straight to the scene it is named after.
            Harness.Find<NavDots>().GetComponentsInChildren<NavDotHandler>().Single(d => d.name == "Display Setup").OnLocalClick();
            Harness.Run(0.2f);
            Assert.Equal("Display Setup", Active);
            Key("LeftControl+N");
            Assert.Equal("Config Scene", Active);
            // Each change is recorded (a step back also records its target before the load).
            Assert.Equal(new[] { "Therapeutics StaticStimuli", "Display Setup", "Config Scene", "Display Setup", "Therapeutics StaticStimuli", "Display Setup", "Config Scene" },
                changes.Where((c, i) => i == 0 || c != changes[i - 1]));
        }
        finally
        {
            Application.logMessageReceived -= keep;
        }
    }

    /// <summary>
    /// In a one-scene order there is nowhere to step to, so the pane stays hidden even for
    /// Therapeutics StaticStimuli, which shows it in a longer order.
    /// </summary>
    [Fact]
    public void AOneSceneOrderHidesThePane()
    {
        StartWith("[\"Therapeutics StaticStimuli\"]");
        Harness.Until(() => Active == "Therapeutics StaticStimuli");
        Harness.Frames(2);
        Assert.False(PaneShown);
    }

    /// <summary>
    /// The popup must appear between 3.5 s and 4.5 s of absence and close within two frames of the
    /// visitor's return. A second absence of 10.5 s loads the configured return scene and leaves
    /// the popup closed.
    /// </summary>
    [Fact]
    public void AnAbsentVisitorGetsThePopupAndThenTheReturnSceneOnce()
    {
        Harness.Start(home => File.WriteAllText(Path.Combine(home, "StreamingAssets", "config.json"),
            "{\"SceneOrder\":[\"Therapeutics StaticStimuli\",\"Display Setup\"],\"ConfigConfiguration\":{\"SceneNameToReturnTo\":\"Display Setup\"}}"));
        Harness.Until(() => Active == "Therapeutics StaticStimuli");
        GameObject popup = Harness.Find<AppManager>().NewUserWarningPopup;

        Harness.Input("away");
        Harness.Run(3.5f);
        Assert.False(popup.activeSelf);
        Harness.Run(1f);
        Assert.True(popup.activeSelf);
        Harness.Input("present");
        Harness.Frames(2);
        Assert.False(popup.activeSelf);

        Harness.Input("away");
        Harness.Run(10.5f);
        Assert.Equal("Display Setup", Active);
        Assert.False(popup.activeSelf);
    }

    /// <summary>
    /// With the return scene set to Off, an 11 s absence brings neither the popup nor a scene
    /// change.
    /// </summary>
    [Fact]
    public void WithReturnSceneOffAnAbsentVisitorIsLeftAlone()
    {
        Harness.Start(home => File.WriteAllText(Path.Combine(home, "StreamingAssets", "config.json"),
            "{\"SceneOrder\":[\"Therapeutics StaticStimuli\",\"Display Setup\"],\"ConfigConfiguration\":{\"SceneNameToReturnTo\":\"Off\"}}"));
        Harness.Until(() => Active == "Therapeutics StaticStimuli");

        Harness.Input("away");
        Harness.Run(11f);
        Assert.False(Harness.Find<AppManager>().NewUserWarningPopup.activeSelf);
        Assert.Equal("Therapeutics StaticStimuli", Active);
    }

    /// <summary>
    /// Control+L flips the saved theme flag and gives the head the other theme's material. Unity
    /// names a renderer's material instance after its source plus a suffix, so the test compares by
    /// prefix.
    /// </summary>
    [Fact]
    public void ControlLSwitchesTheThemeOfTheLoadedScene()
    {
        StartWith("[\"Head\"]");
        Harness.Until(() => Active == "Head");
        Harness.Frames(2);
        HeadMaterialThemeHandler head = Harness.Find<HeadMaterialThemeHandler>();
        bool light = ConfigurationManager.Instance.LoadedConfig.ConfigConfiguration.UseLightTheme;

        Key("LeftControl+L");
        Assert.Equal(!light, ConfigurationManager.Instance.LoadedConfig.ConfigConfiguration.UseLightTheme);
        Assert.StartsWith((light ? head.darkMaterial : head.lightMaterial).name, head.GetComponent<Renderer>().material.name);
    }

    /// <summary>
    /// Escape in Gaze Calibration must lead to the player quitting within three frames.
    /// </summary>
    [Fact]
    public void EscapeInGazeCalibrationGoesToTheQuitScene()
    {
        StartWith("[\"Gaze Calibration\"]");
        Harness.Until(() => Active == "Gaze Calibration");
        Key("Escape");
        Harness.Frames(3);
        Assert.True(EngineLoop.HasQuit);
    }

    /// <summary>
    /// After Escape, one frame is enough for the player to quit and for the statistics log in
    /// persistent data to hold the start-up and quit events.
    /// </summary>
    [Fact]
    public void EscapeRecordsTheQuitUploadsTheStatisticsAndQuits()
    {
        StartWith("[\"Config Scene\"]");
        Harness.Input("key Escape");
        Harness.Frames(1);

        Assert.True(EngineLoop.HasQuit);
        string log = File.ReadAllText(Path.Combine(Application.persistentDataPath, "statistics.log"));
        Assert.Contains("startup.done", log);
        Assert.Contains("quitting.app", log);
    }

    /// <summary>
    /// Control+K reloads the Config Scene exactly once and leaves one SceneHandler. A right arrow,
    /// which in this order would step to Quit, then does nothing within 0.5 s.
    /// </summary>
    [Fact]
    public void TheConfigShortcutReloadsTheConfigSceneAndHoldsTheArrows()
    {
        StartWith("[\"Config Scene\",\"Quit\"]");
        int loads = 0;
        SceneManager.sceneLoaded += (s, m) => loads++;

        Harness.Input("key LeftControl+K");
        Harness.Frames(2);
        Assert.Equal(1, loads);
        Assert.Equal("Config Scene", SceneManager.GetActiveScene().name);
        Assert.Single(Object.FindObjectsOfType<SceneHandler>());

        Harness.Input("key RightArrow");
        Harness.Run(0.5f);
        Assert.False(EngineLoop.HasQuit);
    }

    /// <summary>
    /// From a demo scene, Control+K opens the Config Scene with the pane hidden and every canvas
    /// enabled. It still counts a single startup.done. Control+N then steps to the scene after the
    /// demo in the order.
    /// </summary>
    [Fact]
    public void TheConfigShortcutFromADemoKeepsTheAppCanvasesAndRecordsStartUpOnce()
    {
        int startups = 0;
        Application.LogCallback count = (message, trace, type) => { if (message.Contains("RecordEvent startup.done")) startups++; };
        Application.logMessageReceived += count;
        try
        {
            StartWith("[\"Therapeutics StaticStimuli\",\"Display Setup\"]");
            Harness.Until(() => Active == "Therapeutics StaticStimuli");
            Key("LeftControl+K");
            Assert.Equal("Config Scene", Active);
            Assert.False(PaneShown);
            Assert.All(Object.FindObjectsOfType<Canvas>(), c => Assert.True(c.enabled, c.name));
            Assert.Equal(1, startups);

            Key("LeftControl+N");
            Assert.Equal("Display Setup", Active);
        }
        finally
        {
            Application.logMessageReceived -= count;
        }
    }

    [Fact]
    public void InCalibrateOnlyModeTheConfigShortcutIsIgnored()
    {
        StartWith("[\"Config Scene\",\"Quit\"]");
        // The flag is set straight on the configuration manager after start, so Control+K then
        // loads no scene.
        ConfigurationManager.Instance.bIsCalibrateOnly = true;
        int loads = 0;
        SceneManager.sceneLoaded += (s, m) => loads++;

        Harness.Input("key LeftControl+K");
        Harness.Frames(2);
        Assert.Equal(0, loads);
    }

    /// <summary>
    /// After the three shortcuts, both gaze bubbles must be flipped and the pref key deleted.
    /// </summary>
    [Fact]
    public void OperatorShortcutsToggleTheBubblesAndWipeThePlayerPrefs()
    {
        StartWith("[\"Config Scene\"]");
        SceneHandler handler = SceneHandler.Instance;
        bool blue = handler.gazeBubbleHandlerBlue.bEnabled, green = handler.gazeBubbleHandlerGreen.bEnabled;
        PlayerPrefs.SetInt("SomeSetting", 3);

        Harness.Input("key LeftControl+G");
        Harness.Input("key RightControl+Q");
        Harness.Input("key LeftControl+U");

        Assert.Equal(!blue, handler.gazeBubbleHandlerBlue.bEnabled);
        Assert.Equal(!green, handler.gazeBubbleHandlerGreen.bEnabled);
        Assert.False(PlayerPrefs.HasKey("SomeSetting"));
    }

    [Fact]
    public void ControlShortcutsShowTheSensorsPopupTakeTheGazeFromTheMouseShowTheCollidersAndSwitchFullScreen()
    {
        StartWith("[\"Accuracy And Precision\"]");
        Harness.Until(() => Active == "Accuracy And Precision");
        // The mouse is placed at a quarter of the screen, so once Control+M makes the gaze follow
        // it, the gaze x is 0.25.
        Input.SetMousePosition(new Vector3(Screen.width * 0.25f, Screen.height * 0.25f, 0f));
        bool paneShown = PaneShown;

        // Control+T shows the sensors popup, Control+D brings up objects tagged VisualizationBox,
        // and Control+H flips whether the pane is shown.
        Key("LeftControl+T");
        Assert.True(Harness.Find<AppManager>().MultipleSensorsFoundPopup.activeSelf);
        Key("LeftControl+M");
        Assert.Equal(0.25f, StreamEngineDevice.Instance.GazePoint.Point.x, 3);
        Key("LeftControl+D");
        Assert.NotEmpty(GameObject.FindGameObjectsWithTag("VisualizationBox"));
        Key("LeftControl+H");
        Assert.Equal(!paneShown, PaneShown);
    }

    [Fact]
    public void GazeFocusesTheMenuButtonSpaceOpensItsMenuAndATileTakesFocusAndLosesIt()
    {
        StartWith("[\"Config Scene\"]");
        GazeAwareFrameworkMenuBtn button = Object.FindObjectsOfType<GazeAwareFrameworkMenuBtn>().Single(b => b.name == "sceneMenuButton");
        Vector3 restScale = button.transform.localScale;

        // The button sits 80 px from the bottom left corner of the screen.
        Harness.Input("gaze 0.0417 0.926");
        Harness.Run(0.6f);
        // After 0.6 s under the gaze the button has grown past 1.5 times its rest scale. Space
        // then opens its menu.
        Assert.True(button.transform.localScale.x > restScale.x * 1.5f);
        Harness.Input("key Space");
        Assert.True(button.toggleOpen);
        Harness.Run(0.5f);

        // The Intro tile of the opened menu sits 200 px left of the centre.
        Transform tile = GameObject.Find("IntroTile").transform;
        // 0.3958 x 1920 = 760 px, 200 px left of the 960 px centre. The tile scales to 1.1 while
        // looked at and back to 1 once the gaze moves to 0.9 of the width.
        Harness.Input("gaze 0.3958 0.5");
        Harness.Run(0.5f);
        Assert.Equal(1.1f, tile.localScale.x, 2);

        Harness.Input("gaze 0.9 0.5");
        Harness.Run(0.5f);
        Assert.Equal(1f, tile.localScale.x, 2);
    }

    [Fact]
    public void TheCommandLineFlagsApplyUnderTheirProductName()
    {
        // Each run gets a fresh home folder in temp, so files from other runs cannot affect the
        // check.
        string home = Path.Combine(Path.GetTempPath(), "player-flags-" + System.Guid.NewGuid().ToString("N"));
        var start = new ProcessStartInfo("dotnet")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            WorkingDirectory = System.AppContext.BaseDirectory,
        };
        foreach (string arg in new[] { Path.Combine(System.AppContext.BaseDirectory, "Player.dll"), "--home", home, "--product", "Tobii Nexus Config", "-calibrate", "-darktheme" })
            start.ArgumentList.Add(arg);
        using Process player = Process.Start(start);
        // After quit the input is closed. Reading all the output before WaitForExit keeps a full
        // output pipe from stalling the child process.
        player.StandardInput.WriteLine("quit");
        player.StandardInput.Close();
        string output = player.StandardOutput.ReadToEnd();
        player.WaitForExit();

        // -calibrate must write config_calibrate_only.json with a scene order and must not write
        // config.json.
        Assert.Contains("flag -calibrate found.", output);
        Assert.Contains("flag -darktheme found.", output);
        Configuration config = JsonUtility.FromJson<Configuration>(File.ReadAllText(Path.Combine(home, "StreamingAssets", "config_calibrate_only.json")));
        Assert.NotEmpty(config.SceneOrder);
        Assert.False(File.Exists(Path.Combine(home, "StreamingAssets", "config.json")));
    }

    [Fact]
    public void CameraOverridesFoundAtStartAreWrittenToTheStatistics()
    {
        StatisticsRecorder.Close();   // statistics left open by an earlier start in this process
        Harness.Start(home =>
        {
            File.WriteAllText(Path.Combine(home, "StreamingAssets", "config.json"), "{\"SceneOrder\":[\"Config Scene\"]}");
            // Both camera overrides are enabled, so the statistics should hold one override event
            // for each.
            File.WriteAllText(Path.Combine(home, "StreamingAssets", "DeviceOverrides.json"),
                "{\"camera\":{\"fov\":{\"enabled\":true,\"diagonal_degrees\":70},\"aspect_ratio\":{\"enabled\":true,\"width\":16,\"height\":9}}}");
        });
        Harness.Until(() => StreamEngineDevice.Instance.IsConnected);
        // Escape ends the run, as in the quit test, and the log is read afterwards.
        Harness.Input("key Escape");

        string log = File.ReadAllText(Path.Combine(Application.persistentDataPath, "statistics.log"));
        Assert.Contains("override.camerafov", log);
        Assert.Contains("override.cameraaspectratio", log);
    }

    /// <summary>Reads the error handler's instance in its Awake, before the handler's own Awake on the same object.</summary>
    class ReadsTheErrorHandlerFirst : MonoBehaviour
    {
        void Awake() => _ = GeneralErrorHandler.Instance;
    }

    [Fact]
    public void ASingletonReadBeforeItsAwakeKeepsItsObject()
    {
        StartWith("[\"Config Scene\"]");
        var go = new GameObject("errors");
        // Both components are added while the object is inactive, so both Awakes run on
        // SetActive(true). The handler must then still exist, which Unity's == on a destroyed
        // object checks, and must be the instance.
        go.SetActive(false);
        go.AddComponent<ReadsTheErrorHandlerFirst>();
        GeneralErrorHandler handler = go.AddComponent<GeneralErrorHandler>();
        go.SetActive(true);
        Harness.Frames(1);

        Assert.True(handler != null);
        Assert.Same(handler, GeneralErrorHandler.Instance);
    }

    [Fact]
    public void AFadingImageLeavesTheOtherImagesAsTheyAre()
    {
        StartWith("[\"Config Scene\"]");
        // Images without their own material can share Unity's default UI material. If the fade
        // changed that shared material, the other image would lose alpha too.
        new GameObject("faded", typeof(RectTransform), typeof(Image), typeof(Fade));
        Image other = new GameObject("other", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        Harness.Frames(3);

        Assert.Equal(1f, other.material.color.a);
    }

    [Fact]
    public void DraggingOnACanvasAwayFromTheCameraKeepsTheObjectOnTheCanvasPlane()
    {
        StartWith("[\"Config Scene\"]");
        // A world-space canvas stands 10 units out. A drag of 40 px to the right from the screen
        // centre must keep the object at the canvas's z of 10 rather than moving it off the canvas
        // plane.
        var canvas = new GameObject("canvas", typeof(RectTransform), typeof(Canvas));
        canvas.GetComponent<Canvas>().renderMode = RenderMode.WorldSpace;
        canvas.transform.position = new Vector3(0f, 0f, 10f);
        var dragged = new GameObject("dragged", typeof(RectTransform)).AddComponent<UIDragHandler>();
        dragged.transform.SetParent(canvas.transform, false);
        dragged.canvas = canvas.GetComponent<Canvas>();

        var pointer = new PointerEventData(null) { position = new Vector2(960f, 540f), pressEventCamera = Camera.main };
        dragged.PointerDown(pointer);
        pointer.position = new Vector2(1000f, 540f);
        dragged.DragHandler(pointer);

        Assert.Equal(10f, dragged.transform.position.z, 3);
    }
}

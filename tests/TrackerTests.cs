/*
 * Exercises StreamEngineDevice against a simulated visitor. It covers the gaze, head and presence
 * the device reports, the mouse substitute, the webcam path with a forced nexus or no listed
 * device, and licence details. It also covers display settings round-tripped through a JSON file,
 * the one-point offset, gaze noise and a few helper types. Tests set SimulatedVisitor fields and
 * then step frames so the device reads the new values. WithLog collects every logged message under
 * a lock, and Logged searches the collected messages for a substring.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using TMPro;
using Tobii;
using Tobii.StreamEngine;
using TobiiLicenseManagement;
using UnityEngine;
using Xunit;

public class TrackerTests
{
    /// <summary>
    /// Starts the player with an optional step that prepares the home folder, and returns once the
    /// singleton device reports a connection.
    /// </summary>
    static StreamEngineDevice Connect(System.Action<string> prepare = null)
    {
        Harness.Start(prepare);
        StreamEngineDevice device = StreamEngineDevice.Instance;
        Harness.Until(() => device.IsConnected);
        return device;
    }

    [Fact]
    public void TheConnectedDeviceReportsTheVisitorsGazeHeadAndPresence()
    {
        StreamEngineDevice device = Connect();
        // The listeners keep the last value each event raised, so the event payloads can be
        // compared with the device's properties.
        Tobii_GazePoint raised = default;
        Tobii_GazeData data = default;
        device.OnTobiiGazePoint.AddListener(p => raised = p);
        device.OnTobiiGazeData.AddListener(d => data = d);
        SimulatedVisitor.GazeX = 0.25f;
        SimulatedVisitor.GazeY = 0.75f;
        SimulatedVisitor.HeadX = 10f;
        SimulatedVisitor.HeadY = 20f;
        SimulatedVisitor.HeadZ = 650f;
        // Three frames let the new visitor values reach every reported stream.
        Harness.Frames(3);

        Assert.True(device.GazePoint.IsValid);
        Assert.Equal(0.25f, device.GazePoint.Point.x, 3);
        Assert.Equal(0.75f, device.GazePoint.Point.y, 3);
        Assert.Equal(device.GazePoint.Point, raised.Point);
        // With no one-point offset set, the responsive gaze point matches the plain one.
        Assert.Equal(0.25f, device.ResponsiveGazePoint.Point.x, 3);
        Assert.True(data.IsValid);
        Assert.Equal(0.25f, data.Point.x, 3);
        // The head z of 650 is read from the head pose, and the head x of 10 from the gaze origin
        // centre.
        Assert.Equal(650f, device.HeadPose.Position.z, 1);
        Assert.Equal(10f, device.GazeOrigin.Center.x, 1);
        Assert.Equal(tobii_presence_status_t.TOBII_PRESENCE_STATUS_PRESENT, device.PresenceStatus.status);

        // A visitor who is away makes the gaze invalid and the presence status AWAY.
        SimulatedVisitor.Present = false;
        Harness.Frames(3);
        Assert.False(device.GazePoint.IsValid);
        Assert.Equal(tobii_presence_status_t.TOBII_PRESENCE_STATUS_AWAY, device.PresenceStatus.status);
    }

    [Fact]
    public void TheMouseSubstituteTakesTheGazeFromTheMouse()
    {
        StreamEngineDevice device = Connect();
        device.UseMouseSubstitute = true;
        // The mouse at a quarter of the width and height gives x 0.25 and y 0.75, because screen y
        // runs up from the bottom while gaze y gives 1 - 0.25.
        Input.SetMousePosition(new Vector3(Screen.width * 0.25f, Screen.height * 0.25f, 0f));
        Harness.Frames(2);

        Assert.Equal(0.25f, device.GazePoint.Point.x, 3);
        Assert.Equal(0.75f, device.GazePoint.Point.y, 3);
    }

    static void WriteAsset(string home, string file, string json) => File.WriteAllText(Path.Combine(home, "StreamingAssets", file), json);

    /// <summary>
    /// Starts on the Config Scene with ForceNexus set, which sends the device down the webcam path.
    /// </summary>
    const string ForceNexusConfig = "{\"SceneOrder\":[\"Config Scene\"],\"ConfigConfiguration\":{\"ForceNexus\":true}}";

    /// <summary>Runs the steps with the list of the messages logged so far.</summary>
    static void WithLog(System.Action<List<string>> steps)
    {
        var log = new List<string>();
        // Adds and searches both take the lock on the list.
        Application.LogCallback keep = (message, trace, type) => { lock (log) log.Add(message); };
        Application.logMessageReceived += keep;
        try { steps(log); }
        finally { Application.logMessageReceived -= keep; }
    }

    static bool Logged(List<string> log, string text) { lock (log) return log.Exists(l => l.Contains(text)); }

    [Fact]
    public void WithForceNexusTheWebcamIsChosenAndCapturedAndTheDeviceStopsAtItsMissingLicence() => WithLog(log =>
    {
        Harness.Start(home => WriteAsset(home, "config.json", ForceNexusConfig));
        StreamEngineDevice device = StreamEngineDevice.Instance;
        // The webcam's frames come at 30 a second, real time.
        Harness.Until(() => { Thread.Sleep(5); return device.FrameRatesString.StartsWith("Frames arriving: ") && !device.FrameRatesString.StartsWith("Frames arriving: 0"); });

        // The webcam dropdown is left at index 1.
        Assert.Equal(1, device.dropDownWebcamList.value);
        // Creating the device context on the RGB url fails, the device stays unconnected and
        // startup never logs that it is done.
        Assert.True(Logged(log, "Failed to create device context TOBII_ERROR_CONNECTION_FAILED url RGB"));
        Assert.False(device.IsConnected);
        Assert.False(Logged(log, "startup.done"));
    });

    [Fact]
    public void WithoutADeviceTheWebcamPathIsTaken() => WithLog(log =>
    {
        // With no tracker listed, the device takes the webcam path without showing a warning
        // popup.
        Harness.Start(_ => SimulatedVisitor.DeviceListed = false);
        Harness.Until(() => Logged(log, "url RGB"));

        Assert.Equal(1, StreamEngineDevice.Instance.dropDownWebcamList.value);
        Assert.Null(StreamEngineDevice.Instance.GetComponentInChildren<DefaultWarningPopupHandler>());
    });

    [Fact]
    public void AForcedCameraIndexOutOfRangeWarnsAndTakesTheFirstCamera() => WithLog(log =>
    {
        Harness.Start(home =>
        {
            WriteAsset(home, "config.json", ForceNexusConfig);
            // The device overrides force camera index 5.
            WriteAsset(home, "DeviceOverrides.json", "{\"camera\":{\"camera_index\":{\"enabled\":true,\"index\":5}}}");
        });
        StreamEngineDevice device = StreamEngineDevice.Instance;
        // Once the webcam is listed, a second camera beside it.
        Harness.Frames(1);
        // A second option added after the first frame gives two cameras, so index 5 is out of
        // range and the warning reports 2.
        device.dropDownWebcamList.options.Add(new TMP_Dropdown.OptionData("Second webcam"));
        Harness.Until(() => Logged(log, "url RGB"));

        Assert.True(Logged(log, "Forced camera index 5 is out of range. Available cameras: 2."));
        Assert.Equal(1, device.dropDownWebcamList.value);
    });

    [Fact]
    public void WithoutALicenceTheDeviceConnectsAndTheDetailsWindowShowsNothingFound()
    {
        StreamEngineDevice device = Connect();

        // Without a licence, no days are left and there is no valid-to date.
        Assert.Equal(0, device.tobiiLicenseReader.daysLeft);
        Assert.Null(device.tobiiLicenseReader.text_ValidTo);

        // Ctrl+Y opens the licence details window as a child of the device.
        Harness.Input("key LeftControl+Y");
        Harness.Frames(1);
        LicenseDetailsWindowHandler window = device.GetComponentInChildren<LicenseDetailsWindowHandler>();
        Assert.NotNull(window);
        Assert.Contains(window.GetComponentsInChildren<TMP_Text>(), t => t.text == device.tobiiLicenseReader.text_LicenseFilename);
    }

    [Fact]
    public void DisplaySettingsAreWrittenToAFileAndReadBack()
    {
        // SaveDSDataToJSON makes the device write DisplaySettings.json after it connects.
        StreamEngineDevice device = Connect(home => File.WriteAllText(Path.Combine(home, "StreamingAssets", "config.json"),
            "{\"SceneOrder\":[\"Config Scene\"],\"DisplaySetupConfiguration\":{\"SaveDSDataToJSON\":true}}"));
        string file = Path.Combine(Harness.StreamingAssets, "DisplaySettings.json");
        Harness.Until(() => File.Exists(file));
        // Waits for the write to finish before the file is overwritten.
        Harness.AwaitDisplaySettingsTask();

        // Corners are in millimetres; top right is not given.
        File.WriteAllText(file, "{\"top_left_mm_xyz\":{\"x\":-250,\"y\":300,\"z\":10},\"top_right_mm_xyz\":{\"x\":250,\"y\":300,\"z\":10},\"bottom_left_mm_xyz\":{\"x\":-250,\"y\":20,\"z\":0}}");
        device.SetDisplaySettingsFromJSON(new Tobii.ReferenceBool(false), file);
        // The tracker's corners are read back until top-left y reaches 0.3, which is 300 mm in
        // metres.
        Harness.Until(() => { device.GetTrackerDisplaySettings(out Vector3 tl, out _, out _); return Mathf.Approximately(tl.y, 0.3f); });

        device.GetTrackerDisplaySettings(out Vector3 topLeft, out Vector3 topRight, out Vector3 bottomLeft);
        // Read back in metres with x negated: -250 mm gives 0.25, 250 gives -0.25, and z 10 gives
        // 0.01.
        Assert.Equal(new Vector3(0.25f, 0.3f, 0.01f), topLeft);
        Assert.Equal(new Vector3(-0.25f, 0.3f, 0.01f), topRight);
        Assert.Equal(new Vector3(0.25f, 0.02f, 0f), bottomLeft);

        // A file that doesn't exist leaves the corners set before unchanged.
        device.SetDisplaySettingsFromJSON(new Tobii.ReferenceBool(false), Path.Combine(Harness.Home, "missing.json"));
        Harness.Frames(2);
        device.GetTrackerDisplaySettings(out Vector3 unchanged, out _, out _);
        Assert.Equal(topLeft, unchanged);
    }

    [Fact]
    public void TheOnePointOffsetAndTheNoiseMoveOnlyTheResponsiveGazePoint()
    {
        StreamEngineDevice device = Connect();
        Harness.Frames(2);

        // With the gaze at 0.5, an offset whose x is 0.45 moves the responsive x to 0.45 and
        // leaves the plain gaze point at 0.5.
        device.SetOnePointCalibrationOffset(new Vector2(0.45f, 0.5f));
        Harness.Frames(2);
        Assert.Equal(0.45f, device.ResponsiveGazePoint.Point.x, 3);
        Assert.Equal(0.5f, device.GazePoint.Point.x, 3);

        // A far-off offset of 0.95 leaves the responsive point where the last offset put it.
        device.SetOnePointCalibrationOffset(new Vector2(0.95f, 0.95f));
        Harness.Frames(2);
        Assert.Equal(0.45f, device.ResponsiveGazePoint.Point.x, 3);

        // Noise at 99 must push the responsive y more than 0.01 from 0.5 in at least one of ten
        // frames.
        device.SetPercentileNoise(99f);
        float spread = 0f;
        for (int i = 0; i < 10; i++)
        {
            Harness.Frames(1);
            spread = Mathf.Max(spread, Mathf.Abs(device.ResponsiveGazePoint.Point.y - 0.5f));
        }
        Assert.True(spread > 0.01f);
    }

    [Fact]
    public void ATrackerThatFailsWhileItsTypeIsProbedIsStillListedAndConnected()
    {
        // The tracker is gone while it is probed and back when it is connected.
        Application.LogCallback unplug = (message, trace, type) =>
        {
            // The tracker vanishes once a device has connected for probing and comes back when the
            // connection fails, so the second connection finds it again.
            if (message.StartsWith("Connected device: ")) SimulatedVisitor.DeviceListed = false;
            if (message.StartsWith("Failed to connect to tracker")) SimulatedVisitor.DeviceListed = true;
        };
        Application.logMessageReceived += unplug;
        try
        {
            StreamEngineDevice device = Connect();
            // The tracker appears exactly once in the device list.
            Assert.Single(device.dropDownList.options);
        }
        finally
        {
            Application.logMessageReceived -= unplug;
        }
    }

    [Fact]
    public void ARepeatedTimestampKeepsTheTobiiDeltaTime()
    {
        Connect();
        var time = new GameObject("time").AddComponent<ExternalTimeManager>();
        // The same timestamp twice must not zero the delta: it stays one harness frame, to four
        // decimals.
        time.ReceiveExternalTimestamp(1000);
        time.ReceiveExternalTimestamp(1000);
        Harness.Frames(1);

        Assert.Equal(Harness.Frame, time.GetTobiiDeltaTime(), 4);
    }

    [Fact]
    public void AReferenceBoolIsNotEqualToNull()
    {
        var value = new ReferenceBool(true);
        // The overloaded equality must treat a ReferenceBool instance as non-null in both
        // directions.
        Assert.False(value == null);
        Assert.True(value != null);
    }

    [Fact]
    public void ABlinkKeepsTheFocusOfTheStreamsGazeRay()
    {
        Connect();
        // The scene's own G2OMHandler is switched off so only the handling added here drives
        // focus.
        Harness.Find<G2OMHandler>().enabled = false;
        var target = new GameObject("target", typeof(BoxCollider), typeof(GazeFocusable));
        // A 5 x 5 box 10 units ahead, where the straight-ahead gaze ray hits it.
        target.transform.position = new Vector3(0f, 0f, 10f);
        target.GetComponent<BoxCollider>().size = new Vector3(5f, 5f, 1f);
        var streams = new GameObject("streams", typeof(StreamGazePoint));
        G2OHandling handling = streams.AddComponent<G2OHandling>();
        // The private stream field is set by reflection because the component is added in code.
        typeof(G2OHandling).GetField("streamGazePoint", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(handling, streams.GetComponent<StreamGazePoint>());

        Harness.Frames(3);
        Assert.True(target.GetComponent<GazeFocusable>().HasFocus);
        // Both eyes shut for three frames must not take the focus off the target.
        SimulatedVisitor.LeftEyeOpenness = SimulatedVisitor.RightEyeOpenness = 0f;
        Harness.Frames(3);
        Assert.True(target.GetComponent<GazeFocusable>().HasFocus);
    }
}

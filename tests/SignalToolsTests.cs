using System;
using System.Collections.Generic;
using System.IO;
using Tobii.StreamEngine;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The signal tools sit in the Design Guide: the IVT view under its IVT toolbar, the eye-openness
// images under its eye-openness panel, the eyes in the track box and the frame-rate text beside them.
// Its help popup writes the display and camera override file that the tracker connection reads.
public class SignalToolsTests
{
    const string OverrideFile = "display_and_camera_config_override.json";

    /// <summary>Starts the player on the Design Guide; an override text is written to the display and camera override file first.</summary>
    static void Open(string overrideText = null, long trackerClockAtStartUs = 0)
    {
        Harness.Start(home =>
        {
            SimulatedVisitor.SystemClockAtStartUs = trackerClockAtStartUs;
            File.WriteAllText(Path.Combine(home, "StreamingAssets", "config.json"), "{\"SceneOrder\":[\"Design Guide\"]}");
            if (overrideText != null) File.WriteAllText(Path.Combine(home, "StreamingAssets", OverrideFile), overrideText);
        });
        Harness.Until(() => SceneManager.GetActiveScene().name == "Design Guide");
        Harness.Frames(2);
    }

    static T Named<T>(string name) where T : Component => GameObject.Find(name).GetComponent<T>();

    [Fact]
    public void IvtViewMeetsTheRefusedLicenceKeepsPlottingAndTheGraphShowsItsState()
    {
        var log = new List<string>();
        Application.LogCallback keep = (message, trace, type) => log.Add(message);
        Application.logMessageReceived += keep;
        try
        {
            Open();
            int refused = log.IndexOf("IVT license validation failed");
            Assert.True(refused >= 0);
            Assert.Equal("Using simple velocity-based IVT as fallback", log[refused + 1]);
            Assert.Equal(IVTHandler.EyeMovementType.Unknown, Harness.Find<IVTHandler>().GetCurrentMovementType());

            SimulatedVisitor.GazeX = 0.25f;
            SimulatedVisitor.GazeY = 0.1f;
            Harness.Run(1f);
            // (0.25, 0.1) of 1920 x 1080 is (480, 972) on the screen, (-480, 432) from the canvas centre.
            var gazeOnCanvas = new Vector2(-480f, 432f);
            Assert.True(Vector2.Distance(gazeOnCanvas, Named<RectTransform>("gazePlotMarkerUnfiltered").anchoredPosition) < 0.01f);
            Assert.True(Vector2.Distance(gazeOnCanvas, Named<RectTransform>("gazePlotMarkerFiltered").anchoredPosition) < 5f);

            // 40 columns a second: the first seconds are drawn in the unknown colour, the last column is still background.
            var graph = (Texture2D)Named<RawImage>("Graph").texture;
            Assert.Equal(Color.white, graph.GetPixel(0, 0));
            Assert.Equal(0f, graph.GetPixel(graph.width - 1, 0).a);

            Harness.Input("send IVTHandler ReinitializeIVT");
            Assert.Contains("IVT license validation failed during reinitialization.", log);
            Assert.Equal("Unknown", Named<TMP_Text>("stateText").text);
        }
        finally
        {
            Application.logMessageReceived -= keep;
        }
    }

    static void Unassign(IVTHandler ivt, string field) =>
        typeof(IVTHandler).GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(ivt, null);

    [Fact]
    public void IvtViewRunsWithEitherGazeMarkerLeftUnassigned()
    {
        Open();
        IVTHandler ivt = Harness.Find<IVTHandler>();
        Unassign(ivt, "gazePlotMarkerUnfiltered");
        SimulatedVisitor.GazeX = 0.75f;
        SimulatedVisitor.GazeY = 0.9f;
        Harness.Run(1f);
        // (0.75, 0.9) is (1440, 108) on the screen, (480, -432) from the canvas centre.
        Assert.True(Vector2.Distance(new Vector2(480f, -432f), Named<RectTransform>("gazePlotMarkerFiltered").anchoredPosition) < 5f);

        Unassign(ivt, "gazePlotMarkerFiltered");
        Harness.Input("send IVTHandler ReinitializeIVT");
        Assert.Equal("Unknown", Named<TMP_Text>("stateText").text);
    }

    [Fact]
    public void IvtFilteredMarkerFollowsTheGazeOnAMachineRunningForAWeek()
    {
        Open(trackerClockAtStartUs: 7L * 24 * 3600 * 1_000_000);
        SimulatedVisitor.GazeX = 0.25f;
        SimulatedVisitor.GazeY = 0.1f;
        Harness.Run(1f);
        RectTransform marker = Named<RectTransform>("gazePlotMarkerFiltered");
        Assert.True(Vector2.Distance(new Vector2(-480f, 432f), marker.anchoredPosition) < 5f);
        // A gaze moving on every sample moves the marker on every sample.
        for (int i = 0; i < 4; i++)
        {
            Vector2 at = marker.anchoredPosition;
            SimulatedVisitor.GazeX += 0.02f;
            Harness.Frames(1);
            Assert.NotEqual(at, marker.anchoredPosition);
        }
    }

    [Fact]
    public void EyesInTheTrackBoxFollowTheEyePositions()
    {
        Open();
        RectTransform left = Named<RectTransform>("LeftEye"), right = Named<RectTransform>("RightEye");
        Vector2 leftAt = left.anchoredPosition, rightAt = right.anchoredPosition;
        Assert.True(leftAt.x < 0f && rightAt.x > 0f);

        SimulatedVisitor.HeadX = 50f;
        SimulatedVisitor.HeadY = 30f;
        Harness.Frames(3);
        Vector2 moved = left.anchoredPosition - leftAt;
        Assert.True(moved.x < -1f && moved.y > 1f);
        Assert.True(Vector2.Distance(moved, right.anchoredPosition - rightAt) < 0.01f);

        // An eye that is lost leaves both where they were.
        SimulatedVisitor.RightEyeOpenness = 0f;
        SimulatedVisitor.HeadX = 0f;
        Harness.Frames(3);
        Assert.Equal(leftAt + moved, left.anchoredPosition);
    }

    [Fact]
    public void EyeOpennessPicksTheImageOfEachEye()
    {
        Open();
        Assert.True(Harness.Find<HandleDesignGuideUI>().eyeOpennessPanel.activeInHierarchy);

        // 1 - openness / 13 mm over four images: a fully open eye shows the first, 40 % open shows floor(0.6 * 3).
        SimulatedVisitor.LeftEyeOpenness = 0.4f;
        Harness.Run(1f);
        Assert.Equal("eyeOpenness1", Named<Image>("LeftOpenness").sprite.name);
        Assert.Equal("eyeOpenness0", Named<Image>("RightOpenness").sprite.name);

        // Nobody there: the openness is invalid and the last image stays.
        Harness.Input("away");
        Harness.Run(1f);
        Assert.Equal("eyeOpenness1", Named<Image>("LeftOpenness").sprite.name);
    }

    [Fact]
    public void FrameRateTextCountsTheFrames()
    {
        Open();
        Harness.Run(2f);
        Assert.Equal("FPS: 60", Named<Text>("fpsText").text);
    }

    [Fact]
    public void TheHelpPopupsJsonButtonWritesTheOverrideFileWhoseDisplayTheNextStartSetsOnTheTracker()
    {
        Open();
        Harness.Find<HandleDesignGuideUI>().OnHelpButtonPressed();
        Harness.Frames(2);
        Harness.Find<DesignGuideHelpPopup>().OnJSONButtonPressed();
        string written = File.ReadAllText(Path.Combine(Harness.StreamingAssets, OverrideFile));
        DisplayAndCameraConfigOverride corners = JsonUtility.FromJson<DisplayAndCameraConfigOverride>(written);

        Open(written);
        tobii_display_area_t onTracker = default;
        // The display area is set on a worker thread: give it real time between frames.
        Harness.Until(() =>
        {
            System.Threading.Thread.Sleep(1);
            Interop.tobii_get_display_area(StreamEngineDevice.Instance.Device, out onTracker);
            return new Vector3(onTracker.top_left_mm_xyz.x, onTracker.top_left_mm_xyz.y, onTracker.top_left_mm_xyz.z) == corners.top_left_mm_xyz.ToUnityVector3();
        });
        Assert.Equal(corners.bottom_left_mm_xyz.ToUnityVector3(), new Vector3(onTracker.bottom_left_mm_xyz.x, onTracker.bottom_left_mm_xyz.y, onTracker.bottom_left_mm_xyz.z));
    }

    [Fact]
    public void AnOverrideFileWithoutCornersStillStartsWithItsCameraAndZeroCorners()
    {
        Open("{\"camera_fov\":60}");
        DisplayAndCameraConfigOverride read = StreamEngineDevice.Instance.displayAndCameraConfigOverride;
        Assert.Equal(60f, read.camera_fov);
        Assert.Equal(Vector3.zero, read.bottom_left_mm_xyz.ToUnityVector3());
    }
}

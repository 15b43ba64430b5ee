using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Tobii.StreamEngine;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The signal tools sit in scenes of other areas (the IVT toolbar and the eye-openness panel are the
// Design Guide's), so each test adds a scene holding the tool to the build list and starts in it.
public class SignalToolsTests
{
    static void Open(string content)
    {
        Harness.Start(home => File.WriteAllText(Path.Combine(home, "StreamingAssets", "config.json"), "{\"SceneOrder\":[\"Signal Tools\"]}"));
        SceneManager.LoadBuildList(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "scenes", "00-app.txt")) + "\nscene Signal Tools\n" + content);
        Harness.Until(() => SceneManager.GetActiveScene().name == "Signal Tools");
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
            Open("  gazePlotCanvas: Canvas\n    IVT: IVTHandler\n    image: Image\n    stateText: TextMeshProUGUI\n" +
                 "    gazePlotMarkerFiltered: Image\n    gazePlotMarkerUnfiltered: Image\n    Graph: RawImage, FixationSaccadeGraph\n");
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

            // 40 columns a second: the first second is drawn in the unknown colour, the rest is still background.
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

    [Fact]
    public void EyesInTheTrackBoxFollowTheEyePositions()
    {
        Open("  Canvas: Canvas\n    TrackBox: Image\n      .sizeDelta = (400, 300)\n      LeftEye: EyeInTrackboxHandler, Image\n" +
             "      RightEye: EyeInTrackboxHandler, Image\n        .isLeftEye = false\n");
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
        Open("  Canvas: Canvas\n    Eyes:\n      .active = false\n      LeftOpenness: Image, EyeOpenessImageSequenceHandler\n" +
             "      RightOpenness: Image, EyeOpenessImageSequenceHandler\n        .useLeft = false\n");
        var sprites = new Sprite[5];
        for (int i = 0; i < sprites.Length; i++) sprites[i] = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero);
        FieldInfo images = typeof(EyeOpenessImageSequenceHandler).GetField("eyeOpenessImages", BindingFlags.NonPublic | BindingFlags.Instance);
        foreach (var handler in UnityEngine.Object.FindObjectsOfType<EyeOpenessImageSequenceHandler>(true)) images.SetValue(handler, sprites);
        Harness.Find<EyeOpenessImageSequenceHandler>().transform.parent.gameObject.SetActive(true);

        // 1 - openness / 13 mm: a fully open eye shows the first image, 40 % open shows floor(0.6 * 4).
        SimulatedVisitor.LeftEyeOpenness = 0.4f;
        Harness.Run(1f);
        Assert.Same(sprites[2], Named<Image>("LeftOpenness").sprite);
        Assert.Same(sprites[0], Named<Image>("RightOpenness").sprite);

        // Nobody there: the openness is invalid and the last image stays.
        Harness.Input("away");
        Harness.Run(1f);
        Assert.Same(sprites[2], Named<Image>("LeftOpenness").sprite);
    }

    [Fact]
    public void FrameRateTextCountsTheFrames()
    {
        Open("  Canvas: Canvas\n    fpsText: Text\n    FPS: FPStoText\n");
        Harness.Run(2f);
        Assert.Equal("FPS: 60", Named<Text>("fpsText").text);
    }
}

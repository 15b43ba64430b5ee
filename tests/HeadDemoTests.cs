/*
 * Starts the player directly in one demo scene and checks how that scene reacts to simulated head
 * pose, gaze and keys. Load writes a config.json whose SceneOrder holds just that scene plus
 * optional sections, resets the process-wide Game Integration state, waits until the scene is
 * active and runs two more frames. Head input lines map, in these tests, 100 to 0.1 world units
 * with z negated for the camera, as the Fridge test shows. Gaze lines take screen fractions, and
 * "away" removes the simulated visitor. Private fields are reached through reflection where a
 * scene keeps its state hidden.
 */
using System.IO;
using System.Linq;
using Tobii.GameIntegration.Net;
using Tobii.StreamEngine;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class HeadDemoTests
{
    /// <summary>Starts the player with the scene first in SceneOrder (and the given config sections) and waits until it runs.</summary>
    static void Load(string scene, string sections = "", System.Action<string> files = null)
    {
        Harness.Start(home =>
        {
            string assets = Path.Combine(home, "StreamingAssets");
            files?.Invoke(assets);
            // Load("Fridge") writes {"SceneOrder":["Fridge"]}.
            File.WriteAllText(Path.Combine(assets, "config.json"), "{\"SceneOrder\":[\"" + scene + "\"]" + sections + "}");
        });
        // Game Integration is one per process: undo what an earlier test left (pause, its blend, the default pose, settings).
        TobiiGameIntegrationApi.ExtendedViewUnPause(0f);
        // Without these resets, a pose or settings left by an earlier test would carry over into
        // this one.
        TobiiGameIntegrationApi.ResetExtendedViewDefaultHeadPose();
        TobiiGameIntegrationApi.UpdateExtendedViewSettings(TobiiGameIntegrationApi.GetDefaultExtendedViewSettings());
        // Until fails the test if the scene is not active within ten seconds.
        Harness.Until(() => SceneManager.GetActiveScene().name == scene);
        Harness.Frames(2);
    }

    /// <summary>The loaded scene's object of that name, active or not.</summary>
    static Transform Named(string name) =>
        Object.FindObjectsOfType<Transform>(true).First(t => t.name == name && t.gameObject.scene == SceneManager.GetActiveScene());

    /// <summary>
    /// Passes only when the distance is strictly below the tolerance, 0.01 by default.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f) =>
        Assert.True(Vector3.Distance(expected, actual) < tolerance, expected + " expected, " + actual + " found");

    /// <summary>
    /// Writes a blank PNG of the given size, creating the folder first so nested paths work.
    /// </summary>
    static void Image(string path, int width, int height)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, new Texture2D(width, height).EncodeToPNG());
    }

    [Fact]
    public void FridgeCameraFollowsTheHead()
    {
        Load("Fridge");
        Harness.Input("head 100 -50 500");
        Harness.Run(2f);

        // Head (100, -50, 500) becomes camera (0.1, -0.05, -0.5).
        Near(new Vector3(0.1f, -0.05f, -0.5f), Named("camera").position);
    }

    [Fact]
    public void HeadZoomZoomsTheConfiguredImageByHeadDistanceAndPansTowardTheGaze()
    {
        Load("Head Zoom", ",\"HeadZoomConfiguration\":{\"ImagePath\":\"zoom.png\",\"InformationScreenTitle\":\"Lean in\",\"InformationScreenDuration\":1}",
            assets => Image(Path.Combine(assets, "zoom.png"), 400, 200));
        RawImage image = Harness.Find<HeadZoom>().GetComponent<RawImage>();
        Assert.Equal(400, image.texture.width);
        // Checked to one decimal place, as the precision argument of Assert.Equal sets.
        Assert.Equal(960f, image.rectTransform.sizeDelta.y, 1);
        Assert.Equal("Lean in", Harness.Find<HeadZoomInfoScreen>().transform.Find("_title").GetComponent<Text>().text);

        Harness.Input("head 0 0 500");
        Harness.Input("gaze 0.9 0.5");
        Harness.Run(3f);
        // At 500 the zoom lies between 5.6 and 6. A gaze at 0.9 pans the image left, and after 3 s
        // the one-second info screen is gone.
        Assert.InRange(image.transform.localScale.x, 5.6f, 6f);
        Assert.True(image.rectTransform.anchoredPosition.x < -100f);
        Assert.False(Harness.Find<HeadZoomInfoScreen>().gameObject.activeSelf);

        Harness.Input("head 0 0 800");
        Harness.Run(3f);
        // At 800 the zoom is back to 1 and the image is centred.
        Assert.Equal(1f, image.transform.localScale.x, 1);
        Assert.Equal(0f, image.rectTransform.anchoredPosition.x, 0);
    }

    [Fact]
    public void HeadZoomIsClampedToTenAndIgnoresSmallChanges()
    {
        Load("Head Zoom", ",\"HeadZoomConfiguration\":{\"ImagePath\":\"zoom.png\"}", assets => Image(Path.Combine(assets, "zoom.png"), 40, 20));
        Transform image = Harness.Find<HeadPoseZoom>().transform;

        // At 300 the zoom is clamped to 10.
        Harness.Input("head 0 0 300");
        Harness.Run(3f);
        Assert.Equal(10f, image.localScale.x, 1);

        Harness.Input("head 0 0 500");
        Harness.Run(3f);
        float steady = image.localScale.x;
        // A 5-unit change leaves the scale unchanged to three decimals, while the 50-unit change
        // below moves it to between 4 and 4.35.
        Harness.Input("head 0 0 505");
        Harness.Run(3f);
        Assert.Equal(steady, image.localScale.x, 3);
        Harness.Input("head 0 0 550");
        Harness.Run(3f);
        Assert.InRange(image.localScale.x, 4f, 4.35f);
    }

    [Fact]
    public void AngleBlurBlursWithTheSidewaysHeadOffset()
    {
        Load("Angle Blur");
        var blur = Harness.Find<HandleAngleBlur>();
        blur.GetComponent<UnityEngine.Rendering.Volume>().profile.TryGet(out DepthOfField depth);

        Harness.Input("head 0 0 600");
        Harness.Run(0.5f);
        // Centred, focus is 5 and alpha 1. An offset of 80 gives 1.8 and 0.818, and an offset of
        // -300 gives 0.1 and 0.09.
        Assert.Equal(5f, depth.focusDistance.value, 2);
        Assert.Equal(1f, blur.viewRenderer.material.color.a, 2);

        Harness.Input("head 80 0 600");
        Harness.Run(0.5f);
        Assert.Equal(1.8f, depth.focusDistance.value, 2);
        Assert.Equal(0.818f, blur.viewRenderer.material.color.a, 2);

        Harness.Input("head -300 0 600");
        Harness.Run(0.5f);
        Assert.Equal(0.1f, depth.focusDistance.value, 2);
        Assert.Equal(0.09f, blur.viewRenderer.material.color.a, 2);

        Harness.Input("away");
        Harness.Run(0.5f);
        // Once the visitor is gone, the last alpha is kept.
        Assert.Equal(0.09f, blur.viewRenderer.material.color.a, 2);
    }

    [Fact]
    public void ClassroomLightBlursAndWarnsByDistanceAndMixesTheAudioByGaze()
    {
        Load("Classroom Light", ",\"ClassroomLightConfiguration\":{\"UseLEDToggle\":true,\"UseAudioToggle\":true,\"FarBlurDistanceCm\":60,\"FullBlurDistanceCm\":50}");
        var blur = Harness.Find<DistanceBlurImageSequence>();
        // The sprite list is private, so it is read by reflection to compare textures by identity.
        var sprites = (System.Collections.Generic.List<Sprite>)typeof(DistanceBlurImageSequence)
            .GetField("sprites", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(blur);
        GameObject warning = Harness.Find<StayNearHead>().gameObject;
        Texture Shown() => blur.GetComponent<Renderer>().material.mainTexture;

        // With the far distance at 60 cm and the full distance at 50 cm, z 700 shows sprite 0, z
        // 530 shows sprite 2, and z 450 shows sprite 4 with the warning at z 0.25.
        Harness.Input("head 0 0 700");
        Harness.Frames(2);
        Assert.Same(sprites[0].texture, Shown());
        Assert.False(warning.activeSelf);
        Harness.Input("head 0 0 530");
        Harness.Frames(2);
        Assert.Same(sprites[2].texture, Shown());
        Harness.Input("head 0 0 450");
        Harness.Frames(2);
        Assert.Same(sprites[4].texture, Shown());
        Assert.True(warning.activeSelf);
        Assert.Equal(0.25f, warning.transform.position.z, 2);

        AudioSource voice = Named("teachersVoiceAudioSource").GetComponent<AudioSource>(), room = Named("noisyRoomAudioSource").GetComponent<AudioSource>();
        // Each gaze gets two seconds for the volumes to settle before they are checked.
        Harness.Input("gaze 0.38 0.5");
        Harness.Run(2f);
        Assert.Equal(1f, voice.volume, 2);
        Assert.Equal(0.05f, room.volume, 2);
        Harness.Input("gaze 0.75 0.75");
        Harness.Run(2f);
        Assert.Equal(0.05f, voice.volume, 2);
        Assert.False(Named("laptopLight").gameObject.activeSelf);
        Harness.Input("gaze 0.1 0.1");
        Harness.Run(2f);
        Assert.Equal(0.9f, voice.volume, 2);
        Assert.Equal(1f, room.volume, 2);
        Assert.True(Named("laptopLight").gameObject.activeSelf);
    }

    [Fact]
    public void ScreenDistanceBlurBlursTheScreenAndWarnsWhenTheHeadComesNear()
    {
        // This scene is configured through the ClassroomLightConfiguration section.
        Load("Screen Distance Blur", ",\"ClassroomLightConfiguration\":{\"FarBlurDistanceCm\":60,\"FullBlurDistanceCm\":50}");
        Renderer screen = Harness.Find<DistanceBlurImageSequence>().GetComponent<Renderer>();
        GameObject warning = Harness.Find<StayNearHead>().gameObject;

        Harness.Input("head 0 0 700");
        Harness.Frames(2);
        Texture sharp = screen.material.mainTexture;
        Assert.False(warning.activeSelf);
        Harness.Input("head 0 0 450");
        Harness.Frames(2);
        Assert.NotSame(sharp, screen.material.mainTexture);
        Assert.True(warning.activeSelf);
    }

    [Fact]
    public void GameTitlesSpawnsTheFolderImagesAtItsIntervalAndFollowsHeadAndGaze()
    {
        Load("Game Titles", ",\"GameTitlesConfiguration\":{\"ImageFolderPath\":\"Titles\",\"ImageScalingFactor\":5,\"ImageInterval\":0.5,\"ShowParticleEffect\":true}",
            assets =>
            {
                Image(Path.Combine(assets, "Titles", "a.png"), 200, 100);
                // The upper- and mixed-case extensions check that the folder's images are found
                // regardless of case.
                Image(Path.Combine(assets, "Titles", "b.PNG"), 400, 100);
                Image(Path.Combine(assets, "Titles", "c.Png"), 800, 100);
            });
        Transform handler = Harness.Find<GameTitleHandler>().transform;
        int before = handler.childCount;

        // With a 0.5 s interval, 1.1 s spawns two titles.
        Harness.Run(1.1f);
        Assert.Equal(before + 2, handler.childCount);
        var widths = new System.Collections.Generic.HashSet<float>();
        for (int i = before; i < handler.childCount; i++)
        {
            Transform quad = handler.GetChild(i).Find("Quad");
            // Each quad's width is its texture width over 2000: the 200-pixel image gives 0.1 and
            // the 400-pixel image gives 0.2.
            Assert.Equal(quad.GetComponent<Renderer>().materials[1].GetTexture("_BaseMap").width / 2000f, quad.localScale.x, 4);
            widths.Add(quad.localScale.x);
        }
        Assert.Equal(new[] { 0.1f, 0.2f }, widths.OrderBy(w => w));

        // At the 1/1000 scale, a head x of 3000 would give 3, but the camera is expected at x 1.
        Harness.Input("head 3000 0 600");
        Harness.Input("gaze 0.5 0.5");
        Harness.Run(2f);
        Transform camera = Named("camera");
        Near(new Vector3(1f, 0f, -0.6f), camera.position);
        // The gaze lamp is expected one unit in front of the camera.
        Near(camera.position + camera.forward, Named("GazeLamp").position);
    }

    [Fact]
    public void CoffeeMachineOrdersByGaze()
    {
        Load("Coffee Machine", ",\"CoffeeMachineConfiguration\":{\"UseGaze\":true,\"UseHeadpose\":true}");
        ImageSequenceButton Button(string name) => Named(name).GetComponent<ImageSequenceButton>();
        bool Shown(string name) => Named(name).gameObject.activeSelf;
        // Each look runs 1.5 s so the gaze can select what it rests on.
        void Look(float x, float y) { Harness.Input($"gaze {x} {y}"); Harness.Run(1.5f); }

        Look(0.354f, 0.37f);
        Assert.True(Shown("Coffee"));
        Assert.Equal("€04:99", Named("price").GetComponent<Text>().text);
        Assert.True(Button("paymentBtn").isEnabled);
        Look(0.354f, 0.543f);
        // Choosing Tea deselects Coffee.
        Assert.True(Shown("Tea") && !Shown("Coffee"));
        Assert.Equal("€02:49", Named("price").GetComponent<Text>().text);
        Assert.False(Button("CoffeeBtn").toggledOn);

        Look(0.5f, 0.37f);
        Assert.True(Shown("Milk"));
        Look(0.5f, 0.543f);
        Assert.True(Shown("Sugar"));
        // Looking at Milk a second time turns it off again.
        Look(0.5f, 0.37f);
        Assert.False(Shown("Milk"));

        Look(0.646f, 0.457f);
        Assert.True(Shown("PayWithCard") && Shown("Card"));
        // Once card payment is shown, the Tea button is disabled.
        Assert.False(Button("TeaBtn").isEnabled);
        // The animation event is fired directly instead of waiting for the animation to reach it.
        Named("DollyCamAnimator").GetComponent<Animator>().FireEvent("NextCustomer");
        Assert.False(Shown("AllUIElements"));
        Assert.True(Shown("ThankyouText"));
    }

    [Theory]
    [InlineData(true, true, 1.5f, 0.5f)]
    [InlineData(false, false, 0f, 0f)]
    public void CoffeeMachineHandsItsHeadAndGazeSettingsToGameIntegration(bool headpose, bool gaze, float yaw, float responsiveness)
    {
        // The bools become lowercase JSON, for example {"UseGaze":true,"UseHeadpose":true}.
        Load("Coffee Machine", $",\"CoffeeMachineConfiguration\":{{\"UseGaze\":{gaze.ToString().ToLower()},\"UseHeadpose\":{headpose.ToString().ToLower()}}}");
        ExtendedViewSettings settings = TobiiGameIntegrationApi.GetExtendedViewSettings();
        Assert.Equal(yaw, settings.HeadTracking.YawLeftDegrees.SensitivityScaling.Value);
        Assert.Equal(yaw, settings.HeadTracking.YawRightDegrees.SensitivityScaling.Value);
        Assert.Equal(responsiveness, settings.GazeHeadMix.GazeResponsiveness.Value);
        // The yaw limit is 90 whichever case runs.
        Assert.Equal(90f, settings.HeadTracking.YawLeftDegrees.Limit.Value);

        Harness.Input("head 102 0 600");
        Harness.Run(0.2f);
        // The head offset moves the extended view only when head pose is on.
        Assert.Equal(headpose ? 0.1f : 0f, Named("extendedView").localPosition.x, 3);
    }

    [Fact]
    public void ExtendedViewTurnsTheCameraWithHeadAndGazePausesRecentresAndTakesItsSettings()
    {
        Load("Extended View");
        Transform camera = Harness.Find<SimpleTGI9ExtendedView>().transform;
        // DeltaAngle turns 0..360 into -180..180, so left turns read as negative.
        float Yaw() => Mathf.DeltaAngle(0f, camera.localEulerAngles.y);

        SimulatedVisitor.HeadRotY = -0.3f;
        Harness.Run(0.5f);
        // 0.3 rad is about 17.19°; (17.19 - 1) × 1.5 × 0.8 is about 19.43°.
        Assert.Equal(0.8f * (0.3f * Mathf.Rad2Deg - 1f) * 1.5f, Yaw(), 1);
        Harness.Input("gaze 1 0.5");
        // atan(0.5 × 531.3 / 600) is about 23.9°; times 0.2 × 0.5 it adds about 2.39°, about 21.8°
        // in all, after a single frame.
        Assert.Equal(0.8f * (0.3f * Mathf.Rad2Deg - 1f) * 1.5f + 0.2f * 0.5f * Mathf.Atan(0.5f * 531.3f / 600f) * Mathf.Rad2Deg, Yaw(), 1);

        // Tab pauses: the yaw stays frozen while the head returns to 0. A second Tab resumes, and
        // the yaw then drops by more than 10°.
        Harness.Input("key Tab");
        Harness.Run(0.5f);
        float paused = Yaw();
        SimulatedVisitor.HeadRotY = 0f;
        Harness.Run(0.5f);
        Assert.Equal(paused, Yaw(), 2);
        Harness.Input("key Tab");
        Harness.Run(0.5f);
        Assert.True(Yaw() < paused - 10f);

        Harness.Input("key LeftControl+S");
        Assert.True(Named("settingsCanvas").gameObject.activeSelf);
        // Moving the slider pushes the value to Game Integration and into the matching input
        // field.
        Named("sliderHeadSensitivityYaw").GetComponent<Slider>().value = 3f;
        Assert.Equal(3f, TobiiGameIntegrationApi.GetExtendedViewSettings().HeadTracking.YawLeftDegrees.SensitivityScaling.Value);
        Assert.Equal("3", Named("inputFieldHeadSensitivityYaw").GetComponent<TMPro.TMP_InputField>().text);

        Harness.Input("gaze 0.5 0.5");
        SimulatedVisitor.HeadRotY = 0.2f;
        // Space recentres, so the current head and gaze become zero yaw.
        Harness.Input("key Space");
        Harness.Run(0.5f);
        Assert.Equal(0f, Yaw(), 1);
    }

    [Fact]
    public void ASnapPanelTurnsTheViewByTheSnapAngleInDegrees()
    {
        Load("Extended View");
        Transform pivot = Harness.Find<SimpleTGIExtendedView>().transform;

        // A gaze near the left edge focuses the snap panel.
        Harness.Input("gaze 0.03 0.5");
        Harness.Run(1f);
        Assert.True(Named("SnapLeft").GetComponent<GazeSnap>().hasFocus);
        Harness.Input("away");
        // Right after the visitor leaves, the pivot is between -20.5° and -10°; after two more
        // seconds it is back at 0 and the focus is gone.
        Assert.InRange(Mathf.DeltaAngle(0f, pivot.localEulerAngles.y), -20.5f, -10f);
        Harness.Run(2f);
        Assert.Equal(0f, Mathf.DeltaAngle(0f, pivot.localEulerAngles.y), 1);
        Assert.False(Named("SnapLeft").GetComponent<GazeSnap>().hasFocus);
    }

    [Fact]
    public void StereoDisplayPlacesTheCameraPairByTheHeadAndSwapsTheModels()
    {
        Load("Stereo Display", ",\"SimulatedRealityConfiguration\":{\"ShowModel1\":true,\"SideBySide\":true}");
        Camera left = Named("cameraL").GetComponent<Camera>(), right = Named("cameraR").GetComponent<Camera>();
        // Side by side, the right camera takes the right half of the viewport.
        Assert.Equal(new Rect(0.5f, 0f, 0.5f, 1f), right.rect);

        Harness.Input("head 100 20 600");
        Harness.Run(2f);
        // Each eye sits 0.0325 either side of the head x of 0.1.
        Near(new Vector3(0.1f - 0.0325f, 0.02f, -0.6f), left.transform.position, 0.001f);
        Near(new Vector3(0.1f + 0.0325f, 0.02f, -0.6f), right.transform.position, 0.001f);
        // The 0.345 m window (x -0.1725..0.1725) seen off-axis from x 0.1325: (r + l) / (r - l).
        Assert.Equal((0.04f - 0.305f) / 0.345f, right.projectionMatrix[0, 2], 2);

        Assert.True(Named("model1").gameObject.activeSelf && !Named("model2").gameObject.activeSelf);
        // Space swaps which model is shown.
        Harness.Input("key Space");
        Assert.True(!Named("model1").gameObject.activeSelf && Named("model2").gameObject.activeSelf);
    }

    [Fact]
    public void StereoDisplaysOneEuroFilterTakesTheTimeStepOfALongRunningTrackerClock()
    {
        Load("Stereo Display");
        var stereo = Harness.Find<StereoDisplayHandler>();
        stereo.useOneEuroFilter = true;
        // With the visitor away, the two events below are the only head samples.
        Harness.Input("away");
        // Two samples 1/60 s apart from a tracker clock at 10^12 microseconds (11.6 days).
        foreach (var (x, t) in new[] { (0f, 1_000_000_000_000L), (-100f, 1_000_000_016_667L) })
        {
            stereo.OnHeadPoseEvent(new Tobii_HeadPose { IsValid = true, Position = new Vector3(x, 0f, 600f), Timestamp = t });
            Harness.Run(1f);
        }
        // The raw second sample is x -0.1. A smoothed head lands between -0.05 and -0.02, neither
        // stuck at 0 nor jumping to -0.1.
        Assert.InRange(Named("cameraL").position.x + 0.0325f, -0.05f, -0.02f);
    }

    [Fact]
    public void SignalsChartsEachGazeOriginSampleOfALongRunningTrackerClock()
    {
        Load("Signals");
        var signals = Harness.Find<SignalsSceneHandler>();
        var chart = Named("graphChart1").GetComponent<ChartAndGraph.GraphChart>();
        int before = chart.DataSource.GetPointCount("Yaw");
        for (long k = 0; k < 5; k++)
            signals.OnGazeOriginEvent(new Tobii_GazeOrigin { Timestamp = 1_000_000_000_000L + k * 40_000, LeftValid = true, RightValid = true });
        Assert.Equal(before + 5, chart.DataSource.GetPointCount("Yaw"));
    }

    [Fact]
    public void BeforeTheTrackerConnectsTheCoffeeMachinesExtendedViewThrowsNothing()
    {
        var thrown = new System.Collections.Generic.List<string>();
        // Only exceptions are collected, and the list is locked while written.
        Application.LogCallback keep = (message, trace, type) => { if (type == LogType.Exception) lock (thrown) thrown.Add(message); };
        Application.logMessageReceived += keep;
        try
        {
            // The webcam path stops at its missing licence, so the tracker never connects; the arrow keys still go on.
            Harness.Start(home => File.WriteAllText(Path.Combine(home, "StreamingAssets", "config.json"),
                "{\"SceneOrder\":[\"Config Scene\",\"Coffee Machine\"],\"ConfigConfiguration\":{\"ForceNexus\":true}}"));
            Harness.Frames(2);
            // RightArrow moves on to the next scene in SceneOrder, here Coffee Machine.
            Harness.Input("key RightArrow");
            Harness.Until(() => SceneManager.GetActiveScene().name == "Coffee Machine");
            Harness.Run(0.5f);
            Assert.Empty(thrown);
        }
        finally { Application.logMessageReceived -= keep; }
    }

    [Fact]
    public void SignalsShowsHeadEyesAndGazeWithChartsThatCtrlAToggles()
    {
        Load("Signals", ",\"SignalsConfiguration\":{\"ShowGazePoint\":true}");
        Harness.Input("head 2000 50 700");
        Harness.Input("gaze 0.5 0.5");
        Harness.Run(1f);

        Near(new Vector3(1.6f, 0.05f, 0.05f), Named("headCube").position);
        // (2000 - 32) / 1500 is about 1.312.
        Assert.Equal((2000f - 32f) / 1500f, Named("leftEye").position.x, 2);
        // A centred gaze places the point at (0, 0, 10).
        Near(new Vector3(0f, 0f, 10f), Named("gazePointTransform").position);
        var chart = Named("graphChart1").GetComponent<ChartAndGraph.GraphChart>();
        Assert.True(chart.DataSource.GetPointCount("Yaw") > 0);

        // Ctrl+A hides both charts; pressing it again shows them.
        Harness.Input("key LeftControl+A");
        Assert.False(chart.gameObject.activeSelf || Named("graphChart2").gameObject.activeSelf);
        Harness.Input("key LeftControl+A");
        Assert.True(chart.gameObject.activeSelf);
    }

    [Fact]
    public void RegionsFollowTheGazeAndLightUpAfterTheDwell()
    {
        Load("Regions");
        // The gaze point is expected near (-3, 2, 0).
        Harness.Input("gaze 0.354 0.327");
        Harness.Run(1f);
        Near(new Vector3(-3f, 2f, 0f), Named("gazePoint").position, 0.05f);
        Assert.Equal(60f, Harness.Find<UnityEngine.VFX.VisualEffect>().GetFloat("SpawnRate"));

        // Five more seconds of dwell light Region1 green, while Region2, not looked at, stays
        // another colour.
        Harness.Run(5f);
        Assert.Equal(Color.green, Named("Region1").GetComponent<Image>().color);
        Assert.NotEqual(Color.green, Named("Region2").GetComponent<Image>().color);
    }

    [Fact]
    public void AvatarHeadTurnsWithTheHeadWhileTheShouldersStayLevel()
    {
        Load("Avatar");
        // 0.5 rad is about 28.65°. The neck takes half, about 14.3°; the head bone takes -28.65 /
        // 1.5, about -19.1°; and the shoulders stay at 0.
        SimulatedVisitor.HeadRotZ = 0.5f;
        Harness.Input("head -100 0 600");
        Harness.Run(3f);

        Assert.Equal(0.5f * Mathf.Rad2Deg, Named("newHead").localEulerAngles.z, 0);
        // Head x -100 becomes +0.1 here.
        Assert.Equal(0.1f, Named("newHead").localPosition.x, 2);
        Assert.Equal(0.5f * Mathf.Rad2Deg / 2f, Mathf.DeltaAngle(0f, Named("Neck").eulerAngles.z), 0);
        Assert.Equal(0f, Mathf.DeltaAngle(0f, Named("Shoulders").eulerAngles.z), 1);
        Assert.Equal(-0.5f * Mathf.Rad2Deg / 1.5f, Mathf.DeltaAngle(0f, Named("HeadBone").localEulerAngles.y), 0);
    }

    [Fact]
    public void AvatarFaceMorphsASmallTurnAcrossZeroAsASmallSpeed()
    {
        Load("Avatar");
        Harness.Run(3f);
        var morph = Harness.Find<MorphWithRotationSpeed>();
        // A known ease-in-out curve replaces the scene's curve so the weight can be bounded.
        typeof(MorphWithRotationSpeed).GetField("animationCurve", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .SetValue(morph, AnimationCurve.EaseInOut(0f, 0f, 1f, 1f));
        morph.transform.localEulerAngles = new Vector3(0f, 359.5f, 0f);
        Harness.Frames(1);
        // From 359.5° to 0.5° is a one-degree turn, not 359°.
        morph.transform.localEulerAngles = new Vector3(0f, 0.5f, 0f);
        Harness.Frames(1);
        // One degree in a frame is 60 degrees a second, 0.03 of maxSpeed.
        Assert.InRange(morph.GetComponent<SkinnedMeshRenderer>().GetBlendShapeWeight(0), 0f, 1f);
    }

    [Fact]
    public void TheDesignModelTurnsWithTheHead()
    {
        Load("Computer Aided Design");
        SimulatedVisitor.HeadRotY = 0.3f;
        Harness.Run(2f);
        // 0.3 rad is about 17.19°; times 1.4 that is about 24.06°.
        Assert.Equal(0.3f * Mathf.Rad2Deg * 1.4f, Mathf.DeltaAngle(0f, Named("Model").localEulerAngles.y), 0);
    }

    [Fact]
    public void TheAvatarsHeadAndNeckTurnWithTheHeadAndItsBodyFollowsTheHeadPosition()
    {
        Load("Head", ",\"HeadConfiguration\":{\"DefaultGazeBubbleState\":true},\"ConfigConfiguration\":{\"UseLightTheme\":true}");
        Assert.True(SceneHandler.Instance.GetGazeBubbleState());
        Assert.StartsWith("lightMaterial", Named("HeadMesh").GetComponent<Renderer>().material.name);

        SimulatedVisitor.HeadRotY = 0.3f;
        Harness.Input("head 100 50 700");
        Harness.Run(3f);
        // The head bone gets 17.19 / 1.5, about 11.46°, and the neck bone gets 17.19 / 2.5, about
        // 6.88°.
        Assert.Equal(0.3f * Mathf.Rad2Deg / 1.5f, Named("HeadBone").localEulerAngles.x, 0);
        Assert.Equal(0.3f * Mathf.Rad2Deg / 2.5f, Named("NeckBone").localEulerAngles.x, 0);
        Near(new Vector3(-0.1f, 0.05f, 0.7f), Named("XyzPosition").localPosition);

        // Loading another scene is expected to turn the gaze bubble off.
        SceneManager.LoadScene("Fridge");
        Harness.Frames(2);
        Assert.False(SceneHandler.Instance.GetGazeBubbleState());
    }

    [Fact]
    public void WithGameIntegrationTheAvatarsPositionComesFromTheExtendedView()
    {
        Load("Head", ",\"HeadConfiguration\":{\"UseTGI\":true}");
        Harness.Input("head 102 0 700");
        Harness.Run(1f);
        // With UseTGI, the position follows the extended view, not the raw head.
        Near(new Vector3(-0.1f, 0f, 0.098f), Named("XyzPosition").localPosition, 0.001f);
    }

    [Fact]
    public void WithAnalyticsTheHeadSceneRecordsTheGazeInItsOverlay()
    {
        Load("Head", ",\"HeadConfiguration\":{\"IncludeAnalytics\":true,\"RecordBufferLengthInSeconds\":10,\"FixationRadiusInPixels\":60,\"GazePointRecordFrequency\":30,\"HeatMapHeat\":20}");
        Assert.True(Named("et5Buttons").gameObject.activeInHierarchy);
        Assert.False(Named("nexusButtons").gameObject.activeSelf);
        Assert.Equal(60f, Harness.Find<GazePlot>().fixationRadiusInPixels);
        // The test expects a HeatMapHeat of 20 to give a burnRate of 80.
        Assert.Equal(80f, Harness.Find<HeatMap>().burnRate);

        Harness.Input("gaze 0.25 0.25");
        Harness.Run(1f);
        // After a second of gaze at (0.25, 0.25), that pixel of the heat map has some alpha.
        Assert.True(((Texture2D)Harness.Find<HeatMap>().rawImage.texture).GetPixel(48, 81).a > 0f);
    }
}

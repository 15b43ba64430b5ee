/*
 * Drives the player through the gaze analytics scenes with a simulated visitor's gaze and checks
 * the heat map, the gaze plot counts, the heat map playback controls and the reading assessment
 * carousel. Each test starts the player through StartScene, which writes a one-scene config with
 * the analytics sections, a picture and any reading files. It then waits for that scene. Look
 * holds the gaze on a point for a span of simulated time. Heat reads the heat map's alpha at a
 * gaze point, while Circles and Panel read the gaze plot's circles and statistics text.
 */
using System.IO;
using System.Linq;
using Tobii.StreamEngine;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AnalyticsTests
{
    /// <summary>
    /// Both gaze recorders keep 10 s of gaze at 30 points a second with a 60 px fixation radius,
    /// and the tests' timings and distances are built on these values. For example, a step of
    /// 0.03125 of the width on the 1920 px wide screen is exactly 60 px.
    /// </summary>
    const string Sections =
        "\"GazeAnalyticsConfiguration\":{\"ImageFolderPath\":\"Pictures\",\"RecordBufferLengthInSeconds\":10,\"FixationRadiusInPixels\":60,\"GazePointRecordFrequency\":30,\"HeatMapHeat\":20}," +
        "\"OneLineConfiguration\":{\"RecordBufferLengthInSeconds\":10,\"FixationRadiusInPixels\":60,\"GazePointRecordFrequency\":30,\"HeatMapHeat\":20}," +
        "\"ReadingAssessmentConfiguration\":{\"ImageFolderPath\":\"Reading\"}";

    /// <summary>Starts the player with the scene first in the order (a picture and the given files in StreamingAssets), the gaze at 0.25, 0.25.</summary>
    static void StartScene(string scene, params string[] files)
    {
        // The callback gets the player's home folder and fills StreamingAssets before the scene
        // runs. The gaze is set first so the scene's earliest frames already see it at a quarter
        // of the screen.
        Harness.Start(home =>
        {
            SimulatedVisitor.GazeX = SimulatedVisitor.GazeY = 0.25f;
            string assets = Path.Combine(home, "StreamingAssets");
            File.WriteAllText(Path.Combine(assets, "config.json"), "{\"SceneOrder\":[\"" + scene + "\"]," + Sections + "}");
            Directory.CreateDirectory(Path.Combine(assets, "Pictures"));
            // The one picture of the Gaze Analytics folder is 8 px wide, which the first test
            // checks on the scene's image.
            File.WriteAllBytes(Path.Combine(assets, "Pictures", "page.png"), new Texture2D(8, 6).EncodeToPNG());
            Directory.CreateDirectory(Path.Combine(assets, "Reading"));
            foreach (string f in files) File.WriteAllBytes(Path.Combine(assets, "Reading", f), new byte[16]);
        });
        // Two frames after the scene becomes active give its objects time to run their start-up.
        Harness.Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == scene);
        Harness.Frames(2);
    }

    static void Look(float x, float y, float seconds)
    {
        // At 30 gaze points a second, holding the gaze for 1 s feeds about 30 points at this spot.
        SimulatedVisitor.GazeX = x;
        SimulatedVisitor.GazeY = y;
        Harness.Run(seconds);
    }

    // The heat map texture is 192 x 108, bottom up; the gaze is normalised top down.
    static float Heat(float x, float y) =>
        ((Texture2D)Harness.Find<HeatMap>().rawImage.texture).GetPixel(Mathf.RoundToInt(x * 192), Mathf.RoundToInt((1 - y) * 108)).a;

    /// <summary>
    /// The search includes inactive objects, so hidden panels still count. First throws when no
    /// text has that name.
    /// </summary>
    static string Panel(string name) => Object.FindObjectsOfType<TMP_Text>(true).First(t => t.name == name).text;

    /// <summary>
    /// Each child of the gaze plot's circle image is one drawn fixation spot.
    /// </summary>
    static int Circles => GameObject.Find("rawImageGazeCircles").transform.childCount;

    /// <summary>
    /// The two looks are 0.03125 x 1920 = 60 px apart, exactly the default fixation radius. The
    /// result is 2 spots when 60 px ends a fixation and 1 when the radius is above 60.
    /// </summary>
    static int SpotsAfterStepOf60Pixels()
    {
        Look(0.25f, 0.25f, 0.3f);
        Look(0.28125f, 0.25f, 0.3f);
        return Circles;
    }

    /// <summary>
    /// A is looked at for 1 s and B for 0.3 s, so A must be hotter. The centre is never looked at
    /// and must stay at zero, which shows the heat stays where the gaze was.
    /// </summary>
    [Fact]
    public void GazeOverThePictureBuildsTheHeatMapHotterWhereItStayed()
    {
        StartScene("Gaze Analytics");
        Assert.Equal(8, Harness.Find<GazeAnalyticsSceneHandler>().GetComponentInChildren<Image>().sprite.texture.width);

        Look(0.25f, 0.25f, 1f);
        Look(0.75f, 0.75f, 0.3f);

        Assert.True(Heat(0.25f, 0.25f) > Heat(0.75f, 0.75f));
        Assert.True(Heat(0.75f, 0.75f) > 0f);
        Assert.Equal(0f, Heat(0.5f, 0.5f));
    }

    /// <summary>
    /// Two one-second looks half the width apart should give two fixations joined by one rightward
    /// saccade of 0.5 x 1920 = 960 px.
    /// </summary>
    [Fact]
    public void GazePlotCountsTwoFixationsAndOneSaccade()
    {
        StartScene("One Line");
        Look(0.25f, 0.25f, 1f);
        Look(0.75f, 0.25f, 1f);

        Assert.Equal(2, Circles);
        Assert.Equal("2", Panel("text_Fixations"));
        Assert.Equal("1", Panel("text_Saccades"));
        Assert.Equal("1", Panel("text_SaccadeRight"));
        Assert.Equal("0", Panel("text_SaccadeLeft"));
        Assert.Equal("960", Panel("text_SaccadeLength"));
        Assert.True(int.Parse(Panel("text_FixationDuration")) > 0);
    }

    [Fact]
    public void FixationDurationAveragesBothFixationsTheLastStillGoingOn()
    {
        StartScene("One Line");
        Look(0.25f, 0.25f, 1f);
        Look(0.75f, 0.25f, 1f);

        // 30 gaze points a second: each fixation lasts 29 steps of 33 ms.
        Assert.Equal("2", Panel("text_Fixations"));
        // The second fixation is still going on, so the mean stays near 957 ms only if it is
        // averaged in at its current length. Leaving it at zero would halve the mean.
        Assert.InRange(int.Parse(Panel("text_FixationDuration")), 900, 1000);
    }

    /// <summary>The heat map player (HeatMapHandler, in no scene of the build) on the Gaze Analytics
    /// overlay's heat map, the overlay's own recorder stopped; it records 0.5 s at A and 0.5 s at B and
    /// stops, which draws them. Returns the heat then at A and B; the map is cleared.</summary>
    static (HeatMapHandler, float, float) HeatMapPlayerRecordingAThenB()
    {
        StartScene("Gaze Analytics");
        // Control+5 stops the overlay's recorder before the new player is built.
        Harness.Input("key LeftControl+Alpha5");
        // One bare object carries every UI component the player's fields need, so each field
        // points at a component on it.
        var go = new GameObject("heatMapPlayer", typeof(RectTransform), typeof(Slider), typeof(Button), typeof(TextMeshProUGUI));
        HeatMapHandler player = go.AddComponent<HeatMapHandler>();
        player.heatMap = Harness.Find<HeatMap>();
        player.slider = go.GetComponent<Slider>();
        player.recordButton = go.GetComponent<Button>();
        player.sliderEndTime = go.GetComponent<TextMeshProUGUI>();
        player.bufferOnSliderBG = go.GetComponent<RectTransform>();
        player.recordingSliderMaterial = new Material((Shader)null);
        // One frame lets the added component run its start-up before recording begins.
        Harness.Frames(1);

        player.OnRecord();
        Look(0.25f, 0.25f, 0.5f);
        Look(0.75f, 0.75f, 0.5f);
        // Stopping draws the recording. a and b are the full heat each point reaches, and callers
        // compare the replay against them.
        player.OnStop();
        float a = Heat(0.25f, 0.25f), b = Heat(0.75f, 0.75f);
        Assert.True(a > 0f && b > 0f);
        // Clear empties the map. Play and Rewind then leave playback running from the start of the
        // recording.
        player.OnClear();
        player.OnPlay();
        player.OnRewind();
        return (player, a, b);
    }

    /// <summary>
    /// At 30 gaze points a second, each 50 ms frame covers 1.5 points. A's heat reaches a only if
    /// no point is skipped between frames. The 25 frames last 1.25 s, longer than the 1 s
    /// recording.
    /// </summary>
    [Fact]
    public void HeatMapPlaybackAtAFrameRateBelowTheGazeRateDrawsEveryPoint()
    {
        var (_, a, _) = HeatMapPlayerRecordingAThenB();
        for (int i = 0; i < 25; i++) EngineLoop.RunFrame(0.05f);

        Assert.Equal(a, Heat(0.25f, 0.25f));
        Assert.True(Heat(0.75f, 0.75f) > 0f);
    }

    /// <summary>
    /// The pause at 0.25 s leaves A below a. After resuming, A must end exactly at a, so points
    /// drawn before the pause are neither lost nor drawn again.
    /// </summary>
    [Fact]
    public void HeatMapPlaybackPausedAndResumedDrawsEachPointOnce()
    {
        var (player, a, _) = HeatMapPlayerRecordingAThenB();
        Harness.Run(0.25f);
        player.OnPause();
        Harness.Run(0.25f);
        Assert.True(Heat(0.25f, 0.25f) < a);
        player.OnPause();
        Harness.Run(1f);

        Assert.Equal(a, Heat(0.25f, 0.25f));
    }

    [Fact]
    public void StopKeepsTheRecordingScrubbingBackClearsItPlaybackRedrawsItInOrder()
    {
        StartScene("Gaze Analytics");
        Look(0.25f, 0.25f, 1f);
        Look(0.75f, 0.75f, 1f);
        // Control+5 stops recording, so the half second at the centre leaves no heat.
        Harness.Input("key LeftControl+Alpha5");
        Look(0.5f, 0.5f, 0.5f);
        Assert.Equal(0f, Heat(0.5f, 0.5f));
        float first = Heat(0.25f, 0.25f), second = Heat(0.75f, 0.75f);

        // Setting the slider to 0 scrubs back to the start of the recording and clears what was
        // drawn.
        GameObject.Find("slider").GetComponent<Slider>().value = 0f;
        Assert.Equal(0f, Heat(0.25f, 0.25f) + Heat(0.75f, 0.75f));

        // Control+9 plays the recording back. At 0.8 s only A, recorded first, has heat. After 2.3
        // s both points match their heat from before the scrub.
        Harness.Input("key LeftControl+Alpha9");
        Harness.Run(0.8f);
        Assert.True(Heat(0.25f, 0.25f) > 0f);
        Assert.Equal(0f, Heat(0.75f, 0.75f));
        Harness.Run(1.5f);
        Assert.Equal(first, Heat(0.25f, 0.25f));
        Assert.Equal(second, Heat(0.75f, 0.75f));

        // Resetting the maps clears both the heat and the gaze plot circles.
        Harness.Input("send AnalyticsOverlayHandler OnMapsReset");
        Assert.Equal(0f, Heat(0.25f, 0.25f));
        Assert.Equal(0, Circles);
    }

    /// <summary>
    /// Of the five files, only the .mp4 pairs of GazePlot and HeatMap make pages. The order Page2,
    /// Page1, Page2, Page1 holds the two pages between a wrap copy at each end.
    /// </summary>
    [Fact]
    public void ReadingAssessmentPagesPairTheFoldersVideosAndSwitchMaps()
    {
        StartScene("Reading Assessment", "Page1 GazePlot.mp4", "Page1 HeatMap.mp4", "Page2 GazePlot.mp4", "Page2 HeatMap.mp4", "notes.txt");
        HorizontalCarouselHandler carousel = Harness.Find<HorizontalCarouselHandler>();

        Assert.All(carousel.pages, p => Assert.Equal(p.gazePlotVideoClipPath.Replace("GazePlot", "HeatMap"), p.heatMapVideoClipPath));
        Assert.Equal(new[] { "Page2", "Page1", "Page2", "Page1" }, carousel.pages.Select(p => Path.GetFileName(p.gazePlotVideoClipPath).Split(' ')[0]));
        ReadingAssessmentImageSequencer page = Object.FindObjectsOfType<ReadingAssessmentImageSequencer>()[0];
        // Each page has two video players, gaze plot first and heat map second, both looping
        // without sound. The page image shows the first player's texture until the heat map button
        // switches it to the second's.
        var players = page.GetComponents<UnityEngine.Video.VideoPlayer>();
        Assert.Equal(new[] { page.gazePlotVideoClipPath, page.heatMapVideoClipPath }, players.Select(v => v.url));
        Assert.All(players, v => Assert.True(v.isPlaying && v.isLooping && v.audioOutputMode == UnityEngine.Video.VideoAudioOutputMode.None));
        Assert.Same(players[0].targetTexture, page.GetComponent<Image>().material.mainTexture);

        Harness.Input("send HorizontalCarouselHandler OnHeatMapButtonSelect");
        Assert.Same(players[1].targetTexture, page.GetComponent<Image>().material.mainTexture);
    }

    [Fact]
    public void ReadingAssessmentWithoutVideosBuildsNoPagesWithoutAnError()
    {
        string error = null;
        // The callback keeps the first exception message and ignores all other log types.
        Application.LogCallback log = (message, trace, type) => error ??= type == LogType.Exception ? message : null;
        Application.logMessageReceived += log;
        StartScene("Reading Assessment", "notes.txt");
        Harness.Run(0.5f);
        Application.logMessageReceived -= log;

        Assert.Null(error);
        // Without video pairs no card is built at all.
        Assert.Equal(0, GameObject.Find("contentRect").transform.childCount);
    }

    [Fact]
    public void ReadingAssessmentLeavesOutAGazePlotWithoutItsHeatMapAtTheEnd()
    {
        StartScene("Reading Assessment", "Page1 GazePlot.mp4", "Page1 HeatMap.mp4", "Page2 GazePlot.mp4");
        HorizontalCarouselHandler carousel = Harness.Find<HorizontalCarouselHandler>();

        // Page2's gaze plot has no heat map, so only Page1 makes a page. The carousel then holds
        // three cards: a copy, the page and another copy.
        Assert.Equal(new[] { "Page1", "Page1", "Page1" }, carousel.pages.Select(p => Path.GetFileName(p.gazePlotVideoClipPath).Split(' ')[0]));
        Assert.Equal(3, GameObject.Find("contentRect").transform.childCount);
    }

    [Fact]
    public void AFixationEndsAtTheFixationRadius()
    {
        StartScene("Gaze Analytics");
        Assert.Equal(2, SpotsAfterStepOf60Pixels());

        Harness.Input("key LeftControl+Alpha5");
        // Control+5 and Control+6 bracket the change of the radius to 61 px. With a 61 px radius
        // the 60 px step stays inside one fixation.
        Harness.Input("send AnalyticsOverlayHandler SetFixationRadius 61");
        Harness.Input("key LeftControl+Alpha6");
        Assert.Equal(1, SpotsAfterStepOf60Pixels());
    }

    [Fact]
    public void TheHeatSliderShowsTheHeatAndOneGazePointAddsOneOverTheBurnRate()
    {
        StartScene("Gaze Analytics");
        HeatMap heatMap = Harness.Find<HeatMap>();
        // With the heat slider at the configured 20, the heat map's burn rate is 80.
        Assert.Equal(80f, heatMap.burnRate);
        Assert.Equal(20f, GameObject.Find("sliderHeatMapTemperature").GetComponent<Slider>().value);

        Harness.Input("key LeftControl+Alpha5");
        Harness.Input("send AnalyticsOverlayHandler SetHeatMapBurnRate 60");
        Harness.Input("send PlayRecordHandler OnClear");
        heatMap.AddHeat(true, new Tobii_GazePoint { IsValid = true, Point = new Vector2(0.5f, 0.5f) }, 0);
        // The texture stores alpha in steps of 1/255, so the expected value is a whole number of
        // steps, compared to four places.
        Assert.Equal(6 / 255f, Heat(0.5f, 0.5f), 4);
    }

    /// <summary>
    /// After 1 s at A and then 10.5 s at B, A's points have left the 10 s buffers. Its heat is gone
    /// and only B's circle is left.
    /// </summary>
    [Fact]
    public void BuffersHoldTheLastTenSeconds()
    {
        StartScene("Gaze Analytics");
        Look(0.25f, 0.25f, 1f);
        Look(0.75f, 0.75f, 10.5f);

        Assert.Equal(0f, Heat(0.25f, 0.25f));
        Assert.True(Heat(0.75f, 0.75f) > 0f);
        Assert.Equal(1, Circles);
        var points = StreamEngineDevice.Instance.TobiiGazePoints;
        // Stream engine timestamps count microseconds, so 10 s spans 10,000,000.
        Assert.InRange(points[points.Count - 1].Timestamp - points[0].Timestamp, 9_900_000, 10_000_000);
    }

    [Fact]
    public void ReadingAssessmentSlidesTheSideCardLookedAtToTheCentreAndLoopsAtTheWrapCopy()
    {
        StartScene("Reading Assessment", "Page1 GazePlot.mp4", "Page1 HeatMap.mp4", "Page2 GazePlot.mp4", "Page2 HeatMap.mp4");
        Harness.Run(1f);
        var cards = Object.FindObjectsOfType<GazeAwareCarouselPrefab>().OrderBy(c => c.index).ToArray();
        // Four cards (two pages and their wrap copies) 400 px apart; the first page's card (1) is in the centre.
        Assert.Equal(0f, cards[1].transform.position.x, 1);
        // 0.72 x 1920 ≈ 1382 px, about 420 px right of the centre, which lands on card 2, 400 px
        // away. With four cards the scroll positions are 0, 1/3, 2/3 and 1, so card 2 centred
        // gives 2/3.
        Look(0.72f, 0.5f, 0.5f);
        Assert.Equal(2f / 3f, Harness.Find<ScrollRect>().horizontalNormalizedPosition, 1);
        Assert.InRange(cards[2].transform.position.x, -2f, 2f);
        // Now the wrap copy (3) is looked at: the carousel goes back to the first page.
        Look(0.72f, 0.5f, 1f);
        // Jumping back from the wrap copy puts card 1 in the centre again, at scroll position 1/3.
        Assert.Equal(1f / 3f, Harness.Find<ScrollRect>().horizontalNormalizedPosition, 2);
        Assert.Equal(0f, cards[1].transform.position.x, 1);
    }
}

/*
 * Drives each demo scene end to end through xUnit. StartIn writes a config.json holding a
 * SceneOrder list and per-scene sections into StreamingAssets under the home folder Harness.Start
 * passes in, adds any pictures or videos, and waits for the first scene. LookAt then places the
 * simulated gaze in canvas pixels and lets time pass, and Harness.Input sends keys or scrolls.
 * Assertions read Unity state: texture widths, RectTransform positions and scales, active flags,
 * video playback and material values. Every test needs StartIn to run first, and waits with
 * Harness.Run, Frames or Until before checking any timed effect.
 */
using System;
using System.IO;
using System.Linq;
using Tobii.StreamEngine;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Each test starts its own player, so a test's config and files set up only its own run.
/// </summary>
public class ImageDemoTests
{
    /// <summary>Starts the player with the given scenes configured (and config sections) and waits until the first is loaded.</summary>
    static void StartIn(string scenes, string sections = "", Action<string> files = null)
    {
        // The callback writes config.json and the optional media files for this run.
        Harness.Start(home =>
        {
            string assets = Path.Combine(home, "StreamingAssets");
            // Scene names are joined by splitting on commas, so "Thumbnails,Intro" becomes
            // {"SceneOrder":["Thumbnails","Intro"]}. Any sections text is appended unchanged
            // before the closing brace, so it must begin with a comma, as every caller's does.
            File.WriteAllText(Path.Combine(assets, "config.json"), "{\"SceneOrder\":[\"" + scenes.Replace(",", "\",\"") + "\"]" + sections + "}");
            // Runs after config.json is written and receives the StreamingAssets path; a null
            // callback writes no media at all.
            files?.Invoke(assets);
        });
        // Only the first name in the list is awaited, so later scenes in SceneOrder are reached by
        // the test's own input.
        Harness.Until(() => SceneManager.GetActiveScene().name == scenes.Split(',')[0]);
    }

    /// <summary>Writes a PNG of the given size.</summary>
    static void Png(string path, int width, int height)
    {
        // Creates nested folders such as Pictures or LookAway before the write, which would
        // otherwise fail on a missing folder.
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        // The texture is blank, so only its size is stored; tests tell pictures apart by the width
        // they read back.
        File.WriteAllBytes(path, new Texture2D(width, height).EncodeToPNG());
    }

    static void Pictures(string assets, int count)
    {
        // Picture i is 40 + 10·i pixels wide and 20 high: 0.png is 40, 1.png is 50 and 2.png is
        // 60. A shown texture's width therefore names its file.
        for (int i = 0; i < count; i++) Png(Path.Combine(assets, "Pictures", i + ".png"), 40 + 10 * i, 20);
    }

    /// <summary>Looks at a point of the 1920 x 1080 canvas (centre 0, 0; y up) for the given seconds.</summary>
    static void LookAt(float x, float y, float seconds = 0f)
    {
        // Maps canvas pixels to a 0..1 range whose y runs downward. For example, (-480, 270) gives
        // GazeX = 480/1920 = 0.25 and GazeY = 270/1080 = 0.25.
        SimulatedVisitor.GazeX = (960f + x) / 1920f;
        SimulatedVisitor.GazeY = (540f - y) / 1080f;
        // With the default of 0 seconds this only moves the gaze, and the caller runs time itself.
        Harness.Run(seconds);
    }

    /// <summary>
    /// Passing true to FindObjectsOfType includes inactive objects, so tests can find objects that
    /// are switched off and assert their activeSelf. First throws if no object has the name.
    /// </summary>
    static T Named<T>(string name) where T : Component =>
        Object.FindObjectsOfType<T>(true).First(c => c.gameObject.name == name);

    [Fact]
    public void ThumbnailsSwapTheLargeImageForTheOneLookedAt()
    {
        StartIn("Thumbnails", ",\"ThumbnailsConfiguration\":{\"ImageFolderPath\":\"Pictures\"}", assets => Pictures(assets, 2));
        RawImage large = Named<RawImage>("_selectedImage");
        // Waits for one GazeFocusable per picture written, two here, before any gaze is placed.
        Harness.Until(() => Object.FindObjectsOfType<GazeFocusable>().Length == 2);
        // A width of 40 means 0.png fills the large image before anything is looked at.
        Assert.Equal(40, large.texture.width);

        // The second cell of the row: 320 px right of the first, at the container's left edge.
        LookAt(-900f + 150f + 320f, -380f + 20f, 0.2f);
        // The gaze at (-430, -360) has selected 1.png, the 50-pixel-wide picture.
        Assert.Equal(50, large.texture.width);
        Assert.Equal(new Vector2(1200, 480), large.rectTransform.sizeDelta);
        // Looking away from the row at (0, 160) keeps the last selection rather than restoring the
        // first picture.
        LookAt(0f, 160f, 0.2f);
        Assert.Equal(50, large.texture.width);
    }

    [Fact]
    public void TheClosedMenuTakesNoGazeSoADemoFollowsItAfterTwentySeconds()
    {
        StartIn("Thumbnails,Intro", ",\"ThumbnailsConfiguration\":{\"ImageFolderPath\":\"Pictures\"},\"IntroConfiguration\":{\"ImageFolderPath\":\"Pictures\"}", assets => Pictures(assets, 2));
        RawImage large = Named<RawImage>("_selectedImage");
        // Gazes at (-384, 0) for the full 20 seconds before Space is pressed; one second later the
        // active scene must still be Thumbnails, not Intro.
        LookAt(-384f, 0f, 20f);
        Harness.Input("key Space");
        Harness.Run(1f);
        Assert.Equal("Thumbnails", SceneManager.GetActiveScene().name);
        // Thumbnail selection still responds after the wait, so the first scene stays in use.
        LookAt(-900f + 150f + 320f, -380f + 20f, 0.2f);
        Assert.Equal(50, large.texture.width);
    }

    [Fact]
    public void HeadUpDisplayDwellOpensTheStoreWhoseThumbnailPlaysWhenLookedAt()
    {
        StartIn("Video Thumbnails", ",\"VideoThumbnailsConfiguration\":{\"ImageFolderPath\":\"Videos\"}", assets =>
        {
            Directory.CreateDirectory(Path.Combine(assets, "Videos"));
            // Three files are written but two thumbnails are awaited, so the upper-case .MOV file
            // counts as a video and c.txt does not.
            foreach (string name in new[] { "a.mp4", "b.MOV", "c.txt" }) File.WriteAllBytes(Path.Combine(assets, "Videos", name), new byte[16]);
        });
        Harness.Until(() => Object.FindObjectsOfType<GazeVideoThumbnail>().Length == 2);
        HandleGameShopWindow store = Harness.Find<HandleGameShopWindow>();
        Harness.Run(1f);
        // A scale near 0 after one second means the store starts closed.
        Assert.True(store.transform.localScale.x < 0.01f);

        // 0.6 seconds of gaze near the bottom edge at (0, -470) is not enough; two more seconds
        // later the store is fully scaled, so the dwell plus opening animation ends between 0.6
        // and 2.6 seconds.
        LookAt(0f, -470f, 0.6f);
        Assert.True(store.transform.localScale.x < 0.01f);
        Harness.Run(2f);
        Assert.True(store.transform.localScale.x > 0.99f);

        // The second cell of the store's grid, at its top.
        GazeVideoThumbnail[] thumbnails = Object.FindObjectsOfType<GazeVideoThumbnail>().OrderBy(t => t.index).ToArray();
        // At 0.9 seconds of gaze on the second cell its video is not playing yet; at 1.2 seconds
        // it is, while the first cell's video stays stopped.
        LookAt(0f, 80f + 245f, 0.9f);
        Assert.False(thumbnails[1].videoPlayer.isPlaying);
        Harness.Run(0.3f);
        Assert.True(thumbnails[1].videoPlayer.isPlaying);
        Assert.False(thumbnails[0].videoPlayer.isPlaying);
        // Fades ordered by sibling index line up with the thumbnails. Only the background of the
        // looked-at cell should fade in, checked through its material's alpha.
        Fade[] backgrounds = Object.FindObjectsOfType<Fade>().OrderBy(f => f.transform.GetSiblingIndex()).ToArray();
        Assert.True(backgrounds[1].GetComponent<Image>().material.color.a > 0.05f);
        Assert.True(backgrounds[0].GetComponent<Image>().material.color.a < 0.01f);
    }

    [Fact]
    public void TheHeadUpDisplaysOutlineKeepsOneMaterialCopy()
    {
        StartIn("Video Thumbnails", ",\"VideoThumbnailsConfiguration\":{\"ImageFolderPath\":\"Videos\"}",
            assets => Directory.CreateDirectory(Path.Combine(assets, "Videos")));
        Image outline = Named<Image>("dashBoardOutline");
        Harness.Frames(1);
        // The material is read after one frame so it can be compared with the one in use two
        // frames later.
        Material before = outline.material;
        Harness.Frames(2);
        Assert.True(before == null);
        Assert.True(outline.material != null);
    }

    [Fact]
    public void SidePanelOpensOnDwellAndItsLightingButtonSetsTheLight()
    {
        StartIn("Video Thumbnails", ",\"VideoThumbnailsConfiguration\":{\"ImageFolderPath\":\"Videos\"}",
            assets => Directory.CreateDirectory(Path.Combine(assets, "Videos")));
        RectTransform panel = (RectTransform)Harness.Find<GazeSidePanel>().transform;
        Light light = Harness.Find<Light>();

        // After 0.4 seconds of gaze at (800, -290) the panel has not moved from its closed y of
        // -440; after a further 0.6 seconds it sits at -200.
        LookAt(800f, -440f + 150f, 0.4f);
        Assert.Equal(-440f, panel.anchoredPosition.y, 1);
        Harness.Run(0.6f);
        Assert.Equal(-200f, panel.anchoredPosition.y, 0);

        // The blue button, dwelt on until it clicks: the light takes its colour and keeps it.
        LookAt(800f, -200f - 120f, 0.3f);
        Assert.Equal(Color.blue, light.color);
        // Waits up to five seconds for the panel to slide back below y -430, then checks that the
        // colour outlasts both the closing and a gaze elsewhere.
        Harness.Until(() => panel.anchoredPosition.y < -430f, 5f);
        LookAt(0f, 0f, 0.5f);
        Assert.Equal(Color.blue, light.color);
    }

    [Fact]
    public void ZoomStepsTowardTheGazeWithinItsLimits()
    {
        StartIn("Zoom", ",\"ZoomConfiguration\":{\"ImagePath\":\"Pictures/0.png\"}", assets => Pictures(assets, 1));
        RectTransform image = Named<RectTransform>("_zoomImage");
        Assert.Equal(40, image.GetComponent<RawImage>().texture.width);

        // The gaze is placed right of centre with no time run, so the zoom keys that follow step
        // toward x = 400.
        LookAt(400f, 0f);
        // Twelve presses aim beyond the limit; the scale stops at 10. The image shifts left past
        // -3000 to bring the right-hand gaze point toward the centre.
        for (int i = 0; i < 12; i++) Harness.Input("key Z");
        Harness.Run(1.5f);
        Assert.Equal(10f, image.localScale.x, 1);
        Assert.True(image.anchoredPosition.x < -3000f);

        // One X press takes the scale from 10 down to 8.
        Harness.Input("key X");
        Harness.Run(1.5f);
        Assert.Equal(8f, image.localScale.x, 1);

        // A scroll of -20 goes below the lower limit; the scale settles at 1 and the image
        // recentres at x 0.
        Harness.Input("scroll -20");
        Harness.Run(1.5f);
        Assert.Equal(1f, image.localScale.x, 1);
        Assert.Equal(0f, image.anchoredPosition.x, 0);
    }

    [Fact]
    public void CarouselScrollsToTheCellDweltOn()
    {
        StartIn("Carousel", ",\"CarouselConfiguration\":{\"ImageFolderPath\":\"Pictures\"}", assets => Pictures(assets, 3));
        // Waits until three cells are active, one per picture, before reading positions.
        Harness.Until(() => Object.FindObjectsOfType<CarouselScrollViewCell>().Count(c => c.gameObject.activeSelf) == 3);
        CarouselScrollViewCell second = Object.FindObjectsOfType<CarouselScrollViewCell>().First(c => c.DataIndex == 1);
        // The cell with data index 1 starts 384 pixels right of centre.
        Assert.Equal(384f, ((RectTransform)second.transform).anchoredPosition.x, 0);

        // 0.2 seconds of dwell does not move the carousel; adding 0.15 seconds does, and the
        // scroll finishes while the gaze is back at the centre, leaving the cell at x 0.
        LookAt(384f, 0f, 0.2f);
        Assert.Equal(384f, ((RectTransform)second.transform).anchoredPosition.x, 0);
        LookAt(384f, 0f, 0.15f);
        LookAt(0f, 0f, 0.6f);
        Assert.Equal(0f, ((RectTransform)second.transform).anchoredPosition.x, 0);
    }

    [Fact]
    public void AutoScrollFollowsTheGazeZonesWithTheCircadianFilterAsSet()
    {
        StartIn("Auto Scroll", ",\"AutoScrollConfiguration\":{\"ImageFolderPath\":\"Pictures\",\"ScrollSpeed\":10,\"UseCircadianFilter\":true,"
            + "\"CircadianFilterAlpha\":0.4,\"CircadianFilterTimeOfDay\":0.5}", assets => Pictures(assets, 2));
        Scrollbar bar = Harness.Find<ScrollRect>().verticalScrollbar;
        CircadiumRythmFilterHandler filter = Harness.Find<CircadiumRythmFilterHandler>();
        // Waits for two images named from "Image", one per picture, before checking the filter.
        Harness.Until(() => Object.FindObjectsOfType<Image>().Count(i => i.name.StartsWith("Image")) == 2);
        Assert.True(filter.gameObject.activeSelf);
        // The filter is active and its CanvasGroup alpha equals the configured
        // CircadianFilterAlpha of 0.4.
        Assert.Equal(0.4f, filter.GetComponent<CanvasGroup>().alpha);

        // Gaze at the centre for 0.5 seconds leaves the scrollbar at 1.
        LookAt(0f, 0f, 0.5f);
        Assert.Equal(1f, bar.value);
        // Gaze low at (200, -300) lowers the scrollbar value; gaze high at (0, 500) raises it
        // again. The filter image's anchored position matches the gaze point.
        LookAt(200f, -300f, 0.5f);
        float scrolled = bar.value;
        Assert.True(scrolled < 0.99f);
        Assert.True(Vector2.Distance(new Vector2(200f, -300f), Named<Image>("filterImage").rectTransform.anchoredPosition) < 0.01f);
        LookAt(0f, 500f, 0.5f);
        Assert.True(bar.value > scrolled);
    }

    [Fact]
    public void ChildrensBookEnablesTheNextWordWhenTheCurrentOneIsRead()
    {
        StartIn("Childrens Book");
        GazeAwareChildrensWord[] words = new[] { "The", "cat", "sat" }.Select(Named<GazeAwareChildrensWord>).ToArray();
        // After two frames only the first word, "The", is enabled.
        Harness.Frames(2);
        Assert.Equal(new[] { true, false, false }, words.Select(w => w.isEnabled));

        // Gaze at the centre does not enable "cat". Gaze at (-400, 0) first disables every word;
        // 0.2 seconds later "cat" is enabled.
        LookAt(0f, 0f, 0.6f);
        Assert.False(words[1].isEnabled);
        LookAt(-400f, 0f, 0.4f);
        Assert.Equal(new[] { false, false, false }, words.Select(w => w.isEnabled));
        Harness.Run(0.2f);
        Assert.Equal(new[] { false, true, false }, words.Select(w => w.isEnabled));

        // Gazing at (400, 0) after the centre disables all words; 3.6 seconds later the sequence
        // starts again at "The".
        LookAt(0f, 0f, 0.6f);
        LookAt(400f, 0f, 0.1f);
        Assert.Equal(new[] { false, false, false }, words.Select(w => w.isEnabled));
        Harness.Run(3f);
        Assert.False(words[0].isEnabled);
        Harness.Run(0.6f);
        Assert.Equal(new[] { true, false, false }, words.Select(w => w.isEnabled));
    }

    [Fact]
    public void PageFlipTurnsAPageOnADwellAndStaysWithinTheBook()
    {
        StartIn("Page Flip");
        PageFlipHandler book = Harness.Find<PageFlipHandler>();
        Image page = book.GetComponent<Image>();

        // 1.4 seconds of gaze at the right edge has not yet shown picture 60; 1.6 seconds followed
        // by 1.2 seconds elsewhere has, so one page turn spans 60 pictures.
        LookAt(900f, 0f, 1.4f);
        Assert.NotSame(book.imageSequence[60], page.sprite);
        LookAt(900f, 0f, 0.2f);
        LookAt(0f, 0f, 1.2f);
        Assert.Same(book.imageSequence[60], page.sprite);

        // Four forward turns from picture 60 would pass 300, yet the book stops at 180; four back
        // turns stop at 0.
        for (int i = 0; i < 4; i++) book.TurnPage(true);
        Harness.Run(3f);
        Assert.Same(book.imageSequence[180], page.sprite);
        for (int i = 0; i < 4; i++) book.TurnPage(false);
        Harness.Run(3.5f);
        Assert.Same(book.imageSequence[0], page.sprite);
    }

    [Fact]
    public void PageFlipThroughSlowFramesStopsOnTheLastAndTheFirstPage()
    {
        StartIn("Page Flip");
        PageFlipHandler book = Harness.Find<PageFlipHandler>();

        // Frames of 7/60 s step the sequence 7 pictures at a time, past 180 and below 0.
        for (int i = 0; i < 4; i++) book.TurnPage(true);
        // Thirty frames of 7/60 seconds run 3.5 seconds. 180 is not a multiple of 7 (175, then
        // 182), so stopping exactly on 180 shows the sequence holds at its last picture instead of
        // stepping past it.
        for (int i = 0; i < 30; i++) EngineLoop.RunFrame(7f / 60f);
        Assert.Same(book.imageSequence[180], book.GetComponent<Image>().sprite);
        for (int i = 0; i < 4; i++) book.TurnPage(false);
        for (int i = 0; i < 30; i++) EngineLoop.RunFrame(7f / 60f);
        Assert.Same(book.imageSequence[0], book.GetComponent<Image>().sprite);
    }

    [Fact]
    public void LookAwayPlaysTheVideoWhileTheGazeIsInItsTriggerZone()
    {
        // m_Center and m_Extent are the serialized field names of a Unity Bounds. Here they form a
        // box from -400 to 400 in x and -300 to 300 in y around the centre.
        StartIn("Look Away", ",\"LookAwayConfiguration\":{\"VideoPath\":\"LookAway/clip.mp4\",\"GazeColliderBounds\":"
            + "{\"m_Center\":{\"x\":0,\"y\":0,\"z\":0},\"m_Extent\":{\"x\":400,\"y\":300,\"z\":1}}}", assets =>
        {
            Directory.CreateDirectory(Path.Combine(assets, "LookAway"));
            File.WriteAllBytes(Path.Combine(assets, "LookAway", "clip.mp4"), new byte[16]);
        });
        VideoPlayer video = Harness.Find<VideoPlayer>();
        // The default content starts inactive; Named still finds it because inactive objects are
        // included.
        Assert.False(Named<RectTransform>("defaultContent").gameObject.activeSelf);

        // (0, 0) lies inside the box and plays the video; (500, 0) lies outside and stops it, with
        // the border graphic enabled.
        LookAt(0f, 0f, 0.5f);
        Assert.True(video.isPlaying);
        LookAt(500f, 0f, 0.5f);
        Assert.False(video.isPlaying);
        Assert.True(Named<Image>("_borderGraphic").enabled);
    }

    [Fact]
    public void MagnifyingGlassFollowsTheGazeAndAnswersItsKeys()
    {
        StartIn("Magnifying Glass", ",\"MagnifyingGlassConfiguration\":{\"ImageFolderPath\":\"Pictures\",\"MagnifyingGlassSize\":14,\"Magnification\":2}", assets => Pictures(assets, 1));
        MagnifyingGlassFast lens = Harness.Find<MagnifyingGlassFast>();
        Harness.Frames(2);

        LookAt(-480f, 270f, 0.5f);
        // Gaze up and left of centre moves the lens to negative x and positive y in world space.
        Assert.True(lens.transform.position.x < -0.05f && lens.transform.position.y > 0.03f);
        Material hole = (Material)typeof(MagnifyingGlassFast).GetField("holeMaterial", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(lens);
        // Reads the private holeMaterial by reflection. The shader's y is flipped back upward: a
        // GazeY of 0.25 becomes 0.75.
        Assert.Equal(new Vector4(0.25f, 0.75f, 0f, 0f), hole.GetVector("_GazePointScreenPosition"));

        // The zoom stays 0 until O is pressed, which applies the configured Magnification of 2.
        Assert.Equal(0f, hole.GetFloat("_ZoomAmount"));
        Harness.Input("key O");
        Assert.Equal(2f, hole.GetFloat("_ZoomAmount"));
        Harness.Input("key LeftShift+Alpha1");
        Assert.True(Named<RectTransform>("sliderCanvas").gameObject.activeSelf);
        Harness.Input("key Space");
        Assert.False(lens.gameObject.activeSelf);
    }

    [Fact]
    public void TheMagnifyingGlassStartedBeforeItsSceneHandlerTakesTheConfiguredSize()
    {
        // The scene handler is held back a frame, so the glass starts first (Unity does not order their Starts).
        UnityEngine.Events.UnityAction<Scene, LoadSceneMode> hold = (scene, mode) =>
        {
            // Disables the scene handler as its scene loads, so the glass's Start runs first.
            if (scene.name == "Magnifying Glass") Harness.Find<MagnifyingGlassSceneHandler>().enabled = false;
        };
        // The try/finally removes the hook even if StartIn throws, so no later scene load is held
        // back.
        SceneManager.sceneLoaded += hold;
        try { StartIn("Magnifying Glass", ",\"MagnifyingGlassConfiguration\":{\"ImageFolderPath\":\"Pictures\",\"MagnifyingGlassSize\":7}", assets => Pictures(assets, 1)); }
        finally { SceneManager.sceneLoaded -= hold; }
        // After one frame the glass has started alone; re-enabling the handler lets its late Start
        // apply the configured size of 7.
        Harness.Frames(1);
        Harness.Find<MagnifyingGlassSceneHandler>().enabled = true;
        Harness.Frames(2);
        // Half the scale of the default 14 cm.
        Assert.Equal(0.0672f, Harness.Find<MagnifyingGlassFast>().transform.localScale.x, 4);
    }

    [Fact]
    public void OphthalmologyShowsItsRingsOneAtATimeWhileTheFixationHolds()
    {
        StartIn("Ophthalmology", ",\"OphthalmologyConfiguration\":{\"FixationTime\":1,\"Sensitivity\":100}");
        Image[] rings = new[] { "Ring1", "Ring2", "Ring3" }.Select(Named<Image>).ToArray();

        // With FixationTime 1, 0.9 seconds shows no ring and 1.3 seconds shows only Ring1; 1.5
        // seconds later Ring2 has replaced it.
        LookAt(0f, 0f, 0.9f);
        Assert.Equal(0, rings.Count(r => r.enabled));
        Harness.Run(0.4f);
        Assert.Equal(new[] { true, false, false }, rings.Select(r => r.enabled));
        Harness.Run(1.5f);
        Assert.Equal(new[] { false, true, false }, rings.Select(r => r.enabled));

        // Moving the gaze 300 pixels away hides every ring within 0.1 seconds.
        LookAt(300f, 0f, 0.1f);
        Assert.Equal(0, rings.Count(r => r.enabled));
    }

    [Fact]
    public void SmoothPursuitShowsItsStimulusAndRestoresTheGazeBubbleWhenLeft()
    {
        StartIn("Therapeutics SmoothPursuit,Page Flip", ",\"TherapeuticsSmoothPursuitConfiguration\":{\"ShowGazePoint\":true,\"useCircularMotion\":true}");
        GazeBubbleHandler bubble = SceneHandler.Instance.gazeBubbleHandlerBlue;
        Harness.Frames(1);
        // ShowGazePoint true turns the blue gaze bubble on, and useCircularMotion shows only the
        // circular stimulus.
        Assert.True(bubble.bEnabled);
        GameObject circular = Named<Image>("CircularMotion").gameObject;
        Assert.True(circular.activeSelf);
        Assert.False(Named<Image>("DoubleHMotion").gameObject.activeSelf);

        // Each Space press toggles the circular stimulus off and then back on.
        Harness.Input("key Space");
        Assert.False(circular.activeSelf);
        Harness.Input("key Space");
        Assert.True(circular.activeSelf);

        // RightArrow leads to Page Flip, the second scene in SceneOrder; leaving must turn the
        // bubble off again.
        Harness.Input("key RightArrow");
        Harness.Until(() => SceneManager.GetActiveScene().name == "Page Flip");
        Assert.False(bubble.bEnabled);
    }

    [Fact]
    public void PageFlipZonesTakeTheGazeAtAnyHeight()
    {
        StartIn("Page Flip");
        PageFlipHandler book = Harness.Find<PageFlipHandler>();

        // Both page zones answer gaze at y 450, near the top: right turns forward to 60, and left
        // turns back to 0.
        LookAt(900f, 450f, 1.6f);
        LookAt(0f, 0f, 1.2f);
        Assert.Same(book.imageSequence[60], book.GetComponent<Image>().sprite);
        LookAt(-900f, 450f, 1.6f);
        LookAt(0f, 0f, 1.2f);
        Assert.Same(book.imageSequence[0], book.GetComponent<Image>().sprite);
    }

    [Theory]
    [InlineData("Therapeutics Reading", "TherapeuticsReadingConfiguration")]
    [InlineData("Therapeutics GoNoGo", "TherapeuticsGoNoGoConfiguration")]
    public void TherapeuticsReadingAndGoNoGoShowTheGazePointAsSetAndRestoreTheBubbleWhenLeft(string scene, string section)
    {
        // The same check runs for both scenes, each with Page Flip second in SceneOrder.
        StartIn(scene + ",Page Flip", ",\"" + section + "\":{\"ShowGazePoint\":true}");
        GazeBubbleHandler bubble = SceneHandler.Instance.gazeBubbleHandlerBlue;
        Harness.Frames(1);
        Assert.True(bubble.bEnabled);

        Harness.Input("key RightArrow");
        Harness.Until(() => SceneManager.GetActiveScene().name == "Page Flip");
        Assert.False(bubble.bEnabled);
    }
}

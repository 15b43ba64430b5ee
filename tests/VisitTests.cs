/*
 * Plays single scenes against a simulated tracker and checks their behaviour. It covers the image
 * carousels of Intro, Outro and Your Image, Display Setup, gaze calibration, gaze buttons and
 * their sliders, and the interaction mode shared by Design Guide and Accuracy And Precision. Start
 * writes three images and a config.json built from a scene order and extra sections. UntilScene
 * waits for a scene to be active, and Gaze sets the visitor's gaze in screen fractions. Private
 * reads non-public state by reflection for the assertions.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using Tobii;
using Tobii.StreamEngine;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class VisitTests
{
    /// <summary>Starts the player on the given scene order and config sections; a folder "pictures" holds three images.</summary>
    static void Start(string sceneOrder, string sections)
    {
        Harness.Start(home =>
        {
            string pictures = Path.Combine(home, "StreamingAssets", "pictures");
            Directory.CreateDirectory(pictures);
            // Three 2 x 2 images named 0.png, 1.png and 2.png give the carousels three entries.
            for (int i = 0; i < 3; i++) File.WriteAllBytes(Path.Combine(pictures, i + ".png"), new Texture2D(2, 2).EncodeToPNG());
            // Sections are appended after the scene array, so each must start with a comma; an
            // empty string gives a config holding only the scene order.
            File.WriteAllText(Path.Combine(home, "StreamingAssets", "config.json"), "{\"SceneOrder\":[" + sceneOrder + "]" + sections + "}");
        });
    }

    static void UntilScene(string name, float seconds = 10f) => Harness.Until(() => SceneManager.GetActiveScene().name == name, seconds);

    static void Gaze(float x, float y)
    {
        SimulatedVisitor.GazeX = x;
        SimulatedVisitor.GazeY = y;
    }

    /// <summary>
    /// Looks for a non-public field on the runtime type first; if there is none, it reads a
    /// non-public property declared on its base type.
    /// </summary>
    static T Private<T>(object target, string member) =>
        (T)(target.GetType().GetField(member, BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(target)
            ?? target.GetType().BaseType.GetProperty(member, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target));

    /// <summary>
    /// The carousel's selected image index, read from its private context.
    /// </summary>
    static int SelectedImage() => Private<CarouselScrollContext>(Harness.Find<CarouselScrollView>(), "Context").SelectedIndex;

    /// <summary>Once the carousel has its images, looks away from them, presses N, then lets a delay of 2 s pass twice: the image shown after each.</summary>
    static int[] ImagesAfterNAndTwoDelays()
    {
        Harness.Until(() => Harness.Find<CarouselScrollViewCell>() != null);
        // A gaze near the corner keeps gaze buttons from reacting while the delays run.
        Gaze(0.02f, 0.02f);
        Harness.Input("key N");
        int afterKey = SelectedImage();
        // 2.1 s passes a ProgressDelay of 2 s with a margin.
        Harness.Run(2.1f);
        int afterDelay = SelectedImage();
        Harness.Run(2.1f);
        return new[] { afterKey, afterDelay, SelectedImage() };
    }

    /// <summary>The calibration manager that the calibration scene chose once the tracker was there.</summary>
    static CalibrationManager Manager()
    {
        var scene = Harness.Find<CalibrationSceneManager>();
        // The scene sets its private manager only once the tracker is there, so the wait polls for
        // it.
        Harness.Until(() => Private<CalibrationManager>(scene, "calibrationManager") != null);
        return Private<CalibrationManager>(scene, "calibrationManager");
    }

    /// <summary>The plate button in the middle of the screen.</summary>
    static AdvancedButtonHandler CentreButton() =>
        UnityEngine.Object.FindObjectsOfType<AdvancedButtonHandler>().Single(b => Vector3.Distance(b.transform.position, new Vector3(0, 0, 10)) < 0.01f);

    [Fact]
    public void IntroAdvancesItsImagesAndTheBeginButtonSetsTheOffsetAndGoesOn()
    {
        // Loop makes the carousel wrap, and OnePointCalibration with GazeResponsiveStartBtn lets
        // the gaze on the begin button set the offset.
        Start("\"Intro\",\"Gaze Calibration\"", ",\"IntroConfiguration\":{\"ImageFolderPath\":\"pictures\",\"ProgressDelay\":2,\"Loop\":true,\"OnePointCalibration\":true,\"GazeResponsiveStartBtn\":true}");
        UntilScene("Intro");
        Harness.Until(() => Harness.Find<CarouselScrollViewCell>() != null);
        Intro intro = Harness.Find<Intro>();
        // The expiry label begins with the reader's expiry text and a space.
        Assert.StartsWith(StreamEngineDevice.Instance.tobiiLicenseReader.text_Expiry + " ", intro.licenseExpiryDays.text);

        Gaze(0.02f, 0.02f);
        Harness.Input("key N");
        // The key advances from image 0 to 1; each delay then advances one image, and with Loop
        // the third is followed by 0.
        Assert.Equal(1, SelectedImage());
        Harness.Run(2.1f);
        Assert.Equal(2, SelectedImage());
        Harness.Run(2.1f);
        Assert.Equal(0, SelectedImage());

        // The help button toggles the device overrides panel on and off.
        intro.OnHelpButtonPressed();
        Assert.True(intro.deviceOverridesUI.gameObject.activeSelf);
        intro.OnHelpButtonPressed();
        Assert.False(intro.deviceOverridesUI.gameObject.activeSelf);

        // The begin button is 2 units below the centre, 10 in front of the camera: at y 0.673 of the screen.
        Gaze(0.52f, 0.68f);
        // The gaze resting on the begin button must move on to calibration within 6 s.
        UntilScene("Gaze Calibration", 6f);
        // The offset is the gaze minus the button's screen point: 0.52 - 0.5 = 0.02 and 0.68 -
        // 0.6732 ≈ 0.0068.
        Vector2 offset = Private<Vector2>(StreamEngineDevice.Instance, "_localOnePointCalibrationOffset");
        Assert.Equal(0.02f, offset.x, 3);
        Assert.Equal(0.0068f, offset.y, 3);
    }

    [Fact]
    public void OutroShowsItsTextsStopsAtItsLastImageAndItsReturnButtonGoesToTheConfiguredScene()
    {
        Start("\"Outro\",\"Config Scene\"", ",\"OutroConfiguration\":{\"ImageFolderPath\":\"pictures\",\"ProgressDelay\":2,\"SceneHeadingText\":\"Thank you\",\"DimBackground\":true,\"SceneNameToReturnTo\":\"Config Scene\"}");
        UntilScene("Outro");
        // Without Loop, the carousel stops at its last image: 1, 2, 2.
        Assert.Equal(new[] { 1, 2, 2 }, ImagesAfterNAndTwoDelays());
        Outro outro = Harness.Find<Outro>();
        Assert.Equal("Thank you", outro.headingText.text);
        Assert.True(outro.DimPanel.activeSelf);
        Assert.False(outro.TobiiLogo.activeSelf);

        // The return button loads the scene named in SceneNameToReturnTo.
        outro.HandleReturnToTheBeginningButton();
        UntilScene("Config Scene");
    }

    [Fact]
    public void YourImageShowsTheFolderImagesInTurnAndStartsOver()
    {
        Start("\"Your Image\"", ",\"YourImageConfiguration\":{\"ImageFolderPath\":\"pictures\",\"ProgressDelay\":2,\"Loop\":true}");
        UntilScene("Your Image");
        // With Loop, the third image is followed by the first again.
        Assert.Equal(new[] { 1, 2, 0 }, ImagesAfterNAndTwoDelays());
        Assert.False(Harness.Find<YourImageHandler>().TobiiLogo.activeSelf);
    }

    [Fact]
    public void DisplaySetupSizesTheVirtualDisplayLikeTheTrackersDisplayAndItsSliders()
    {
        Start("\"Display Setup\"", "");
        UntilScene("Display Setup");
        Harness.Frames(2);
        SetScale display = Harness.Find<SetScale>();
        Vector2 cm = StreamEngineDevice.Instance.DisplaySizeInCM;
        Assert.True(cm.x > 0f);
        // The virtual display's size is the tracker display in centimetres times 10, rounded, so
        // 52.7 cm gives 527.
        Assert.Equal(new Vector2(Mathf.Round(cm.x * 10f), Mathf.Round(cm.y * 10f)), display.GetComponent<RectTransform>().sizeDelta);

        // Sliders set to 16 x 9 give 160 x 90 on both the display and its dark background.
        Harness.Find<DoubleSliderInputTextHandler>().Set(new Vector2(16f, 9f));
        Assert.Equal(new Vector2(160f, 90f), display.GetComponent<RectTransform>().sizeDelta);
        Assert.Equal(new Vector2(160f, 90f), display.BGImageDark.rectTransform.sizeDelta);
    }

    [Fact]
    public void AutoStartCalibrationSucceedsAndGoesToTheDesignGuideItCameFrom()
    {
        Start("\"Design Guide\",\"Gaze Calibration\",\"Outro\"", ",\"GazeCalibrationConfiguration\":{\"AutoStart\":true}");
        UntilScene("Design Guide");
        // Entering calibration from Design Guide makes Design Guide the scene to go back to.
        SceneHandler.Instance.ChangeSceneByName("Gaze Calibration");
        UntilScene("Gaze Calibration");
        CalibrationManager manager = Manager();

        // AutoStart runs the calibration to success within 8 s and leaves it no longer started.
        Harness.Until(() => manager.CalibrationStatus == CalibrationManager.CalibrationState.CalibrationSuccess, 8f);
        Assert.False(manager.streamHandleCalibration.IsCalibrationStarted);
        // The scene then goes back to Design Guide rather than on to Outro.
        UntilScene("Design Guide", 3f);
    }

    [Fact]
    public void EyeTogglesSetTheTrackersEyeAndCalibratingAShutEnabledEyeFails()
    {
        // Without AutoStart, calibration waits for the start button.
        Start("\"Gaze Calibration\",\"Outro\"", ",\"GazeCalibrationConfiguration\":{\"AutoStart\":false}");
        UntilScene("Gaze Calibration");
        Harness.Run(0.5f);
        var scene = Harness.Find<CalibrationSceneManager>();

        // Switching the left eye off leaves only the right eye enabled on the tracker.
        scene.OnToggleLeftEye(false);
        Interop.tobii_get_enabled_eye(StreamEngineDevice.Instance.Device, out tobii_enabled_eye_t eye);
        Assert.Equal(tobii_enabled_eye_t.TOBII_ENABLED_EYE_RIGHT, eye);

        // The only enabled eye is shut, so the calibration fails with OPERATION_FAILED.
        SimulatedVisitor.RightEyeOpenness = 0f;
        scene.OnStartButtonPressed();
        CalibrationManager manager = Manager();
        Harness.Until(() => manager.CalibrationStatus == CalibrationManager.CalibrationState.CalibrationFailed, 10f);
        Assert.Equal(tobii_error_t.TOBII_ERROR_OPERATION_FAILED, manager.ComponentStatus);
        // After 3.5 s the info text reports the failure and the scene stays in place.
        Harness.Run(3.5f);
        Assert.Equal("Calibration failed", Private<TMPro.TMP_Text>(scene, "InfoText").text);
        Assert.Equal("Gaze Calibration", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void GazeButtonFocusesAfterTheDwellAndSpacePopsIt()
    {
        Start("\"Accuracy And Precision\"", "");
        // The gaze starts in a corner so the centre button begins unfocused.
        Gaze(0.1f, 0.1f);
        UntilScene("Accuracy And Precision");
        Harness.Run(0.5f);
        AdvancedButtonHandler button = CentreButton();
        Assert.False(button.HasFocus());

        // Looking at the centre focuses the button within 0.2 s and fills it to a height of 80.
        Gaze(0.5f, 0.5f);
        Harness.Run(0.2f);
        Assert.True(button.HasFocus());
        Assert.Equal(80f, Private<UnityEngine.UI.Image>(button, "fillImage").rectTransform.sizeDelta.y);

        // Space pops the focused button, which hides its icon character.
        Harness.Input("key Space");
        Harness.Frames(2);
        Assert.False(Private<TMPro.TMP_Text>(button, "iconCharacterText").gameObject.activeSelf);
    }

    [Fact]
    public void SlidersScaleTheIconsSpreadTheCollidersPerAxisAndPersist()
    {
        // MirrorSettingsInAllViews and PersistentSceneSettings are both on, so slider values reach
        // every view and survive a reload.
        Start("\"Accuracy And Precision\"", ",\"AccuracyAndPrecisionConfiguration\":{\"MirrorSettingsInAllViews\":true,\"PersistentSceneSettings\":true}");
        Gaze(0.1f, 0.1f);
        UntilScene("Accuracy And Precision");
        Harness.Run(0.5f);
        var ui = Harness.Find<HandleAcuuracyAndPrecisionUI>();
        BoxCollider collider = CentreButton().GetComponent<BoxCollider>();

        // The spread is applied per axis: (4.5, 9) gives a collider of 40 x 80, and swapping the
        // values swaps the sizes.
        ui.OnSliderButtonSpreadChanged(new Vector2(4.5f, 9f));
        Harness.Frames(2);
        Assert.Equal(new Vector3(40f, 80f, 1f), collider.size);
        ui.OnSliderButtonSpreadChanged(new Vector2(9f, 4.5f));
        Harness.Frames(2);
        Assert.Equal(new Vector3(80f, 40f, 1f), collider.size);

        // An icon scale of 1.5 reaches both the centre button's graphics and the image-sequence
        // button's graphic.
        ui.OnSliderIconScaleChanged(new Vector2(1.5f, 0f));
        Harness.Run(0.5f);
        Assert.Equal(1.5f, Private<RectTransform>(CentreButton(), "buttonGraphics").localScale.x, 3);
        Assert.Equal(1.5f, Harness.Find<ImageSequenceButtonHandler>().buttonGraphic.localScale.x, 2);

        // Reloading the same scene must keep both the icon scale and the collider spread.
        SceneHandler.Instance.ChangeSceneByName("Accuracy And Precision");
        Harness.Frames(2);
        Harness.Run(0.5f);
        Assert.Equal(1.5f, Private<RectTransform>(CentreButton(), "buttonGraphics").localScale.x, 3);
        Assert.Equal(new Vector3(80f, 40f, 1f), CentreButton().GetComponent<BoxCollider>().size);
    }

    [Fact]
    public void InteractionModeChosenInTheDesignGuideTakesEffectInBothScenes()
    {
        // The interaction mode is static and outlives a test, so it is reset before the player
        // starts.
        HandleAcuuracyAndPrecisionUI.interactionMode = HandleAcuuracyAndPrecisionUI.InteractionMode.Default;
        Start("\"Design Guide\",\"Accuracy And Precision\"", "");
        UntilScene("Design Guide");
        Harness.Run(0.5f);
        // Turns on the dwell mode in Design Guide.
        Harness.Find<HandleDesignGuideUI>().OnDwellCheckboxPress(true);

        // The gaze button of the second plate: 6 units left and 3 up, 10 in front of the camera.
        Gaze(0.2077f, 0.2402f);
        Harness.Run(0.2f);
        ImageSequenceButtonHandler button = Harness.Find<ImageSequenceButtonHandler>();
        // With dwell on, the gaze shows the dwell image, and the button image turns green within 5
        // s.
        Assert.True(button.dwellImage.gameObject.activeSelf);
        Harness.Until(() => Private<UnityEngine.UI.Image>(button.buttonGraphic.GetComponent<ButtonGraphicsHandler>(), "buttonImage").color == Color.green, 5f);

        SceneHandler.Instance.ChangeSceneByName("Accuracy And Precision");
        UntilScene("Accuracy And Precision");
        Harness.Run(0.5f);
        // The dwell mode chosen in Design Guide still holds in Accuracy And Precision.
        Assert.True(Harness.Find<ImageSequenceButtonHandler>().dwellImage.gameObject.activeSelf);
    }

    [Fact]
    public void AnUnfocusedButtonKeepsItsGraphicsRotation()
    {
        Start("\"Accuracy And Precision\"", "");
        Gaze(0.1f, 0.1f);
        UntilScene("Accuracy And Precision");
        Harness.Run(0.5f);

        // A button that never had focus keeps its graphics unrotated.
        Assert.Equal(Quaternion.identity, Private<RectTransform>(CentreButton(), "buttonGraphics").localRotation);
    }

    [Fact]
    public void TheGazeFocusesTheNearestButtonAndLooksPastABackdrop()
    {
        Start("\"Accuracy And Precision\"", "");
        Gaze(0.1f, 0.1f);
        UntilScene("Accuracy And Precision");
        Harness.Run(0.5f);
        AdvancedButtonHandler centre = CentreButton();
        // A bare 3 x 3 collider at z 12, behind the button at z 10, on the same gaze ray.
        var backdrop = new GameObject("backdrop", typeof(BoxCollider));
        backdrop.transform.position = new Vector3(0f, 0f, 12f);
        backdrop.GetComponent<BoxCollider>().size = new Vector3(3f, 3f, 1f);

        Gaze(0.5f, 0.5f);
        Harness.Run(0.2f);
        // The backdrop doesn't take the focus from the button in front of it.
        Assert.True(centre.HasFocus());

        // A copy of the button one unit nearer, found after it by the ray.
        Gaze(0.1f, 0.1f);
        Harness.Run(0.5f);
        // The copy at z 9 lies one unit nearer the camera than the original.
        AdvancedButtonHandler front = UnityEngine.Object.Instantiate(centre.gameObject, centre.transform.parent).GetComponent<AdvancedButtonHandler>();
        front.transform.position = new Vector3(0f, 0f, 9f);
        Gaze(0.5f, 0.5f);
        Harness.Run(0.2f);
        // Only the nearer copy takes the focus.
        Assert.True(front.HasFocus());
        Assert.False(centre.HasFocus());
    }

    [Fact]
    public void TwoQuickSpacePressesOnAFocusedGazeButtonClickItOnce()
    {
        Start("\"Config Scene\"", "");
        // The button is built only after the tracker connects.
        Harness.Until(() => StreamEngineDevice.Instance.IsConnected);
        var go = new GameObject("button", typeof(RectTransform), typeof(UnityEngine.UI.Button));
        // Children named Label, PressSpace and dwellImage are added; dwellImage gets an Image and
        // the others get a Text.
        foreach (string label in new[] { "Label", "PressSpace", "dwellImage" })
            new GameObject(label, typeof(RectTransform), label == "dwellImage" ? typeof(UnityEngine.UI.Image) : typeof(UnityEngine.UI.Text)).transform.SetParent(go.transform);
        GazeAwareUnityButton button = go.AddComponent<GazeAwareUnityButton>();
        button.button = go.GetComponent<UnityEngine.UI.Button>();
        button.dwellImage = go.GetComponentInChildren<UnityEngine.UI.Image>();
        // With dwell off, only the Space key can click the button.
        button.dwell = false;
        int clicks = 0;
        button.button.onClick.AddListener(() => clicks++);
        Harness.Frames(1);

        // Focus is given directly, and two Space presses in a row must give a single click.
        button.GazeFocusChanged(true);
        Harness.Input("key Space");
        Harness.Input("key Space");
        Harness.Run(0.5f);
        Assert.Equal(1, clicks);
    }
}

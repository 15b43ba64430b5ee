/*
 * Builds a horizontal row of navigation dots, one per entry in the loaded configuration's
 * SceneOrder, and shows the title and description text for whichever scene is marked active.
 * DrawDotGrid creates the dots centered on this transform. It wires each dot's click event to
 * SceneHandler's change-by-name, places the two side transforms and spawns a marker on the first
 * dot. setActiveDot retargets the marker to a dot index and refreshes the help text, while Update
 * eases the marker toward that target every frame. Intro and Outro entries hide the text panel and
 * the arrows.
 */
using UnityEngine;
using UnityEngine.UI;

public class NavDots : MonoBehaviour
{
    /// <summary>
    /// Spawned once per SceneOrder entry; the prefab needs a NavDotHandler component, because
    /// DrawDotGrid subscribes to its OnLocalClickEvent right after instantiating it.
    /// </summary>
    public GameObject dotPrefab;
    /// <summary>
    /// Dot instances in SceneOrder order, so index i is the dot for SceneOrder[i]; the whole array
    /// is replaced on every DrawDotGrid call.
    /// </summary>
    private GameObject[] dots;
    /// <summary>
    /// Marker spawned over the dots and eased toward activeDotTargetPosition.
    /// </summary>
    public GameObject activeDotImagePrefab;
    /// <summary>
    /// Live marker instance; Update only moves it while it exists.
    /// </summary>
    private GameObject activeDotImage;
    /// <summary>
    /// Distance between the first and last dot centers, recomputed in DrawDotGrid as
    /// localDotSpacing * (sceneCnt - 1); half of it is how far the first dot sits left of center.
    /// </summary>
    private float gridWidth = 500.0f; //USED TO CENTER DOTS US  DEFAUKT
    /// <summary>
    /// Gap between neighbouring dot centers in this transform's local units; also the margin
    /// between the outer dots and left_/right_.
    /// </summary>
    public float localDotSpacing = 100.0f;
    /// <summary>
    /// Fades the help panel: alpha goes to 1 for every scene and to 0 for Intro and Outro.
    /// </summary>
    public CanvasGroup canvasGroup;
    /// <summary>
    /// Shown for every scene except Intro and Outro.
    /// </summary>
    public Transform leftArrow;
    public Transform rightArrow;
    /// <summary>
    /// Placed one spacing to the left of the first dot whenever the grid is drawn.
    /// </summary>
    public Transform left_;
    /// <summary>
    /// Placed one spacing to the right of the last dot whenever the grid is drawn.
    /// </summary>
    public Transform right_;
    public Text sceneTitleText;
    public Text sceneDescriptionText;
    public Transform textBackgroundImage;

    private float saveTextBGy = 500.0f;
    /// <summary>
    /// SceneOrder index last passed to setActiveDot.
    /// </summary>
    private int currentSceneNo;
    /// <summary>
    /// Local position the marker eases toward; derived from the active index and gridWidth.
    /// </summary>
    private Vector3 activeDotTargetPosition;
    /// <summary>
    /// Velocity state that Vector3.SmoothDamp reads and updates each frame; it must live in a field
    /// so the easing carries over from one frame to the next.
    /// </summary>
    private Vector3 dotPosRef;

    /// <summary>
    /// Dot count taken from SceneOrder at the last redraw.
    /// </summary>
    private int sceneCnt;
    // Start is called before the first frame update
    void Start()
    {
        saveTextBGy = textBackgroundImage.localPosition.y;
        // The grid is built first so gridWidth and the marker exist before any setActiveDot call.
        DrawDotGrid();
        // Shows the first scene's text; SceneOrder needs at least one entry, since index 0 is read
        // here.
        UpdateHelpTextFromSceneNo(0);
    }

    // Update is called once per frame
    void Update()
    {
        // Unity's overloaded bool check, so a destroyed marker is skipped as well as an unassigned
        // one.
        if (activeDotImage)
        {
            // With a 0.1 s smooth time the marker settles in roughly a tenth of a second;
            // retargeting mid-move keeps its current speed through dotPosRef instead of jumping.
            activeDotImage.transform.localPosition = Vector3.SmoothDamp(activeDotImage.transform.localPosition, activeDotTargetPosition, ref dotPosRef, 0.1f);
        }
        
    }

    /// <summary>
    /// Rebuilds the whole dot row from the current SceneOrder, so it can be called again after the
    /// configuration changes; afterwards the marker sits on the first dot regardless of
    /// currentSceneNo.
    /// </summary>
    public void DrawDotGrid()
    {

        // On the first call there is nothing to remove; later calls tear down the previous dots
        // and marker before creating new ones.
        if (dots != null)
        { 
            for(int i = 0; i < dots.Length; i++)
            { 
                // Destroy is deferred to the end of the frame, so the old dots still exist while
                // the new ones are being created.
                GameObject.Destroy(dots[i]);
            }
            if (activeDotImage)
            {
                GameObject.Destroy(activeDotImage);
            }
        }

        // Read from the live configuration on every redraw, so the dot count follows the current
        // SceneOrder.
        sceneCnt = ConfigurationManager.Instance.LoadedConfig.SceneOrder.Count;
        // Example: 5 scenes with spacing 100 give gridWidth 100 * 4 = 400, so the dots span -200
        // to 200. With one scene gridWidth is 0 and the single dot sits at the center.
        gridWidth = localDotSpacing * (sceneCnt - 1 );
        int j = 0;
        // Reallocated to the new count; the previous entries were already queued for destruction
        // above.
        dots = new GameObject[sceneCnt];
        float _dotSpacing = 0;
        for (int i = 0; i < sceneCnt; i++)
        {
            // j advances in step with i, so this guard holds for every index as long as SceneOrder
            // still has sceneCnt entries.
            if (j < ConfigurationManager.Instance.LoadedConfig.SceneOrder.Count)
            {
                // Parented to this transform so the positions set below are relative to the row's
                // center.
                dots[j] = Instantiate(dotPrefab, this.transform);
                // Each dot is named after its scene entry.
                dots[j].name = ConfigurationManager.Instance.LoadedConfig.SceneOrder[i];
                // Whatever string the dot's click event raises is passed straight to
                // SceneHandler.ChangeSceneByName.
                dots[j].GetComponent<NavDotHandler>().OnLocalClickEvent.AddListener((strName) => { SceneHandler.Instance.ChangeSceneByName(strName); });
                // Centers the row: with 5 scenes and spacing 100, i = 0..4 gives -200, -100, 0,
                // 100, 200.
                _dotSpacing = i * localDotSpacing - gridWidth/2.0f;
                dots[j].transform.localPosition = new Vector3(_dotSpacing, 0, 0);
            }
            j++;
        }

        // Continuing the example, gridWidth 400 and spacing 100 put left_ at -300 and right_ at
        // 300.
        left_.localPosition = new Vector3(-gridWidth / 2.0f - localDotSpacing, 0, 0);
        right_.localPosition = new Vector3(gridWidth / 2.0f + localDotSpacing, 0, 0);
        // The marker starts on the first dot at -gridWidth/2 and is placed directly below, so it
        // appears there without easing.
        activeDotTargetPosition = new Vector3(-gridWidth / 2.0f, 0, 0);
        // A fresh marker is spawned on each redraw after the old one was queued for destruction,
        // so activeDotImage refers to the newest one.
        activeDotImage = Instantiate(activeDotImagePrefab, this.transform);
        activeDotImage.transform.localPosition = activeDotTargetPosition;
    }

    /// <summary>
    /// Moves the marker to dot i and shows that scene's text; i must be a valid SceneOrder index,
    /// because UpdateHelpTextFromSceneNo reads SceneOrder[i].
    /// </summary>
    public void setActiveDot(int i)
    {
        currentSceneNo = i;
        // Same formula as the dot placement in DrawDotGrid, so the target lands on dot i's center;
        // with 5 scenes and spacing 100, i = 3 gives -200 + 300 = 100.
        activeDotTargetPosition = new Vector3(-gridWidth / 2.0f + localDotSpacing * currentSceneNo, 0, 0);
        // The text changes at once, while the marker only eases into place over the following
        // frames.
        UpdateHelpTextFromSceneNo(currentSceneNo);
    }


    /// <summary>
    /// Fills the title and description from the configuration section that matches the scene's name
    /// in SceneOrder.
    /// </summary>
    private void UpdateHelpTextFromSceneNo(int sceneNo)
    {
        // Visibility is restored at the top of every call so hiding done for Intro or Outro does
        // not carry over to the next scene.
        canvasGroup.alpha = 1;
        leftArrow.gameObject.SetActive(true);
        rightArrow.gameObject.SetActive(true);
        // Matches the exact, case-sensitive scene name; each known name reads
        // InformationScreenTitle and InformationScreenText from its own configuration section.
        switch (ConfigurationManager.Instance.LoadedConfig.SceneOrder[sceneNo])
        {
            case "Carousel":
                sceneDescriptionText.text = ConfigurationManager.Instance.LoadedConfig.CarouselConfiguration.InformationScreenText;
                sceneTitleText.text = ConfigurationManager.Instance.LoadedConfig.CarouselConfiguration.InformationScreenTitle;
                break;
            case "Zoom":
                sceneDescriptionText.text = ConfigurationManager.Instance.LoadedConfig.ZoomConfiguration.InformationScreenText;
                sceneTitleText.text = ConfigurationManager.Instance.LoadedConfig.ZoomConfiguration.InformationScreenTitle;
                break;
            case "Head Zoom":
                sceneDescriptionText.text = ConfigurationManager.Instance.LoadedConfig.HeadZoomConfiguration.InformationScreenText;
                sceneTitleText.text = ConfigurationManager.Instance.LoadedConfig.HeadZoomConfiguration.InformationScreenTitle;
                break;
            case "Thumbnails":
                sceneDescriptionText.text = ConfigurationManager.Instance.LoadedConfig.ThumbnailsConfiguration.InformationScreenText;
                sceneTitleText.text = ConfigurationManager.Instance.LoadedConfig.ThumbnailsConfiguration.InformationScreenTitle;
                break;
            case "Regions":
                sceneDescriptionText.text = ConfigurationManager.Instance.LoadedConfig.RegionsConfiguration.InformationScreenText;
                sceneTitleText.text = ConfigurationManager.Instance.LoadedConfig.RegionsConfiguration.InformationScreenTitle;
                break;
            case "Look Away":
                sceneDescriptionText.text = ConfigurationManager.Instance.LoadedConfig.LookAwayConfiguration.InformationScreenText;
                sceneTitleText.text = ConfigurationManager.Instance.LoadedConfig.LookAwayConfiguration.InformationScreenTitle;
                break;
            case "Head":
                sceneDescriptionText.text = ConfigurationManager.Instance.LoadedConfig.HeadConfiguration.InformationScreenText;
                sceneTitleText.text = ConfigurationManager.Instance.LoadedConfig.HeadConfiguration.InformationScreenTitle;
                break;
            // This name reads SimulatedRealityConfiguration, the same section the "Simulated
            // Reality" case below uses.
            case "Stereo Display":
                sceneDescriptionText.text = ConfigurationManager.Instance.LoadedConfig.SimulatedRealityConfiguration.InformationScreenText;
                sceneTitleText.text = ConfigurationManager.Instance.LoadedConfig.SimulatedRealityConfiguration.InformationScreenTitle;
                break;
            case "Extended View":
                sceneDescriptionText.text = ConfigurationManager.Instance.LoadedConfig.ExtendedViewConfiguration.InformationScreenText;
                sceneTitleText.text = ConfigurationManager.Instance.LoadedConfig.ExtendedViewConfiguration.InformationScreenTitle;
                break;
            case "Game Titles":
                sceneDescriptionText.text = ConfigurationManager.Instance.LoadedConfig.GameTitlesConfiguration.InformationScreenText;
                sceneTitleText.text = ConfigurationManager.Instance.LoadedConfig.GameTitlesConfiguration.InformationScreenTitle;
                break;
            case "First Person Shooter":
                sceneDescriptionText.text = ConfigurationManager.Instance.LoadedConfig.FirstPersonShooterConfiguration.InformationScreenText;
                sceneTitleText.text = ConfigurationManager.Instance.LoadedConfig.FirstPersonShooterConfiguration.InformationScreenTitle;
                break;
            case "Screen Distance Blur":
                sceneDescriptionText.text = ConfigurationManager.Instance.LoadedConfig.ScreenDistanceBlurConfiguration.InformationScreenText;
                sceneTitleText.text = ConfigurationManager.Instance.LoadedConfig.ScreenDistanceBlurConfiguration.InformationScreenTitle;
                break;
            case "Classroom Light":
                sceneDescriptionText.text = ConfigurationManager.Instance.LoadedConfig.ClassroomLightConfiguration.InformationScreenText;
                sceneTitleText.text = ConfigurationManager.Instance.LoadedConfig.ClassroomLightConfiguration.InformationScreenTitle;
                break;
            case "Shared Gaze":
                sceneDescriptionText.text = ConfigurationManager.Instance.LoadedConfig.SharedGazeConfiguration.InformationScreenText;
                sceneTitleText.text = ConfigurationManager.Instance.LoadedConfig.SharedGazeConfiguration.InformationScreenTitle;
                break;
            case "Auto Scroll":
                sceneDescriptionText.text = ConfigurationManager.Instance.LoadedConfig.AutoScrollConfiguration.InformationScreenText;
                sceneTitleText.text = ConfigurationManager.Instance.LoadedConfig.AutoScrollConfiguration.InformationScreenTitle;
                break;
            case "Coffee Machine":
                sceneDescriptionText.text = ConfigurationManager.Instance.LoadedConfig.CoffeeMachineConfiguration.InformationScreenText;
                sceneTitleText.text = ConfigurationManager.Instance.LoadedConfig.CoffeeMachineConfiguration.InformationScreenTitle;
                break;
            case "Speak At Gaze":
                sceneDescriptionText.text = ConfigurationManager.Instance.LoadedConfig.SpeakAtGazeConfiguration.InformationScreenText;
                sceneTitleText.text = ConfigurationManager.Instance.LoadedConfig.SpeakAtGazeConfiguration.InformationScreenTitle;
                break;
            case "Say Click":
                sceneDescriptionText.text = ConfigurationManager.Instance.LoadedConfig.SayClickConfiguration.InformationScreenText;
                sceneTitleText.text = ConfigurationManager.Instance.LoadedConfig.SayClickConfiguration.InformationScreenTitle;
                break;
            case "Angle Blur":
                sceneDescriptionText.text = ConfigurationManager.Instance.LoadedConfig.AngleBlurConfiguration.InformationScreenText;
                sceneTitleText.text = ConfigurationManager.Instance.LoadedConfig.AngleBlurConfiguration.InformationScreenTitle;
                break;
            case "Multiple Monitors":
                sceneDescriptionText.text = ConfigurationManager.Instance.LoadedConfig.MultipleMonitorsConfiguration.InformationScreenText;
                sceneTitleText.text = ConfigurationManager.Instance.LoadedConfig.MultipleMonitorsConfiguration.InformationScreenTitle;
                break;
            case "360 Video Player":
                sceneDescriptionText.text = ConfigurationManager.Instance.LoadedConfig.Video360PlayerConfiguration.InformationScreenText;
                sceneTitleText.text = ConfigurationManager.Instance.LoadedConfig.Video360PlayerConfiguration.InformationScreenTitle;
                break;
            case "Your Image":
                sceneDescriptionText.text = ConfigurationManager.Instance.LoadedConfig.YourImageConfiguration.InformationScreenText;
                sceneTitleText.text = ConfigurationManager.Instance.LoadedConfig.YourImageConfiguration.InformationScreenTitle;
                break;
            case "Avatar":
                sceneDescriptionText.text = ConfigurationManager.Instance.LoadedConfig.AvatarConfiguration.InformationScreenText;
                sceneTitleText.text = ConfigurationManager.Instance.LoadedConfig.AvatarConfiguration.InformationScreenTitle;
                break;
            case "Retail Select":
                sceneDescriptionText.text = ConfigurationManager.Instance.LoadedConfig.RetailSelectConfiguration.InformationScreenText;
                sceneTitleText.text = ConfigurationManager.Instance.LoadedConfig.RetailSelectConfiguration.InformationScreenTitle;
                break;
            case "Fridge":
                sceneDescriptionText.text = ConfigurationManager.Instance.LoadedConfig.FridgeConfiguration.InformationScreenText;
                sceneTitleText.text = ConfigurationManager.Instance.LoadedConfig.FridgeConfiguration.InformationScreenTitle;
                break;
            case "Accuracy And Precision":
                sceneDescriptionText.text = ConfigurationManager.Instance.LoadedConfig.AccuracyAndPrecisionConfiguration.InformationScreenText;
                sceneTitleText.text = ConfigurationManager.Instance.LoadedConfig.AccuracyAndPrecisionConfiguration.InformationScreenTitle;
                break;
            case "Video Thumbnails":
                sceneDescriptionText.text = ConfigurationManager.Instance.LoadedConfig.VideoThumbnailsConfiguration.InformationScreenText;
                sceneTitleText.text = ConfigurationManager.Instance.LoadedConfig.VideoThumbnailsConfiguration.InformationScreenTitle;
                break;
            case "Artificial Intelligence":
                sceneDescriptionText.text = ConfigurationManager.Instance.LoadedConfig.ArtificialIntelligenceConfiguration.InformationScreenText;
                sceneTitleText.text = ConfigurationManager.Instance.LoadedConfig.ArtificialIntelligenceConfiguration.InformationScreenTitle;
                break;
            case "Page Flip":
                sceneDescriptionText.text = ConfigurationManager.Instance.LoadedConfig.PageFlipConfiguration.InformationScreenText;
                sceneTitleText.text = ConfigurationManager.Instance.LoadedConfig.PageFlipConfiguration.InformationScreenTitle;
                break;
            case "Gaze Calibration":
                sceneDescriptionText.text = ConfigurationManager.Instance.LoadedConfig.GazeCalibrationConfiguration.InformationScreenText;
                sceneTitleText.text = ConfigurationManager.Instance.LoadedConfig.GazeCalibrationConfiguration.InformationScreenTitle;
                break;
            case "Ed Tech":
                sceneDescriptionText.text = ConfigurationManager.Instance.LoadedConfig.EdTechConfiguration.InformationScreenText;
                sceneTitleText.text = ConfigurationManager.Instance.LoadedConfig.EdTechConfiguration.InformationScreenTitle;
                break;
            case "Ophthalmology":
                sceneDescriptionText.text = ConfigurationManager.Instance.LoadedConfig.OphthalmologyConfiguration.InformationScreenText;
                sceneTitleText.text = ConfigurationManager.Instance.LoadedConfig.OphthalmologyConfiguration.InformationScreenTitle;
                break;
            case "Childrens Book":
                sceneDescriptionText.text = ConfigurationManager.Instance.LoadedConfig.ChildrensBookConfiguration.InformationScreenText;
                sceneTitleText.text = ConfigurationManager.Instance.LoadedConfig.ChildrensBookConfiguration.InformationScreenTitle;
                break;
            case "Reading Assessment":
                sceneDescriptionText.text = ConfigurationManager.Instance.LoadedConfig.ReadingAssessmentConfiguration.InformationScreenText;
                sceneTitleText.text = ConfigurationManager.Instance.LoadedConfig.ReadingAssessmentConfiguration.InformationScreenTitle;
                break;
            case "Gaze Analytics":
                sceneDescriptionText.text = ConfigurationManager.Instance.LoadedConfig.GazeAnalyticsConfiguration.InformationScreenText;
                sceneTitleText.text = ConfigurationManager.Instance.LoadedConfig.GazeAnalyticsConfiguration.InformationScreenTitle;
                break;
            case "Display Setup":
                sceneDescriptionText.text = ConfigurationManager.Instance.LoadedConfig.DisplaySetupConfiguration.InformationScreenText;
                sceneTitleText.text = ConfigurationManager.Instance.LoadedConfig.DisplaySetupConfiguration.InformationScreenTitle;
                break;
            case "Computer Aided Design":
                sceneDescriptionText.text = ConfigurationManager.Instance.LoadedConfig.ComputerAidedDesignConfiguration.InformationScreenText;
                sceneTitleText.text = ConfigurationManager.Instance.LoadedConfig.ComputerAidedDesignConfiguration.InformationScreenTitle;
                break;
            case "One Line":
                sceneDescriptionText.text = ConfigurationManager.Instance.LoadedConfig.OneLineConfiguration.InformationScreenText;
                sceneTitleText.text = ConfigurationManager.Instance.LoadedConfig.OneLineConfiguration.InformationScreenTitle;
                break;
            case "Magnifying Glass":
                sceneDescriptionText.text = ConfigurationManager.Instance.LoadedConfig.MagnifyingGlassConfiguration.InformationScreenText;
                sceneTitleText.text = ConfigurationManager.Instance.LoadedConfig.MagnifyingGlassConfiguration.InformationScreenTitle;
                break;
            case "Signals":
                sceneDescriptionText.text = ConfigurationManager.Instance.LoadedConfig.SignalsConfiguration.InformationScreenText;
                sceneTitleText.text = ConfigurationManager.Instance.LoadedConfig.SignalsConfiguration.InformationScreenTitle;
                break;
            case "Therapeutics StaticStimuli":
                sceneDescriptionText.text = ConfigurationManager.Instance.LoadedConfig.TherapeuticsStaticStimuliConfiguration.InformationScreenText;
                sceneTitleText.text = ConfigurationManager.Instance.LoadedConfig.TherapeuticsStaticStimuliConfiguration.InformationScreenTitle;
                break;
            case "Therapeutics SmoothPursuit":
                sceneDescriptionText.text = ConfigurationManager.Instance.LoadedConfig.TherapeuticsSmoothPursuitConfiguration.InformationScreenText;
                sceneTitleText.text = ConfigurationManager.Instance.LoadedConfig.TherapeuticsSmoothPursuitConfiguration.InformationScreenTitle;
                break;
            case "Therapeutics Reading":
                sceneDescriptionText.text = ConfigurationManager.Instance.LoadedConfig.TherapeuticsReadingConfiguration.InformationScreenText;
                sceneTitleText.text = ConfigurationManager.Instance.LoadedConfig.TherapeuticsReadingConfiguration.InformationScreenTitle;
                break;
            case "Therapeutics GoNoGo":
                sceneDescriptionText.text = ConfigurationManager.Instance.LoadedConfig.TherapeuticsGoNoGoConfiguration.InformationScreenText;
                sceneTitleText.text = ConfigurationManager.Instance.LoadedConfig.TherapeuticsGoNoGoConfiguration.InformationScreenTitle;
                break;
            // Shares its section with the "Stereo Display" case above.
            case "Simulated Reality":
                sceneDescriptionText.text = ConfigurationManager.Instance.LoadedConfig.SimulatedRealityConfiguration.InformationScreenText;
                sceneTitleText.text = ConfigurationManager.Instance.LoadedConfig.SimulatedRealityConfiguration.InformationScreenTitle;
                break;
            case "Design Guide":
                sceneDescriptionText.text = ConfigurationManager.Instance.LoadedConfig.DesignGuideConfiguration.InformationScreenText;
                sceneTitleText.text = ConfigurationManager.Instance.LoadedConfig.DesignGuideConfiguration.InformationScreenTitle;
                break;
            // Intro and Outro fall through to one branch that clears the text and hides the panel
            // and both arrows.
            case "Intro":
            case "Outro":
                sceneTitleText.text = "";
                sceneDescriptionText.text = "";
                canvasGroup.alpha = 0;
                leftArrow.gameObject.SetActive(false);
                rightArrow.gameObject.SetActive(false);
                break;
            // Any unlisted name blanks the text but leaves the panel and arrows visible, as set at
            // the top.
            default:
                sceneTitleText.text = "";
                sceneDescriptionText.text = "";
                break;
        }
    }
}

/*
 * Gathers the settings of the whole program into one serializable object: a list of scene names in
 * SceneOrder and forty-eight section fields, one per scene's section type. Each field bears
 * exactly the name of its section type, so a section's key in the file is that type name. Nothing
 * in this class reads, writes or checks the file; it only holds what was read.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// The root of config.json: the order of the scenes and one section per scene's settings.
/// Every section starts with its defaults, so a section missing from the file keeps them.
/// </summary>
[Serializable]
public class Configuration
{
    /// <summary>
    /// Scene names as plain strings, which nothing in this class matches against the section
    /// fields. Because it starts as an empty list rather than null, code that walks it still works
    /// when the file gives no order.
    /// </summary>
    public List<string> SceneOrder = new List<string>();

    /// <summary>
    /// The sections run in alphabetical order of their names, which has no tie to SceneOrder.
    /// Settings for a new scene need a field here, named as its type, whose initializer supplies
    /// the defaults.
    /// </summary>
    public AccuracyAndPrecisionConfiguration AccuracyAndPrecisionConfiguration = new AccuracyAndPrecisionConfiguration();
    public AngleBlurConfiguration AngleBlurConfiguration = new AngleBlurConfiguration();
    public ArtificialIntelligenceConfiguration ArtificialIntelligenceConfiguration = new ArtificialIntelligenceConfiguration();
    public AutoScrollConfiguration AutoScrollConfiguration = new AutoScrollConfiguration();
    public AvatarConfiguration AvatarConfiguration = new AvatarConfiguration();
    public CarouselConfiguration CarouselConfiguration = new CarouselConfiguration();
    public ChildrensBookConfiguration ChildrensBookConfiguration = new ChildrensBookConfiguration();
    public ClassroomLightConfiguration ClassroomLightConfiguration = new ClassroomLightConfiguration();
    public CoffeeMachineConfiguration CoffeeMachineConfiguration = new CoffeeMachineConfiguration();
    public ComputerAidedDesignConfiguration ComputerAidedDesignConfiguration = new ComputerAidedDesignConfiguration();
    public ConfigConfiguration ConfigConfiguration = new ConfigConfiguration();
    public DesignGuideConfiguration DesignGuideConfiguration = new DesignGuideConfiguration();
    /// <summary>
    /// Besides the information screen title and text, this section's type carries the flag that
    /// decides whether the display settings are also saved as JSON in StreamingAssets.
    /// </summary>
    public DisplaySetupConfiguration DisplaySetupConfiguration = new DisplaySetupConfiguration();
    public EdTechConfiguration EdTechConfiguration = new EdTechConfiguration();
    public ExtendedViewConfiguration ExtendedViewConfiguration = new ExtendedViewConfiguration();
    public FirstPersonShooterConfiguration FirstPersonShooterConfiguration = new FirstPersonShooterConfiguration();
    public FridgeConfiguration FridgeConfiguration = new FridgeConfiguration();
    public GameTitlesConfiguration GameTitlesConfiguration = new GameTitlesConfiguration();
    public GazeAnalyticsConfiguration GazeAnalyticsConfiguration = new GazeAnalyticsConfiguration();
    public GazeCalibrationConfiguration GazeCalibrationConfiguration = new GazeCalibrationConfiguration();
    public HeadConfiguration HeadConfiguration = new HeadConfiguration();
    public HeadZoomConfiguration HeadZoomConfiguration = new HeadZoomConfiguration();
    public IntroConfiguration IntroConfiguration = new IntroConfiguration();
    public LookAwayConfiguration LookAwayConfiguration = new LookAwayConfiguration();
    public MagnifyingGlassConfiguration MagnifyingGlassConfiguration = new MagnifyingGlassConfiguration();
    public MultipleMonitorsConfiguration MultipleMonitorsConfiguration = new MultipleMonitorsConfiguration();
    public OneLineConfiguration OneLineConfiguration = new OneLineConfiguration();
    public OphthalmologyConfiguration OphthalmologyConfiguration = new OphthalmologyConfiguration();
    public OutroConfiguration OutroConfiguration = new OutroConfiguration();
    public PageFlipConfiguration PageFlipConfiguration = new PageFlipConfiguration();
    public ReadingAssessmentConfiguration ReadingAssessmentConfiguration = new ReadingAssessmentConfiguration();
    public RegionsConfiguration RegionsConfiguration = new RegionsConfiguration();
    public RetailSelectConfiguration RetailSelectConfiguration = new RetailSelectConfiguration();
    public SayClickConfiguration SayClickConfiguration = new SayClickConfiguration();
    public ScreenDistanceBlurConfiguration ScreenDistanceBlurConfiguration = new ScreenDistanceBlurConfiguration();
    public SharedGazeConfiguration SharedGazeConfiguration = new SharedGazeConfiguration();
    public SignalsConfiguration SignalsConfiguration = new SignalsConfiguration();
    public SimulatedRealityConfiguration SimulatedRealityConfiguration = new SimulatedRealityConfiguration();
    public SpeakAtGazeConfiguration SpeakAtGazeConfiguration = new SpeakAtGazeConfiguration();
    public TherapeuticsGoNoGoConfiguration TherapeuticsGoNoGoConfiguration = new TherapeuticsGoNoGoConfiguration();
    public TherapeuticsReadingConfiguration TherapeuticsReadingConfiguration = new TherapeuticsReadingConfiguration();
    public TherapeuticsSmoothPursuitConfiguration TherapeuticsSmoothPursuitConfiguration = new TherapeuticsSmoothPursuitConfiguration();
    public TherapeuticsStaticStimuliConfiguration TherapeuticsStaticStimuliConfiguration = new TherapeuticsStaticStimuliConfiguration();
    /// <summary>
    /// This section and VideoThumbnailsConfiguration both use a field named ImageFolderPath,
    /// relative to StreamingAssets, but only this one has an InformationScreenDuration.
    /// </summary>
    public ThumbnailsConfiguration ThumbnailsConfiguration = new ThumbnailsConfiguration();
    public Video360PlayerConfiguration Video360PlayerConfiguration = new Video360PlayerConfiguration();
    /// <summary>
    /// Its folder field keeps the name ImageFolderPath, though its type documents it as the folder
    /// of videos.
    /// </summary>
    public VideoThumbnailsConfiguration VideoThumbnailsConfiguration = new VideoThumbnailsConfiguration();
    public YourImageConfiguration YourImageConfiguration = new YourImageConfiguration();
    public ZoomConfiguration ZoomConfiguration = new ZoomConfiguration();
}

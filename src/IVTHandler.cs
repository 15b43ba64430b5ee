/*
 * Turns live eye-tracker samples into an on-screen fixation/saccade display. Each sample from the
 * device's gaze-data event goes through ProcessGazeData. That method holds the last valid point
 * per eye, smooths each eye with the chosen filter and averages the eyes. It then moves the
 * filtered and raw markers, records the filtered screen point in a timestamped history and passes
 * a converted sample to the IVT classifier. Classifier results arrive in OnEyeMovementDetected,
 * which only enqueues them. Update drains those queues to recolour the indicator and text and to
 * draw circles and lines positioned by history lookups. Start must build the classifier and
 * filters before the gaze listener is added, and IVT settings changed through the setters apply
 * only after ReinitializeIVT rebuilds the classifier.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using Tobii.Ivt;
using Tobii.Ivt.import;
using Tobii.Ivt.Interface;
using UnityEngine;
using UnityEngine.UI;
using Tobii.StreamEngine;
using Vector2 = UnityEngine.Vector2;

/// <summary>
/// Unity drives this component through Awake, the Start coroutine, Update once per frame and
/// OnDestroy; the only other entry points are the device gaze event, the classifier's OnResult
/// event and the public setters.
/// </summary>
public class IVTHandler : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Optional indicator: UpdateImageColor returns at once when image is unassigned, and the state
    /// text is skipped when stateText is unassigned.
    /// </summary>
    [SerializeField] private Image image;
    [SerializeField] private TMP_Text stateText;

    //------------------------------------------------------
    // Filter Settings
    //------------------------------------------------------
    [Header("Filter Settings")]
    [SerializeField] private bool useFilter = true;
    /// <summary>
    /// Read on every sample, but the One Euro filters exist only if this was OneEuro when Start ran
    /// or SetSmoothingType(OneEuro) was called; otherwise the OneEuro branch leaves the points
    /// unchanged because both filters are null.
    /// </summary>
    [SerializeField] private SmoothingType smoothingType = SmoothingType.OneEuro;
    /// <summary>
    /// Has no default value, so it is 0 unless set in the Inspector; like the cutoffs below it
    /// reaches the filters only through InitializeFilter or ApplyOneEuroParamsToFilters.
    /// </summary>
    [SerializeField] private float filterBeta;
    /// <summary>
    /// SmoothDamp velocity carried from sample to sample through the ref argument, one per eye so
    /// the eyes damp independently; SetSmoothingType(SmoothDamp) resets both to zero.
    /// </summary>
    private Vector2 gazeSmoothDampVelocityLeft = Vector2.zero;
    private Vector2 gazeSmoothDampVelocityRight = Vector2.zero;

    //------------------------------------------------------
    // 1€ Filter Settings
    //------------------------------------------------------
    [Header("1€ Filter Settings")]
    [SerializeField] private float filterMinCutoff = 1.0f;
    /// <summary>
    /// Inspector edits made after Start do not reach existing filters; only the SetFilter...
    /// methods push new values into them.
    /// </summary>
    [SerializeField] private float filterDerivativeCutoff = 1.0f;

    //------------------------------------------------------
    // SmoothDamp Settings
    //------------------------------------------------------
    [Header ("SmoothDamp Settings")]
    [SerializeField] private float smoothDampTime = 0.1f;
    /// <summary>
    /// Zero or negative means unlimited: ProcessGazeData substitutes Mathf.Infinity. smoothDampTime
    /// is also floored at 0.0001 s there, so 0 never reaches SmoothDamp.
    /// </summary>
    [SerializeField] private float smoothDampMaxSpeed = 0.0f;

    //------------------------------------------------------
    // IVT (Identification by Velocity Threshold) Configuration
    //------------------------------------------------------
    [Header("IVT Configuration")]
    [SerializeField] private float ivtSampleRate = 90.0f;                    // Hz
    /// <summary>
    /// These values are read only by BuildIvtConfiguration, so changing them has no effect on a
    /// running classifier until ReinitializeIVT is called.
    /// </summary>
    [SerializeField] private bool ivtGapFillEnabled = true;                  // Enable gap filling
    /// <summary>
    /// Cast to long when the configuration is built, so fractions are truncated: 40.9 becomes 40
    /// ms.
    /// </summary>
    [SerializeField] private float ivtMaxGapDurationMs = 40.0f;              // Max gap duration in ms
    /// <summary>
    /// Cast to int when the configuration is built: 30.9 becomes 30 degrees per second.
    /// </summary>
    [SerializeField] private float ivtVelocityThreshold = 30.0f;             // Degrees per second for saccade detection
    [SerializeField] private bool ivtMergeAdjacentFixations = true;          // Merge nearby fixations
    [SerializeField] private float ivtMaxTimeBetweenFixationsMs = 50.0f;     // Max time between fixations to merge
    [SerializeField] private float ivtMaxAngleBetweenFixationsDeg = 0.5f;    // Max angle between fixations to merge
    [SerializeField] private bool ivtDiscardTooShort = true;                 // Discard very short fixations
    [SerializeField] private float ivtMinFixationDurationMs = 50.0f;         // Min fixation duration in ms

    //------------------------------------------------------
    // Visual Feedback for Eye Movements
    //------------------------------------------------------
    [Header("Visual Feedback")]
    [SerializeField] private Color fixationColor = Color.green;
    [SerializeField] private Color saccadeColor = Color.red;
    /// <summary>
    /// Used for every state other than Fixation and Saccade, and as the indicator colour set in
    /// Start.
    /// </summary>
    [SerializeField] private Color defaultColor = Color.white;

    //------------------------------------------------------
    // Gaze Plotting (filtered vs unfiltered markers, same image)
    //------------------------------------------------------
    [Header("Gaze Plotting")]
    [SerializeField] private Image gazePlotMarkerFiltered;   // Circle / point – filtered gaze (IVT input)
    /// <summary>
    /// Placed at the eye average of the held per-eye points before smoothing, so its distance from
    /// the filtered marker shows only the effect of the filter.
    /// </summary>
    [SerializeField] private Image gazePlotMarkerUnfiltered; // Circle / point – raw Tobii gaze
    /// <summary>
    /// If left unassigned, UpdateGazePlot fills it from the filtered marker's parent Canvas on the
    /// first sample; PlotMovementEvent skips events until it is set.
    /// </summary>
    [SerializeField] private Canvas gazePlotCanvas;           // Overlay canvas – must stay in Screen Space so markers appear centered

    //------------------------------------------------------
    // Runtime State
    //------------------------------------------------------
    private TobiiIvtInterface ivtInterface;
    /// <summary>
    /// The configuration the current classifier was built from; rebuilt from the fields by every
    /// InitializeIVT and ReinitializeIVT call.
    /// </summary>
    private IvtConfiguration runtimeIvtConfig;
    /// <summary>
    /// Written on the main thread by Update and ReinitializeIVT; read by UpdateImageColor, the
    /// colour setters and GetCurrentMovementType.
    /// </summary>
    private EyeMovementType currentMovementType = EyeMovementType.Unknown;
    private Vector2 lastGazePoint = Vector2.zero;
    private const string IVT_LICENSE_KEY = "YOUR_IVT_LICENSE_KEY";
    /// <summary>
    /// Gates AppendData. It becomes true only after a successful classifier construction, and false
    /// after a failed license check, a construction exception, an AppendData exception or the start
    /// of ReinitializeIVT.
    /// </summary>
    private bool isInitialized = false;
    private long lastGazeTimestampUs = 0;
    /// <summary>
    /// Zero means no valid sample has arrived yet, which makes the SmoothDamp time step fall back
    /// to the frame time or the sample period.
    /// </summary>
    private long lastValidTimestampUs = 0; // last timestamp with at least one eye having valid data

    // One Euro Filter instances (for filtering left and right gaze separately)
    private OneEuroFilter gazeFilterLeft;
    /// <summary>
    /// Null until InitializeFilter or EnsureOneEuroFilters creates them; the filtering branch
    /// checks for null and passes points through unchanged.
    /// </summary>
    private OneEuroFilter gazeFilterRight;

    // Last valid gaze per eye (for holding last position when an eye loses tracking)
    private Vector2 _lastValidLeft;
    private Vector2 _lastValidRight;
    private bool _hasLastLeft = false;
    /// <summary>
    /// Once an eye has had one valid sample its flag stays true, so that eye always counts as
    /// present afterwards and contributes its held position while it is untracked.
    /// </summary>
    private bool _hasLastRight = false;

    // StreamEngine device and model
    private StreamEngineDevice _device;
    private bool isNexus = false;
    /// <summary>
    /// Classifier states waiting for Update; the producer trims it to IvtEventQueueCap, and Update
    /// takes at most one entry per frame.
    /// </summary>
    private readonly System.Collections.Concurrent.ConcurrentQueue<EyeMovementType> _ivtEvents
        = new System.Collections.Concurrent.ConcurrentQueue<EyeMovementType>();

    // Moves movement-marker creation from the Tobii SDK callback thread to the Unity
    // main thread (Unity asserts when Instantiate/SetParent is called off-thread).
    private const int IvtEventQueueCap = 50;
    /// <summary>
    /// State most recently shown; Update skips queued states equal to it, so repeated results from
    /// the classifier do not redraw the indicator.
    /// </summary>
    private EyeMovementType _lastAppliedMovementType = EyeMovementType.Unknown;
    /// <summary>
    /// Finished fixations and saccades waiting to be drawn. Nothing caps this queue; Update draws
    /// at most 10 per frame.
    /// </summary>
    private readonly ConcurrentQueue<MovementEventRecord> _movementPlotQueue = new ConcurrentQueue<MovementEventRecord>();

    /// <summary>
    /// SmoothDamp output per eye. Each _hasSmoothed flag stays false until that eye's first valid
    /// sample, so damping starts from the raw point instead of from zero.
    /// </summary>
    private Vector2 _smoothedLeft;
    private Vector2 _smoothedRight;
    private bool _hasSmoothedLeft;
    private bool _hasSmoothedRight;

    // Recent (timestampUs, filteredScreen) pairs used to place movement markers at the
    // filtered gaze position recorded at the moment the event finished.
    private struct GazeSample { public long TimestampUs; public Vector2 ScreenFiltered; }
    /// <summary>
    /// Ordered oldest to newest because ProcessGazeData appends in arrival order. The preallocated
    /// capacity equals GazeHistoryCap: 1200 samples / 90 Hz ≈ 13.3 s.
    /// </summary>
    private readonly List<GazeSample> _gazeHistory = new List<GazeSample>(GazeHistoryCap); // ~13 s at 90 Hz
    private const int GazeHistoryCap = 1200;
    /// <summary>
    /// Applied twice in TryGetGazeAt: to end the backward scan early and to reject the best sample
    /// when it is still farther than this from the requested time.
    /// </summary>
    private const long MaxLookupDeltaUs = 33_000; // ≈ 2 sample intervals at 60 Hz

    // Latest gaze origin, used by the gaze point fallback
    private Tobii_GazeOrigin latestGazeOrigin;

    // Parent for movement markers, created lazily on the first plot.
    private RectTransform _plotLayer;

    /// <summary>
    /// Logs assembly-loading problems before the classifier is first used. The resolve handler
    /// returns null, so resolution still fails as it would without the handler, but the missing
    /// name gets logged.
    /// </summary>
    private void Awake()
    {
        // Log any missing DLLs when Unity tries to load the assembly
        AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
        {
            UnityEngine.Debug.LogError("[AssemblyResolve] Missing: " + e.Name);
            return null;
        };

        try
        {
            var asm = typeof(TobiiIvtInterface).Assembly;
            UnityEngine.Debug.Log("[IVT] Loaded: " + asm.FullName);

            // Explicitly load referenced assemblies and log which ones fail
            var refs = asm.GetReferencedAssemblies();
            // Each reference is loaded by name in its own try block, so one failure is logged and
            // the rest are still checked.
            foreach (var r in refs)
            {
                try
                {
                    Assembly.Load(r);
                    UnityEngine.Debug.Log("[IVT] OK ref: " + r.FullName);
                }
                catch (System.Exception ex)
                {
                    UnityEngine.Debug.LogError("[IVT] Missing ref: " + r.FullName + " - " + ex.Message);
                }
            }
        }
        catch (System.Exception ex)
        {
            UnityEngine.Debug.LogError($"[IVT] Assembly preflight failed: {ex}");
        }
    }
    /// <summary>
    /// Runs as a coroutine so it can wait for the device without blocking the frame loop.
    /// </summary>
    private System.Collections.IEnumerator Start()
    {
        // Resolve the Streamengine device
        UnityEngine.Debug.Log("SHOULD NOW WRITE CONSOLE LINES:");
        ConsoleWriter.Class1.WriteLines();

        _device = Singleton<StreamEngineDevice>.Instance;
        // Polled once per frame; if the device never connects, Start never continues, and the
        // classifier, the filters and the gaze listener are never set up.
        yield return new UnityEngine.WaitUntil(() => _device != null && _device.IsConnected);

        string deviceName = string.Empty;
        _device.GetTobiiDeviceName(out deviceName);

        // Query the connected device name
        if (_device.GetTobiiDeviceName(out deviceName))
        {
            isNexus = deviceName == "SENSE" || deviceName == "NEXUS";
        }

        // Classifier and filters are created before the listener is added below, so no sample
        // reaches ProcessGazeData while ivtInterface or the filters are still unset.
        InitializeIVT();
        InitializeFilter();

        // Set initial color
        if (image != null)
        {
            image.color = defaultColor;
        }

        // Subscribe to StreamEngine gaze data for IVT input
        if (Singleton<StreamEngineDevice>.Instance != null)
        {
            Singleton<StreamEngineDevice>.Instance.OnTobiiGazeData.AddListener(OnGazeDataReceived);
        }
    }
    /// <summary>
    /// Creates both One Euro filters only when OneEuro is selected at startup; with SmoothDamp or
    /// None both filters stay null.
    /// </summary>
    private void InitializeFilter()
    {
        if (smoothingType == SmoothingType.OneEuro)
        {
            // Initialize One Euro filters for left and right gaze
            //
            // How it works: The filter adapts its cutoff frequency based on speed (velocity).
            // When eyes are still, it uses a low cutoff (heavy smoothing) to remove jitter.
            // When eyes move fast, it increases cutoff (less smoothing) to preserve responsiveness.

            gazeFilterLeft = new OneEuroFilter(60f, 1f, 0f, 1f);
            gazeFilterRight = new OneEuroFilter(60f, 1f, 0f, 1f);

            // Apply configurable parameters from Inspector
            gazeFilterLeft.MinCutoff = filterMinCutoff;
            gazeFilterLeft.Beta = filterBeta;
            gazeFilterLeft.DCutOff = filterDerivativeCutoff;

            gazeFilterRight.MinCutoff = filterMinCutoff;
            gazeFilterRight.Beta = filterBeta;
            gazeFilterRight.DCutOff = filterDerivativeCutoff;
        }

        // Other filter types (SmoothDamp / None) are configured elsewhere (SetSmoothingType).

    }
    /// <summary>
    /// Builds the classifier from the Inspector fields and subscribes to its results. Every failure
    /// path goes through InitializeFallback, leaving isInitialized false so samples are still
    /// plotted but never appended.
    /// </summary>
    private void InitializeIVT()
    {
        try
        {
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
            {
                bool vis = args.Name.Contains("QlmLicenseLib.resources");
                return null;
            };
            // Create IVT configuration with specified parameters
            runtimeIvtConfig = BuildIvtConfiguration();

            bool initSuccess;
            // The constructor reports the license check through initSuccess rather than by
            // throwing; a false result is treated the same way as an exception.
            ivtInterface = new TobiiIvtInterface(runtimeIvtConfig, IVT_LICENSE_KEY, out initSuccess);

            if (initSuccess)
            {
                // Subscribing before setting isInitialized ensures that results produced by the
                // first appended sample are not missed.
                ivtInterface.OnResult += OnEyeMovementDetected;
                isInitialized = true;
                UnityEngine.Debug.Log("IVT Handler initialized successfully with Tobii.Ivt.dll");
            }
            else
            {
                UnityEngine.Debug.LogError("IVT license validation failed");
                InitializeFallback();
            }
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogError("IVT initialization failed: " + e.Message + ". Using fallback.");
            InitializeFallback();
        }
    }

    /// <summary>
    /// Builds a classifier configuration from the current fields. Eye combination is fixed to
    /// averaging, noise reduction is off (so the window size of 5 is set but not used by that
    /// filter), the velocity window is 20 ms, and reclassification as saccade is always on.
    /// </summary>
    private Tobii.Ivt.Interface.IvtConfiguration BuildIvtConfiguration()
    {
        return new Tobii.Ivt.Interface.IvtConfiguration(this.ivtSampleRate)
        {
            GapFillInInterpolationEnabled = ivtGapFillEnabled,
            MaxGapDurationMilliseconds = (long)ivtMaxGapDurationMs,
            TwoEyesToOneConverter = Tobii.Ivt.EyeSelection.Average,
            NoiseReductionFilter = Tobii.Ivt.NoiseReduction.None,
            NoiseReductionWindowSizeAsNumberOfSamples = 5,
            VelocityCalculatorWindowLengthMilliSeconds = 20,
            IvtClassifierFixationVelocityThresholdDegreesPerSecond = (int)ivtVelocityThreshold,
            MergeAdjacentFixationsEnabled = ivtMergeAdjacentFixations,
            MaxTimeBetweenFixationsMilliSeconds = (long)ivtMaxTimeBetweenFixationsMs,
            MaxAngleBetweenFixationsDegrees = (double)ivtMaxAngleBetweenFixationsDeg,
            DiscardTooShortFixationsEnabled = ivtDiscardTooShort,
            DiscardTooShortFixationsMinimumFixationDurationMilliSeconds = (long)ivtMinFixationDurationMs,
            ReclassifyAsSaccadeEnabled = true
        };
    }

    /// <summary>
    /// Clears isInitialized so ProcessGazeData stops calling AppendData; plotting of both markers
    /// and the gaze history continue unchanged.
    /// </summary>
    private void InitializeFallback()
    {
        isInitialized = false;
        UnityEngine.Debug.Log("Using simple velocity-based IVT as fallback");
    }

    /// <summary>
    /// Same members as the classifier's own movement type, so MapIvtEyeMovement translates one to
    /// one.
    /// </summary>
    public enum EyeMovementType
    {
        NotFound,
        Fixation,
        Saccade,
        Invalid,
        Unknown,
        NotInitialized
    }

    public enum SmoothingType
    {
        None,
        OneEuro,
        SmoothDamp
    }

    /// <summary>
    /// One-to-one translation; any classifier value not listed falls through to Unknown.
    /// </summary>
    private EyeMovementType MapIvtEyeMovement(Tobii.Ivt.EyeMovementType ivtType)
    {
        switch (ivtType)
        {
            case Tobii.Ivt.EyeMovementType.NotFound:
                return EyeMovementType.NotFound;
            case Tobii.Ivt.EyeMovementType.Fixation:
                return EyeMovementType.Fixation;
            case Tobii.Ivt.EyeMovementType.Saccade:
                return EyeMovementType.Saccade;
            case Tobii.Ivt.EyeMovementType.Invalid:
                return EyeMovementType.Invalid;
            case Tobii.Ivt.EyeMovementType.Unknown:
                return EyeMovementType.Unknown;
            case Tobii.Ivt.EyeMovementType.NotInitialized:
                return EyeMovementType.NotInitialized;
            default:
                return EyeMovementType.Unknown;
        }
    }

    /// <summary>
    /// Only enqueues. Drawing happens later in Update, because UI objects may be touched only on
    /// the main thread.
    /// </summary>
    private void OnEyeMovementDetected(Tobii.Ivt.EyeMovement movement)
    {
        EyeMovementType detectedType = MapIvtEyeMovement(movement.EyeMovementType);
        
        // Drain oldest first so when the queue is full we drop stale events and always
        // enqueue the newest.
        EyeMovementType dropped;
        // With the queue at 50, one oldest entry is removed (leaving 49) and the new one brings it
        // back to 50; below the cap nothing is removed.
        while (_ivtEvents.Count >= IvtEventQueueCap && _ivtEvents.TryDequeue(out dropped)) { }
        _ivtEvents.Enqueue(detectedType);

        // Record fixations and saccades for gaze visualization.
        // endTimestamp+duration is the combined movement record the SDK fires after
        // the movement state ends — exactly when the user should see the marker.
        if (detectedType == EyeMovementType.Fixation || detectedType == EyeMovementType.Saccade)
        {
            // TryGetGazeAt later matches EndTimestampUs against the system timestamps stored by
            // AddGazeSample, so a marker is drawn only if some recorded sample lies within 33 ms
            // of that time.
            _movementPlotQueue.Enqueue(new MovementEventRecord
            {
                Type = detectedType,
                EndTimestampUs = movement.Timestamp,
                DurationUs = movement.DurationInMicroseconds()
            });
        }
    }

    /// <summary>
    /// Converts normalized tracker coordinates (0..1, top-left origin) to Unity
    /// screen space (bottom-left origin). This is the space needed for both
    /// ScreenPointToLocalPointInRectangle (gaze markers) and the IVT plot layer,
    /// whose child markers are laid out from their anchors (bottom-left origin).
    /// </summary>
    private static Vector2 NormalizedToScreen(float nx, float ny)
    {
        // On a 1920×1080 screen, (0.25, 0.1) becomes x = 480 and y = 1080 − 108 = 972, because the
        // tracker's y grows downward and Unity's grows upward.
        float x = nx * Screen.width;
        float y = Screen.height - (ny * Screen.height);
        return new Vector2(x, y);
    }

    /// <summary>
    /// Called when gaze origin updates — stores the latest data used for fallback.
    /// </summary>
    private void OnGazeOriginReceived(Tobii_GazeOrigin gazeOrigin)
    {
        latestGazeOrigin = gazeOrigin;
    }

    /// <summary>
    /// The only gaze handler added in Start; every sample from the device goes through here.
    /// </summary>
    private void OnGazeDataReceived(Tobii_GazeData gazeData)
    {
        ProcessGazeData(gazeData.tobii_Gaze_Data_T);
    }

    private void OnGazePointReceived(Tobii_GazePoint gazePoint)
    {
        // OnGazeData already drives ProcessGazeData directly from tobii_Gaze_Data_T.
        // Handling both callbacks would run OneEuroFilter.Step twice per sample.
        if (StreamEngineDevice.bSubscribedToGazeData)
            return;

        // Convert the normalized gaze point back into tobii_gaze_data_t
        // so ProcessGazeData can use the same validity logic.
        tobii_gaze_data_t fakeData = ConvertToFakeTobiiGazeData(gazePoint, latestGazeOrigin);
        ProcessGazeData(fakeData);
    }

    /// <summary>
    /// Handles one sample end to end. An eye that is invalid now but was valid before is treated as
    /// still present at its held position. An eye never seen valid is left out of the average. If
    /// neither eye has ever been valid, the method returns before plotting, recording or
    /// classifying.
    /// </summary>
    private void ProcessGazeData(tobii_gaze_data_t e)
    {
        // Extract raw gaze points — original tobii_gaze_data_t as it is
        Vector2 rawLeft = new Vector2(
            e.left.gaze_point_on_display_normalized_xy.x,
            e.left.gaze_point_on_display_normalized_xy.y);
        Vector2 rawRight = new Vector2(
            e.right.gaze_point_on_display_normalized_xy.x,
            e.right.gaze_point_on_display_normalized_xy.y);

        // Save separate validity (existing way)
        bool validLeft = e.left.gaze_point_validity == tobii_validity_t.TOBII_VALIDITY_VALID;
        bool validRight = e.right.gaze_point_validity == tobii_validity_t.TOBII_VALIDITY_VALID;

        // Presence means valid now or valid at least once before, not valid now.
        bool hasLeft = validLeft || _hasLastLeft;
        bool hasRight = validRight || _hasLastRight;

        // The centre point applies only to an eye never seen valid. Averaging ignores it because
        // that eye's has flag is false. It can still reach the classifier as that eye's point when
        // useFilter is on, next to the eye's raw invalid flag.
        Vector2 filteredLeftSource = hasLeft ? (validLeft ? rawLeft : _lastValidLeft) : new Vector2(0.5f, 0.5f);
        Vector2 filteredRightSource = hasRight ? (validRight ? rawRight : _lastValidRight) : new Vector2(0.5f, 0.5f);

        // Copies of the (still unfiltered) per-eye sources — the SmoothDamp branch
        // below reassigns filteredLeftSource / filteredRightSource, and the IVT
        // input must match whichever eye is used for gaze average.
        Vector2 unfilteredLeftSource = filteredLeftSource;
        Vector2 unfilteredRightSource = filteredRightSource;

        // Seconds since the last sample with a valid eye: 11 111 µs gives dt = 0.011111 s. After
        // three invalid samples at 90 Hz, the next valid one gives about 0.044 s. Before any valid
        // sample, dt is the unscaled frame time or 1/ivtSampleRate (0.0111 s at 90 Hz).
        long timestampUs = e.timestamp_system_us;

        // Elapsed time since last real sample, used as dt for SmoothDamp
        // (before lastValidTimestampUs is reassigned at the bottom of this method)
        float dt = lastValidTimestampUs > 0
            ? Mathf.Max(0.000001f, (timestampUs - lastValidTimestampUs) / 1000000f)
            : (Time.unscaledDeltaTime > 0f ? Time.unscaledDeltaTime : 1f / Mathf.Max(1f, ivtSampleRate));

        // Apply the selected smoothing to each eye separately
        if (useFilter)
        {
            switch (smoothingType)
            {
                case SmoothingType.OneEuro:
                    // Microseconds to seconds, passed to the filter as the sample time: 2 500 000
                    // µs becomes 2.5 s.
                    double timestampSec = timestampUs / 1000000.0;
                                    
                    // Only a currently valid eye is stepped; a held point was already filtered
                    // when it was stored, so it passes through without being filtered a second
                    // time.
                    if (validLeft && gazeFilterLeft != null)
                    {
                        Vector3 filteredLeft3D = gazeFilterLeft.Step(new Vector3(filteredLeftSource.x, filteredLeftSource.y, 0f), timestampSec);
                        filteredLeftSource = new Vector2(filteredLeft3D.x, filteredLeft3D.y);
                    }
                    
                    if (validRight && gazeFilterRight != null)
                    {
                        Vector3 filteredRight3D = gazeFilterRight.Step(new Vector3(filteredRightSource.x, filteredRightSource.y, 0f), timestampSec);
                        filteredRightSource = new Vector2(filteredRight3D.x, filteredRight3D.y);
                    }
                    break;

                // Smooths each valid eye toward its raw point using dt from above; an invalid eye
                // keeps its held value and its smoothing state is untouched.
                case SmoothingType.SmoothDamp:
                    // Uses SmoothDamp method
                    float maxSpeed = (smoothDampMaxSpeed <= 0f) ? Mathf.Infinity : smoothDampMaxSpeed;

                    if (validLeft)
                    {
                        // On an eye's first valid sample, previous equals the target, so the
                        // output starts exactly at the raw point.
                        Vector2 previousLeft = _hasSmoothedLeft ? _smoothedLeft : rawLeft;
                        Vector2 dampedLeft = Vector2.SmoothDamp(previousLeft, rawLeft, ref gazeSmoothDampVelocityLeft,
                            Mathf.Max(0.0001f, smoothDampTime), maxSpeed, dt);

                        _smoothedLeft = dampedLeft;
                        _hasSmoothedLeft = true;
                        filteredLeftSource = dampedLeft;
                    }

                    if (validRight)
                    {
                        Vector2 previousRight = _hasSmoothedRight ? _smoothedRight : rawRight;
                        Vector2 dampedRight = Vector2.SmoothDamp(previousRight, rawRight, ref gazeSmoothDampVelocityRight,
                            Mathf.Max(0.0001f, smoothDampTime), maxSpeed, dt);

                        _smoothedRight = dampedRight;
                        _hasSmoothedRight = true;
                        filteredRightSource = dampedRight;
                    }
                    break;
                // Sources stay as chosen above: the raw point for a valid eye, the held point for
                // an untracked one.
                case SmoothingType.None:
                    // Use raw gaze values without filtering
                    break;
            }
        }

        // Store last valid per eye (use saved validity)
        if (validLeft) { _lastValidLeft = filteredLeftSource; _hasLastLeft = true; }
        // Stores the post-filter point, so a held eye keeps its last smoothed position rather than
        // its last raw one.
        if (validRight) { _lastValidRight = filteredRightSource; _hasLastRight = true; }

        // IVT needs a single gaze signal (left/right average when both eyes are present):
        // take the average of position per eye when both eyes have valid data.
        Vector2 gazePoint;
        // Left (0.40, 0.50) and right (0.44, 0.52) give (0.42, 0.51); the same rule is applied to
        // the unfiltered points below so both markers use the same eyes.
        if (hasLeft && hasRight)
        {
            gazePoint = 0.5f * (filteredLeftSource + filteredRightSource);
        }
        else if (hasLeft)
        {
            gazePoint = filteredLeftSource;
        }
        else if (hasRight)
        {
            gazePoint = filteredRightSource;
        }
        else
        {
            // Reached only when no eye has ever been valid, so nothing is drawn, recorded or
            // classified for this sample.
            return;
        }

        // Same grouping convention for the unfiltered gaze: marker and IVT input
        // are computed from the same eye selection, differing only by the filter.
        Vector2 unfilteredGazePoint;
        if (hasLeft && hasRight)
        {
            unfilteredGazePoint = 0.5f * (unfilteredLeftSource + unfilteredRightSource);
        }
        else if (hasLeft)
        {
            unfilteredGazePoint = unfilteredLeftSource;
        }
        else if (hasRight)
        {
            unfilteredGazePoint = unfilteredRightSource;
        }
        else
        {
            return;
        }

        // Convert the normalized gaze points to screen space
        Vector2 screenPoint = NormalizedToScreen(gazePoint.x, gazePoint.y);  // filtered gaze (IVT input)
        Vector2 screenPointUnfiltered = NormalizedToScreen(unfilteredGazePoint.x, unfilteredGazePoint.y); // unfiltered gaze

        // Both markers are moved on every sample that gets this far, whether or not the classifier
        // is running.
        UpdateGazePlot(screenPoint, screenPointUnfiltered);

        // Remember this filtered sample so plotted movements can be anchored at the
        // filtered gaze coordinates where they actually happened.
        AddGazeSample(e.timestamp_system_us, screenPoint);

        // Create a Tobii_Ivt.Interface.TobiiGazeData struct using available fields
        try
        {
            // Copies the raw sample field by field, turning every validity into a bool; validity
            // flags always come from the raw sample, even when the points below are replaced.
            var data = new Tobii.Ivt.Interface.TobiiGazeData();
            data.TimestampSystemMicroSeconds = e.timestamp_system_us;
            data.TimestampTrackerMicroSeconds = e.timestamp_tracker_us;

            // Left
            data.Left.EyePositionInTrackBoxNormalizedXYZ = new Tobii.Ivt.import.Point3Df(e.left.eye_position_in_track_box_normalized_xyz.x, e.left.eye_position_in_track_box_normalized_xyz.y, e.left.eye_position_in_track_box_normalized_xyz.z);
            data.Left.EyePositionValidity = e.left.eye_position_validity == tobii_validity_t.TOBII_VALIDITY_VALID;
            data.Left.GazeOriginFromEyeTrackerMmXYZ = new Tobii.Ivt.import.Point3Df(e.left.gaze_origin_from_eye_tracker_mm_xyz.x, e.left.gaze_origin_from_eye_tracker_mm_xyz.y, e.left.gaze_origin_from_eye_tracker_mm_xyz.z);
            data.Left.GazeOriginValidity = e.left.gaze_origin_validity == tobii_validity_t.TOBII_VALIDITY_VALID;
            data.Left.GazePointFromEyeTrackerMmXYZ = new Tobii.Ivt.import.Point3Df(e.left.gaze_point_from_eye_tracker_mm_xyz.x, e.left.gaze_point_from_eye_tracker_mm_xyz.y, e.left.gaze_point_from_eye_tracker_mm_xyz.z);
            data.Left.GazePointOnDisplayNormalizedXY = new Tobii.Ivt.import.Point2Df(e.left.gaze_point_on_display_normalized_xy.x, e.left.gaze_point_on_display_normalized_xy.y);
            data.Left.GazePointValidity = e.left.gaze_point_validity == tobii_validity_t.TOBII_VALIDITY_VALID;
            data.Left.PupilDiameterMilliMeter = e.left.pupil_diameter_mm;
            data.Left.PupilValidity = e.left.pupil_validity == tobii_validity_t.TOBII_VALIDITY_VALID;

            // Right
            data.Right.EyePositionInTrackBoxNormalizedXYZ = new Tobii.Ivt.import.Point3Df(e.right.eye_position_in_track_box_normalized_xyz.x, e.right.eye_position_in_track_box_normalized_xyz.y, e.right.eye_position_in_track_box_normalized_xyz.z);
            data.Right.EyePositionValidity = e.right.eye_position_validity == tobii_validity_t.TOBII_VALIDITY_VALID;
            data.Right.GazeOriginFromEyeTrackerMmXYZ = new Tobii.Ivt.import.Point3Df(e.right.gaze_origin_from_eye_tracker_mm_xyz.x, e.right.gaze_origin_from_eye_tracker_mm_xyz.y, e.right.gaze_origin_from_eye_tracker_mm_xyz.z);
            data.Right.GazeOriginValidity = e.right.gaze_origin_validity == tobii_validity_t.TOBII_VALIDITY_VALID;
            data.Right.GazePointFromEyeTrackerMmXYZ = new Tobii.Ivt.import.Point3Df(e.right.gaze_point_from_eye_tracker_mm_xyz.x, e.right.gaze_point_from_eye_tracker_mm_xyz.y, e.right.gaze_point_from_eye_tracker_mm_xyz.z);
            data.Right.GazePointOnDisplayNormalizedXY = new Tobii.Ivt.import.Point2Df(e.right.gaze_point_on_display_normalized_xy.x, e.right.gaze_point_on_display_normalized_xy.y);
            data.Right.GazePointValidity = e.right.gaze_point_validity == tobii_validity_t.TOBII_VALIDITY_VALID;
            data.Right.PupilDiameterMilliMeter = e.right.pupil_diameter_mm;
            data.Right.PupilValidity = e.right.pupil_validity == tobii_validity_t.TOBII_VALIDITY_VALID;

            // Feed the filtered gaze to IVT if filtering was applied
            if (useFilter)
            {
                // Replaces only the two display points; with SmoothingType.None these are still
                // the held points, so an untracked eye sends its last valid position instead of
                // the raw one.
                data.Left.GazePointOnDisplayNormalizedXY = new Tobii.Ivt.import.Point2Df(filteredLeftSource.x, filteredLeftSource.y);
                data.Right.GazePointOnDisplayNormalizedXY = new Tobii.Ivt.import.Point2Df(filteredRightSource.x, filteredRightSource.y);
            }

            // Append to IVT interface (may throw if interface internal state got out of sync)
            if (isInitialized)
            {                
                // Results come back asynchronously through OnResult into OnEyeMovementDetected,
                // not as a return value.
                ivtInterface.AppendData(data);                
            }
        }
        catch (Exception ex)
        {
            // Classification stays off after this until ReinitializeIVT succeeds; plotting
            // continues meanwhile.
            UnityEngine.Debug.LogError("IVT AppendData failed: " + ex.Message);
            // Disable IVT to avoid repeated exceptions
            isInitialized = false;
        }
        
        if (validLeft || validRight)
        {
            // Advanced only when an eye is valid, so dt for the next valid sample spans any run of
            // invalid samples.
            lastValidTimestampUs = timestampUs;
            lastGazeTimestampUs = timestampUs;
        }
    }
    
    // Converts normalized gaze point into a tobii_gaze_data_t structure
    // This helps the fallback pathway mimic real gaze data handling
    private tobii_gaze_data_t ConvertToFakeTobiiGazeData(Tobii_GazePoint gp, Tobii_GazeOrigin origin)
    {
        // Fields not set here keep their default values; only the timestamps, both gaze points and
        // their validity are filled.
        tobii_gaze_data_t data = new tobii_gaze_data_t();
        // Seconds since startup in microseconds: 12.5 s gives 12 500 000, used for both
        // timestamps.
        long timestampUs = (long)(Time.realtimeSinceStartup * 1_000_000.0);

        data.timestamp_system_us = timestampUs;
        data.timestamp_tracker_us = timestampUs;
        
        bool isLeftValid = origin.LeftValid;
        bool isRightValid = origin.RightValid;
        
        // Apply shared gaze point to left and right gaze data
        data.left.gaze_point_on_display_normalized_xy.x = gp.Point.x;
        data.left.gaze_point_on_display_normalized_xy.y = gp.Point.y;
        data.left.gaze_point_validity = isLeftValid
            ? tobii_validity_t.TOBII_VALIDITY_VALID
            : tobii_validity_t.TOBII_VALIDITY_INVALID;

        data.right.gaze_point_on_display_normalized_xy.x = gp.Point.x;
        data.right.gaze_point_on_display_normalized_xy.y = gp.Point.y;
        data.right.gaze_point_validity = isRightValid
            ? tobii_validity_t.TOBII_VALIDITY_VALID
            : tobii_validity_t.TOBII_VALIDITY_INVALID;
        
        return data;
    }

    /// <summary>
    /// Updates the gaze plot markers displayed over the scene,
    /// placing both markers at the given screen points on the plot canvas.
    /// </summary>
    private void UpdateGazePlot(Vector2 screenPointFiltered, Vector2 screenPointUnfiltered)
    {
        // Exit early if the filtered marker was not assigned in the Inspector.
        if (gazePlotMarkerFiltered == null) return;

        // Find the Canvas the marker sits on (needed for ScreenPointToLocalPointInRectangle).
        if (gazePlotCanvas == null)
        {
            // Cached in the field, so the parent search runs only once, and PlotMovementEvent can
            // use the canvas from then on.
            gazePlotCanvas = gazePlotMarkerFiltered.GetComponentInParent<Canvas>();
            if (gazePlotCanvas == null) return;
        }

        // The marker must live on a Screen Space canvas — convert transform to RectTransform.
        var canvasRect = gazePlotCanvas.transform as RectTransform;
        // An overlay canvas needs a null camera for the conversion; other render modes use the
        // canvas's world camera.
        Camera cam = (gazePlotCanvas.renderMode == RenderMode.ScreenSpaceOverlay)
            ? null
            : gazePlotCanvas.worldCamera;

        // Convert screen pixels → canvas local coordinates and place the filtered marker.
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(
            canvasRect, screenPointFiltered, cam, out Vector2 localFiltered))
        {
            // If the conversion fails, the marker stays where it was.
            gazePlotMarkerFiltered.GetComponent<RectTransform>().anchoredPosition = localFiltered;
        }

        // Same conversion for the unfiltered marker (raw Tobii gaze), which is optional too.
        if (gazePlotMarkerUnfiltered != null && RectTransformUtility.ScreenPointToLocalPointInRectangle(
            canvasRect, screenPointUnfiltered, cam, out Vector2 localUnfiltered))
        {
            gazePlotMarkerUnfiltered.GetComponent<RectTransform>().anchoredPosition = localUnfiltered;
        }
    }
    
    
    /// <summary>
    /// Shows currentMovementType: green/red colours and names for Fixation and Saccade,
    /// defaultColor and the state's name otherwise; the filtered marker gets the same colour as the
    /// indicator.
    /// </summary>
    private void UpdateImageColor()
    {
        if (image == null) return;
        Debug.Log($"Eye movement: {currentMovementType}");
        switch (currentMovementType)
        {
            case EyeMovementType.Fixation:
                image.color = fixationColor;
                if (stateText != null)
                    stateText.text = "Fixation";
                break;
            case EyeMovementType.Saccade:
                image.color = saccadeColor;
                if (stateText != null)
                    stateText.text = "Saccade";
                break;
            case EyeMovementType.NotFound:
                image.color = defaultColor;
                if (stateText != null)
                    stateText.text = "NotFound";
                break;
            case EyeMovementType.Invalid:
                image.color = defaultColor;
                if (stateText != null)
                    stateText.text = "Invalid";
                break;
            case EyeMovementType.NotInitialized:
                image.color = defaultColor;
                if (stateText != null)
                    stateText.text = "NotInitialized";
                break;
            default:
                image.color = defaultColor;
                if (stateText != null)
                    stateText.text = "Unknown";
                break;
        }
        if (gazePlotMarkerFiltered != null)
            gazePlotMarkerFiltered.color = image.color;
    }

    /// <summary>
    /// Runs on the main thread, so all drawing that the classifier callback deferred happens here.
    /// </summary>
    private void Update()
    {
        // Apply the next queued movement if it differs from the last applied one;
        // Unity calls (color, text) are only legal here on the main thread.
        EyeMovementType newest;
        // Only one state is taken per frame: with five queued states at 60 fps, the last one is
        // shown about 83 ms after the first.
        if (_ivtEvents.TryDequeue(out newest) && newest != _lastAppliedMovementType)
        {
            _lastAppliedMovementType = newest;
            currentMovementType = newest;
            UpdateImageColor();
        }

        // Plot IVT Fixation / Saccade markers at the filtered gaze position recorded
        // when the movement finished (main thread). The cap bounds the per-frame work.
        int budget = 10;
        MovementEventRecord rec;
        // At most 10 records per frame; any extra stay queued for later frames.
        while (budget-- > 0 && _movementPlotQueue.TryDequeue(out rec))
        {
            PlotMovementEvent(rec);
        }
    }

    /// <summary>
    /// Draws an IVT eye movement under the markers, at the recorded filtered-gaze
    /// coordinates where it happened:
    /// Fixation: a filled circle at the gaze when the movement finished (the gaze
    /// stopped there), diameter scaled by duration.
    /// Saccade: a line from the gaze when movement began to where it finished.
    /// </summary>
    private void PlotMovementEvent(MovementEventRecord ev)
    {
        // Both can be unset until the first sample has run UpdateGazePlot; a record that arrives
        // earlier is dropped, not requeued.
        if (gazePlotCanvas == null || gazePlotMarkerFiltered == null)
            return;

        var canvasRect = gazePlotCanvas.transform as RectTransform;
        Camera cam = (gazePlotCanvas.renderMode == RenderMode.ScreenSpaceOverlay)
            ? null
            : gazePlotCanvas.worldCamera;

        // Markers go into a separate child layer instead of directly under the canvas.
        RectTransform layerRect = EnsurePlotLayer(canvasRect);

        switch (ev.Type)
        {
            case EyeMovementType.Fixation:
            {
                // A fixation with no history sample within 33 ms of its end is skipped.
                if (!TryGetGazeAt(ev.EndTimestampUs, out Vector2 fixPx)) break;
                if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, fixPx, cam, out Vector2 centerLocal)) break;
                // ~50 ms ⇒ ~2.5 px; clamped so it stays between 8 and 40 px.
                float diameter = Mathf.Clamp(ev.DurationUs / 1000f * 0.05f, 8f, 40f);
                CreateCircle(layerRect, centerLocal, diameter, fixationColor);
                break;
            }
            case EyeMovementType.Saccade:
            {
                // Start of the saccade: ending at 5 000 000 µs with a duration of 30 000 µs means
                // it began at 4 970 000 µs; both ends must be found in the history.
                long beginTs = ev.EndTimestampUs - ev.DurationUs;
                if (!TryGetGazeAt(beginTs, out Vector2 fromPx)) break;
                if (!TryGetGazeAt(ev.EndTimestampUs, out Vector2 toPx)) break;
                if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, fromPx, cam, out Vector2 fromLocal)) break;
                if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, toPx, cam, out Vector2 toLocal)) break;
                // Drawn in the saccade colour current at plotting time, so later SetSaccadeColor
                // calls do not recolour existing lines.
                CreateLine(layerRect, fromLocal, toLocal, thickness: 3f, saccadeColor);
                break;
            }
        }
    }

    /// <summary>
    /// Creates the layer on the first call and reuses it afterwards; every plotted circle and line
    /// becomes a child of it.
    /// </summary>
    private RectTransform EnsurePlotLayer(RectTransform canvasRect)
    {
        if (_plotLayer != null)
            return _plotLayer;

        var layer = new GameObject("IVTPlotLayer", typeof(RectTransform));
        _plotLayer = layer.GetComponent<RectTransform>();
        _plotLayer.SetParent(canvasRect, false);
        // Zero anchors-to-one with zero offsets stretches the layer over the whole canvas, so it
        // matches the canvas area used for the local-point conversion.
        _plotLayer.anchorMin = Vector2.zero;
        _plotLayer.anchorMax = Vector2.one;
        _plotLayer.offsetMin = Vector2.zero;
        _plotLayer.offsetMax = Vector2.zero;
        _plotLayer.SetAsLastSibling(); // render markers on top of the gaze cursors
        return _plotLayer;
    }

    // Circle / line creation inside the plot layer.

    private void CreateCircle(RectTransform parent, Vector2 localCenter, float diameter, Color color)
    {
        // Sized and positioned through its RectTransform under the plot layer; the colour is
        // whatever was passed in at plotting time.
        var go = new GameObject("Fixation", typeof(RectTransform), typeof(Image));
        var r = go.GetComponent<RectTransform>();
        var img = go.GetComponent<Image>();
        r.SetParent(parent, false);
        r.sizeDelta = new Vector2(diameter, diameter);
        r.anchoredPosition = localCenter;
        // Reuses the filtered marker's sprite so fixation circles have the same shape; without
        // that marker the Image has no sprite and draws a square.
        img.sprite = gazePlotMarkerFiltered != null ? gazePlotMarkerFiltered.sprite : null;
        img.color = color;
        // Disabling raycasts keeps plotted markers from intercepting pointer events meant for UI
        // underneath.
        img.raycastTarget = false;
    }

    /// <summary>
    /// Draws a bar whose width is the segment length, rotated about its start point to point at the
    /// end.
    /// </summary>
    private void CreateLine(RectTransform parent, Vector2 localStart, Vector2 localEnd, float thickness, Color color)
    {
        var go = new GameObject("Saccade", typeof(RectTransform), typeof(Image));
        var r = go.GetComponent<RectTransform>();
        var img = go.GetComponent<Image>();
        r.SetParent(parent, false);
        Vector2 delta = localEnd - localStart;
        float length = delta.magnitude;
        // From (0, 0) to (30, 40): length 50 and angle atan2(40, 30) ≈ 53.13°, so the bar reaches
        // exactly (30, 40).
        float angleDeg = Mathf.Atan2(delta.y, delta.x) * Mathf.Rad2Deg;
        r.sizeDelta = new Vector2(length, thickness);
        r.pivot = new Vector2(0f, 0.5f); // rotate around the start point
        r.anchoredPosition = localStart;
        r.localRotation = Quaternion.Euler(0, 0, angleDeg);
        // No sprite is assigned, so the Image draws a solid rectangle.
        img.color = color;
        img.raycastTarget = false;
    }

    private void PerformSimpleIVT(Vector2 gazePoint, long timestamp)
    {
        if (lastGazeTimestampUs > 0)
        {
            float distance = Vector2.Distance(gazePoint, lastGazePoint);
            float timeDelta = (timestamp - lastGazeTimestampUs) / 1000000f; // Convert to seconds

            if (timeDelta > 0)
            {
                float velocity = distance / timeDelta; // Simple velocity calculation
                var newType = velocity < ivtVelocityThreshold ? EyeMovementType.Fixation : EyeMovementType.Saccade;

                if (currentMovementType != newType)
                {
                    currentMovementType = newType;
                    UpdateImageColor();
                    UnityEngine.Debug.Log($"Simple IVT: {newType}");
                }
            }
        }
    }

    // ------------------------------------------------------------------
    // Gaze sample history (for anchoring movement markers correctly)
    // ------------------------------------------------------------------

    private void AddGazeSample(long timestampUs, Vector2 screenPointFiltered)
    {
        // Appending keeps timestamps in arrival order, which TryGetGazeAt relies on. After each
        // add the count is at most 1201, so trimming removes at most the single oldest entry.
        _gazeHistory.Add(new GazeSample { TimestampUs = timestampUs, ScreenFiltered = screenPointFiltered });

        // The oldest entries are at the front — trim in bulk rather than per element.
        if (_gazeHistory.Count > GazeHistoryCap)
            _gazeHistory.RemoveRange(0, _gazeHistory.Count - GazeHistoryCap);
    }

    /// <summary>
    /// Looks up the filtered gaze screen position closest in time to timestampUs.
    /// Returns false when no sample falls inside the tolerance window.
    /// </summary>
    private bool TryGetGazeAt(long timestampUs, out Vector2 screenPoint)
    {
        // Linear scan from the newest sample backward.
        screenPoint = default;

        if (_gazeHistory.Count == 0)
            return false;

        int bestIdx = -1;
        long bestDelta = long.MaxValue;

        // History is appended in increasing timestamp order, so scan from the back
        // and stop once a sample is more than MaxLookupDeltaUs in the past.
        for (int i = _gazeHistory.Count - 1; i >= 0; i--)
        {
            // With samples at 1 000 000, 1 011 111 and 1 022 222 µs and a request for 1 015 000,
            // the deltas are 7 222, then 3 889 (the best), then 15 000. The result is the 1 011
            // 111 sample.
            long d = System.Math.Abs(_gazeHistory[i].TimestampUs - timestampUs);

            if (d < bestDelta)
            {
                bestDelta = d;
                bestIdx = i;
                if (bestDelta <= 2_000) // ≤ 2 ms from SDK-reported timestamps — good enough, stop early
                    break;
            }

            // Sorted history: once this sample is already ≥ MaxLookupDeltaUs in the past,
            // everything older is too.
            if (_gazeHistory[i].TimestampUs + MaxLookupDeltaUs < timestampUs)
                break;
        }

        // The best sample is accepted only within 33 ms; a request more than 33 ms after the
        // newest sample fails on the first check.
        if (bestIdx >= 0 && bestDelta <= MaxLookupDeltaUs)
        {
            screenPoint = _gazeHistory[bestIdx].ScreenFiltered;
            return true;
        }

        return false;
    }

    // Record of a finished movement, for marker plotting.
    private struct MovementEventRecord
    {
        /// <summary>
        /// Both times are in microseconds as reported by the classifier; only Fixation and Saccade
        /// records are ever created.
        /// </summary>
        public EyeMovementType Type;
        public long EndTimestampUs;
        public long DurationUs;
    }

    /// <summary>
    /// Removes the listeners from the device singleton and detaches from the classifier.
    /// </summary>
    private void OnDestroy()
    {
        if (Singleton<StreamEngineDevice>.Instance != null)
        {
            Singleton<StreamEngineDevice>.Instance.OnTobiiGazePoint.RemoveListener(OnGazePointReceived);
            Singleton<StreamEngineDevice>.Instance.OnTobiiGazeOrigin.RemoveListener(OnGazeOriginReceived);
            Singleton<StreamEngineDevice>.Instance.OnTobiiGazeData.RemoveListener(OnGazeDataReceived);
        }

        // ivtInterface is null when Start never completed or the classifier was never created; the
        // empty catch absorbs the resulting exception.
        try { ivtInterface.OnResult -= OnEyeMovementDetected; } catch { }
        ivtInterface = null;
    }

    // Public methods for external control

    public void SetFixationColor(Color color)
    {
        // Recolours at once only while a fixation is shown; fixation circles plotted from now on
        // also use the new colour.
        fixationColor = color;
        if (currentMovementType == EyeMovementType.Fixation)
            UpdateImageColor();
    }

    public void SetSaccadeColor(Color color)
    {
        // Recolours at once only while a saccade is shown; saccade lines plotted from now on also
        // use the new colour.
        saccadeColor = color;
        if (currentMovementType == EyeMovementType.Saccade)
            UpdateImageColor();
    }

    /// <summary>
    /// The state Update last applied, which can lag the classifier by the queued states still
    /// waiting.
    /// </summary>
    public EyeMovementType GetCurrentMovementType()
    {
        return currentMovementType;
    }

    public void SetUseFilter(bool enabled)
    {
        // Takes effect on the next sample; when off, the classifier receives the raw display
        // points copied from the sample.
        useFilter = enabled;
    }

    /// <summary>
    /// Creates only the missing filters, so an existing filter keeps its state, then reapplies the
    /// current parameters to both.
    /// </summary>
    private void EnsureOneEuroFilters()
    {
        if (gazeFilterLeft == null) gazeFilterLeft = new OneEuroFilter(60f, 1f, 0f, 1f);
        if (gazeFilterRight == null) gazeFilterRight = new OneEuroFilter(60f, 1f, 0f, 1f);
        ApplyOneEuroParamsToFilters();
    }

    /// <summary>
    /// Each filter is updated only if it exists; values set while a filter is null are applied when
    /// it is created.
    /// </summary>
    private void ApplyOneEuroParamsToFilters()
    {
        if (gazeFilterLeft != null)
        {
            gazeFilterLeft.MinCutoff = filterMinCutoff;
            gazeFilterLeft.Beta = filterBeta;
            gazeFilterLeft.DCutOff = filterDerivativeCutoff;
        }

        if (gazeFilterRight != null)
        {
            gazeFilterRight.MinCutoff = filterMinCutoff;
            gazeFilterRight.Beta = filterBeta;
            gazeFilterRight.DCutOff = filterDerivativeCutoff;
        }
    }

    // Switch the active smoothing algorithm at runtime.
    // Switching to OneEuro initializes its filter state; switching to SmoothDamp clears its velocity memory.
    public void SetSmoothingType(SmoothingType type)
    {
        // Switching to SmoothDamp zeroes the velocities but keeps the last smoothed points, so
        // damping resumes from where each eye last was.
        smoothingType = type;
        switch (type)
        {
            case SmoothingType.OneEuro:
                EnsureOneEuroFilters();
                break;
            case SmoothingType.SmoothDamp:
                gazeSmoothDampVelocityLeft = Vector2.zero;
                gazeSmoothDampVelocityRight = Vector2.zero;
                break;
            case SmoothingType.None:
                break;
        }
    }

    /// <summary>
    /// Applied immediately to any existing One Euro filters.
    /// </summary>
    public void SetFilterMinCutoff(float minCutoff)
    {
        filterMinCutoff = minCutoff;
        ApplyOneEuroParamsToFilters();
    }

    public void SetFilterBeta(float beta)
    {
        filterBeta = beta;
        ApplyOneEuroParamsToFilters();
    }

    public void SetFilterDerivativeCutoff(float derivativeCutoff)
    {
        filterDerivativeCutoff = derivativeCutoff;
        ApplyOneEuroParamsToFilters();
    }

    /// <summary>
    /// Read on every SmoothDamp step, so the new time applies from the next sample.
    /// </summary>
    public void SetSmoothDampTime(float time)
    {
        smoothDampTime = time;
    }

    public void SetSmoothDampMaxSpeed(float maxSpeed)
    {
        smoothDampMaxSpeed = maxSpeed;
    }

    // Public methods for IVT configuration control
    public void SetIvtSampleRate(float sampleRate)
    {
        // Stored only; the running classifier keeps its old value until ReinitializeIVT rebuilds
        // it from the fields.
        ivtSampleRate = sampleRate;
    }

    public void SetIvtVelocityThreshold(float threshold)
    {
        ivtVelocityThreshold = threshold;
    }

    public void SetIvtDiscardTooShort(bool enabled)
    {
        ivtDiscardTooShort = enabled;
    }

    public void SetIvtMinFixationDurationMs(float duration)
    {
        ivtMinFixationDurationMs = duration;
    }

    public void SetIvtMergeAdjacentFixations(bool enabled)
    {
        ivtMergeAdjacentFixations = enabled;
    }

    public void SetIvtMaxTimeBetweenFixationsMs(float time)
    {
        ivtMaxTimeBetweenFixationsMs = time;
    }

    public void SetIvtMaxAngleBetweenFixationsDeg(float angle)
    {
        ivtMaxAngleBetweenFixationsDeg = angle;
    }

    public void SetIvtGapFillEnabled(bool enabled)
    {
        ivtGapFillEnabled = enabled;
    }

    public void SetIvtMaxGapDurationMs(float duration)
    {
        ivtMaxGapDurationMs = duration;
    }

    // Re-create the IVT interface with the current Inspector values
    public void ReinitializeIVT()
    {
        // Tear down the existing IVT interface
        try
        {
            // Detaches the old classifier first so none of its results reach the queues after the
            // reset below.
            if (ivtInterface != null)
            {
                ivtInterface.OnResult -= OnEyeMovementDetected;
            }
        }
        catch { }

        ivtInterface = null;
        isInitialized = false;

        // Drain any queued movements from the old interface
        EyeMovementType queued;
        // Pending states from the old classifier are discarded. Already queued fixation and
        // saccade records stay and are still plotted.
        while (_ivtEvents.TryDequeue(out queued)) { }
        _lastAppliedMovementType = EyeMovementType.Unknown;

        // Reset states so the first detected movement applies immediately
        currentMovementType = EyeMovementType.Unknown;
        // Shows the Unknown state straight away; because the last applied state is also Unknown,
        // an Unknown result from the new classifier is not redrawn, but any other result is.
        UpdateImageColor();

        // Build a fresh IVT configuration from the current settings
        try
        {
            runtimeIvtConfig = BuildIvtConfiguration();

            bool initSuccess;
            // Same construction and failure handling as InitializeIVT; on failure isInitialized
            // stays false, so samples are plotted but not classified.
            ivtInterface = new TobiiIvtInterface(runtimeIvtConfig, IVT_LICENSE_KEY, out initSuccess);

            if (initSuccess)
            {
                ivtInterface.OnResult += OnEyeMovementDetected;
                isInitialized = true;
                UnityEngine.Debug.Log("IVT reinitialized successfully with updated settings.");
            }
            else
            {
                UnityEngine.Debug.LogError("IVT license validation failed during reinitialization.");
                InitializeFallback();
            }
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogError("IVT reinitialization failed: " + e.Message + ". Using fallback.");
            InitializeFallback();
        }
    }
}

/*
 * Turns the eye tracker's gaze point into a physics raycast every frame and tells at most one
 * IAdvancedGazeFocusable whether the gaze ray is on it, by calling HasRay with the sample
 * timestamp divided by 1000. It is a lazily created singleton: Instance finds an existing
 * component or builds a GameObject with one, and Awake destroys any extra copy. It also holds one
 * AdvancedButtonSettings value filled with defaults, which the UI callbacks overwrite field by
 * field and GetCurrentSettings returns. Update does nothing until a StreamEngineDevice is set,
 * either in the inspector or from its singleton in Start.
 */
using UnityEngine;

public class G2OHandler : MonoBehaviour
{
    private static G2OHandler _instance;
    /// <summary>
    /// The focusable that was last sent HasRay(true). It is kept so it can be sent HasRay(false)
    /// when the gaze leaves, and so it wins when several hits overlap.
    /// </summary>
    private IAdvancedGazeFocusable lastObjectGazedAt;

    public static G2OHandler Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<G2OHandler>();
                // No component exists in the scene, so one is built on a new GameObject and given
                // default settings; its device is only looked up once its Start runs.
                if (_instance == null)
                {
                    GameObject go = new GameObject("G2OHandler");
                    _instance = go.AddComponent<G2OHandler>();
                    _instance.InitializeDefaultSettings();
                }
            }
            return _instance;
        }
    }

    [SerializeField]
    private StreamEngineDevice _streamEngineDevice;

    [SerializeField]
    private AnimationCurve scaleUpCurve;

    [SerializeField]
    private AnimationCurve scaleDownCurve;

    private AdvancedButtonSettings advancedButtonSettings;

    private void Awake()
    {
        // A second copy removes its whole GameObject, so the first registered instance stays the
        // singleton.
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
            return;
        }
        _instance = this;
        InitializeDefaultSettings();
    }

    private void Start()
    {
        if (_streamEngineDevice == null)
        {
            _streamEngineDevice = Singleton<StreamEngineDevice>.Instance;
        }
    }

    /// <summary>
    /// Curves set in the inspector are kept and only null ones are replaced by a curve rising from
    /// 0 at time 0 to 1 at time 1. The settings object is rebuilt on every call, so slider changes
    /// made before it runs are lost.
    /// </summary>
    private void InitializeDefaultSettings()
    {
        if (scaleUpCurve == null)
        {
            scaleUpCurve = new AnimationCurve(new Keyframe(0, 0, 0, 1), new Keyframe(1, 1, 1, 0));
        }

        if (scaleDownCurve == null)
        {
            scaleDownCurve = new AnimationCurve(new Keyframe(0, 0, 0, 1), new Keyframe(1, 1, 1, 0));
        }

        advancedButtonSettings = new AdvancedButtonSettings
        {
            focusDelayTimeInMs = 80f,
            unFocusDelayTimeInMs = 80f,
            showBucket = false,
            scaleUpCurve = scaleUpCurve,
            scaleDownCurve = scaleDownCurve,
            visibleScaleFactor = 1.0f,
            visibleScaleFactorWhenLookedAt = 1.2f,
            visibleScaleUpTimeInMs = 100f,
            visibleScaleDownTimeInMs = 100f,
            showCollider = false,
            colliderScaleFactor = 1.2f,
            colliderScaleUpTimeInMs = 0f,
            colliderScaleDownTimeInMs = 0f,
            wiggleStartDelayMs = 800f,
            wiggleAmplitude = 5f,
            wiggleFrequency = 6f,
            wiggleDuration = 1.5f,
            popStartDelayMs = 1000f
        };
    }

    private float maxRayCastDistance = 100f;
    /// <summary>
    /// RaycastNonAlloc writes into this buffer, so at most ten hits are seen per ray and any
    /// further ones are dropped.
    /// </summary>
    private RaycastHit[] hits = new RaycastHit[10]; // Preallocate

    private void Update()
    {
        if (_streamEngineDevice != null)
        {
            RayCast(_streamEngineDevice.GazePoint);
        }
    }

    public void RayCast(Tobii_GazePoint tobiiGazePoint)
    {
        // Convert normalized gaze point to screen coordinates
        Vector2 normalizedPoint = tobiiGazePoint.Point;
        // Gaze y is flipped into Unity's bottom-up screen space. For example, gaze point (0.5,
        // 0.25) on a 1920x1080 screen gives (960, 810).
        Vector2 screenPoint = new Vector2(
            normalizedPoint.x * Screen.width,
            (Screen.height - normalizedPoint.y * Screen.height));

        // Create ray from camera through gaze point
        Ray ray = Camera.main.ScreenPointToRay(screenPoint);

        // An invalid sample casts nothing. The current target loses the ray and the tracked object
        // is cleared.
        if (tobiiGazePoint.IsValid == false)
        {
            if (lastObjectGazedAt != null)
            {
                lastObjectGazedAt.HasRay(false, tobiiGazePoint.Timestamp / 1000f);
            }
            lastObjectGazedAt = null;
            return;
        }

        RaycastHit hit = new RaycastHit();
        int hitCount = Physics.RaycastNonAlloc(ray, hits, maxRayCastDistance);
        // Unity leaves the order of the hits undefined: nearest first.
        System.Array.Sort(hits, 0, hitCount, System.Collections.Generic.Comparer<RaycastHit>.Create((a, b) => a.distance.CompareTo(b.distance)));

        if (hitCount > 0)
        {
            // By default the nearest hit wins.
            hit = hits[0];
        }

        // If the previous target is still among the hits, it keeps the gaze even when another
        // collider is nearer, so focus does not jump between overlapping targets.
        for (var i = 0; i < hitCount; i++)
        {
            if (lastObjectGazedAt != null && hits[i].transform.GetComponent<IAdvancedGazeFocusable>() == lastObjectGazedAt)
            {
                hit = hits[i];
                break;
            }
        }

        if (hitCount > 0)
        {
            // Only the chosen hit is checked, and only on its own transform. A focusable behind a
            // nearer collider without the interface is not reached.
            IAdvancedGazeFocusable thisObjectGazedAt = hit.transform.GetComponent<IAdvancedGazeFocusable>();

            if (thisObjectGazedAt != null)
            {
                // On a change the old target is sent HasRay(false) before the new one is stored.
                // The current target is then sent HasRay(true) on every frame it is hit, not just
                // on the change.
                if (thisObjectGazedAt != lastObjectGazedAt)
                {
                    if (lastObjectGazedAt != null)
                    {
                        lastObjectGazedAt.HasRay(false, tobiiGazePoint.Timestamp / 1000f);
                    }
                    lastObjectGazedAt = thisObjectGazedAt;
                }

                lastObjectGazedAt.HasRay(true, tobiiGazePoint.Timestamp / 1000f);

            }
            else
            {
                // The chosen hit is not a gaze target, so the gaze counts as being on nothing.
                if (lastObjectGazedAt != null)
                {
                    lastObjectGazedAt.HasRay(false, tobiiGazePoint.Timestamp / 1000f);
                }

                lastObjectGazedAt = null;
            }
        }
        else
        {
            // The ray hit nothing within maxRayCastDistance.
            if (lastObjectGazedAt != null)
            {
                lastObjectGazedAt.HasRay(false, tobiiGazePoint.Timestamp / 1000f);
            }
            lastObjectGazedAt = null;
        }
    }

    public AdvancedButtonSettings GetCurrentSettings()
    {
        return advancedButtonSettings;
    }

    /// <summary>
    /// Every slider callback takes a Vector2. Single-value sliders use only x, while the two
    /// scale-time sliders carry the up time in x and the down time in y.
    /// </summary>
    public void OnFocusDelaySliderChanged(Vector2 values)
    {
        advancedButtonSettings.focusDelayTimeInMs = values.x;
    }

    public void OnUnFocusDelaySliderChanged(Vector2 values)
    {
        advancedButtonSettings.unFocusDelayTimeInMs = values.x;
    }

    public void OnToggleShowBucket(bool value)
    {
        advancedButtonSettings.showBucket = value;
    }

    public void OnVisibleScaleFactorSliderChanged(Vector2 values)
    {
        advancedButtonSettings.visibleScaleFactor = values.x;
    }

    public void OnVisibleScaleFactorWhenLookedAtSliderChanged(Vector2 values)
    {
        advancedButtonSettings.visibleScaleFactorWhenLookedAt = values.x;
    }

    public void OnVisibleScaleTimeSliderChanged(Vector2 values)
    {
        advancedButtonSettings.visibleScaleUpTimeInMs = values.x;
        advancedButtonSettings.visibleScaleDownTimeInMs = values.y;
    }

    public void OnToggleShowCollider(bool value)
    {
        advancedButtonSettings.showCollider = value;
    }

    /// <summary>
    /// The collider is shown while this slider is being dragged and hidden on release, whatever the
    /// show-collider toggle last set.
    /// </summary>
    public void OnColliderSliderDragStart(Vector2 values)
    {
        advancedButtonSettings.showCollider = true;
    }

    public void OnColliderSliderDragEnd(Vector2 values)
    {
        advancedButtonSettings.showCollider = false;
    }

    public void OnColliderScaleFactorSliderChanged(Vector2 values)
    {
        advancedButtonSettings.colliderScaleFactor = values.x;
    }

    public void OnColliderScaleTimeSliderChanged(Vector2 values)
    {
        advancedButtonSettings.colliderScaleUpTimeInMs = values.x;
        advancedButtonSettings.colliderScaleDownTimeInMs = values.y;
    }

    public void OnWiggleStartDelaySliderChanged(Vector2 value)
    {
        advancedButtonSettings.wiggleStartDelayMs = value.x;
    }

    public void OnPopStartDelaySliderChanged(Vector2 value)
    {
        advancedButtonSettings.popStartDelayMs = value.x;
    }
    /// <summary>
    /// Takes effect from the next raycast.
    /// </summary>
    public void SetMaxRaycastDistance(float distance)
    {
        maxRayCastDistance = distance;
    }
}

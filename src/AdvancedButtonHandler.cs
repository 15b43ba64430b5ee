/*
 * Drives a gaze-operated button from Update: gaze hits reported through HasRay fill a dwell bucket
 * timed with the ExternalTimeManager's Tobii delta, and a full bucket grants focus. When gaze
 * leaves a focused button, an unfocus countdown runs and the fill drains visually; gaze that
 * returns in time cancels the countdown, so focus is kept. Each focus change restarts a
 * curve-driven scale of the visible graphics, retargets an animated resize of the box collider and
 * raises OnFocusChanged. While focus holds, a wiggle starts after a delay and a sprite-sequence
 * pop follows. All timings are re-read from the shared settings every frame.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

public class AdvancedButtonHandler : MonoBehaviour, IAdvancedGazeFocusable
{
    [SerializeField]
    private Image fillImage;

    [SerializeField]
    private RectTransform buttonGraphics; // Assign in inspector

    [SerializeField]
    private BoxCollider buttonCollider; // Assign your button collider

    [SerializeField]
    private Color colliderVisualizationColor = new Color(0.2f, 0.6f, 1f, 0.3f); // Semi-transparent blue

    [SerializeField]
    private ImageSequencePlayer imageSequencePlayer; // Assign in inspector

    [SerializeField]
    private TMP_Text iconCharacterText; // Displays icon characters

    [SerializeField]
    private ExternalTimeManager externalTimeManager;

    // State
    private GameObject _colliderVisualization; // Debug visualization
    /// <summary>
    /// RectTransform of the overlay child; it stays null when no collider is assigned, and then the
    /// collider-scaling step skips entirely.
    /// </summary>
    private RectTransform _colliderRect;
    /// <summary>
    /// Dwell progress in microseconds, held between zero and _maxBucketInUs. It rises while gazed
    /// at, drains at the same rate when gaze leaves before focus, and resets to zero once an
    /// unfocus countdown completes.
    /// </summary>
    private float _bucketInUs = 0f;
    private float _maxBucketInUs = 0f;
    /// <summary>
    /// Grace period in microseconds that gaze may be absent before a focused button drops focus.
    /// </summary>
    private float _unFocusTimeInUs = 0f;
    /// <summary>
    /// Latest gaze state; only HasRay writes it, and Update reads it.
    /// </summary>
    private bool _hasRay = false;
    private bool _hasFocus = false;

    // For fill image height animation
    private float _originalFillImageHeight;

    // For text position
    private Vector3 _saveButtonLocalPosition;

    // For collider scale animation
    private Vector3 _saveColliderSize;
    private float _graphicsScaleFactor = 1f;
    private float _iconScale = 1f;
    private float _graphicsLookedAtScaleFactor = 1.2f;
    private float _colliderScaleFactor = 1.2f;
    /// <summary>
    /// Update fills this and the scale-down value with settings milliseconds divided by 1000, so
    /// they hold seconds and serve directly as collider animation durations.
    /// </summary>
    private float _colliderScaleUpTimeInSeconds = 1f;
    private float _colliderScaleDownTimeInSeconds = 1f;
    private float _wholeButtonScaleFactor = 1f;
    private float _colliderScaleAnimationTime = 0f;
    private float _colliderScaleAnimationDuration = 0.2f; // Time in seconds
    /// <summary>
    /// Start and end sizes of the running collider animation; the start is the collider's size when
    /// the animation was set up, not the saved base size.
    /// </summary>
    private Vector3 _currentColliderSize;
    private Vector3 _targetColliderSize;
    /// <summary>
    /// Direction of the last collider animation, compared with focus to detect that a new animation
    /// is needed.
    /// </summary>
    private bool _isColliderScalingUp = false;
    private bool _colliderAnimationInProgress = false;

    // For unfocus button
    private float _unfocusBucketInUs = 0f;
    /// <summary>
    /// True while a focused button lacks gaze and the grace countdown in _unfocusBucketInUs runs;
    /// the wiggle and pop steps treat this as lost focus.
    /// </summary>
    private bool _isUnfocusing = false;

    // For graphics scale animation
    private Vector3 _originalGraphicsScale;
    /// <summary>
    /// Recomputed every frame from the original scale and the settings factors.
    /// </summary>
    private Vector3 _targetGraphicsScale;
    private float _graphicsScaleAnimationTime = 0f;
    private float _graphicsScaleAnimationDuration = 0.2f;
    /// <summary>
    /// Used until the first focus change replaces it with a curve from settings.
    /// </summary>
    private AnimationCurve _graphicsScaleAnimationCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
    private bool _isGraphicsScalingUp = false;

    // For wiggle animation
    private float _wiggleStartDelayMs = 2000f; // 2 seconds
    /// <summary>
    /// These wiggle values and the delay above are overwritten from settings in every
    /// UpdateWiggleAnimation call, so the defaults hold only before the first frame.
    /// </summary>
    private float _wiggleAmplitude = 5f; // in degrees
    private float _wiggleFrequency = 6f; // oscillations per second
    private float _wiggleDuration = 1.5f; // in seconds
    private bool _isWiggling = false;
    /// <summary>
    /// Milliseconds of focused time since focus began or the last wiggle ended; reaching the start
    /// delay launches a wiggle.
    /// </summary>
    private float _wiggleTimer = 0f;
    /// <summary>
    /// Seconds into the current wiggle, driving the sine phase.
    /// </summary>
    private float _wiggleElapsedTime = 0f;
    /// <summary>
    /// Captured when a wiggle starts and restored whenever it stops.
    /// </summary>
    private Quaternion _originalRotation;

    // For pop animation
    private float _popStartDelayMs = 2000f; // 2 seconds
    /// <summary>
    /// Set once the pop sequence plays and kept until focus is lost, which blocks further wiggles
    /// and pops meanwhile.
    /// </summary>
    private bool _isPopping = false;
    /// <summary>
    /// Milliseconds accumulated only while wiggling. It is not reset when a wiggle ends on its own,
    /// so it can span several wiggles.
    /// </summary>
    private float _popTimer = 0f;

    // Spread position
    private Vector2 _colliderSpreadScaleFactor = new Vector2(1f, 1f);
    /// <summary>
    /// Caps each stored spread factor, so spreading buttons apart beyond this value stops enlarging
    /// their colliders.
    /// </summary>
    public float maxColliderBaseSize = 1f;

    // Delegate for focus event
    public delegate void FocusEventHandler(bool hasFocus);
    /// <summary>
    /// Raised from Update once per focus transition, carrying the new focus state.
    /// </summary>
    public event FocusEventHandler OnFocusChanged;

    /// <summary>
    /// Captures the unscaled baselines that the per-frame animations multiply: fill height,
    /// graphics scale and collider size.
    /// </summary>
    void Awake()
    {
        // Find the ExternalTimeManager
        if (externalTimeManager == null)
        {
            // Falls back to a scene search when none is assigned in the inspector.
            externalTimeManager = FindObjectOfType<ExternalTimeManager>();
            if (externalTimeManager == null)
            {
                Debug.LogError("ExternalTimeManager not found in scene!");
            }
        }

        // Ensure fillImage is assigned
        if (fillImage != null)
        {
            // Save the original height of the fill image
            RectTransform fillRect = fillImage.rectTransform;
            // Full-progress height that UpdateFillImageHeight multiplies by progress.
            _originalFillImageHeight = fillRect.sizeDelta.y;
        }
        else
        {
            Debug.LogWarning("Fill Image not assigned to AdvancedButtonHandler!");
        }

        // Ensure buttonGraphics is assigned
        if (buttonGraphics != null)
        {
            _originalGraphicsScale = buttonGraphics.localScale;
            _targetGraphicsScale = _originalGraphicsScale;
            _originalRotation = buttonGraphics.localRotation;
        }
        else
        {
            Debug.LogWarning("Button Graphics not assigned to AdvancedButtonHandler!");
        }

        // Ensure buttonCollider is assigned
        if (buttonCollider != null)
        {
            // Base collider size that the focus and spread factors multiply, saved before any
            // scaling.
            _saveColliderSize = buttonCollider.size;

            // Create the collider visualization
            CreateColliderVisualization();
        }
        else
        {
            Debug.LogWarning("Button Collider not assigned to AdvancedButtonHandler!");
        }
    }

    void Start()
    {
        // Select a random icon character
        string iconChars = "abcdefghiklmnopqrstuvwxyz"; /* removed 'j' to not collide with X direction */
        int randomIndex = ExtensionMethods.GenerateUniqueRandomInteger(0, iconChars.Length);
        iconCharacterText.text = iconChars.Substring(randomIndex, 1);

        // The spread setters multiply this saved position, so it acts as the unspread layout
        // baseline.
        _saveButtonLocalPosition = transform.localPosition;
    }

    /// <summary>
    /// Builds a hidden child Image tinted with colliderVisualizationColor and laid over the
    /// BoxCollider; Update shows it only while settings.showCollider is set.
    /// </summary>
    private void CreateColliderVisualization()
    {
        // Create a child GameObject to visualize the collider
        _colliderVisualization = new GameObject("ColliderVisualization");
        _colliderVisualization.transform.SetParent(transform);

        // Add a RectTransform and set it to match the collider
        _colliderRect = _colliderVisualization.AddComponent<RectTransform>();

        // Add an Image component to visualize
        Image colliderImage = _colliderVisualization.AddComponent<Image>();
        colliderImage.color = colliderVisualizationColor;
        colliderImage.raycastTarget = false; // Ensure it doesn't interfere with raycasting

        // Update its transform to match the BoxCollider
        UpdateColliderVisualizationTransform();

        // Initially hide it
        _colliderVisualization.SetActive(false);
    }

    /// <summary>
    /// Maps the collider's center and x/y size one-to-one onto the overlay's local position and
    /// sizeDelta around a centred pivot. It runs every frame after collider scaling, so the overlay
    /// follows the animation.
    /// </summary>
    private void UpdateColliderVisualizationTransform()
    {
        if (_colliderRect == null || buttonCollider == null)
            return;

        // Set the anchor to center
        _colliderRect.anchorMin = new Vector2(0.5f, 0.5f);
        _colliderRect.anchorMax = new Vector2(0.5f, 0.5f);
        _colliderRect.pivot = new Vector2(0.5f, 0.5f);

        // Set the position based on the BoxCollider center
        _colliderRect.localPosition = buttonCollider.center;

        // Set the size based on the BoxCollider size
        _colliderRect.sizeDelta = new Vector2(buttonCollider.size.x, buttonCollider.size.y);

        // Reset scaling as size is now handled via sizeDelta
        _colliderRect.localScale = new Vector3(1, 1, 1);
    }

    /// <summary>
    /// Order matters here. Settings are read first, then the focus state machine sets _hasFocus,
    /// and only afterwards do the fill, scale, wiggle, pop and collider steps read it, so all of
    /// them see a transition in the same frame.
    /// </summary>
    void Update()
    {
        // Update the Tobii delta time
        float tobiiDeltaTime = externalTimeManager.GetTobiiDeltaTime();

        // Store previous focus state
        bool previousFocus = _hasFocus;

        // Update values if changed
        AdvancedButtonSettings settings = G2OHandler.Instance.GetCurrentSettings();
        // Example: a focusDelayTimeInMs of 500 gives 500000 microseconds.
        _maxBucketInUs = settings.focusDelayTimeInMs * 1000; // Convert to microseconds
        _unFocusTimeInUs = settings.unFocusDelayTimeInMs * 1000; // Convert to microseconds
        _graphicsLookedAtScaleFactor = settings.visibleScaleFactorWhenLookedAt;
        _graphicsScaleFactor = settings.visibleScaleFactor;
        _colliderScaleFactor = settings.colliderScaleFactor;
        // Milliseconds to seconds; for example, 200 becomes 0.2.
        _colliderScaleUpTimeInSeconds = settings.colliderScaleUpTimeInMs / 1000f;
        _colliderScaleDownTimeInSeconds = settings.colliderScaleDownTimeInMs / 1000f;

        // Update fillImage and collider visibility
        if (fillImage != null)
        {
            fillImage.gameObject.SetActive(settings.showBucket);
        }
        if (_colliderVisualization != null)
        {
            _colliderVisualization.SetActive(settings.showCollider);
        }

        // Focus handling
        if (_hasRay && !_isUnfocusing)
        {
            // A zero or negative delay grants focus on the first gazed frame and leaves the bucket
            // untouched.
            if (_maxBucketInUs <= 0f)
            {
                // Instantly gain focus
                if (!_hasFocus)
                {
                    _hasFocus = true;
                    _isUnfocusing = false;
                    _unfocusBucketInUs = 0f;
                }
            }
            else
            {
                // Normal timer behavior
                _bucketInUs += tobiiDeltaTime * 1000000f; // Convert deltaTime to microseconds
                _bucketInUs = Mathf.Min(_bucketInUs, _maxBucketInUs);

                // If bucket is full, focus
                if (_bucketInUs >= _maxBucketInUs * 0.999f && !_hasFocus)
                {
                    _hasFocus = true;
                    _isUnfocusing = false;
                    _unfocusBucketInUs = 0f;
                }
            }
        }
        else if (!_hasRay || _isUnfocusing)
        {
            // Start unfocusing if previously focused
            if (_hasFocus && !_isUnfocusing)
            {
                _isUnfocusing = true;
                _unfocusBucketInUs = 0f;
            }

            if (_isUnfocusing)
            {
                _unfocusBucketInUs += tobiiDeltaTime * 1000000f; // Convert deltaTime to microseconds
                // Example: with a 300 ms grace period, focus drops after 300000 accumulated
                // microseconds. The bucket is then emptied, so regaining focus needs a full dwell
                // again.
                if (_unfocusBucketInUs >= _unFocusTimeInUs)
                {
                    // Unfocus complete
                    _hasFocus = false;
                    _isUnfocusing = false;
                    _bucketInUs = 0f; // Reset the bucket
                }
            }
            else if (!_hasFocus)
            {
                // Reverse the bucket to reset it
                _bucketInUs -= tobiiDeltaTime * 1000000f; // Convert deltaTime to microseconds
                _bucketInUs = Mathf.Max(_bucketInUs, 0f);
            }
        }

        // Update fill image height based on progress
        UpdateFillImageHeight();

        // Update target graphics scale
        Vector3 scaledOriginalScale = _originalGraphicsScale * _graphicsScaleFactor * _iconScale;
        if (_hasFocus)
        {
            _targetGraphicsScale = scaledOriginalScale * _graphicsLookedAtScaleFactor;
        }
        else
        {
            _targetGraphicsScale = scaledOriginalScale;
        }

        // Start graphics scale animation if focus state changed
        if (previousFocus != _hasFocus)
        {
            if (_hasFocus)
            {
                // Scale up
                _isGraphicsScalingUp = true;
                _graphicsScaleAnimationTime = 0f;
                _graphicsScaleAnimationDuration = settings.visibleScaleUpTimeInMs / 1000f;
                _graphicsScaleAnimationCurve = settings.scaleUpCurve;
            }
            else
            {
                // Scale down
                _isGraphicsScalingUp = false;
                _graphicsScaleAnimationTime = 0f;
                _graphicsScaleAnimationDuration = settings.visibleScaleDownTimeInMs / 1000f;
                _graphicsScaleAnimationCurve = settings.scaleDownCurve;
            }

            // Invoke OnFocusChanged delegate
            OnFocusChanged?.Invoke(_hasFocus);
        }

        // Update button graphics scale
        UpdateButtonGraphicsScale(tobiiDeltaTime);

        // Update wiggle animation
        UpdateWiggleAnimation(tobiiDeltaTime);

        // Update pop animation
        UpdatePopAnimation(tobiiDeltaTime);

        // Update the scale of the entire button GameObject (if needed)
        UpdateEntireButtonGameObjectScale();

        // Update collider scale with animation
        UpdateColliderScale(tobiiDeltaTime);

        // Check for keyboard input
        CheckForKeyboardClick();
    }

    /// <summary>
    /// Only records the gaze state for Update's timing. Returning gaze during an unfocus countdown
    /// cancels it while the bucket is still full, so focus is kept and the fill shows full again at
    /// once.
    /// </summary>
    public void HasRay(bool hasRay, float timestampInMs)
    {
        _hasRay = hasRay;

        // If ray is detected again, stop unfocusing and reset unfocus bucket
        if (hasRay && _isUnfocusing)
        {
            _isUnfocusing = false;
            _unfocusBucketInUs = 0f;
        }
    }

    /// <summary>
    /// Space pressed while focused pushes both timers to their thresholds. On the next frame the
    /// wiggle starts, and because the pop step runs after it in the same Update, the pop fires at
    /// once and ends that wiggle.
    /// </summary>
    private void CheckForKeyboardClick()
    {
        // Check if the spacebar is pressed to simulate a button click
        if (Input.GetKeyDown(KeyCode.Space) && _hasFocus)
        {
            Debug.Log("Button clicked with keyboard!");

            // Instantly trigger wiggle and pop
            _wiggleTimer = _wiggleStartDelayMs;
            _popTimer = _popStartDelayMs;
        }
    }

    /// <summary>
    /// Sets the fill height for the current phase: remaining countdown while unfocusing, full or
    /// empty when no dwell delay is set, and the bucket fraction otherwise.
    /// </summary>
    private void UpdateFillImageHeight()
    {
        if (fillImage == null)
        {
            return;
        }

        float progress;

        if (_isUnfocusing)
        {
            // Calculate progress based on unfocus bucket
            progress = 1f - (_unfocusBucketInUs / _unFocusTimeInUs);
        }
        else if (_maxBucketInUs <= 0f && _hasRay)
        {
            // Button should be focused immediately
            progress = 1f;
        }
        else if (_maxBucketInUs <= 0f)
        {
            // No focus time specified and no gaze, so bucket is empty
            progress = 0f;
        }
        else
        {
            // Normal focusing behavior
            progress = _bucketInUs / _maxBucketInUs;
        }

        progress = Mathf.Clamp01(progress);

        RectTransform fillRect = fillImage.rectTransform;
        // Example: an original height of 100 at progress 0.25 gives a height of 25.
        float newHeight = _originalFillImageHeight * progress;
        fillRect.sizeDelta = new Vector2(fillRect.sizeDelta.x, newHeight);
    }

    /// <summary>
    /// Each frame lerps from the current scale rather than a fixed start, so the curve value
    /// compounds toward the target. Once t reaches 1 and the curve yields 1, the scale lands on the
    /// target, and because the time keeps growing, later target changes apply immediately.
    /// </summary>
    private void UpdateButtonGraphicsScale(float deltaTime)
    {
        if (buttonGraphics == null)
        {
            return;
        }

        // Increment animation time
        _graphicsScaleAnimationTime += deltaTime;

        // Calculate t (0 to 1)
        float t = Mathf.Clamp01(_graphicsScaleAnimationTime / _graphicsScaleAnimationDuration);

        // Evaluate the animation curve
        float curveValue = _graphicsScaleAnimationCurve.Evaluate(t);

        // Lerp the scale
        Vector3 newScale = Vector3.Lerp(buttonGraphics.localScale, _targetGraphicsScale, curveValue);
        buttonGraphics.localScale = newScale;
    }

    private void UpdateEntireButtonGameObjectScale()
    {
    }

    /// <summary>
    /// Animates the collider toward its base size times the spread factor, multiplied further by
    /// the collider scale factor while focused; depth stays unchanged.
    /// </summary>
    private void UpdateColliderScale(float deltaTime)
    {
        if (_colliderRect == null || buttonCollider == null)
            return;

        // Calculate the target size based on _hasFocus and scaling factors
        Vector2 factor = _hasFocus ?
            _colliderSpreadScaleFactor * _colliderScaleFactor :
            _colliderSpreadScaleFactor * 1f;

        // Set the target size based on whether _hasFocus is true or false
        Vector3 newTargetSize = new Vector3(
            _saveColliderSize.x * factor.x,
            _saveColliderSize.y * factor.y,
            buttonCollider.size.z) // Keep z-axis size unchanged
            ;

        // Check if we need to start a new animation
        bool focusStateChanged = (_hasFocus && !_isColliderScalingUp) || (!_hasFocus && _isColliderScalingUp);

        // While idle, this re-initialises every frame from the current size, so a change of spread
        // or settings starts a fresh animation. When the size already equals the target, the lerp
        // leaves it unchanged.
        if (!_colliderAnimationInProgress || focusStateChanged)
        {
            // Initialize new animation
            _currentColliderSize = buttonCollider.size;
            _targetColliderSize = newTargetSize;
            _colliderScaleAnimationTime = 0f;
            _isColliderScalingUp = _hasFocus;
            _colliderAnimationInProgress = true;
            // Seconds, from the values Update converted.
            _colliderScaleAnimationDuration = (_isColliderScalingUp ? _colliderScaleUpTimeInSeconds : _colliderScaleDownTimeInSeconds);
        }

        if (_colliderAnimationInProgress)
        {
            // Increment animation time
            _colliderScaleAnimationTime += deltaTime;

            // Calculate t (0 to 1)
            float t = Mathf.Clamp01(_colliderScaleAnimationTime / _colliderScaleAnimationDuration);

            // Interpolate size between current and target size
            Vector3 newSize = Vector3.Lerp(_currentColliderSize, _targetColliderSize, t);
            buttonCollider.size = newSize;

            // Check if animation is complete
            if (t >= 0.99f)
            {
                buttonCollider.size = _targetColliderSize;
                _colliderAnimationInProgress = false;
            }
        }

        // Update the collider visualization
        UpdateColliderVisualizationTransform();
    }

    /// <summary>
    /// Refreshes the wiggle settings and counts focused time in milliseconds. Once the start delay
    /// passes, it rotates the graphics about z along a sine for the configured duration. Focus loss
    /// or an unfocus countdown restores the captured rotation.
    /// </summary>
    private void UpdateWiggleAnimation(float deltaTime)
    {
        // Ensure required components are assigned
        if (buttonGraphics == null)
        {
            return;
        }

        // Get settings
        AdvancedButtonSettings settings = G2OHandler.Instance.GetCurrentSettings();
        _wiggleStartDelayMs = settings.wiggleStartDelayMs;
        _wiggleAmplitude = settings.wiggleAmplitude;
        _wiggleFrequency = settings.wiggleFrequency;
        _wiggleDuration = settings.wiggleDuration;

        if (_hasFocus && !_isWiggling && !_isPopping && !_isUnfocusing)
        {
            _wiggleTimer += deltaTime * 1000f; // Convert to milliseconds
            if (_wiggleTimer >= _wiggleStartDelayMs)
            {
                _isWiggling = true;
                _wiggleElapsedTime = 0f;
                _originalRotation = buttonGraphics.localRotation;
            }
        }
        else if (!_hasFocus || _isUnfocusing)
        {
            _wiggleTimer = 0f;
            _isWiggling = false;
            // Reset rotation
            if (buttonGraphics != null)
            {
                buttonGraphics.localRotation = _originalRotation;
            }
        }

        if (_isWiggling)
        {
            if (!_isUnfocusing)
            {
                _wiggleElapsedTime += deltaTime;
                if (_wiggleElapsedTime <= _wiggleDuration)
                {
                    // Calculate wiggle offset using a sine wave
                    float angle = _wiggleAmplitude * Mathf.Sin(_wiggleElapsedTime * _wiggleFrequency * 2 * Mathf.PI);
                    buttonGraphics.localRotation = _originalRotation * Quaternion.Euler(0, 0, angle);
                }
                else
                {
                    // End wiggle
                    _isWiggling = false;
                    buttonGraphics.localRotation = _originalRotation;
                    _wiggleTimer = 0f;
                }
            }
            else
            {
                // Immediately stop wiggle without rapid rotations
                _isWiggling = false;
                buttonGraphics.localRotation = _originalRotation;
                _wiggleTimer = 0f;
            }
        }
    }

    /// <summary>
    /// Counts wiggle time toward the pop delay. Reaching it hides the icon character, ends the
    /// wiggle, plays the image sequence and keeps the button popping until focus is lost.
    /// </summary>
    private void UpdatePopAnimation(float deltaTime)
    {
        // Ensure required components are assigned
        if (imageSequencePlayer == null)
        {
            return;
        }
        if (buttonGraphics == null)
        {
            return;
        }
        if (iconCharacterText == null)
        {
            return;
        }

        // Get settings
        AdvancedButtonSettings settings = G2OHandler.Instance.GetCurrentSettings();
        _popStartDelayMs = settings.popStartDelayMs;

        if (_hasFocus && _isWiggling && !_isPopping && !_isUnfocusing)
        {
            // Example: with a 1.5 s wiggle and a 2000 ms pop delay, the timer carries over between
            // wiggles, so the pop fires about 0.5 s into the second wiggle.
            _popTimer += deltaTime * 1000f; // Convert to milliseconds
            if (_popTimer >= _popStartDelayMs)
            {
                iconCharacterText.gameObject.SetActive(false);
                _isWiggling = false;
                // Reset rotation
                buttonGraphics.localRotation = _originalRotation;
                _wiggleTimer = 0f;
                // Play the sprite animation
                imageSequencePlayer.Play();
                _isPopping = true;
            }
        }
        else if (!_hasFocus || _isUnfocusing)
        {
            _popTimer = 0f;
            if (_isPopping)
            {
                _isPopping = false;
                iconCharacterText.gameObject.SetActive(true);
            }
        }
    }

    public bool HasFocus()
    {
        return _hasFocus;
    }

    public void SetIconScale(float scale)
    {
        _iconScale = scale;
    }

    /// <summary>
    /// Example: a saved x of 100 and an xScale of 1.5 place the button at x 150, while the stored
    /// collider spread factor is capped at maxColliderBaseSize, 1 by default.
    /// </summary>
    public void SetButtonXSpreadPosition(float xScale)
    {
        transform.localPosition = new Vector3(_saveButtonLocalPosition.x * xScale, transform.localPosition.y, transform.localPosition.z);
        _colliderSpreadScaleFactor = new Vector2(Mathf.Min(xScale, maxColliderBaseSize), _colliderSpreadScaleFactor.y);
    }

    /// <summary>
    /// Same as the x setter: y scales from the saved position, and the stored y spread factor gets
    /// the same cap.
    /// </summary>
    public void SetButtonYSpreadPosition(float yScale)
    {
        transform.localPosition = new Vector3(transform.localPosition.x, _saveButtonLocalPosition.y * yScale, transform.localPosition.z);
        _colliderSpreadScaleFactor = new Vector2(_colliderSpreadScaleFactor.x, Mathf.Min(yScale, maxColliderBaseSize));
    }

    /// <summary>
    /// The overlay is a child, so it would go with this GameObject anyway; destroying it here
    /// matters when only this component is removed.
    /// </summary>
    void OnDestroy()
    {
        // Clean up visualization GameObject
        if (_colliderVisualization != null)
        {
            Destroy(_colliderVisualization);
        }
    }
}

/*
 * Drives a RawImage through an array of textures over time from a coroutine that advances a shared
 * frame index. Play and PlayFromFrame always stop any running coroutine first, then set the index
 * and flags, show the starting texture and start PlaySequence. Pause and Resume only flip a flag
 * that the coroutine checks every frame, so the coroutine keeps running while paused. Stop,
 * SetFrames and OnDisable end the coroutine, and listeners learn of each state change through the
 * C# events.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays an image sequence animation on a RawImage component.
/// Supports playback controls (play, pause, stop, loop) and speed adjustment.
/// </summary>
[RequireComponent(typeof(RawImage))]
public class ImageSequencePlayer : MonoBehaviour
{
    [Header("Image Sequence")]
    [SerializeField] private Texture2D[] frames;
    [SerializeField] private bool playOnStart = false;
    [SerializeField] private bool loop = false;

    [Header("Playback Controls")]
    [SerializeField] private bool isPaused = false;
    /// <summary>
    /// Read once when PlaySequence starts, so a change here takes effect on the next Play; at 30,
    /// each frame lasts about 0.033 seconds of scaled time.
    /// </summary>
    [SerializeField] private float frameRate = 30f;
    /// <summary>
    /// Scales how fast the frame timer fills and is read every step, so changes apply at once; 0.5
    /// doubles each frame's time on screen, and 0 holds the current frame while IsPlaying still
    /// returns true.
    /// </summary>
    [SerializeField, Range(0f, 1f)] private float playbackSpeed = 1f;

    private RawImage targetRawImage;
    private int currentFrameIndex = 0;
    private float frameTimer = 0f;
    /// <summary>
    /// True from Play until Stop or the end of a non-looping run; a paused run keeps it true, which
    /// is why IsPlaying also checks isPaused.
    /// </summary>
    private bool isPlaying = false;
    private Coroutine playbackCoroutine;

    // Events
    public delegate void PlaybackEvent();
    public event PlaybackEvent OnPlaybackStarted;
    public event PlaybackEvent OnPlaybackPaused;
    public event PlaybackEvent OnPlaybackStopped;
    public event PlaybackEvent OnPlaybackCompleted;
    public event PlaybackEvent OnLoopCompleted;

    private void Awake()
    {
        targetRawImage = GetComponent<RawImage>();
        if (targetRawImage == null)
        {
            Debug.LogError("ImageSequencePlayer requires a RawImage component on the same GameObject.");
            enabled = false;
            return;
        }

        // Show first frame if available
        if (frames != null && frames.Length > 0 && frames[0] != null)
        {
            targetRawImage.texture = frames[0];
        }
    }

    private void Start()
    {
        if (playOnStart)
        {
            Play();
        }
    }

    private void OnDisable()
    {
        Stop();
    }

    /// <summary>
    /// Start playing the image sequence from the beginning
    /// </summary>
    public void Play()
    {
        // Calling Stop first ensures only one PlaySequence coroutine runs at a time; if a run was
        // active, listeners get OnPlaybackStopped before OnPlaybackStarted.
        Stop();
        if (frames == null || frames.Length == 0)
        {
            Debug.LogWarning("Cannot play image sequence: No frames assigned.");
            return;
        }

        currentFrameIndex = 0;
        isPlaying = true;
        isPaused = false;

        // Show first frame immediately
        if (frames[0] != null)
        {
            targetRawImage.texture = frames[0];
        }

        playbackCoroutine = StartCoroutine(PlaySequence());
        OnPlaybackStarted?.Invoke();
    }

    /// <summary>
    /// Start playing from a specific frame index
    /// </summary>
    public void PlayFromFrame(int startFrameIndex)
    {
        Stop();
        if (frames == null || frames.Length == 0)
        {
            Debug.LogWarning("Cannot play image sequence: No frames assigned.");
            return;
        }

        // Out-of-range indexes are clamped, so -3 starts at frame 0 and 500 on a 10-frame array
        // starts at frame 9, which a non-looping run finishes on its first step.
        currentFrameIndex = Mathf.Clamp(startFrameIndex, 0, frames.Length - 1);
        isPlaying = true;
        isPaused = false;

        // Show current frame immediately
        if (frames[currentFrameIndex] != null)
        {
            targetRawImage.texture = frames[currentFrameIndex];
        }

        playbackCoroutine = StartCoroutine(PlaySequence());
        OnPlaybackStarted?.Invoke();
    }

    /// <summary>
    /// Pause the current playback
    /// </summary>
    public void Pause()
    {
        if (isPlaying && !isPaused)
        {
            isPaused = true;
            OnPlaybackPaused?.Invoke();
        }
    }

    /// <summary>
    /// Resume playback from paused state
    /// </summary>
    public void Resume()
    {
        if (isPlaying && isPaused)
        {
            isPaused = false;
            OnPlaybackStarted?.Invoke();
        }
    }

    /// <summary>
    /// Toggle between pause and resume
    /// </summary>
    public void TogglePause()
    {
        if (isPlaying)
        {
            if (isPaused)
            {
                Resume();
            }
            else
            {
                Pause();
            }
        }
    }

    /// <summary>
    /// Stop playback and reset to first frame
    /// </summary>
    public void Stop()
    {
        if (playbackCoroutine != null)
        {
            StopCoroutine(playbackCoroutine);
            playbackCoroutine = null;
        }

        // Events fire only for an active run, so the Stop inside Play, SetFrames or OnDisable is
        // silent when idle; the frame index and texture stay where they were.
        if (isPlaying)
        {
            isPlaying = false;
            isPaused = false;
            OnPlaybackStopped?.Invoke();
        }
    }

    /// <summary>
    /// Set the playback speed (0.0 to 1.0, where 1.0 is normal speed)
    /// </summary>
    public void SetPlaybackSpeed(float speed)
    {
        playbackSpeed = Mathf.Clamp01(speed);
    }

    /// <summary>
    /// Jump to a specific frame without playing
    /// </summary>
    public void JumpToFrame(int frameIndex)
    {
        if (frames == null || frames.Length == 0) return;

        currentFrameIndex = Mathf.Clamp(frameIndex, 0, frames.Length - 1);
        if (frames[currentFrameIndex] != null)
        {
            targetRawImage.texture = frames[currentFrameIndex];
        }
    }

    /// <summary>
    /// Set the frames array at runtime
    /// </summary>
    public void SetFrames(Texture2D[] newFrames, bool autoPlay = false)
    {
        Stop();
        // The array is kept by reference, not copied; a null array is accepted and makes later
        // Play calls warn and return.
        frames = newFrames;
        currentFrameIndex = 0;

        // Show first frame
        if (frames != null && frames.Length > 0 && frames[0] != null)
        {
            targetRawImage.texture = frames[0];
        }

        if (autoPlay)
        {
            Play();
        }
    }

    /// <summary>
    /// Get the current frame index
    /// </summary>
    public int GetCurrentFrameIndex()
    {
        return currentFrameIndex;
    }

    /// <summary>
    /// Get the total number of frames
    /// </summary>
    public int GetFrameCount()
    {
        return frames != null ? frames.Length : 0;
    }

    /// <summary>
    /// Check if the sequence is currently playing
    /// </summary>
    public bool IsPlaying()
    {
        return isPlaying && !isPaused;
    }

    /// <summary>
    /// Check if the sequence is paused
    /// </summary>
    public bool IsPaused()
    {
        return isPlaying && isPaused;
    }

    private IEnumerator PlaySequence()
    {
        float timePerFrame = 1f / frameRate;
        frameTimer = 0f;

        while (isPlaying)
        {
            if (isPaused)
            {
                yield return null;
                continue;
            }

            frameTimer += Time.deltaTime * playbackSpeed;

            // At most one frame advances per rendered frame, and subtracting instead of zeroing
            // keeps the leftover time. At 60 fps with frameRate 30 and speed 1, each step adds
            // about 0.0167, so the index moves every second step; below 30 fps the sequence falls
            // behind rather than skipping textures.
            if (frameTimer >= timePerFrame)
            {
                frameTimer -= timePerFrame;
                currentFrameIndex++;

                // Past the last frame, a looping run wraps to 0 and raises OnLoopCompleted.
                // Otherwise it stays on the last frame, clears isPlaying and ends, raising only
                // OnPlaybackCompleted, so a later Stop raises no stopped event.
                if (currentFrameIndex >= frames.Length)
                {
                    if (loop)
                    {
                        currentFrameIndex = 0;
                        OnLoopCompleted?.Invoke();
                    }
                    else
                    {
                        currentFrameIndex = frames.Length - 1;
                        isPlaying = false;
                        OnPlaybackCompleted?.Invoke();
                        yield break;
                    }
                }

                // Update display
                if (frames[currentFrameIndex] != null)
                {
                    targetRawImage.texture = frames[currentFrameIndex];
                }
            }

            yield return null;
        }
    }

    /// <summary>
    /// Utility method to load all images from a Resources folder at runtime
    /// Example: LoadImagesFromResources("UI/Sequences/MySequence")
    /// </summary>
    public void LoadImagesFromResources(string folderPath, bool autoPlay = false)
    {
        // If nothing loads, the early return leaves the current frames and playback untouched.
        Texture2D[] loadedFrames = Resources.LoadAll<Texture2D>(folderPath);
        if (loadedFrames == null || loadedFrames.Length == 0)
        {
            Debug.LogWarning($"No textures found in Resources folder: {folderPath}");
            return;
        }

        SetFrames(loadedFrames, autoPlay);
        Debug.Log($"Loaded {loadedFrames.Length} frames from {folderPath}");
    }
}

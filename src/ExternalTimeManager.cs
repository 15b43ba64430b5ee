using UnityEngine;

public class ExternalTimeManager : MonoBehaviour
{
    // Singleton pattern
    private static ExternalTimeManager _instance;
    public static ExternalTimeManager Instance
    {
        get
        {
            if (_instance == null)
            {
                // Try to find instance in scene
                _instance = FindObjectOfType<ExternalTimeManager>();

                // If still null, create a new GameObject with the component
                if (_instance == null)
                {
                    GameObject obj = new GameObject("ExternalTimeManager");
                    _instance = obj.AddComponent<ExternalTimeManager>();
                    DontDestroyOnLoad(obj);
                    Debug.Log("ExternalTimeManager was auto-created because it was accessed before initialization");
                }
            }
            return _instance;
        }
    }

    // Time tracking variables
    private double lastExternalTimestamp = 0;
    private double currentTime = 0;
    private float externalDeltaTime;
    private bool hasReceivedTimestamp = false;

    // Track timestamp change rate for estimation
    private double previousExternalTimestamp = 0;
    private double timestampIntervalEstimate = 0.03333333333333333; // Default to 30fps
    private double timeSinceLastExternalUpdate = 0;

    void Awake()
    {
        // Singleton setup
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (_instance != this)
        {
            Destroy(gameObject);
            return;
        }
    }

    public float GetTobiiDeltaTime()
    {
        if (!hasReceivedTimestamp)
        {
            return Time.deltaTime;
        }

        // Return the calculated delta time between Tobii frames
        return externalDeltaTime;
    }

    public double GetCurrentTime()
    {
        if (!hasReceivedTimestamp)
        {
            return Time.time;
        }

        return currentTime;
    }

    public void ReceiveExternalTimestamp(double timestamp)
    {
        if (!hasReceivedTimestamp)
        {
            previousExternalTimestamp = timestamp;
            lastExternalTimestamp = timestamp;
            currentTime = timestamp;
            hasReceivedTimestamp = true;
            return;
        }

        // A repeated timestamp brings no new interval
        if (timestamp == lastExternalTimestamp)
        {
            return;
        }

        // Update internal tracking of timestamps
        previousExternalTimestamp = lastExternalTimestamp;
        lastExternalTimestamp = timestamp;

        // Update the estimated interval between timestamps
        timestampIntervalEstimate = timestamp - previousExternalTimestamp;

        // Reset the time since last update
        timeSinceLastExternalUpdate = 0;
    }

    void Update()
    {
        if (!hasReceivedTimestamp)
        {
            return;
        }

        // Increment time since last external update
        timeSinceLastExternalUpdate += Time.deltaTime;

        // Calculate progress through the current timestamp interval
        float lerpFactor = Mathf.Clamp01((float)(timeSinceLastExternalUpdate / timestampIntervalEstimate));

        // Estimate current time by interpolating between last timestamp and estimated next one
        currentTime = lastExternalTimestamp + (lerpFactor * timestampIntervalEstimate);

        double lerpFactoLastFrame = Mathf.Clamp01((float)((timeSinceLastExternalUpdate - Time.deltaTime) / timestampIntervalEstimate));
        double currentTimeLastFrame = lastExternalTimestamp + (lerpFactoLastFrame * timestampIntervalEstimate);
        externalDeltaTime = (float)(currentTime - currentTimeLastFrame);
    }
}

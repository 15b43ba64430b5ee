using UnityEngine;
using UnityEngine.UI; // Include this for the older UI system


public class FPStoText : MonoBehaviour
{
    public Text fpsText; // Using the older Text component
    public float updateRate = 0.5f;

    private float deltaTime = 0.0f;

    void Start()
    {
        if (fpsText == null)
        {
            UnityEngine.Debug.LogError("FPSDisplay script is missing a reference to the UI Text component!");
            enabled = false;
            return;
        }
    }

    void Update()
    {
        // Calculate the time since the last frame, accommodating for small time scale changes
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;

        // Update the FPS text while time is running
        if (Time.timeScale > 0)
        {
            float fps = 1.0f / deltaTime;
            fpsText.text = string.Format("FPS: {0}", Mathf.RoundToInt(fps));
        }
    }


}

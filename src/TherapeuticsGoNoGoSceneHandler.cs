/*
 * Applies the Go/No-Go exercise's gaze point setting to the shared gaze bubble while the scene
 * lives. Start records the bubble's previous state before overriding it, and OnDestroy puts that
 * state back if the scene handler is still initialized.
 */
using UnityEngine;

public class TherapeuticsGoNoGoSceneHandler : MonoBehaviour
{
    private bool saveGazeBubbleOnOffState;

    private void Start()
    {
        var config = Singleton<ConfigurationManager>.Instance.LoadedConfig.TherapeuticsGoNoGoConfiguration;
        saveGazeBubbleOnOffState = Singleton<SceneHandler>.Instance.GetGazeBubbleState();
        Singleton<SceneHandler>.Instance.ShowGazeBubble(config.ShowGazePoint);
    }

    public void OnThemeChange(bool light)
    {
    }

    private void OnDestroy()
    {
        if (Singleton<SceneHandler>.Instance != null && Singleton<SceneHandler>.IsInitialized)
            Singleton<SceneHandler>.Instance.ShowGazeBubble(saveGazeBubbleOnOffState);
    }
}

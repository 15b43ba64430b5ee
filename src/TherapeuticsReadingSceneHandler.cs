/*
 * Overrides the shared gaze bubble with the reading exercise's gaze point setting while the scene
 * lives. Start saves the bubble's earlier state first, and OnDestroy restores it if the scene
 * handler still exists and is initialized.
 */
using UnityEngine;

public class TherapeuticsReadingSceneHandler : MonoBehaviour
{
    private bool saveGazeBubbleOnOffState;

    private void Start()
    {
        var config = Singleton<ConfigurationManager>.Instance.LoadedConfig.TherapeuticsReadingConfiguration;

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

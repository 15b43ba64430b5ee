/*
 * Overrides the shared gaze bubble with the static stimuli gaze point setting for the scene's
 * lifetime and restores the earlier state on destroy. OnThemeChange passes a light or dark theme
 * on to every plate that has a ChangeThemePlate component.
 */
using UnityEngine;

public class TherapeuticsStaticStimuliSceneHandler : MonoBehaviour
{
    private bool saveGazeBubbleOnOffState;
    public GameObject[] plates;

    private void Start()
    {
        var config = Singleton<ConfigurationManager>.Instance.LoadedConfig.TherapeuticsStaticStimuliConfiguration;

        saveGazeBubbleOnOffState = Singleton<SceneHandler>.Instance.GetGazeBubbleState();
        Singleton<SceneHandler>.Instance.ShowGazeBubble(config.ShowGazePoint);
    }

    public void OnThemeChange(bool light)
    {
        // Plates without a ChangeThemePlate component are left unchanged.
        for (var i = 0; i < plates.Length; i++)
            if (plates[i].GetComponent<ChangeThemePlate>() != null)
                plates[i].GetComponent<ChangeThemePlate>().ChangeTheme(light);
    }

    private void OnDestroy()
    {
        if (Singleton<SceneHandler>.Instance != null && Singleton<SceneHandler>.IsInitialized)
            Singleton<SceneHandler>.Instance.ShowGazeBubble(saveGazeBubbleOnOffState);
    }
}

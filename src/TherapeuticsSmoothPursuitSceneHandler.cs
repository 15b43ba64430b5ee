/*
 * Runs the smooth pursuit scene. Start activates exactly one of the two motion objects according
 * to useCircularMotion, and it overrides the gaze bubble with the configured setting after saving
 * its previous state. Space hides both motion objects and shows the configured one again.
 * OnDestroy restores the saved gaze bubble state.
 */
using UnityEngine;

public class TherapeuticsSmoothPursuitSceneHandler : MonoBehaviour
{
    /// <summary>
    /// Starts true because Start leaves one motion object active, so the first Space press hides
    /// it.
    /// </summary>
    private bool visible = true;
    public GameObject DoubleHMotion;
    public GameObject CircularMotion;
    private bool saveGazeBubbleOnOffState;
    private TherapeuticsSmoothPursuitConfiguration _config;

    private void Start()
    {
        _config = Singleton<ConfigurationManager>.Instance.LoadedConfig.TherapeuticsSmoothPursuitConfiguration;
        DoubleHMotion.SetActive(!_config.useCircularMotion);
        CircularMotion.SetActive(_config.useCircularMotion);
        saveGazeBubbleOnOffState = Singleton<SceneHandler>.Instance.GetGazeBubbleState();
        Singleton<SceneHandler>.Instance.ShowGazeBubble(_config.ShowGazePoint);
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            visible = !visible;
            if (visible)
            {
                // Reactivation reads the config cached in Start, so only the configured motion
                // object comes back.
                DoubleHMotion.SetActive(!_config.useCircularMotion);
                CircularMotion.SetActive(_config.useCircularMotion);
                return;
            }
            
            DoubleHMotion.SetActive(false);
            CircularMotion.SetActive(false);
        }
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

/*
 * Activates exactly one of two content objects. The default one is shown when the configured video
 * path exactly equals the built-in path string, and the user-defined one is shown otherwise.
 */
using UnityEngine;

public class LookAwayHandler : MonoBehaviour
{
    [SerializeField] private GameObject defaultContent;
    [SerializeField] private GameObject userDefinedContent;
    private void Start()
    {
        LookAwayConfiguration lookAwayConfiguration = Singleton<ConfigurationManager>.Instance.LoadedConfig.LookAwayConfiguration;

        userDefinedContent.SetActive(lookAwayConfiguration.VideoPath != "LookAway\\DrillWatermelon.mp4");
        defaultContent.SetActive(lookAwayConfiguration.VideoPath == "LookAway\\DrillWatermelon.mp4");
    }
    void Update()
    {
        
    }
}

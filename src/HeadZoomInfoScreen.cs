/*
 * At start, shows the head-zoom title and text from the loaded configuration for the configured
 * duration, then fades out and hides through InfoScreen.
 */
using System.Collections;
using UnityEngine;



public class HeadZoomInfoScreen : InfoScreen
{
    private IEnumerator Start()
    {
        HeadZoomConfiguration headZoomConfiguration = Singleton<ConfigurationManager>.Instance.LoadedConfig.HeadZoomConfiguration;

        yield return ShowInfoAndClose(headZoomConfiguration.InformationScreenTitle, headZoomConfiguration.InformationScreenText, headZoomConfiguration.InformationScreenDuration);
    }
}

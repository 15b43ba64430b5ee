/*
 * Shows the zoom demo's configured info title and text for its configured duration through
 * ShowInfoAndClose at start.
 */
using System.Collections;

public class ZoomInfoScreen : InfoScreen
{
    private IEnumerator Start()
    {
        ZoomConfiguration configuration = Singleton<ConfigurationManager>.Instance.LoadedConfig.ZoomConfiguration;
        yield return ShowInfoAndClose(configuration.InformationScreenTitle, configuration.InformationScreenText, configuration.InformationScreenDuration);
    }
}

/*
 * Shows the gallery's configured info title and text for the configured duration through
 * ShowInfoAndClose when the screen starts.
 */
using System.Collections;

public class ThumbnailsInfoScreen : InfoScreen
{
    private IEnumerator Start()
    {
        ThumbnailsConfiguration configuration = Singleton<ConfigurationManager>.Instance.LoadedConfig.ThumbnailsConfiguration;
        yield return ShowInfoAndClose(configuration.InformationScreenTitle, configuration.InformationScreenText, configuration.InformationScreenDuration);
    }
}

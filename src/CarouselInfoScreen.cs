/*
 * On start, shows the carousel information screen's configured title and text for its configured
 * duration through ShowInfoAndClose, waiting for that routine to finish.
 */
using System.Collections;
using UnityEngine;

public class CarouselInfoScreen : InfoScreen
{
    IEnumerator Start ()
    {
        CarouselConfiguration carouselConfiguration = ConfigurationManager.Instance.LoadedConfig.CarouselConfiguration;
        yield return ShowInfoAndClose (carouselConfiguration.InformationScreenTitle,
            carouselConfiguration.InformationScreenText,
            carouselConfiguration.InformationScreenDuration);
    }
}

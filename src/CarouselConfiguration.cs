/*
 * Carousel settings, saved as JSON after each edit in its settings UI.
 */
using System;

[Serializable]
public class CarouselConfiguration
{
    public string ImageFolderPath;
    public string InformationScreenTitle;
    public string InformationScreenText;
    public float InformationScreenDuration;
}

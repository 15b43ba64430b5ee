/*
 * Serializable page flip settings; ImageFolderPath is relative to streaming assets.
 */
using System;

[Serializable]
public class PageFlipConfiguration
{
    public string ImageFolderPath;
    public string InformationScreenTitle;
    public string InformationScreenText;
    public float InformationScreenDuration;
}

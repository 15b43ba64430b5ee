/*
 * Serializable regions settings; ImageFolderPath is relative to streaming assets.
 */
using System;

[Serializable]
public class RegionsConfiguration
{
    public string ImageFolderPath;
    public string InformationScreenTitle;
    public string InformationScreenText;
    public float InformationScreenDuration;
}

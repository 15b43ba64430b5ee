/*
 * Serializable retail select settings; both folder paths are relative to streaming assets.
 */
using System;

[Serializable]
public class RetailSelectConfiguration
{
    public string ImageIconFolderPath;
    public string ImageFolderPath;
    public float ProgressDelay;
    public bool Loop;
    public string InformationScreenTitle;
    public string InformationScreenText;
    public bool ShowTobiiLogo;
}

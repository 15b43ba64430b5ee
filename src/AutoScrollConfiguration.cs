/*
 * Serializable settings for the auto-scroll module: image folder, information screen texts and
 * duration, scroll speed and circadian filter options.
 */
using UnityEngine;
using CoreComponents.Utilities;
using UnityEngine.UI;
using SimpleFileBrowser;

[System.Serializable]
public class AutoScrollConfiguration
{
    public string ImageFolderPath;
    
    public string InformationScreenTitle;
    public string InformationScreenText;
    public float InformationScreenDuration;
    
    public float ScrollSpeed;
    public bool UseCircadianFilter;
    public float CircadianFilterAlpha;
    public float CircadianFilterTimeOfDay;
    public bool UseSystemTimeOfDay;
}

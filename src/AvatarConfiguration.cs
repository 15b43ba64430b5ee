/*
 * Avatar settings, serialized to JSON within the loaded configuration.
 */
using System;

[Serializable]
public class AvatarConfiguration
{
    /// <summary>
    /// Stored relative to StreamingAssets; the settings UI strips that prefix before saving.
    /// </summary>
    public string ImageFolderPath;
    public string InformationScreenTitle;
    public string InformationScreenText;
    public float InformationScreenDuration;
    public bool UseRPMeURL;
    public bool UseVirtualWebCam;
    public string ReadyPlayerMeURL;
}

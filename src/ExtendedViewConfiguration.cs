/// <summary>
/// Serializable extended view settings: an image folder, information screen texts and duration, and
/// a HUD flag.
/// </summary>
[System.Serializable]
public class ExtendedViewConfiguration
{
    public string ImageFolderPath;
    public string InformationScreenTitle;
    public string InformationScreenText;
    public float InformationScreenDuration;
    public bool enableHUD;
}

/// <summary>
/// Serializable first person shooter settings: an image folder and the information screen title,
/// text and duration.
/// </summary>
[System.Serializable]
public class FirstPersonShooterConfiguration
{
    public string ImageFolderPath;
    public string InformationScreenTitle;
    public string InformationScreenText;
    public float InformationScreenDuration;
}

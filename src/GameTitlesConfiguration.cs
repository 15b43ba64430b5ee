/// <summary>
/// Serializable game titles settings: an image folder, information texts, image scaling and
/// interval, and a particle effect flag.
/// </summary>
[System.Serializable]
public class GameTitlesConfiguration
{
    public string ImageFolderPath;
    public string InformationScreenTitle;
    public string InformationScreenText;
    public float ImageScalingFactor;
    public float ImageInterval;
    public bool ShowParticleEffect;
}

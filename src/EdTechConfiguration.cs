/// <summary>
/// Serializable EdTech settings: an image folder relative to streaming assets, information screen
/// texts and gaze recording values.
/// </summary>
[System.Serializable]
public class EdTechConfiguration
{
    public string ImageFolderPath;
    public string InformationScreenTitle;
    public string InformationScreenText;
    public float RecordBufferLengthInSeconds;
    public float FixationRadiusInPixels;
    public float GazePointRecordFrequency;
}

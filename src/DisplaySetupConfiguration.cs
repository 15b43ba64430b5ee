using System;

[Serializable]
public class DisplaySetupConfiguration
{
    /// <summary>
    /// Whether the display settings pushed to the tracker are also written to StreamingAssets/DisplaySettings.json.
    /// </summary>
    public bool SaveDSDataToJSON;

    public string InformationScreenTitle;
    public string InformationScreenText;
}

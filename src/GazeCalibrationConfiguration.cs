/*
 * Serializable settings for the gaze calibration information screen and its options.
 */
using System;

[Serializable]
public class GazeCalibrationConfiguration
{
    public string InformationScreenTitle; 
    public string InformationScreenText; 
    public int StimuliIndex;
    public bool SaveGCDataToJSON;
    public bool AutoStart;
}

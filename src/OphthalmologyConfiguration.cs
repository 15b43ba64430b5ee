/*
 * Saved fixation-test settings, filled in by the settings screen and read when the test starts.
 */
using System;
using SimpleJSON;
using UnityEngine;

[Serializable]
public class OphthalmologyConfiguration
{
    public string ImageFolderPath;
    public string InformationScreenTitle;
    public string InformationScreenText;
    public float InformationScreenDuration;
    public float FixationTime;
    public bool ShowGazeDot;
    public float Sensitivity;
}

/*
 * Saved settings for the signals information screen and whether the gaze point is shown.
 */
using System;
using SimpleJSON;
using UnityEngine;

[Serializable]
public class SignalsConfiguration
{
    public string InformationScreenTitle;
    public string InformationScreenText;
    public bool ShowGazePoint;
}

/*
 * Serializable settings for the Go/No-Go exercise, edited by its configuration panel.
 */
using System;

[Serializable]
public class TherapeuticsGoNoGoConfiguration
{
    public string InformationScreenTitle;
    public string InformationScreenText;
    public bool ShowGazePoint;
}

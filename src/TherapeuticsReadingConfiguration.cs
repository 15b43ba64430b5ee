/*
 * Serializable settings for the reading exercise, edited by its configuration panel.
 */
using System;

[Serializable]
public class TherapeuticsReadingConfiguration
{
    public string InformationScreenTitle;
    public string InformationScreenText;
    public bool ShowGazePoint;
}

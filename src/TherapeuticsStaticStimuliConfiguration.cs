/*
 * Serializable settings for the static stimuli exercise, edited by its configuration panel.
 */
using System;

[Serializable]
public class TherapeuticsStaticStimuliConfiguration
{
    public string InformationScreenTitle;
    public string InformationScreenText;
    public bool ShowGazePoint;
}

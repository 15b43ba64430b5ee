/*
 * Serializable smooth pursuit settings; useCircularMotion chooses which motion object the scene
 * handler activates.
 */
using System;

[Serializable]
public class TherapeuticsSmoothPursuitConfiguration
{
    public string InformationScreenTitle;
    public string InformationScreenText;
    public bool ShowGazePoint;
    public bool useCircularMotion;
}

/*
 * Serializable settings record for the simulated reality exercise, read and written through the
 * configuration manager's loaded config.
 */
using System;
using Tobii.G2OM;
using UnityEngine;

[Serializable]
public class SimulatedRealityConfiguration
{
    public string ImageFolderPath;
    public string InformationScreenTitle;
    public string InformationScreenText;
    public float InformationScreenDuration;
    public bool ShowModel1;
    public bool ShowModel2;
    public bool SideBySide;
}

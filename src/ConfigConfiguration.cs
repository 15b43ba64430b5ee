using System;
using System.Collections.Generic;

/// <summary>
/// Represents the definition for a configuration object including the scene order of
/// the configured scenes.
/// </summary>
[Serializable]
public class ConfigConfiguration
{
    public List<string> SceneOrder;
    public int Sensors;
    public string SceneNameToReturnTo;
    public bool ForceNexus;
    public bool UseLightTheme;
    public bool Use3DDisplay;
    public bool Gaming;
    public float NexusWebCamFov = 78.0f;
    public string NexusWebCamAspectRatio = "16:9";
}

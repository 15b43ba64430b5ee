/*
 * Answers settings queries for one camera: each getter returns the camera's own value when its
 * matching override flag is set, and otherwise the value from the project-wide SRProjectSettings
 * singleton.
 */
using UnityEngine;

/// <summary>
/// A class which contains implementation to get ISRSettings information from SRCameraSettings object
/// </summary>
public class SRCameraSettingsContainer : ISRSettingsInterface
{
    /// <summary>
    /// Read on every call rather than cached, so toggling an override flag or changing a value
    /// takes effect on the next query.
    /// </summary>
    private readonly SimulatedRealityCameraSettings parent;

    /// <summary>
    /// Constructor for settings container, inParent should be a container containing settings
    /// </summary>
    /// <param name="inParent"></param>
    public SRCameraSettingsContainer(SimulatedRealityCameraSettings inParent) { parent = inParent; }

    /// <summary>
    /// Gets the unity units per real world meter. Unity units are an abstract representation of distance within unity.
    /// </summary>
    /// <returns>Size of 1 meter in terms of unity units</returns>
    public override float GetUnityUnitsPerRealMeter()
    {
        // If we're overriding, get from our settings
        if (parent.OverrideUnitsPerMeter)
            return parent.UnityUnitsPerRealMeter;

        // Otherwise get from global settings
        return SRProjectSettings.Instance.UnityUnitsPerRealMeter;
    }

    /// <summary>
    /// Each flag governs only its own value, so a camera can override the scale type while still
    /// taking the display size from the project settings.
    /// </summary>
    public override ESimulatedRealityScaleType GetScaleType()
    {
        if (parent.OverrideScaleType)
            return parent.ScaleType;

        return SRProjectSettings.Instance.ScaleType;
    }

    public override Vector2 GetIntendedDisplaySize()
    {
        if (parent.OverrideIntendedDisplaySize)
            return parent.IntendedDisplaySize;

        return SRProjectSettings.Instance.IntendedDisplaySize;
    }
}

// Stand-in for the Simulated Reality (SR) Unity SDK's settings types: the project-wide settings,
// a camera's overriding settings and the settings query interface that src implements.
using System;
using UnityEngine;

public enum ESimulatedRealityScaleType { UnitsPerMeter, IntendedDisplaySize }

// Answers how the SR view is scaled; implemented by src's SRCameraSettingsContainer.
public abstract class ISRSettingsInterface
{
    public abstract float GetUnityUnitsPerRealMeter();
    public abstract ESimulatedRealityScaleType GetScaleType();
    public abstract Vector2 GetIntendedDisplaySize();
}

// A camera's own settings; each Override flag makes its value win over the project's.
[Serializable]
public class SimulatedRealityCameraSettings
{
    public bool OverrideUnitsPerMeter;
    public float UnityUnitsPerRealMeter = 1f;
    public bool OverrideScaleType;
    public ESimulatedRealityScaleType ScaleType = ESimulatedRealityScaleType.UnitsPerMeter;
    public bool OverrideIntendedDisplaySize;
    public Vector2 IntendedDisplaySize = SRProjectSettings.DefaultDisplaySize;
}

// The project-wide SR settings, one instance made with the defaults on first use.
public class SRProjectSettings : ScriptableObject
{
    // Metres, a 15.6" 16:9 SR display.
    internal static readonly Vector2 DefaultDisplaySize = new Vector2(0.3454f, 0.1943f);

    static SRProjectSettings instance;
    public static SRProjectSettings Instance => instance != null ? instance : instance = CreateInstance<SRProjectSettings>();

    public float UnityUnitsPerRealMeter = 1f;
    public ESimulatedRealityScaleType ScaleType = ESimulatedRealityScaleType.UnitsPerMeter;
    public Vector2 IntendedDisplaySize = DefaultDisplaySize;
}

/*
 * Classroom light settings, saved to JSON whenever its settings UI changes a control.
 */
using System;

[Serializable]
public class ClassroomLightConfiguration
{
    public string ImageFolderPath;
    public string InformationScreenTitle;
    public string InformationScreenText;
    public float InformationScreenDuration;
    public bool UseLEDToggle;
    public bool UseAudioToggle;
    /// <summary>
    /// Slider value, displayed with a "cm" suffix.
    /// </summary>
    public float FarBlurDistanceCm;
    public float FullBlurDistanceCm;
}

/*
 * Serializable SayClick settings: image folder plus information screen title, text, duration.
 */
using System;

[Serializable]
public class SayClickConfiguration
{
    public string ImageFolderPath;
    public string InformationScreenTitle;
    public string InformationScreenText;
    public float InformationScreenDuration;
}

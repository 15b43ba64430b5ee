/*
 * Serializable outro settings; OutroConfigurationUI edits every field, keeping ImageFolderPath
 * relative to streaming assets and SceneNameToReturnTo as an entry of SceneOrder.
 */
using System;

[Serializable]
public class OutroConfiguration
{
    public string ImageFolderPath;
    public float ProgressDelay;
    public bool Loop;
    public string ContactURL;
    public string FeedbackURL;
    public string LearnMoreURL;
    public string SceneHeadingText;
    public string SceneSubHeadingText;
    public string SceneSubSubHeadingText;
    public bool ShowTobiiLogo;
    public bool DimBackground;
    public string SceneNameToReturnTo;
}

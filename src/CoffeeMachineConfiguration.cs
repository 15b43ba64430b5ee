/*
 * Coffee machine settings, saved to JSON whenever its UI edits one.
 */
using System;

[Serializable]
public class CoffeeMachineConfiguration
{
    public string InformationScreenTitle;
    public string InformationScreenText;
    public bool UseGaze;
    public bool UseHeadpose;
}

using System;
using UnityEngine;

/// <summary>
/// The gaze button behaviour that G2OHandler holds for every AdvancedButtonHandler: focus delays,
/// the visible and collider scaling, and the wiggle and pop that follow a long look.
/// </summary>
[Serializable]
public class AdvancedButtonSettings
{
    public float focusDelayTimeInMs;
    public float unFocusDelayTimeInMs;
    public bool showBucket;
    public AnimationCurve scaleUpCurve;
    public AnimationCurve scaleDownCurve;
    public float visibleScaleFactor;
    public float visibleScaleFactorWhenLookedAt;
    public float visibleScaleUpTimeInMs;
    public float visibleScaleDownTimeInMs;
    public bool showCollider;
    public float colliderScaleFactor;
    public float colliderScaleUpTimeInMs;
    public float colliderScaleDownTimeInMs;
    public float wiggleStartDelayMs;
    public float wiggleAmplitude;
    public float wiggleFrequency;
    public float wiggleDuration;
    public float popStartDelayMs;
}

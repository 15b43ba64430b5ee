/*
 * Applies the coffee machine configuration to an extended-view component at scene start. The head
 * pose sensitivities keep their inspector values only if head pose is enabled, and are zeroed
 * otherwise. Gaze responsiveness becomes 0.5 or 0 from the gaze flag. UpdateSettings then applies
 * the changes.
 */
using Tobii.TGI.Initialization;
using Tobii.XR;
using Unity.VisualScripting;
using UnityEngine;

public class CoffeeMachineSceneHandler : MonoBehaviour
{
    public SimpleTGIExtendedView extendedView;

    private void Start()
    {
        // The inspector values are read before anything is overwritten, so they can be put back
        // unchanged when head pose is on.
        float headRotationSensitivityYaw = extendedView._HeadSensitivityYaw; // initial value in extend view inspector
        float headRotationSensitivityPitch = extendedView._HeadSensitivityPitch;
        float headRotationSensitivityRoll = extendedView._HeadSensitivityRoll;
        float headPositionSensitivity = extendedView._HeadPositionSensitivity;

        CoffeeMachineConfiguration config = ConfigurationManager.Instance.LoadedConfig.CoffeeMachineConfiguration;
        extendedView._HeadSensitivityYaw = config.UseHeadpose ? headRotationSensitivityYaw : 0f;
        extendedView._HeadSensitivityPitch = config.UseHeadpose ? headRotationSensitivityPitch : 0f;
        extendedView._HeadSensitivityRoll = config.UseHeadpose ? headRotationSensitivityRoll : 0f;
        extendedView._HeadPositionSensitivity = config.UseHeadpose ? headPositionSensitivity : 0f;
        extendedView._GazeResponsiveness = config.UseGaze ? .5f : 0f;
        // All fields are set first, and the settings are applied once afterwards.
        extendedView.UpdateSettings();
    }
}

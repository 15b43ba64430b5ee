/*
 * The device overrides panel: the help button of the intro screen shows it or hides it again.
 */
using UnityEngine;

public class DeviceOverridesUI : MonoBehaviour
{
    public void ToggleDeviceOverridesUI()
    {
        gameObject.SetActive(!gameObject.activeSelf);
    }
}

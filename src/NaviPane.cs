using UnityEngine;

/// <summary>
/// The navigation pane at the bottom of the screen (the nav dots and the scene title).
/// </summary>
public class NaviPane : MonoBehaviour
{
    /// <summary>
    /// Parts of the pane that only apply to a Nexus (webcam) tracker.
    /// </summary>
    public GameObject[] nexusOnlyObjects;

    public void SetForNexus(bool isNexus)
    {
        foreach (GameObject nexusOnly in nexusOnlyObjects)
        {
            nexusOnly.SetActive(isNexus);
        }
    }
}

/*
 * The glass of the head-up display: gaze focus on its collider sets isGazedAt, which HudHandler
 * reads each frame to keep the display open.
 */
using UnityEngine;
using Tobii.G2OM;

public class DisplayGlass : MonoBehaviour, IGazeFocusable
{
    public bool isGazedAt;

    public void GazeFocusChanged(bool hasFocus)
    {
        isGazedAt = hasFocus;
    }
}

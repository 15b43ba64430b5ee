/*
 * Receives Tobii G2OM gaze focus changes for this object and forwards each one to the assigned
 * GazeCog.
 */
using UnityEngine;
using Tobii.G2OM;

public class CogGazeHandler : MonoBehaviour, IGazeFocusable
{
    public GazeCog gazeCog;
    private bool _hasFocus = false;
    float alpha = 0f;
    Color saveColor;
    float refAlpha;

    public void GazeFocusChanged(bool hasFocus)
    {
        gazeCog.GazeFocusChanged(hasFocus);
    }
}

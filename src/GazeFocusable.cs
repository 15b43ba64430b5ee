/*
 * Stores the gaze focus reported through IGazeFocusable and forwards each change to the optional
 * FocusChanged callback.
 */
using System;
using UnityEngine;
using Tobii.G2OM;

public class GazeFocusable : MonoBehaviour, IGazeFocusable
{
    public bool HasFocus { get; private set; }

    public Action<bool> FocusChanged;

    public void GazeFocusChanged(bool hasFocus)
    {
        HasFocus = hasFocus;

        FocusChanged?.Invoke(hasFocus);
    }
}

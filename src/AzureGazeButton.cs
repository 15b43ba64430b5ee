/*
 * Marks one captioned region as a gaze target. When the eye tracker's focus enters it, it reports
 * its caption index through lookedAt and turns its outline red; when focus leaves, the outline
 * turns green. Alpha 0 keeps the outline hidden unless region display is on. A separate blue
 * outline is shown or hidden by SetHighlight.
 */
using Tobii.G2OM;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class AzureGazeButton : MonoBehaviour, IGazeFocusable
{
    private int index = -1;
    public UnityEvent<int> lookedAt;
    
    public bool HasFocus = false;
    
    bool bShowAzureRegions = false;
    
    public Image outlineImage;
    public Image outlineBlue;

    public void SetIndex(int i) { index = i; }
    public int GetIndex() { return index; }
    public Action<bool> FocusChanged;

    public void GazeFocusChanged(bool hasFocus)
    {
        HasFocus = hasFocus;
        if (hasFocus) 
        {
            outlineImage.color = new Color(1, 0, 0, bShowAzureRegions ? 1 : 0);
            lookedAt.Invoke(index);
        }
        else 
        {
            outlineImage.color = new Color(0, 1, 0, bShowAzureRegions ? 1 : 0);
        }
    }
    
    public void ShowAzureRegions(bool state)
    {
        bShowAzureRegions = state;
        outlineImage.color = new Color(0, 1, 0, bShowAzureRegions ? 1 : 0);
    }
    
    public void SetHighlight(bool state)
    {
        outlineBlue.color = new Color(0, 0, 1, state ? 1 : 0);
    }
}

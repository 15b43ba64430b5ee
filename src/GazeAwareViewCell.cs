/*
 * Turns Tobii gaze focus into a timed selection: a timer rises while the object is looked at,
 * falls otherwise, stays within 0 to 1, and IsSelected holds at 1; disabling resets it.
 */
using Tobii.G2OM;
using UnityEngine;

public class GazeAwareViewCell : MonoBehaviour, IGazeFocusable
{
    /// <summary>
    /// At 3.5 per second, steady gaze selects in about 0.29 s, and at 7 the timer drains from 1 in
    /// about 0.14 s.
    /// </summary>
    public float SelectionSpeed = 3.5f;
    public float DeselectionSpeed = 7;
    private float _selectionTimer;
    private bool _hasFocus;
    public bool IsSelected => _selectionTimer >= 1;

    private void OnDisable()
    {
        _selectionTimer = 0;
    }

    private void Update()
    {
        if (_hasFocus)
            _selectionTimer += Time.deltaTime * SelectionSpeed;
        else
            _selectionTimer -= Time.deltaTime * DeselectionSpeed;

        _selectionTimer = Mathf.Clamp01(_selectionTimer);
    }
    
    public void GazeFocusChanged(bool hasFocus)
    {
        _hasFocus = hasFocus;
    }
}

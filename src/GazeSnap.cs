/*
 * Gaze target that turns the view while looked at. Gaining focus asks the extended view to snap
 * yaw by -1 for Left or +1 for Right. Losing focus sends 0, which eases the yaw back.
 */
using UnityEngine;
using Tobii.G2OM;

[RequireComponent(typeof(RectTransform))]
public class GazeSnap : MonoBehaviour, IGazeFocusable
{
    [SerializeField]
    SnapDirection type;

    enum SnapDirection { Left, Right };

    public bool hasFocus;

    public SimpleTGIExtendedView simpleTGIExtendedView;

    RectTransform rectTransformHit, rectTransformSee;
    public HandleTgiUI handleTgiUI;
    // Start is called before the first frame update
    void Start()
    {
        rectTransformHit = GetComponent<RectTransform>();
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void GazeFocusChanged(bool focus)
    {
        hasFocus = focus;
        simpleTGIExtendedView.SnapYawDegrees(hasFocus ? (type == SnapDirection.Left ? -1f : 1f) : 0f);
    }
}

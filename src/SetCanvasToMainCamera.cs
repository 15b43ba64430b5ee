/*
 * Assigns the canvas its camera once at start: the camera on the object tagged OverlayCamera when
 * useOverlayCamera is set, otherwise Camera.main.
 */
using UnityEngine;

[RequireComponent(typeof(Canvas))]
public class SetCanvasToMainCamera : MonoBehaviour
{
    [SerializeField]
    private bool useOverlayCamera = false;

    private Canvas _canvas;

    void Start()
    {
        GameObject overlayCameraObj = null;
        _canvas = GetComponent<Canvas>();

        if (useOverlayCamera)
        {
            // Needs that tagged object to exist and to carry a Camera.
            overlayCameraObj = GameObject.FindGameObjectWithTag("OverlayCamera");

            _canvas.worldCamera = overlayCameraObj.GetComponent<Camera>();
        }
        else
        {
            _canvas.worldCamera = Camera.main;
        }
    }

    private void Update()
    {
    }
}

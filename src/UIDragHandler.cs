/*
 * Drags this object across the canvas from event-trigger callbacks. PointerDown sets a hand cursor
 * and stores the offset from the pointer's world point on the canvas to the object. DragHandler
 * moves the object so that this offset is kept. Both DragHandler and PointerUp publish the new
 * position through unityEventGridDragPosition.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class UIDragHandler : MonoBehaviour
{
    public Canvas canvas;
    public Texture2D handCursor;

    Vector3 saveOffset;
    void Start ()
    {
        saveOffset = new Vector3 ();
    }

    // Update is called once per frame
    void Update ()
    {

    }

    public void DragHandler (BaseEventData data)
    {
        // The cast requires the trigger to pass PointerEventData.
        PointerEventData pointerData = (PointerEventData) data;

        Vector3 position;
        // Projects the screen pointer onto the canvas plane using the press camera.
        RectTransformUtility.ScreenPointToWorldPointInRectangle ((RectTransform) canvas.transform, pointerData.position, pointerData.pressEventCamera, out position);
        transform.position = position + saveOffset;
        Debug.Log ("DragHandler: " + transform.position.ToString ());
        unityEventGridDragPosition.Invoke (transform.position);
    }

    public UnityEngine.Events.UnityEvent<Vector3> unityEventGridDragPosition;
    public void PointerDown (BaseEventData data)
    {
        Cursor.SetCursor (handCursor, Vector2.zero, CursorMode.Auto);
        PointerEventData pointerData = (PointerEventData) data;

        Vector3 position;
        RectTransformUtility.ScreenPointToWorldPointInRectangle ((RectTransform) canvas.transform, pointerData.position, pointerData.pressEventCamera, out position);
        // Keeps the grab point under the pointer, so the object does not jump to centre on it when
        // dragging starts.
        saveOffset = new Vector3 (transform.position.x - position.x, transform.position.y - position.y, transform.position.z - position.z);

    }

    public void PointerUp (BaseEventData data)
    {
        // A null texture restores the default cursor.
        Cursor.SetCursor (null, Vector2.zero, CursorMode.Auto);
        unityEventGridDragPosition.Invoke (transform.position);

    }
}

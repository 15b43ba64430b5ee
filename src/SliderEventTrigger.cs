/*
 * An EventTrigger subclass that overrides each listed pointer, drag, selection and navigation
 * handler with an empty body. Because of this, none of those events reaches the base EventTrigger
 * dispatch, and any trigger entries configured for them never run, while the component still
 * receives and absorbs the events.
 */
using UnityEngine.EventSystems;

public class SliderEventTrigger : EventTrigger
{
    public override void OnBeginDrag (PointerEventData data)
    {
    }

    public override void OnCancel (BaseEventData data)
    {
    }

    public override void OnDeselect (BaseEventData data)
    {
    }

    public override void OnDrag (PointerEventData data)
    {
    }

    public override void OnDrop (PointerEventData data)
    {
    }

    public override void OnMove (AxisEventData data)
    {
    }

    public override void OnPointerClick (PointerEventData data)
    {
    }

    public override void OnPointerDown (PointerEventData data)
    {
    }

    public override void OnPointerEnter (PointerEventData data)
    {
    }

    public override void OnPointerExit (PointerEventData data)
    {
    }

    public override void OnPointerUp (PointerEventData data)
    {
    }

    public override void OnScroll (PointerEventData data)
    {
    }

    public override void OnSelect (BaseEventData data)
    {
    }

    public override void OnSubmit (BaseEventData data)
    {
    }

    public override void OnUpdateSelected (BaseEventData data)
    {
    }
}

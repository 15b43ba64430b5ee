using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// One dot of the nav dots, named after its scene: a click on it raises OnLocalClickEvent with
/// that name.
/// </summary>
public class NavDotHandler : MonoBehaviour, IPointerClickHandler
{
    public UnityEvent<string> OnLocalClickEvent = new UnityEvent<string>();

    public void OnPointerClick(PointerEventData eventData)
    {
        OnLocalClick();
    }

    public void OnLocalClick()
    {
        OnLocalClickEvent.Invoke(gameObject.name);
    }
}

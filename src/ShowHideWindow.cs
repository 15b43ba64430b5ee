/*
 * Activates or deactivates the assigned window object from one boolean.
 */
using UnityEngine;

public class ShowHideWindow : MonoBehaviour
{
    public Transform window;
    
    public void Show(bool bState)
    {
        window.gameObject.SetActive(bState);
    }
}

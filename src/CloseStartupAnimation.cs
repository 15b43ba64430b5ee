/*
 * Deactivates the object it is attached to when CloseAnimation is called.
 */
using UnityEngine;

public class CloseStartupAnimation : MonoBehaviour
{
    public void CloseAnimation()
    {
        gameObject.SetActive(false);
    }
}

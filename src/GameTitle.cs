/*
 * Destroys the parent object, taking this object with it, whenever destroyMe runs.
 */
using UnityEngine;

public class GameTitle : MonoBehaviour
{
    void destroyMe()
    {
        Destroy(this.transform.parent.gameObject);
    }
}

/*
 * Destroys the parent object, taking this object with it, whenever destroyMe runs.
 */
using UnityEngine;

public class GameTitle : MonoBehaviour
{
    void destroyMe()
    {
        // GameTitleHandler gave this quad its own copies of the materials; they go with it.
        foreach (Material m in GetComponent<Renderer>().materials) Destroy(m);
        Destroy(this.transform.parent.gameObject);
    }
}

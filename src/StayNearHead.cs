/*
 * Each frame sets the object's z to the head's z minus offset, keeping x and y.
 */
using UnityEngine;

public class StayNearHead : MonoBehaviour
{
    public Transform Head;
    public float offset;

    void Start()
    {

    }

    void Update()
    {
        transform.position = new Vector3(transform.position.x, transform.position.y, Head.position.z - offset);
    }
}

/*
 * Counts the serialized number of seconds down each frame, then destroys its game object.
 */
using UnityEngine;

public class DestroySelf : MonoBehaviour
{
    [SerializeField]
    private float countdownTimeInSeconds = 1;
    
    void Update()
    {
        countdownTimeInSeconds -= Time.deltaTime;

        if (countdownTimeInSeconds < 0)
            Destroy(this.gameObject);
    }
}

/*
 * At start, shrinks the object's scale along the display's shorter side by the display's aspect
 * ratio, keeping z.
 */
using UnityEngine;

public class ScaleToScreenSize : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        if (Screen.currentResolution.width > Screen.currentResolution.height)
        {
            // On a 1920x1080 display this gives y 0.5625 with x at 1. A square display takes the
            // other branch, with a factor of 1.
            float scaleFactor = (float)(Screen.currentResolution.height) / (float)Screen.currentResolution.width;
            transform.localScale = new Vector3(1, scaleFactor, transform.localScale.z);
        }
        else
        {
            float scaleFactor = (float)(Screen.currentResolution.width) / (float)Screen.currentResolution.height;
            transform.localScale = new Vector3(scaleFactor, 1, transform.localScale.z);
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}

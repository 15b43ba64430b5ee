using UnityEngine;

public class SetupDisplayCamera : MonoBehaviour
{
    public Camera cam;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void SetCameraToDisplay(int i)
    {
        cam.targetDisplay = i;
    }

    public int GetTargetDisplayInt()
    {
        return cam.targetDisplay;
    }
}

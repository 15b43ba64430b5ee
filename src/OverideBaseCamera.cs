using UnityEngine;
using UnityEngine.Rendering.Universal;

public class OverideBaseCamera : MonoBehaviour
{

    public Camera localCamera;
    public bool hijackAudioListener = true;
    GameObject[] _overlayCams;
    bool _saveMainAudioListenerState;
    bool _saveOverlayAudioListenerState;

    // Start is called before the first frame update
    void Start()
    {
        // Find the main overlay camera in the scene and stack the base layer camera (ie this) on to it
        _overlayCams = GameObject.FindGameObjectsWithTag("OverlayCamera");
        if (_overlayCams.Length > 0)
        {
            if (localCamera != null)
            {
                UniversalAdditionalCameraData cameraData = localCamera.GetUniversalAdditionalCameraData();
                cameraData.cameraStack.Add(_overlayCams[0].GetComponent<Camera>());
            }


            // If configured use the Overlay cameras audio listener
            _saveMainAudioListenerState = UnityEngine.Camera.main.GetComponent<AudioListener>().enabled;
            _saveOverlayAudioListenerState = _overlayCams[0].GetComponent<AudioListener>().enabled;
            if (hijackAudioListener)
            {
                _overlayCams[0].GetComponent<AudioListener>().enabled = false;
                UnityEngine.Camera.main.GetComponent<AudioListener>().enabled = false;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnDestroy()
    {
        if (hijackAudioListener)
        {
            // Restore the overlay cameras audio listener
            if (_overlayCams == null || UnityEngine.Camera.main == null || UnityEngine.Camera.main.GetComponent<AudioListener>() == null)
            {
                // If the base camera scene has already been unloaded then just return, this is a scene after so there
                // is now main camera nor audio listeners yet.
                return;
            }
            if (_overlayCams.Length > 0)
            {
                _overlayCams[0].GetComponent<AudioListener>().enabled = _saveOverlayAudioListenerState;
                UnityEngine.Camera.main.GetComponent<AudioListener>().enabled = _saveMainAudioListenerState;
            }
        }
    }
}

/*
 * Drives the classroom audio mix and laptop light from where the user looks. Start waits until the
 * StreamEngineDevice singleton reports a connection, then reads the loaded
 * ClassroomLightConfiguration to show or hide the LED bulb and enable or disable both audio
 * sources. Every frame, Update picks volume targets from the zone in focus and eases both sources
 * toward them over fadeTime.
 */
using System.Collections;
using Tobii.G2OM;
using Tobii.Research;
using UnityEngine;
using CoreComponents.Utilities;

public class ClassroomSceneHandler : MonoBehaviour
{
    public GazeFocusable teacherGazeFocusableZone;
    public GazeFocusable laptopGazeFocusableZone;
    public AudioSource teachersVoiceAudioSource;
    public AudioSource noisyRoomAudioSource;
    public GameObject laptopLightBulb;
    public GameObject laptopLight;
    private float targetVolume = 1.0f;
    private float targetBGVolume = 1.0f;
    public float fadeTime = 0.4f;

    private ClassroomLightConfiguration _config;

    private float targetVolumeVelocity, targetBGVolumeVelocity;

    private StreamEngineDevice streamEngineDevice;
    
    private IEnumerator Start()
    {
        streamEngineDevice = Singleton<StreamEngineDevice>.Instance;
        
        // Update keeps running while this loop waits, so volumes and the laptop light already
        // follow gaze before the configuration is applied.
        while(!streamEngineDevice.IsConnected)
        {
            yield return null;
        }
        
        _config = Singleton<ConfigurationManager>.Instance.LoadedConfig.ClassroomLightConfiguration;
        laptopLightBulb.SetActive(_config.UseLEDToggle);
        teachersVoiceAudioSource.enabled = noisyRoomAudioSource.enabled = _config.UseAudioToggle;
    }
    
    private void Update()
    {
        targetBGVolume = teacherGazeFocusableZone.HasFocus ? 0.05f : 1.0f;
        targetVolume = teacherGazeFocusableZone.HasFocus ? 1.0f : 0.9f;
        
        // Laptop focus overrides teacher focus and drops both volumes to 0.05. With only the
        // teacher in focus, the voice aims for 1.0 and the room for 0.05. With neither in focus,
        // they aim for 0.9 and 1.0.
        targetBGVolume = laptopGazeFocusableZone.HasFocus ? 0.05f : targetBGVolume;
        targetVolume = laptopGazeFocusableZone.HasFocus ? 0.05f : targetVolume;

        laptopLight.SetActive(!laptopGazeFocusableZone.HasFocus);
        
        teachersVoiceAudioSource.volume = Mathf.SmoothDamp(teachersVoiceAudioSource.volume, targetVolume, ref targetVolumeVelocity, fadeTime);
        noisyRoomAudioSource.volume = Mathf.SmoothDamp(noisyRoomAudioSource.volume, targetBGVolume, ref targetBGVolumeVelocity, fadeTime);
    }
}

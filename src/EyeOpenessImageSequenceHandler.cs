/*
 * Shows one frame of a sprite sequence on this object's Image, chosen by how open one eye is
 * according to the stream engine's eye-openness events. Start checks once per frame until the
 * device is connected and then subscribes. Each event sets a target value, and Update eases toward
 * it and picks the frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EyeOpenessImageSequenceHandler : MonoBehaviour
{
    [SerializeField] private Sprite[] eyeOpenessImages;
    [SerializeField] private bool useLeft = true;

    private StreamEngineDevice streamEngineDevice;

    private float currentVelocity;
    private float eyeOpenness = 0f;
    private float targetEyeOpenness = 0f;
    IEnumerator Start()
    {
        streamEngineDevice = Singleton<StreamEngineDevice>.Instance;

        while (!streamEngineDevice.IsConnected)
        {
            yield return null;
        }

       streamEngineDevice.OnTobiiEyeOpenness.AddListener(OnEyeOpenness);
    }

    private void Update()
    {
        eyeOpenness = Mathf.SmoothDamp(eyeOpenness, targetEyeOpenness, ref currentVelocity, 0.02f);
        // The value is clamped to 0..1 and scaled by the last index: with 5 sprites, 0.6 gives
        // floor(2.4) = 2.
        int indexToUse = Mathf.FloorToInt(Mathf.Clamp(eyeOpenness, 0f, 1f) * (eyeOpenessImages.Length - 1));
        GetComponent<UnityEngine.UI.Image>().sprite = eyeOpenessImages[indexToUse];
    }

    public void OnEyeOpenness(Tobii.StreamEngine.tobii_absolute_eye_openness_t eyeOpenness)
    {
        if (useLeft)
        {
            if (eyeOpenness.left_validity == Tobii.StreamEngine.tobii_validity_t.TOBII_VALIDITY_INVALID)
            {
                return;    
            }
            // A raw value of 6.5 gives a target of 0.5. An invalid sample returns early and keeps
            // the previous target.
            targetEyeOpenness = 1f - (eyeOpenness.left_eye_openness / 13f);
        }
        else
        {
            if (eyeOpenness.right_validity == Tobii.StreamEngine.tobii_validity_t.TOBII_VALIDITY_INVALID)
            {
                return;
            }
            targetEyeOpenness = 1f - (eyeOpenness.right_eye_openness / 13f);
        }      
    }

    private void OnDestroy()
    {
        if (streamEngineDevice != null)
            streamEngineDevice.OnTobiiEyeOpenness.RemoveListener(OnEyeOpenness);
    }
}

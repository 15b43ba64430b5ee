/*
 * Blends depth of field and a view renderer's alpha from the dummy transform's local x offset.
 * Awake fetches the DepthOfField override from this object's Volume profile and throws if either
 * one is missing. Start takes a per-renderer material and caches the device. Each frame, when no
 * user is present, the focus distance goes to 0 and the alpha to 0.09. Otherwise, an |x| between
 * 0.05 and 0.2 drives both values.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using Debug = UnityEngine.Debug;

// This will handle the camera distance and only show the full picture when the head is centered on the middle axis
public class HandleAngleBlur : MonoBehaviour
{
    public Transform dummy;
    public Renderer viewRenderer;
    DepthOfField dofComponent;
    Material mat;
    StreamEngineDevice streamEngineDevice;

    AngleBlurConfiguration _config;

    void Start ()
    {
        // Reading material gives this renderer its own instance, which OnDestroy destroys.
        mat = viewRenderer.material;
        viewRenderer.material = mat;

        streamEngineDevice = StreamEngineDevice.Instance;
        _config = ConfigurationManager.Instance.LoadedConfig.AngleBlurConfiguration;
    }

    void Awake ()
    {
        VolumeProfile volumeProfile = GetComponent<Volume> ()?.profile;
        if (!volumeProfile)
        {
            throw new NullReferenceException (nameof (VolumeProfile));
        }

        if (!volumeProfile.TryGet (out dofComponent))
        {
            throw new NullReferenceException (nameof (dofComponent));
        }
    }

    void Update ()
    {
        if (streamEngineDevice.GetComponent<StreamEngineDevice> ().PresenceStatus.status != tobii_presence_status_t.TOBII_PRESENCE_STATUS_PRESENT)
        {
            dofComponent.focusDistance.value = 0.0f;
            viewRenderer.material.color = new Color (1, 1, 1, 0.09f);

            return;
        }

        float normalisedDummyXPosition = dummy.localPosition.x;
        // Map is given input range 0.2..0.05 and output range -3..3, so a smaller offset from
        // centre pushes toward 3.
        float dof = Mathf.Abs (normalisedDummyXPosition).Map (0.2f, 0.05f, -3.0f, 3.0f);

        dofComponent.focusDistance.value = dof;
        // Alpha example: |x| = 0.125 gives t = 0.5 and alpha 1 + (0.09 - 1) * 0.5 = 0.545. Values
        // of 0.05 or less give 1, and values of 0.2 or more give 0.09.
        viewRenderer.material.color = new Color (1, 1, 1, RemapClamped (Mathf.Abs (normalisedDummyXPosition), 0.05f, 0.2f, 1, 0.09f));

        if (priv != Mathf.Abs (normalisedDummyXPosition) > 0.2f)
        {
            priv = Mathf.Abs (normalisedDummyXPosition) > 0.2f;
        }
    }

    bool priv;

    void OnDestroy ()
    {
        Destroy (mat);
    }

    public static float RemapClamped (float aValue, float aIn1, float aIn2, float aOut1, float aOut2)
    {
        // t is where aValue sits in the input range; past either end, the matching output end is
        // returned. For example, (0.3, 0.05, 0.2, 1, 0.09) gives t of about 1.67, which returns
        // 0.09.
        float t = (aValue - aIn1) / (aIn2 - aIn1);
        if (t > 1.0f)
        {
            return aOut2;
        }

        if (t < 0.0f)
        {
            return aOut1;
        }

        return aOut1 + (aOut2 - aOut1) * t;
    }
}

/*
 * Turns this transform's yaw to follow the user's head rotation from the eye tracker. Each frame
 * with a present user and a valid pose, the rotation is converted to degrees, scaled and offset,
 * limited, and eased toward with Slerp. Only the resulting yaw is applied. Otherwise the transform
 * is left where it is.
 */
using UnityEngine;

public class ReactToHeadPosAndRot : MonoBehaviour
{
    public float headPoseSmoothTime = 0.2f;

    StreamEngineDevice streamEngineDevice;

    Quaternion headQuaternion;
    Vector3 smoothedHeadPos;
    Vector3 headPosVel;

    public float limitHeadRotation = 1000.0f;

    void Start()
    {
        streamEngineDevice = Singleton<StreamEngineDevice>.Instance.GetComponent<StreamEngineDevice>();

    }

    void Update()
    {
        HandleHeadPose();        
    }


    private bool IsUserPresent()
    {
        return streamEngineDevice.GetComponent<StreamEngineDevice>().PresenceStatus.status == tobii_presence_status_t.TOBII_PRESENCE_STATUS_PRESENT;
    }


    void HandleHeadPose()
    {
        var headPose = streamEngineDevice.GetComponent<StreamEngineDevice>().HeadPose;

        if (!IsUserPresent() || !headPose.IsValid)
        {
            return;
        }

        var headRot = headPose.Rotation;
        // Tracker radians become degrees, with x and y negated.
        var headEuler = new Vector3(-headRot.x * Mathf.Rad2Deg, -headRot.y * Mathf.Rad2Deg, headRot.z * Mathf.Rad2Deg);

        // Pitch is scaled by 1.4 and raised 25°, yaw is scaled by 1.4, and roll by 1.3. Only the
        // yaw of the result reaches the transform.
        var currentHeadQuaternion = Quaternion.Euler(new Vector3(headEuler.x * 1.4f + 25.0f, headEuler.y * 1.4f, headEuler.z * 1.3f));

        // For a unit quaternion, |x|+|y|+|z| is at most about 1.73, so the default limit of 1000
        // never triggers.
        var rotationAmount = Mathf.Abs(currentHeadQuaternion.x) + Mathf.Abs(currentHeadQuaternion.y) + Mathf.Abs(currentHeadQuaternion.z);

        if (rotationAmount > limitHeadRotation)
        {
            // Scales x, y and z down to the limit while keeping w unchanged.
            currentHeadQuaternion = new Quaternion(currentHeadQuaternion.x * limitHeadRotation / rotationAmount, currentHeadQuaternion.y * limitHeadRotation / rotationAmount, currentHeadQuaternion.z * limitHeadRotation / rotationAmount, currentHeadQuaternion.w);
        }

        // A factor of deltaTime * 10.1 covers about 17% of the remaining angle per frame at 60
        // fps.
        headQuaternion = Quaternion.Slerp(headQuaternion, currentHeadQuaternion, Time.deltaTime * 10.1f);

        var smoothedHeadEuler = headQuaternion.eulerAngles;
        // The yaw sign is flipped back, and pitch and roll are dropped.
        smoothedHeadEuler.y *= -1;

		smoothedHeadEuler.x = 0;
		smoothedHeadEuler.z = 0;
		transform.localEulerAngles = smoothedHeadEuler;
    }
}

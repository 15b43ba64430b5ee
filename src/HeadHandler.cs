/*
 * Poses an avatar head and its head and neck bones from the eye tracker's head pose in each
 * LateUpdate. Start waits for a connected device, reads its name and a recommended smoothing
 * rating, and seeds the smoothed values. Valid poses are converted to degrees and metres and then
 * smoothed, with different axis handling for a device named NEXUS. Invalid poses ease the head
 * back to its resting rotation and position.
 */
using UnityEngine;
using Tobii.GameIntegration.Net;
using UICoroutine = System.Collections.IEnumerator;
using static ExtensionMethods;

public class HeadHandler : MonoBehaviour
{
	public Transform newHead;
	private StreamEngineDevice _streamEngineDevice;
	public Transform square;
	public Transform HeadBone;
	public Transform NeckBone;
	public float tilt;
	public float rotationSmoothing = 0.1f;
	public float headYOffset;
	public float headYOffsetNexus = -0.15f;
	private float smoothingRotTimer = 0.5f;
	public bool mirror;
	private Vector3 headRot, rotationalVelocity;
	public Vector3 restingRotation;
	public Transform XyzPosition;
	public Vector3 restingPosition;
	public float XyzPositionSmoothing = 0.1f;
	public Vector2 XyFactor = new Vector2(1, 1);

	public Transform rotationalOffsetTransform;
	public Transform rotationalOffsetTransformOrigin;
	public float rotationalOffsetFactor;
	private Vector3 xyzPos, XyzPositionalVelocity, xyzV3, V3degrees, rotationOffset;

	private float trackerSpecificGazeSignalQuality;

	private UICoroutine Start()
	{
		_streamEngineDevice = Singleton<StreamEngineDevice>.Instance;

		yield return new WaitUntil(() => _streamEngineDevice != null && _streamEngineDevice.IsConnected);

		Singleton<StreamEngineDevice>.Instance.GetTobiiDeviceName(out deviceName);

		// The rating is passed through Map with the ranges 0–1 and 0–0.1. The result adds to the
		// rotation smoothing time and, on devices other than NEXUS, adds 200 degrees per unit to
		// the roll, so 0.05 adds 10°.
		trackerSpecificGazeSignalQuality = _streamEngineDevice.TrackerSpecificRecommendedSmoothingRating.Map(0f, 1f, 0f, 0.1f);

		xyzV3 = xyzPos = XyzPosition.localPosition;
		headRot = V3degrees = restingRotation;
	}

	private string deviceName = "";

	void Update()
	{

	}

	void LateUpdate()
	{
		Tobii_HeadPose hP = _streamEngineDevice.HeadPose;

		if (hP.IsValid)
		{
			// smoothingRotTimer counts down toward zero while tracking holds and is reset to 0.5
			// when tracking drops. This smooths rotation harder for about half a second after
			// tracking returns.
			if (smoothingRotTimer > 0)
            {
				smoothingRotTimer -= Time.deltaTime;
            }

			V3degrees = deviceName == "NEXUS" ?
			new Vector3(
				-hP.Rotation.x + tilt, //roll
				-hP.Rotation.y, //pitch
				-hP.Rotation.z) //yaw
			: new Vector3(
				-hP.Rotation.x * Mathf.Rad2Deg + tilt + trackerSpecificGazeSignalQuality * 200, //roll
				 hP.Rotation.y * Mathf.Rad2Deg, //pitch
				 hP.Rotation.z * Mathf.Rad2Deg); //yaw

			// Head pose position is divided by 1000, converting millimetres to metres.
			Vector3 positionV3 = hP.Position / 1000f;

			rotationOffset = rotationalOffsetTransform.position - rotationalOffsetTransformOrigin.position;
			rotationOffset *= rotationalOffsetFactor;

			xyzV3 = new Vector3(
				(mirror ? 1 : -1) * positionV3.x + rotationOffset.x,
				positionV3.y + rotationOffset.y,
				positionV3.z + rotationOffset.z);
		}
		else
		{
			smoothingRotTimer = 0.5f;
			V3degrees = restingRotation;
			xyzV3 = restingPosition;
		}

		// Smooth time example: 0.1 + 0.05 + 0.5 = 0.65 s right after tracking returns, falling to
		// 0.15 s once the timer has run out.
		headRot = Vector3.SmoothDamp(headRot, V3degrees, ref rotationalVelocity, rotationSmoothing + trackerSpecificGazeSignalQuality + smoothingRotTimer);

		newHead.localEulerAngles = headRot;

		float y = headRot.y;
		float z = headRot.z;
		float x = headRot.x;
		// The bones take the smoothed angles in y, z, x order, with signs that depend on mirror.
		// The head divides by 1.5 and the neck by 2.5, so a 30° value turns the head 20° and the
		// neck 12°.
		HeadBone.localEulerAngles = new Vector3((mirror ? -1 : 1) * y, (mirror ? 1 : -1) * z, x) / 1.5f;
		NeckBone.localEulerAngles = new Vector3((mirror ? -1 : 1) * y, (mirror ? 1 : -1) * z, x) / 2.5f;

		xyzPos = Vector3.SmoothDamp(xyzPos, xyzV3, ref XyzPositionalVelocity, XyzPositionSmoothing);

		//move head given tobii data
		newHead.localPosition = xyzPos;

		//move dummy along xy given tobii data
		XyzPosition.localPosition = new Vector3(xyzPos.x * XyFactor.x,
			xyzPos.y * XyFactor.y + (deviceName == "NEXUS" ? headYOffsetNexus : headYOffset),
			xyzPos.z);
	}
}

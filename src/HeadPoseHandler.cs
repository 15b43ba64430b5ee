/*
 * Moves and rotates this transform to follow the eye tracker's head pose. Start waits for a
 * connected device, subscribes OnHeadPose so each incoming pose is stored, and places the camera
 * relative to the display. Update applies the latest stored pose, and OnDestroy unsubscribes.
 */
using UnityEngine;
using Tobii.GameIntegration.Net;
using UnityEngine.Events;
using UICoroutine = System.Collections.IEnumerator;
using static ExtensionMethods;

public class HeadPoseHandler : MonoBehaviour
{
	public Transform cameraTransform;
	private StreamEngineDevice _streamEngineDevice;

	private Vector3 saveEulerRotation;
	private Vector3 savePosition;
	public Vector3 posOffset_Nexus;
	public Vector3 posOffset_ET5L;
	public Vector3 rotOffset;

	private Vector2 displaySize;

	private UICoroutine Start()
	{
		_streamEngineDevice = Singleton<StreamEngineDevice>.Instance;

		yield return new WaitUntil(() => _streamEngineDevice != null && _streamEngineDevice.IsConnected);

		_streamEngineDevice.OnTobiiHeadPose.AddListener(OnHeadPose);

		Singleton<StreamEngineDevice>.Instance.GetTobiiDeviceName(out deviceName);

		saveEulerRotation = transform.localEulerAngles;
		savePosition = transform.localPosition;

		displaySize = _streamEngineDevice.GetDisplayAreaInMeters();

		// For NEXUS the camera sits half the display height above the origin with no tilt. Other
		// devices put it half the height below the origin, pitched -20 degrees.
		cameraTransform.position = new Vector3(0, (deviceName == "NEXUS" ? 1 : -1) * displaySize.y / 2f, 0);
		cameraTransform.rotation = Quaternion.Euler(deviceName == "NEXUS" ? 0 : -20f, 0, 0);
	}

	private string deviceName = "";

	private Tobii_HeadPose hPose;
	private void Update()
	{
		// An invalid pose leaves the transform where the last valid pose put it.
		if (hPose.IsValid)
		{
			Vector3 posOffset = deviceName == "NEXUS" ? posOffset_Nexus : posOffset_ET5L;
			// Pose position is converted from millimetres to metres before the device-specific
			// offset is added.
			transform.localPosition = new Vector3(hPose.Position.x / 1000f + posOffset.x, hPose.Position.y / 1000f + posOffset.y, hPose.Position.z / 1000f + posOffset.z);

			Quaternion rotation;
			if (deviceName == "NEXUS")
			{
				rotation = Quaternion.Euler(
				-hPose.Rotation.x, //pitch
				-hPose.Rotation.z, //yaw
				-hPose.Rotation.y); //roll
			}
			else
			{
				rotation = Quaternion.Euler(
				-hPose.Rotation.x * Mathf.Rad2Deg, //pitch
				hPose.Rotation.z * Mathf.Rad2Deg, //yaw
				hPose.Rotation.y * Mathf.Rad2Deg); //roll
			}
			Quaternion eulerRotation = Quaternion.Euler(rotOffset);
			// rotOffset multiplies from the left, so it is applied after the tracked rotation, in
			// the parent's axes.
			transform.localRotation = eulerRotation * rotation;
		}
	}

	private void OnHeadPose(Tobii_HeadPose headPose)
	{
		hPose = headPose;
	}

	private void OnDestroy()
	{
		if (_streamEngineDevice != null)
		{
			_streamEngineDevice.OnTobiiHeadPose.RemoveListener(OnHeadPose);
		}
	}
}

/*
 * Builds an off-axis perspective projection every frame, so the camera sees a fixed rectangle of
 * 0.345 by 0.194 units, centred on the origin in the z=0 plane, as if through a window from
 * wherever the camera sits. Start waits for the StreamEngineDevice connection before caching the
 * camera, and LateUpdate does nothing until then.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SimpleProjectionMatrix : MonoBehaviour
{
    private Camera theCam;
    private Vector3 topLeft = new Vector3(-0.1725f, 0.097f, 0f);
    private Vector3 topRight = new Vector3(0.1725f, 0.097f, 0f);
    private Vector3 bottomLeft = new Vector3(-0.1725f, -0.097f, 0f);
    private Vector3 bottomRight = new Vector3(0.1725f, -0.097f, 0f);
    private Vector3 lookAtTarget = new Vector3(0, 0, 10000f);
    private Matrix4x4 p;
    StreamEngineDevice streamEngineDevice;

    // Start is called before the first frame update
    IEnumerator Start()
    {
        streamEngineDevice = StreamEngineDevice.Instance;
        // Wait until the stream engine device is connected
        while (!streamEngineDevice.IsConnected) {
            yield return null;
        }

        theCam = GetComponent<Camera>();
        p = new Matrix4x4();
    }

    private void LateUpdate()
    {
        if (theCam == null)
        {
            return;
        }

        theCam.transform.LookAt(lookAtTarget);

        var pa = bottomLeft;
        var pb = bottomRight;
        var pc = topLeft;
        var pe = theCam.transform.position;
        var vr = (pb - pa).normalized;
        var vu = (pc - pa).normalized;
        var vn = Vector3.Cross(vr, vu).normalized;
        var va = pa - pe;
        var vb = pb - pe;
        var vc = pc - pe;
        var vd = topRight - pe;
        var n = theCam.nearClipPlane;
        var f = theCam.farClipPlane;
        // d is the signed distance from the camera to the rectangle's plane along its normal. l,
        // r, b and t scale the corner offsets by n/d, which gives the frustum edges on the near
        // plane.
        var d = Vector3.Dot(va, vn);
        var l = Vector3.Dot(vr, va) * n / d;
        var r = Vector3.Dot(vr, vb) * n / d;
        var b = Vector3.Dot(vu, va) * n / d;
        var t = Vector3.Dot(vu, vc) * n / d;

        // Only the non-zero entries of a standard off-axis frustum matrix are written; all other
        // entries stay zero from the new Matrix4x4.
        p[0, 0] = 2.0f * n / (r - l);
        p[0, 2] = (r + l) / (r - l);
        p[1, 1] = 2.0f * n / (t - b);
        p[1, 2] = (t + b) / (t - b);
        p[2, 2] = (f + n) / (n - f);
        p[2, 3] = (2.0f * f * n) / (n - f);
        p[3, 2] = -1.0f;

        theCam.projectionMatrix = p;
    }
}

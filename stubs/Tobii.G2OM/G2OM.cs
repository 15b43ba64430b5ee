// Stand-in for the Tobii G2OM package (gaze-to-object mapping): each Tick casts the gaze ray against
// the box colliders in the scene and tells the nearest object with an IGazeFocusable that it
// gained focus, and the one that had it that it lost focus.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Tobii.G2OM
{
    public interface IGazeFocusable
    {
        void GazeFocusChanged(bool hasFocus);
    }

    public struct G2OM_Vector3
    {
        public float x, y, z;
        public G2OM_Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    }

    public struct G2OM_Ray
    {
        public G2OM_Vector3 origin;
        public G2OM_Vector3 direction;
    }

    public struct G2OM_GazeRay
    {
        public G2OM_Ray ray;
        public byte is_valid;
    }

    public struct G2OM_DeviceData
    {
        public float timestamp;
        public G2OM_GazeRay gaze_ray_world_space;
        public G2OM_Vector3 camera_right_direction_world_space;
        public G2OM_Vector3 camera_up_direction_world_space;
    }

    public struct FocusedCandidate
    {
        public GameObject GameObject;
        public float Distance;
    }

    public static class G2OM_UnityExtensionMethods
    {
        public static G2OM_Vector3 AsG2OMVector3(this Vector3 v) => new G2OM_Vector3(v.x, v.y, v.z);
        public static Vector3 Vector(this G2OM_Vector3 v) => new Vector3(v.x, v.y, v.z);
        public static byte ToByte(this bool value) => value ? (byte)1 : (byte)0;

        public static G2OM_Ray CreateRay(Vector3 origin, Vector3 direction) =>
            new G2OM_Ray { origin = origin.AsG2OMVector3(), direction = direction.AsG2OMVector3() };
    }

    public sealed class G2OM
    {
        GameObject focused;

        /// <summary>The object in focus after the last Tick (none or one).</summary>
        public List<FocusedCandidate> GazeFocusedObjects { get; } = new List<FocusedCandidate>();

        public static G2OM Create() => new G2OM();

        public void Tick(G2OM_DeviceData data)
        {
            GameObject hitObject = null;
            float distance = 0f;
            if (data.gaze_ray_world_space.is_valid != 0)
            {
                G2OM_Ray r = data.gaze_ray_world_space.ray;
                var ray = new Ray(r.origin.Vector(), r.direction.Vector());
                // A plain raycast picks the object, so gaze that passes just beside an object
                // focuses nothing, unlike G2OM's own candidate selection. The timestamp and camera
                // directions in the data are not read.
                RaycastHit hit = Physics.RaycastAll(ray)
                    .FirstOrDefault(h => h.collider.gameObject.GetComponent<IGazeFocusable>() != null);
                if (hit.collider != null)
                {
                    hitObject = hit.collider.gameObject;
                    distance = hit.distance;
                }
            }
            GazeFocusedObjects.Clear();
            if (hitObject != null) GazeFocusedObjects.Add(new FocusedCandidate { GameObject = hitObject, Distance = distance });
            if (hitObject == focused) return;
            GameObject lost = focused;
            focused = hitObject;
            if (lost != null) Notify(lost, false);
            if (hitObject != null) Notify(hitObject, true);
        }

        static void Notify(GameObject go, bool hasFocus)
        {
            foreach (IGazeFocusable f in go.GetComponents<IGazeFocusable>())
            {
                try
                {
                    f.GazeFocusChanged(hasFocus);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        public void Destroy()
        {
            GazeFocusedObjects.Clear();
            focused = null;
        }
    }
}

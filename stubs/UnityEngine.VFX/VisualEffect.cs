// Stand-in for UnityEngine.VFX.VisualEffect: keeps the exposed properties that scripts set by name;
// no particles are simulated.
using System.Collections.Generic;

namespace UnityEngine.VFX
{
    public class VisualEffect : Behaviour
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Vector3> vector3s = new Dictionary<string, Vector3>();

        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0f;
        public bool HasFloat(string name) => floats.ContainsKey(name);

        public void SetVector3(string name, Vector3 value) => vector3s[name] = value;
        public Vector3 GetVector3(string name) => vector3s.TryGetValue(name, out Vector3 v) ? v : Vector3.zero;
        public bool HasVector3(string name) => vector3s.ContainsKey(name);
    }
}

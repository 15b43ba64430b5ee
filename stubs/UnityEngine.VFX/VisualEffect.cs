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

        public void SetVector3(string name, Vector3 value) => vector3s[name] = value;
    }
}

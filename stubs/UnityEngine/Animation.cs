// Stand-in for UnityEngine.Animator and the legacy Animation component: parameters and the played
// state are kept, no animation clip is played; FireEvent does what an animation event does.
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly HashSet<string> triggers = new HashSet<string>();
        int stateHash;
        float normalizedTime;

        public float speed { get; set; } = 1f;

        // Unity's hash of a state or parameter name: the CRC-32 of its UTF-8 bytes.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
            }
            return (int)~crc;
        }

        public void SetTrigger(string name) => triggers.Add(name);

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (stateNameHash != stateHash) this.normalizedTime = 0f;
            stateHash = stateNameHash;
            if (!float.IsNegativeInfinity(normalizedTime)) this.normalizedTime = normalizedTime;
        }

        // An animation event: calls the named method on every script of this object, as Unity does
        // while the animator runs. AudioSource and VideoPlayer are MonoBehaviours only in this
        // stand-in, so they are not receivers.
        public void FireEvent(string functionName, object parameter = null)
        {
            if (!isActiveAndEnabled) return;
            var receivers = gameObject.GetComponents<MonoBehaviour>()
                .Where(m => !(m is AudioSource) && !(m is Video.VideoPlayer) && EngineLoop.FindMethod(m.GetType(), functionName) != null)
                .ToList();
            if (receivers.Count == 0)
                Debug.LogError("AnimationEvent '" + functionName + "' on object '" + name + "' has no receiver! Are you missing a component?");
            foreach (MonoBehaviour m in receivers)
                EngineLoop.CallMessage(m, functionName, parameter == null ? new object[0] : new[] { parameter });
        }
    }

    public sealed class Animation : Behaviour { }
}

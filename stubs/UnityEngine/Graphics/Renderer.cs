// Stand-in for UnityEngine.Renderer and its kinds (MeshRenderer, SkinnedMeshRenderer, SpriteRenderer)
// and MeshFilter: they keep their materials and values; nothing is drawn. As in Unity, reading
// `material` or `materials` gives the renderer its own copy of a shared material the first time.
using System.Collections.Generic;

namespace UnityEngine
{
    public abstract class Renderer : Component
    {
        [SerializeField] Material[] m_Materials = new Material[0];
        readonly HashSet<Material> instances = new HashSet<Material>();

        Material Instance(int index)
        {
            Material m = m_Materials[index];
            if (m != null && instances.Contains(m)) return m;
            m = m == null ? new Material((Shader)null) : new Material(m) { name = m.name + " (Instance)" };
            instances.Add(m);
            return m_Materials[index] = m;
        }

        public Material material
        {
            get
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                return Instance(0);
            }
            set
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = value;
            }
        }

        public Material[] materials
        {
            get
            {
                var result = new Material[m_Materials.Length];
                for (int i = 0; i < result.Length; i++) result[i] = Instance(i);
                return result;
            }
            set => m_Materials = value;
        }

        /// <summary>
        /// Does nothing here; Unity pushes the renderer's current material properties to the global
        /// illumination system.
        /// </summary>
        public void UpdateGIMaterials() { }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        readonly Dictionary<int, float> blendShapeWeights = new Dictionary<int, float>();

        public void SetBlendShapeWeight(int index, float value) => blendShapeWeights[index] = value;
        public float GetBlendShapeWeight(int index) => blendShapeWeights.TryGetValue(index, out float w) ? w : 0f;
    }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] Color m_Color = Color.white;

        public Color color { get => m_Color; set => m_Color = value; }
    }

    /// <summary>
    /// Empty here: it has no mesh or sharedMesh, which Unity's MeshFilter has for the mesh its
    /// renderer draws.
    /// </summary>
    public sealed class MeshFilter : Component { }
}

// Stand-in for UnityEngine.Shader and Material: a material keeps its shader and its property values
// by name (floats, colors and vectors, textures with their offset and scale); nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

        Shader() { }

        /// <summary>
        /// Any name gives a shader here, the same object each time for the same name, while Unity's
        /// Shader.Find returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            if (!found.TryGetValue(name, out Shader shader)) found[name] = shader = new Shader { name = name };
            return shader;
        }
    }

    public class Material : Object
    {
        // A list of [Serializable] entries rather than a dictionary, so that Instantiate copies the values.
        [Serializable]
        sealed class Property
        {
            public string name;
            public float number;
            public Vector4 vector;
            public Texture texture;
            public Vector2 offset;
            public Vector2 scale = Vector2.one;
        }

        List<Property> properties = new List<Property>();

        Material() : this((Shader)null) { }

        public Material(Shader shader)
        {
            this.shader = shader;
            color = Color.white;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (Property p in source.properties)
                properties.Add(new Property { name = p.name, number = p.number, vector = p.vector, texture = p.texture, offset = p.offset, scale = p.scale });
        }

        public Shader shader { get; set; }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

        Property Lookup(string name) => properties.Find(p => p.name == name);

        Property Get(string name)
        {
            Property p = Lookup(name);
            if (p == null) properties.Add(p = new Property { name = name });
            return p;
        }

        public void SetFloat(string name, float value) => Get(name).number = value;
        public float GetFloat(string name) => Lookup(name)?.number ?? 0f;
        public void SetColor(string name, Color value) => Get(name).vector = value;
        public Color GetColor(string name) => Lookup(name)?.vector ?? Vector4.zero;
        public void SetVector(string name, Vector4 value) => Get(name).vector = value;
        public Vector4 GetVector(string name) => Lookup(name)?.vector ?? Vector4.zero;
        public void SetTexture(string name, Texture value) => Get(name).texture = value;
        public Texture GetTexture(string name) => Lookup(name)?.texture;
        public void SetTextureOffset(string name, Vector2 value) => Get(name).offset = value;
        public Vector2 GetTextureOffset(string name) => Lookup(name)?.offset ?? Vector2.zero;
        public void SetTextureScale(string name, Vector2 value) => Get(name).scale = value;
        public Vector2 GetTextureScale(string name) => Lookup(name)?.scale ?? Vector2.one;
    }
}

// Stand-in for UnityEngine.Rendering's volume framework (Volume, VolumeProfile, VolumeComponent,
// volume parameters): holders of the post-processing values that scripts set; nothing is rendered.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public class Volume : MonoBehaviour
    {
        public VolumeProfile sharedProfile;

        // Unity hands out a per-volume copy of the shared profile asset here. This build has no
        // profile assets, so the volume's profile is its shared one, made empty on first use.
        public VolumeProfile profile
        {
            get => sharedProfile != null ? sharedProfile : sharedProfile = ScriptableObject.CreateInstance<VolumeProfile>();
            set => sharedProfile = value;
        }
    }

    public class VolumeProfile : ScriptableObject
    {
        public List<VolumeComponent> components = new List<VolumeComponent>();

        public T Add<T>() where T : VolumeComponent
        {
            if (components.Exists(c => c is T)) throw new InvalidOperationException("Component already exists in the volume");
            var component = ScriptableObject.CreateInstance<T>();
            components.Add(component);
            return component;
        }

        // Returns the component added with Add<T>; when there is none (scenes are not authored here) it
        // is created with its defaults on this first TryGet, so a scene without authoring still works.
        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            component = (T)components.Find(c => c is T) ?? Add<T>();
            return true;
        }
    }

    public class VolumeComponent : ScriptableObject { }

    public class VolumeParameter<T>
    {
        protected T m_Value;
        public VolumeParameter(T value) { m_Value = value; }
        public virtual T value { get => m_Value; set => m_Value = value; }
    }

    // A float that never goes below min.
    public class MinFloatParameter : VolumeParameter<float>
    {
        public float min;
        public MinFloatParameter(float value, float min) : base(Mathf.Max(value, min)) { this.min = min; }
        public override float value { get => m_Value; set => m_Value = Mathf.Max(value, min); }
    }
}

// Stand-in for the Procedural UI Image package's ProceduralImageModifier (the component that gives a
// ProceduralImage its corner radii) and the ModifierID attribute that names a modifier.
using System;

namespace UnityEngine.UI.ProceduralImage
{
    public abstract class ProceduralImageModifier : MonoBehaviour
    {
        Graphic graphic;

        protected Graphic _Graphic => graphic != null ? graphic : graphic = GetComponent<Graphic>();

        public abstract Vector4 CalculateRadius(Rect imageRect);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ModifierID : Attribute
    {
        public ModifierID(string name) => Name = name;
        public string Name { get; }
    }
}

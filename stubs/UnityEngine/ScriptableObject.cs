// Stand-in for UnityEngine.ScriptableObject: a data object outside any scene.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            // Abstract or non-ScriptableObject types throw here, whereas Unity returns null.
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            SerializedFields.InitializeFields(so, false);
            EngineLoop.CallMessage(so, "Awake");
            EngineLoop.CallMessage(so, "OnEnable");
            return so;
        }
    }
}

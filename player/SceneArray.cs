// The editor's part for a script's array of object references, which a scene list line cannot set:
// on Awake it fills the array field "Type.field" of this object's script with the scene's objects
// named in arrayObjects ("A|B|C"): the objects themselves or their component of the element type.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

public class SceneArray : MonoBehaviour
{
    public string arrayField;
    public string arrayObjects;

    void Awake()
    {
        string[] name = arrayField.Split('.');
        Component target = GetComponents<Component>().First(c => c.GetType().Name == name[0]);
        FieldInfo field = target.GetType().GetField(name[1], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        Type item = field.FieldType.GetElementType();
        GameObject[] scene = Object.FindObjectsOfType<Transform>(true).Select(t => t.gameObject).ToArray();
        string[] names = arrayObjects.Split('|').Select(n => n.Trim()).ToArray();
        Array array = Array.CreateInstance(item, names.Length);
        for (int i = 0; i < names.Length; i++)
        {
            GameObject go = scene.First(g => g.name == names[i]);
            array.SetValue(item == typeof(GameObject) ? go : (object)go.GetComponent(item), i);
        }
        field.SetValue(target, array);
    }
}

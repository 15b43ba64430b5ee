// What the editor sets and the scene list cannot say: an array field of object references. Listed
// beside the component that has the field, it fills the field in Awake with the components of the
// scene's objects named in 'objects', in that order.
using System;
using System.Reflection;
using UnityEngine;

public class ArrayReferences : MonoBehaviour
{
    public string field;
    public string[] objects;

    void Awake()
    {
        foreach (MonoBehaviour owner in GetComponents<MonoBehaviour>())
        {
            FieldInfo f = owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (f == null || !f.FieldType.IsArray) continue;
            Array items = Array.CreateInstance(f.FieldType.GetElementType(), objects.Length);
            for (int i = 0; i < objects.Length; i++) items.SetValue(GameObject.Find(objects[i]).GetComponent(f.FieldType.GetElementType()), i);
            f.SetValue(owner, items);
        }
    }
}

// A scene-list helper: fills a list or array of scene objects that a script's field held in the
// editor (the scene list writes no object lists). ".references = Type.field" names the field of a
// component of this object, ".names = A|B|C" the scene objects, in order; each gives its component
// of the list's element type (or itself, for GameObject). Filled in Awake, before any Start.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public class SceneReferences : MonoBehaviour
{
    public string references;
    public string[] names;

    void Awake()
    {
        string[] parts = references.Split('.');
        Component target = GetComponents<Component>().First(c => c.GetType().Name == parts[0]);
        FieldInfo field = target.GetType().GetField(parts[1], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        Type item = field.FieldType.IsArray ? field.FieldType.GetElementType() : field.FieldType.GetGenericArguments()[0];
        Transform[] all = FindObjectsOfType<Transform>(true);
        var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(item));
        foreach (string name in names)
        {
            GameObject go = all.First(t => t.name == name).gameObject;
            list.Add(item == typeof(GameObject) ? go : (object)go.GetComponent(item));
        }
        if (!field.FieldType.IsArray)
        {
            field.SetValue(target, list);
            return;
        }
        Array array = Array.CreateInstance(item, list.Count);
        list.CopyTo(array, 0);
        field.SetValue(target, array);
    }
}

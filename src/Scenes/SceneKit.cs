using System;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// Small generic helper for the scene builders: what the Unity editor did when a scene object was made.
public static class SceneKit
{
    static readonly Type[] leafTypes =
    {
        typeof(GameObject), typeof(Transform), typeof(RectTransform), typeof(Text), typeof(TextMeshProUGUI),
        typeof(Image), typeof(Button), typeof(Toggle), typeof(InputField), typeof(ScrollRect), typeof(CanvasGroup),
        typeof(Animator), typeof(AudioSource), typeof(ParticleSystem), typeof(Camera), typeof(Sprite)
    };

    public static GameObject Node(string name, Transform parent, params Type[] components)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
            go.transform.SetParent(parent, false);
        foreach (Type t in components)
            go.AddComponent(t);
        return go;
    }

    public static T Child<T>(string name, Transform parent) where T : Component
    {
        return Node(name, parent, typeof(T)).GetComponent<T>();
    }

    public static void Fill(Component c)
    {
        for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)
                    continue;
                if (Array.IndexOf(leafTypes, f.FieldType) < 0 || (f.GetValue(c) as UnityEngine.Object) != null)
                    continue;
                f.SetValue(c, Make(f.FieldType, f.Name, c.transform));
            }
        }
    }

    static UnityEngine.Object Make(Type type, string name, Transform parent)
    {
        if (type == typeof(Sprite))
        {
            Sprite s = (Sprite)Activator.CreateInstance(typeof(Sprite), true);
            s.name = name;
            return s;
        }
        GameObject go = Node(name, parent);
        if (type == typeof(GameObject))
            return go;
        if (type == typeof(Transform))
            return go.transform;
        Component existing = go.GetComponent(type);
        return existing != null ? existing : go.AddComponent(type);
    }
}

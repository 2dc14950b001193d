using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

// The plainest form of an OnClick entry set in the Inspector on a prefab: a button, a target and a
// method name, serialized with the prefab, so every copy calls its own target (as Unity's persistent
// calls do after Instantiate; listeners added in code are not copied).
public class InspectorCall : MonoBehaviour
{
    public Button button;
    public MonoBehaviour target;
    public string method;

    void Awake()
    {
        MethodInfo m = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public, null, System.Type.EmptyTypes, null);
        button.onClick.AddListener(() => m.Invoke(target, null));
    }
}

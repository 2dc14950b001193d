// Stand-in for Unity's object model: Object, GameObject, Component, Behaviour, MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's object model, so the game's objects and components run without the engine.
    /// Objects count as null once destroyed, and each GameObject registers with Engine and keeps a
    /// component list that starts with its Transform. Activation changes go from SetActive or
    /// RefreshActive down the subtree to Component.Refresh, which sends Awake, OnEnable and
    /// OnDisable through Messages; Messages finds the methods by reflection and caches them.
    /// Instantiate first builds the whole copied tree, recording each source object against its
    /// copy in a map, and only then has CloneCopier copy the serialized fields, so references
    /// inside the tree point to the copies. Destroying a GameObject runs in three passes over its
    /// subtree: live components are disabled, then OnDestroy goes to awoken components, then
    /// components and objects are marked destroyed.
    /// </summary>
    public class Object
    {
        static int nextId;
        int instanceId = --nextId;
        internal bool destroyed, destroyPending;
        string m_Name = "";

        public virtual string name { get => m_Name; set => m_Name = value ?? ""; }
        public int GetInstanceID() => instanceId;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        #region Unity null semantics
        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => instanceId;
        #endregion

        #region Destroy
        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj) || obj.destroyPending) return;
            if (t <= 0f) obj.destroyPending = true;
            Engine.ScheduleDestroy(obj, Time.time + Mathf.Max(0f, t));
        }
        public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) obj.DestroyNow(); }
        internal virtual void DestroyNow() { destroyed = true; }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go) SceneManagement.SceneManager.MoveToDontDestroy(go.transform.root.gameObject);
        }
        #endregion

        #region Find
        public static T FindObjectOfType<T>() where T : Object => (T)FindAll(typeof(T)).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => FindAll(typeof(T)).Cast<T>().ToArray();
        static IEnumerable<Object> FindAll(Type type)
        {
            foreach (var go in Engine.gameObjects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go.components.ToArray())
                    if (type.IsInstanceOfType(c) && !c.destroyed) yield return c;
            }
        }
        #endregion

        #region Instantiate
        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object => (T)Clone(original, parent, instantiateInWorldSpace, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, null, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Clone(original, parent, true, position, rotation);

        static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? pos, Quaternion? rot)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var plain = (Object)original.MemberwiseClone();
                plain.instanceId = --nextId;
                plain.name = original.name + "(Clone)";
                return plain;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CloneTree(srcGo, map);
            copy.name = srcGo.name + "(Clone)";
            foreach (var pair in map.ToArray())
                if (pair.Key is Component sc && !(sc is Transform)) CloneCopier.CopyFields(sc, (Component)pair.Value, map);
            Transform t = copy.transform;
            if (parent != null) t.SetParentRaw(parent, worldSpace);
            if (pos.HasValue) { t.position = pos.Value; t.rotation = rot.Value; }
            copy.RefreshActive();
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, src.transform.GetType(), false);
            go.activeSelfRaw = src.activeSelf;
            map[src] = go;
            Transform st = src.transform, t = go.transform;
            map[st] = t;
            t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
            if (st is RectTransform sr) ((RectTransform)t).CopyFrom(sr);
            foreach (var c in src.components)
                if (!(c is Transform) && !c.destroyed) map[c] = go.AddComponentRaw(c.GetType());
            foreach (Transform child in st)
            {
                var cc = CloneTree(child.gameObject, map);
                cc.transform.SetParentRaw(t, false);
            }
            return go;
        }
        #endregion
    }

    // Copies serialized fields (public or [SerializeField]; every field of stand-in types) as Unity's
    // clone does: references into the copied tree point to the copies, [Serializable] classes,
    // lists and arrays are copied by value.
    static class CloneCopier
    {
        static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();
        static readonly Assembly stubs = typeof(Object).Assembly;

        static FieldInfo[] Fields(Type type)
        {
            if (cache.TryGetValue(type, out var f)) return f;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (var fi in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (fi.IsDefined(typeof(NonSerializedAttribute)) || typeof(Delegate).IsAssignableFrom(fi.FieldType)) continue;
                    if (t.Assembly == stubs || !fi.IsInitOnly && (fi.IsPublic || fi.IsDefined(typeof(SerializeField), true)) && Serialized(fi.FieldType)) list.Add(fi);
                }
            return cache[type] = list.ToArray();
        }

        // The field types Unity serializes; other fields keep what the copy's own initializers gave them.
        static bool Serialized(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && Element(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Element(t.GetGenericArguments()[0]);
            return Element(t);
        }
        static bool Element(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType && !t.IsGenericType
            || typeof(Object).IsAssignableFrom(t) || typeof(Events.UnityEventBase).IsAssignableFrom(t) || t.IsClass && t.IsDefined(typeof(SerializableAttribute), false);

        internal static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (var f in Fields(src.GetType()))
            {
                if (f.DeclaringType == typeof(Behaviour) || f.DeclaringType == typeof(Object)) continue;
                f.SetValue(dst, CopyValue(f.GetValue(src), map));
            }
            if (src is Behaviour sb) ((Behaviour)dst).enabledRaw = sb.enabled;
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string) return v;
            Type t = v.GetType();
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (t.IsPrimitive || t.IsEnum) return v;
            if (t.IsValueType) return v;
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
                return na;
            }
            if (v is IList l && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in l) nl.Add(CopyValue(e, map));
                return nl;
            }
            if (t.IsClass && (t.IsDefined(typeof(SerializableAttribute), false) || v is Events.UnityEventBase))
            {
                object n = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                CopyFields(v, n, map);
                return n;
            }
            return v;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfRaw = true;
        internal SceneManagement.Scene sceneRef;
        Transform m_Transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, typeof(Transform), true) { }
        public GameObject(string name, params Type[] components) : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0 ? typeof(RectTransform) : typeof(Transform), true)
        {
            foreach (var t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }
        internal GameObject(string name, Type transformType, bool _)
        {
            this.name = name;
            m_Transform = (Transform)Activator.CreateInstance(transformType, true);
            m_Transform.Attach(this);
            components.Add(m_Transform);
            sceneRef = SceneManagement.SceneManager.SceneForNewObject();
            Engine.gameObjects.Add(this);
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        public SceneManagement.Scene scene => transform.root.gameObject.sceneRef;
        public bool activeSelf => activeSelfRaw;
        public bool activeInHierarchy => !destroyed && activeSelfRaw && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelfRaw == value || destroyed) return;
            activeSelfRaw = value;
            RefreshActive();
        }

        // Brings every component of this subtree in line with its active state (Awake, OnEnable, OnDisable).
        internal void RefreshActive()
        {
            if (Engine.activationSuspended > 0) return;
            bool active = activeInHierarchy;
            foreach (var c in components.ToArray()) if (!c.destroyed) c.Refresh(active);
            if (!active) Engine.StopCoroutinesOf(this);
            foreach (var child in transform.children.ToArray()) child.gameObject.RefreshActive();
        }

        #region Components
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(RectTransform) && !(m_Transform is RectTransform)) return ReplaceTransform();
            Component c = AddComponentRaw(componentType);
            foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (t != null && GetComponent(t) == null) AddComponent(t);
            c.Refresh(activeInHierarchy);
            return c;
        }
        internal Component AddComponentRaw(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.Attach(this);
            components.Add(c);
            Engine.components.Add(c);
            return c;
        }
        RectTransform ReplaceTransform()
        {
            var old = m_Transform;
            var rt = new RectTransform();
            rt.Attach(this);
            rt.TakeOver(old);
            components[components.IndexOf(old)] = rt;
            m_Transform = rt;
            old.destroyed = true;
            return rt;
        }
        internal void RemoveComponent(Component c) { components.Remove(c); }

        public T GetComponent<T>() { foreach (var c in components) if (c is T t && !c.destroyed) return t; return default; }
        public Component GetComponent(Type type) { foreach (var c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c; return null; }
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            list.AddRange(go.GetComponents<T>());
            foreach (var child in go.transform.children) Collect(child.gameObject, includeInactive, list);
        }
        public T GetComponentInParent<T>()
        {
            // Inactive ancestors are searched here too, unlike Unity, whose GetComponentInParent
            // without includeInactive returns only components on active GameObjects.
            for (Transform t = transform; t != null; t = t.parent) { var c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
            return default;
        }
        #endregion

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour && !c.destroyed) received |= Messages.Send(c, methodName, value == null ? null : new[] { value });
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string head = slash < 0 ? path : path.Substring(0, slash);
                foreach (var go in Engine.gameObjects.ToArray())
                {
                    if (go.destroyed || go.transform.parent != null || go.name != head || !go.activeInHierarchy) continue;
                    Transform found = slash < 0 ? go.transform : go.transform.Find(path.Substring(slash + 1));
                    if (found != null && found.gameObject.activeInHierarchy) return found.gameObject;
                }
                return null;
            }
            foreach (var go in Engine.gameObjects.ToArray())
                if (!go.destroyed && go.name == name && go.activeInHierarchy) return go;
            return null;
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            var all = new List<GameObject>();
            void Gather(GameObject g) { all.Add(g); foreach (var ch in g.transform.children) Gather(ch.gameObject); }
            Gather(this);
            foreach (var g in all) foreach (var c in g.components.ToArray()) if (c.live) c.Refresh(false);
            // as Unity: every OnDestroy runs while the object's other components can still be reached
            foreach (var g in all) foreach (var c in g.components.ToArray()) if (c.awoken) { c.awoken = false; Messages.Send(c, "OnDestroy"); }
            foreach (var g in all) foreach (var c in g.components.ToArray()) c.DestroyNow();
            transform.SetParentRaw(null, false);
            foreach (var g in all) { g.destroyed = true; Engine.gameObjects.Remove(g); Engine.StopCoroutinesOf(g); }
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Component : Object
    {
        GameObject m_GameObject;
        internal bool awoken, live;

        internal void Attach(GameObject go) { m_GameObject = go; }
        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.transform;
        public override string name { get => m_GameObject != null ? m_GameObject.name : base.name; set { if (m_GameObject != null) m_GameObject.name = value; else base.name = value; } }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => gameObject.SendMessage(methodName, value, options);

        internal virtual bool WantsEnabled => true;

        // Runs Awake on first activation, then OnEnable/OnDisable as the component goes live or not.
        internal void Refresh(bool activeInHierarchy)
        {
            if (destroyed || Engine.activationSuspended > 0 && activeInHierarchy) return;
            if (activeInHierarchy && !awoken) { awoken = true; Messages.Send(this, "Awake"); if (destroyed) return; }
            bool shouldLive = activeInHierarchy && WantsEnabled;
            if (shouldLive && !live) { live = true; Messages.Send(this, "OnEnable"); }
            else if (!shouldLive && live) { live = false; Messages.Send(this, "OnDisable"); }
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            if (live) { live = false; Messages.Send(this, "OnDisable"); }
            if (awoken) Messages.Send(this, "OnDestroy");
            destroyed = true;
            Engine.components.Remove(this);
            Engine.CancelInvokes(this);
            if (this is MonoBehaviour mb) Engine.StopCoroutines(mb);
            if (!(this is Transform)) m_GameObject?.RemoveComponent(this);
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledRaw = true;
        internal bool started;
        public bool enabled
        {
            get => enabledRaw;
            set { if (enabledRaw == value) return; enabledRaw = value; if (gameObject != null) Refresh(gameObject.activeInHierarchy); }
        }
        internal override bool WantsEnabled => enabledRaw;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Engine.StartCoroutine(this, routine);
        }
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Messages.Find(GetType(), methodName, value == null ? 0 : 1);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var routine = (IEnumerator)m.Invoke(this, value == null ? null : new[] { value });
            var c = StartCoroutine(routine);
            if (c != null) c.methodName = methodName;
            return c;
        }
        public void StopCoroutine(Coroutine routine) => Engine.StopCoroutine(routine);
        public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutine(this, routine);
        public void StopCoroutine(string methodName) => Engine.StopCoroutine(this, methodName);
        public void StopAllCoroutines() => Engine.StopCoroutines(this);

        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time);

        public static void print(object message) => Debug.Log(message);
    }

    // Finds Unity messages (private allowed) by name on a type and its bases, cached per type.
    static class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo Find(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            if (cache.TryGetValue(key, out var m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argCount && !x.IsGenericMethodDefinition);
            return cache[key] = m;
        }

        internal static bool Has(Component c, string name) => Find(c.GetType(), name, 0) != null;

        // Calls the message; exceptions are logged as Unity does. An IEnumerator result (e.g. Start) runs as a coroutine.
        internal static bool Send(Component c, string name, object[] args = null)
        {
            var m = Find(c.GetType(), name, args?.Length ?? 0);
            if (m == null && args != null && args.Length == 1) { m = Find(c.GetType(), name, 0); args = null; }
            if (m == null) return false;
            try
            {
                object r = m.Invoke(c, args);
                if (r is IEnumerator e && c is MonoBehaviour mb && mb.gameObject.activeInHierarchy) Engine.StartCoroutine(mb, e);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
            catch (Exception ex) { Debug.LogException(ex); }
            return true;
        }
    }
}

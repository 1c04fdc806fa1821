// Stand-in for Unity's object model (not Unity): objects, components, activation and messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }

        static bool Alive(Object o) => o is not null && !o.destroyed;
        public static bool operator ==(Object a, Object b) => Alive(a) ? (object)a == b : !Alive(b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Alive(o);
        public override bool Equals(object other) => other is Object o && this == o;
        public override int GetHashCode() => base.GetHashCode();

        internal Object Copy() => (Object)MemberwiseClone();

        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Engine.Clone(original, parent);
        /// <summary>
        /// Destruction happens at once here, with OnDisable and OnDestroy sent during the call;
        /// Unity delays it until after the current update loop.
        /// </summary>
        public static void Destroy(Object obj) => Engine.Destroy(obj);
        /// <summary>
        /// Does nothing in this stub; in Unity it keeps the root object alive when another scene is
        /// loaded.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        internal bool awake, started;
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
        public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
    }

    public class MonoBehaviour : Component { }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        public Transform transform { get; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            Attach(transform);
            Engine.objects.Add(this);
            foreach (Type type in components.Where(t => !typeof(Transform).IsAssignableFrom(t))) AddComponent(type);
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy) Engine.Propagate(this, value);
        }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes<RequireComponent>(true))
            {
                if (GetComponent(require.m_Type0) == null) AddComponent(require.m_Type0);
            }
            var component = (Component)Activator.CreateInstance(type);
            Attach(component);
            if (activeInHierarchy) Engine.Awaken(component);
            return component;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponentsInChildren<T>()
        {
            if (!activeInHierarchy) return new T[0];
            return components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();
        }

        /// <summary>Finds an active object by name, or by a path of names ("Menu/Main/Simulate").</summary>
        public static GameObject Find(string name)
        {
            string[] path = name.Trim('/').Split('/');
            foreach (GameObject start in Engine.objects.Where(o => o.name == path[0] && o.activeInHierarchy && (!name.StartsWith("/") || o.transform.parent is null)))
            {
                Transform found = start.transform;
                foreach (string part in path.Skip(1))
                {
                    found = found?.children.FirstOrDefault(c => c.name == part && c.gameObject.activeSelf);
                }
                if (found is not null) return found.gameObject;
            }
            return null;
        }
    }

    /// <summary>
    /// The stand-in's host side: the world of objects, Unity's messages, cloning, and the entries a
    /// host calls to run frames, load scenes and clear the world.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        static MonoBehaviour[] Behaviours() => objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToArray();

        /// <summary>Runs one frame: Start where due, then FixedUpdate and Update.</summary>
        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            foreach (MonoBehaviour b in Behaviours().Where(b => !b.started))
            {
                b.started = true;
                Send(b, "Start", true);
            }
            // FixedUpdate runs exactly once per frame here; Unity runs it on a fixed timestep,
            // zero or more times per frame.
            foreach (string message in new[] { "FixedUpdate", "Update" })
            {
                foreach (MonoBehaviour b in Behaviours().Where(b => b.started)) Send(b, message, true);
            }
        }

        public static void RegisterScene(string name, Action build) => scenes[name] = build;
        internal static void LoadScene(string name) => scenes[name]();

        /// <summary>Destroys every object, as a new program start would find it.</summary>
        public static void Clear()
        {
            foreach (GameObject root in objects.Where(o => o.transform.parent is null).ToArray()) Destroy(root);
            objects.Clear();
        }

        static void Send(Component c, string message, bool logErrors = false)
        {
            if (c.destroyed || !c.gameObject.activeInHierarchy && message != "OnDisable" && message != "OnDestroy") return;
            var key = (c.GetType(), message);
            if (!messages.TryGetValue(key, out MethodInfo method))
            {
                for (Type t = c.GetType(); method == null && t != typeof(Component); t = t.BaseType)
                {
                    method = t.GetMethod(message, Members | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                }
                messages[key] = method;
            }
            if (method == null) return;
            // Only Start, FixedUpdate and Update pass logErrors, so exceptions from Awake,
            // OnEnable, OnDisable and OnDestroy reach the caller here, whereas Unity logs
            // exceptions from every message.
            try
            {
                method.Invoke(c, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
            catch (Exception e) when (logErrors)
            {
                Console.Error.WriteLine(e);
            }
        }

        internal static void Awaken(Component c)
        {
            if (!c.awake)
            {
                c.awake = true;
                Send(c, "Awake");
            }
            Send(c, "OnEnable");
        }

        internal static void Propagate(GameObject go, bool enable)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (enable) Awaken(c);
                else if (c.awake) Send(c, "OnDisable");
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.active && go.activeInHierarchy == enable) Propagate(child.gameObject, enable);
            }
        }

        internal static void Destroy(Object obj)
        {
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray()) Destroy(child.gameObject);
                foreach (Component c in go.components.ToArray()) Destroy(c);
                go.active = false;
                go.transform.SetParent(null, false);
                objects.Remove(go);
            }
            else if (obj is Component c && !c.destroyed)
            {
                if (c.awake && c.gameObject.activeInHierarchy) Send(c, "OnDisable");
                if (c.awake) Send(c, "OnDestroy");
                c.gameObject.components.Remove(c);
            }
            obj.destroyed = true;
        }

        /// <summary>
        /// Instantiate: copies a whole hierarchy with its active flags and serialized fields; fields
        /// that point inside the original point inside the copy.
        /// </summary>
        internal static Object Clone(Object original, Transform parent)
        {
            GameObject source = original is Component component ? component.gameObject : original as GameObject;
            if (source is null) return original.Copy();
            var map = new Dictionary<object, object>();
            GameObject copy = CloneTree(source, map);
            foreach (var pair in map.Where(p => p.Key is Component && p.Key is not Transform))
            {
                CopyFields((Component)pair.Key, (Component)pair.Value, map);
            }
            copy.name = source.name + "(Clone)";
            copy.active = false;
            copy.transform.SetParent(parent, false);
            copy.active = source.active;
            if (copy.activeInHierarchy) Propagate(copy, true);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name, source.transform.GetType()) { active = source.active };
            copy.transform.CopyPose(source.transform);
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components.Where(c => c is not Transform))
            {
                var clone = (Component)Activator.CreateInstance(c.GetType());
                copy.Attach(clone);
                map[c] = clone;
            }
            foreach (Transform child in source.transform.children)
            {
                CloneTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            object Remap(object value) => value != null && map.TryGetValue(value, out object mapped) ? mapped : value;
            for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Members | BindingFlags.DeclaredOnly))
                {
                    // Unity copies only serialized fields, meaning public or [SerializeField]
                    // fields of serializable types, and it deep-copies [Serializable] class
                    // instances. Here, every public field and every field of a type in this
                    // assembly is copied, and objects outside the cloned hierarchy are shared by
                    // reference. For example, a list of non-serializable items is copied with the
                    // same item objects in it.
                    bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField)) || t.Assembly == typeof(Engine).Assembly;
                    if (!serialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    object value = f.GetValue(from);
                    if (value is IList list && f.FieldType.IsGenericType)
                    {
                        var copy = (IList)Activator.CreateInstance(f.FieldType);
                        foreach (object item in list) copy.Add(Remap(item));
                        value = copy;
                    }
                    f.SetValue(to, Remap(value));
                }
            }
        }
    }
}

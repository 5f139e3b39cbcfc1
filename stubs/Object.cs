/*
 * Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour,
 * MonoBehaviour, Transform and RectTransform, with only what the game's scripts use. It is not the
 * engine; EngineHost drives it frame by frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        string objectName = "";
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        /// <summary>
        /// Returns the name alone. The engine's ToString adds the type in brackets, as in "Player
        /// (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() { return name; }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<object, object>();
            GameObject copy = source.CloneTree(null, map);
            copy.name = source.name + "(Clone)";
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            foreach (var pair in map) if (pair.Value is Component c && !(c is Transform)) c.CopyFields((Component)pair.Key, map);
            EngineHost.Awaken(copy.Tree());
            return (T)map[original];
        }

        /// <summary>Destroys the object at the end of the frame.</summary>
        public static void Destroy(Object obj) { if (obj != null) EngineHost.destroyQueue.Add(obj); }

        public static void DestroyImmediate(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go) go.DestroyTree();
            else ((Component)obj).DestroyComponent();
        }

        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go != null) go.kept = true;
        }
    }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true, kept, asset;
        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object") { }

        /// <summary>A RectTransform among the types makes a UI object, as in the engine.</summary>
        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            transform = types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.gameObject = this;
            components.Add(transform);
            EngineHost.objects.Add(this);
            foreach (Type t in types.Where(t => !typeof(Transform).IsAssignableFrom(t))) AddComponent(t);
        }

        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activeSelfFlag; } }
        public bool activeInHierarchy
        {
            get { return !destroyed && !asset && activeSelfFlag && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            foreach (FieldInfo f in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (f.GetValue(c) != null) continue;
                if (f.FieldType == typeof(string)) f.SetValue(c, "");
                else if (f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(f.FieldType));
            }
            components.Add(c);
            EngineHost.Awaken(new[] { this }, c);
            return c;
        }

        public T GetComponent<T>() where T : class
        {
            foreach (Component c in components) if (c is T t && !c.destroyed) return t;
            return null;
        }

        public T GetComponentInChildren<T>() where T : class { return GetComponentsInChildren<T>().FirstOrDefault(); }

        /// <summary>Components on this object and its active children, depth first.</summary>
        public T[] GetComponentsInChildren<T>() where T : class
        {
            return Tree().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
        }

        internal IEnumerable<GameObject> Tree()
        {
            yield return this;
            foreach (Transform child in transform.children.ToList())
                foreach (GameObject g in child.gameObject.Tree()) yield return g;
        }

        public void SetActive(bool value)
        {
            if (value == activeSelfFlag) return;
            bool was = activeInHierarchy;
            if (was) foreach (GameObject g in Tree().Where(g => g.activeInHierarchy).ToList()) EngineHost.Disable(g);
            activeSelfFlag = value;
            if (!was && activeInHierarchy) EngineHost.Awaken(Tree().Where(g => g.activeInHierarchy));
        }

        /// <summary>An active object by name, or by a "parent/child" path.</summary>
        public static GameObject Find(string name)
        {
            // The engine reads a leading slash as "an object at the root". Here it asks for a
            // parent with an empty name, which a root lacks, so such a path finds nothing.
            string[] parts = name.Split('/');
            foreach (GameObject g in EngineHost.objects)
            {
                if (!g.activeInHierarchy || g.name != parts[parts.Length - 1]) continue;
                Transform t = g.transform;
                bool match = true;
                for (int i = parts.Length - 2; i >= 0 && match; i--)
                {
                    t = t.parent;
                    match = t != null && t.gameObject.name == parts[i];
                }
                if (match) return g;
            }
            return null;
        }

        internal GameObject CloneTree(Transform parent, Dictionary<object, object> map)
        {
            var copy = new GameObject(name, transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            copy.tag = tag;
            copy.activeSelfFlag = activeSelfFlag;
            copy.transform.localScale = transform.localScale;
            if (parent != null) copy.transform.SetParent(parent, false);
            copy.transform.localPosition = transform.localPosition;
            copy.transform.rotation = transform.rotation;
            map[this] = copy;
            map[transform] = copy.transform;
            foreach (Component c in components.Where(c => !(c is Transform)))
            {
                var cc = (Component)Activator.CreateInstance(c.GetType());
                cc.gameObject = copy;
                copy.components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in transform.children) child.gameObject.CloneTree(copy.transform, map);
            return copy;
        }

        /// <summary>
        /// Destroying sends OnDisable but never OnDestroy. The engine calls OnDestroy on each
        /// destroyed script whose object has been active.
        /// </summary>
        internal void DestroyTree()
        {
            if (destroyed) return;
            List<GameObject> tree = Tree().ToList();
            foreach (GameObject g in tree) if (g.activeInHierarchy) EngineHost.Disable(g);
            transform.SetParent(null, true);
            foreach (GameObject g in tree)
            {
                g.destroyed = true;
                foreach (Component c in g.components) c.destroyed = true;
                EngineHost.objects.Remove(g);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() where T : class { return gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() where T : class { return gameObject.GetComponentsInChildren<T>(); }

        /// <summary>Copies the fields an inspector would, pointing references inside the copied tree at the copies.</summary>
        internal void CopyFields(Component source, Dictionary<object, object> map)
        {
            for (Type t = GetType(); t != typeof(Component) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                // Every instance field is copied, private ones included. The engine copies only
                // serialized fields and leaves the rest as the constructor set them. Arrays,
                // dictionaries and other non-list objects end up shared by the original and the
                // copy.
                foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    object value = f.GetValue(source);
                    // Listeners set in the inspector are lost, because the copy gets an empty
                    // event. The engine copies an event's persistent listeners.
                    if (value is UnityEvent) value = new UnityEvent();
                    else if (value is IList list && !(value is Array))
                    {
                        var copy = (IList)Activator.CreateInstance(value.GetType());
                        foreach (object item in list) copy.Add(item != null && map.ContainsKey(item) ? map[item] : item);
                        value = copy;
                    }
                    else if (value != null && map.ContainsKey(value)) value = map[value];
                    f.SetValue(this, value);
                }
            }
        }

        internal void DestroyComponent()
        {
            if (destroyed) return;
            if (gameObject.activeInHierarchy) EngineHost.Disable(gameObject, this);
            destroyed = true;
            gameObject.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        bool enabledFlag = true;

        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (value == enabledFlag) return;
                if (!value && gameObject.activeInHierarchy) EngineHost.Disable(gameObject, this);
                enabledFlag = value;
                if (value && gameObject.activeInHierarchy) EngineHost.Awaken(new[] { gameObject }, this);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine { owner = this, routine = routine };
            coroutines.Add(co);
            co.Step();
            return co;
        }

        public void StopAllCoroutines() { coroutines.Clear(); }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public Vector3 localPosition;
        /// <summary>
        /// One rotation serves as both world and local. A child does not turn with its parent, as
        /// it would in the engine.
        /// </summary>
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Vector3 position
        {
            // The world position is the parent's position plus the local one, ignoring the
            // parent's rotation and scale. The engine applies both, so under a parent scaled by 2
            // a local x of 1 sits 2 units out there but 1 here.
            get { return parent == null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent == null ? value : value - parent.position; }
        }

        public void SetParent(Transform newParent) { SetParent(newParent, true); }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 world = position;
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays) position = world;
        }

        public int childCount { get { return children.Count; } }

        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
    }

    public class RectTransform : Transform
    {
        public Vector2 offsetMin;
        public Vector2 offsetMax;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }
}

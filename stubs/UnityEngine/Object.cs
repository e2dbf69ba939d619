// Stand-in for the engine's object model (UnityEngine): objects, game objects, components and transforms.
// Scene objects get their scripts' messages; prefabs handed to Resources are assets and get none.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Base of every engine object; compares equal to null once destroyed.</summary>
    public class Object
    {
        internal bool m_destroyed;

        public virtual string name { get; set; }

        public static implicit operator bool(Object o)
        {
            return !ReferenceEquals(o, null) && !o.m_destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a, bNull = !b;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        /// <summary>
        /// Plain reference equality: a destroyed object's Equals(null) is false here, while Unity's
        /// Equals treats it as null just as its == operator does.
        /// </summary>
        public override bool Equals(object o) { return base.Equals(o); }
        public override int GetHashCode() { return base.GetHashCode(); }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        /// <summary>Copies a game object with its children and components; the copy is a scene object.</summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            return Instantiate(original, null);
        }

        /// <summary>Copies a game object under parent, keeping its local position.</summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            // Only a GameObject can be copied here, and a component passed in throws
            // InvalidCastException, whereas Unity copies the component's game object and returns
            // the copied component.
            GameObject copy = Copy((GameObject)(Object)original, map);
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
            {
                CopyFields(pair.Key, pair.Value, map);
            }
            copy.m_activeSelf = false;
            foreach (GameObject g in map.Values.OfType<GameObject>())
            {
                g.m_asset = false;
            }
            copy.transform.SetParent(parent, false);
            copy.SetActive(((GameObject)(Object)original).activeSelf);
            return (T)(Object)copy;
        }

        private static GameObject Copy(GameObject source, Dictionary<Object, Object> map)
        {
            // Every copy keeps its source's name here, while Unity appends "(Clone)" to the name
            // of the instantiated root.
            var copy = new GameObject(source.name) { tag = source.tag, m_asset = true };
            copy.m_activeSelf = source.activeSelf;
            copy.transform.m_localPosition = source.transform.m_localPosition;
            copy.transform.m_localRotation = source.transform.m_localRotation;
            copy.transform.localScale = source.transform.localScale;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.m_components.Skip(1))
            {
                map[c] = copy.Attach((Component)Activator.CreateInstance(c.GetType()));
            }
            foreach (Transform child in source.transform.m_children)
            {
                Copy(child.gameObject, map).transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        /// <summary>Copies the serialized fields, pointing references inside the copied hierarchy at the copies.</summary>
        private static void CopyFields(Object source, Object target, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializedFields(source.GetType()))
            {
                object value = f.GetValue(source);
                if (value is Events.UnityEventBase)
                {
                    // A UnityEvent field starts empty on the copy, so its persistent listeners are
                    // lost, unlike Unity, which copies them.
                    value = Activator.CreateInstance(f.FieldType);
                }
                else if (value is Array)
                {
                    var array = (Array)((Array)value).Clone();
                    for (int i = 0; i != array.Length; i++)
                    {
                        array.SetValue(Remap(array.GetValue(i), map), i);
                    }
                    value = array;
                }
                else if (value is IList)
                {
                    var list = (IList)Activator.CreateInstance(f.FieldType);
                    foreach (object item in (IList)value)
                    {
                        list.Add(Remap(item, map));
                    }
                    value = list;
                }
                // An instance of a [Serializable] class, held in the field or in a list, is shared
                // with the source here rather than copied as Unity does.
                f.SetValue(target, Remap(value, map));
            }
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            Object copy;
            return value is Object && map.TryGetValue((Object)value, out copy) ? copy : value;
        }

        /// <summary>The public and [SerializeField] instance fields of a type and its bases.</summary>
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (; type != null && type != typeof(Object); type = type.BaseType)
            {
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                    {
                        yield return f;
                    }
                }
            }
        }

        /// <summary>Destroys a game object with its children; a texture holds nothing to free here.</summary>
        public static void Destroy(Object obj)
        {
            // Destruction takes effect at once here, while Unity defers it to the end of the
            // frame; a component passed in is left in place, while Unity removes it from its game
            // object.
            var go = obj as GameObject;
            if (go)
            {
                go.SetActive(false);
                go.transform.SetParent(null, false);
                go.MarkDestroyed();
            }
        }

        /// <summary>The first component of type T on an active scene object.</summary>
        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        /// <summary>The components of type T on active scene objects.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return EngineLoop.Objects.Where(g => g.isLive).SelectMany(g => g.m_components).OfType<T>().ToArray();
        }
    }

    /// <summary>An object in the scene: a transform, components and an active flag.</summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        internal bool m_asset;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            transform = (Transform)Attach(new Transform());
            EngineLoop.s_objects.Add(this);
        }

        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }
        public string tag { get; set; } = "Untagged";
        public bool activeSelf { get { return m_activeSelf; } }

        public bool activeInHierarchy
        {
            get { return m_activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>In the scene rather than an asset or destroyed.</summary>
        internal bool inScene
        {
            get
            {
                Transform root = transform;
                while (root.parent != null)
                {
                    root = root.parent;
                }
                return !m_destroyed && !root.gameObject.m_asset;
            }
        }

        /// <summary>Active in the scene.</summary>
        internal bool isLive { get { return activeInHierarchy && inScene; } }

        public void SetActive(bool value)
        {
            bool wasLive = isLive;
            m_activeSelf = value;
            if (isLive != wasLive)
            {
                SetLive(!wasLive);
            }
        }

        /// <summary>Tells this object's components and its active children that they start or stop running.</summary>
        internal void SetLive(bool live)
        {
            foreach (Component c in m_components.ToArray())
            {
                c.SetLive(live);
            }
            foreach (Transform child in transform.m_children.ToArray())
            {
                if (child.gameObject.m_activeSelf)
                {
                    child.gameObject.SetLive(live);
                }
            }
        }

        internal void MarkDestroyed()
        {
            m_destroyed = true;
            EngineLoop.s_objects.Remove(this);
            foreach (Component c in m_components)
            {
                (c as MonoBehaviour)?.Destroyed();
                c.m_destroyed = true;
            }
            foreach (Transform child in transform.m_children)
            {
                child.gameObject.MarkDestroyed();
            }
        }

        internal Component Attach(Component c)
        {
            c.gameObject = this;
            m_components.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        private Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (!m_components.Any(r.m_type.IsInstanceOfType))
                {
                    AddComponent(r.m_type);
                }
            }
            var c = (Component)Activator.CreateInstance(type);
            foreach (FieldInfo f in SerializedFields(type))
            {
                Type t = f.FieldType;
                bool empty = t.IsArray || typeof(IList).IsAssignableFrom(t) || (t.IsClass && t.IsSerializable
                    && !typeof(Object).IsAssignableFrom(t) && t != typeof(string) && !typeof(Delegate).IsAssignableFrom(t));
                if (empty && f.GetValue(c) == null)
                {
                    f.SetValue(c, t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : Activator.CreateInstance(t));
                }
            }
            Attach(c);
            if (isLive)
            {
                c.SetLive(true);
            }
            return c;
        }

        public T GetComponent<T>()
        {
            return m_components.OfType<T>().FirstOrDefault();
        }
    }

    /// <summary>A part of a game object.</summary>
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public bool CompareTag(string tag)
        {
            // A tag that is not defined just gives false here, while Unity logs an error for it.
            return gameObject.tag == tag;
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        /// <summary>The first T on this object, then depth first on its active children.</summary>
        public T GetComponentInChildren<T>()
        {
            // This object's own component is returned even when the object is inactive, while
            // Unity's version returns one only from an active game object.
            T found = GetComponent<T>();
            foreach (Transform child in transform.m_children)
            {
                if (found != null)
                {
                    break;
                }
                if (child.gameObject.activeSelf)
                {
                    found = child.GetComponentInChildren<T>();
                }
            }
            return found;
        }

        /// <summary>Called when the component starts or stops running in the scene.</summary>
        internal virtual void SetLive(bool live)
        {
        }
    }

    /// <summary>Position, rotation and scale, and the place in the hierarchy.</summary>
    public class Transform : Component
    {
        internal readonly List<Transform> m_children = new List<Transform>();
        internal Vector3 m_localPosition;
        internal Quaternion m_localRotation = Quaternion.identity;

        public Vector3 localScale { get; set; } = Vector3.one;
        public Transform parent { get; private set; }

        public Transform GetChild(int index)
        {
            return m_children[index];
        }

        public Transform Find(string name)
        {
            // Only a direct child's name matches here, while Unity also accepts a path of names
            // separated by slashes.
            return m_children.FirstOrDefault(c => c.name == name);
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            bool wasLive = gameObject.isLive;
            if (parent != null)
            {
                parent.m_children.Remove(this);
            }
            parent = p;
            if (p != null)
            {
                p.m_children.Add(this);
            }
            // Only world position and rotation are kept, while Unity also adjusts localScale to
            // keep the world scale.
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
            }
            if (gameObject.isLive != wasLive)
            {
                gameObject.SetLive(!wasLive);
            }
            Physics2D.Teleport(this);
        }

        public Vector3 localPosition
        {
            get { return m_localPosition; }
            set { m_localPosition = value; Physics2D.Teleport(this); }
        }

        public Quaternion localRotation
        {
            get { return m_localRotation; }
            set { m_localRotation = value.normalized; Physics2D.Teleport(this); }
        }

        public Vector3 position
        {
            get { return parent == null ? m_localPosition : parent.position + parent.rotation * m_localPosition; }
            set { SetPose(value, rotation); Physics2D.Teleport(this); }
        }

        public Quaternion rotation
        {
            get { return parent == null ? m_localRotation : parent.rotation * m_localRotation; }
            set { SetPose(position, value); Physics2D.Teleport(this); }
        }

        public Vector3 up { get { return rotation * Vector3.up; } }

        /// <summary>The scale in the world: the local scales up the hierarchy multiplied.</summary>
        internal Vector3 lossyScale
        {
            get
            {
                Vector3 p = parent == null ? Vector3.one : parent.lossyScale;
                return new Vector3(p.x * localScale.x, p.y * localScale.y, p.z * localScale.z);
            }
        }

        /// <summary>Sets the world position and rotation without moving a physics body.</summary>
        internal void SetPose(Vector3 pos, Quaternion rot)
        {
            Quaternion inverse = parent == null ? Quaternion.identity : Quaternion.Inverse(parent.rotation);
            m_localPosition = parent == null ? pos : inverse * (pos - parent.position);
            m_localRotation = (inverse * rot).normalized;
        }
    }
}

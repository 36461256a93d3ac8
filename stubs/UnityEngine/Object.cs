// Stand-in for UnityEngine.Object, GameObject and Component: the scene's objects, their
// hierarchy, Instantiate's deep clone and Unity's null for destroyed objects.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        private string objectName;
        internal bool destroyed;

        public string name
        {
            get { return this is Component c ? c.gameObject.name : objectName; }
            set { if (this is Component c) c.gameObject.name = value; else objectName = value; }
        }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>Clones a GameObject's whole hierarchy; references into it point at the copy.</summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            // Only a GameObject can be cloned here; Unity also takes a component and clones its
            // object.
            var source = (GameObject)(Object)original;
            var map = new Dictionary<Object, Object>();
            GameObject clone = CopyTree(source, map);
            foreach (var pair in map)
                CopyFields(pair.Key, pair.Value, map);
            clone.name = source.name + "(Clone)";
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            clone.SetActive(source.activeSelf);
            return (T)(Object)clone;
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name);
            copy.SetActive(false);
            foreach (Component component in source.components)
                map[component] = component.GetType() == typeof(Transform) ? copy.transform : copy.AddComponent(component.GetType());
            map[source] = copy;
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.SetParent(copy.transform, false);
                childCopy.SetActive(child.gameObject.activeSelf);
            }
            return copy;
        }

        static void CopyFields(Object source, Object target, Dictionary<Object, Object> map)
        {
            for (Type type = source.GetType(); type != typeof(Component) && type != typeof(Object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsPublic || field.IsDefined(typeof(SerializeField)))
                        field.SetValue(target, CloneValue(field.GetValue(source), map));
                }
            }
        }

        static object CloneValue(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (value is UnityEventBase)
                return Activator.CreateInstance(value.GetType());
            if (value is Array array)
            {
                var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(CloneValue(array.GetValue(i), map), i);
                return copy;
            }
            // Lists and other class values stay shared with the original here; Unity copies
            // serialized ones.
            return value;
        }

        /// <summary>Destroys the object at the end of the frame, or after t seconds of scaled time.</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            Engine.destroyQueue.Add((obj, Engine.time + t));
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in Engine.objects)
            {
                if (!go.activeInHierarchy) continue;
                T found = go.GetComponent<T>();
                if (found != null) return found;
            }
            return null;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            Attach(new Transform());
            Engine.objects.Add(this);
        }

        public Transform transform { get; private set; }
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            active = value;
            // Only Awake runs here; Unity also calls OnEnable, and OnDisable on deactivation.
            if (value) Engine.Wake(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        internal Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            if (component is Transform replacement)
            {
                // A RectTransform takes the place of the plain Transform, as in Unity.
                components.Remove(transform);
                transform.gameObject = null;
                Attach(replacement);
            }
            else
            {
                component.gameObject = this;
                components.Add(component);
            }
            Engine.Wake(this);
            return component;
        }

        void Attach(Transform t)
        {
            t.gameObject = this;
            transform = t;
            components.Insert(0, t);
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>The first active object of that name.</summary>
        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);

        /// <summary>Calls the method of that name on every script of the object.</summary>
        public void SendMessage(string methodName)
        {
            // An unknown method name is ignored here; Unity's default logs a no-receiver error.
            foreach (Component component in components.ToArray())
                Engine.Call(component, methodName);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool m_Enabled = true;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
    }
}

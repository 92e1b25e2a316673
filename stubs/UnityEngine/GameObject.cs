// Stand-in for the Unity engine (not the real engine; no rendering/audio/physics): GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform tr;
        internal bool self = true, isPrefab, keep;
        string tagName = "Untagged";

        public GameObject(string name) : this(name, null) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = components != null && Array.Exists(components, t => typeof(RectTransform).IsAssignableFrom(t));
            tr = (Transform)Engine.Attach(this, rect ? typeof(RectTransform) : typeof(Transform));
            Engine.objects.Add(this);
            if (components != null)
                foreach (Type t in components)
                    if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public Transform transform => tr;
        public bool activeSelf => self;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = tr; t is not null; t = t.parentTr)
                    if (!t.gameObject.self) return false;
                return true;
            }
        }

        public bool active { set { SetActive(value); } }
        /// <summary>
        /// Any string is accepted as a tag in this stub, unlike Unity, which throws when the tag is
        /// not defined in the project's tag list.
        /// </summary>
        public string tag { get { return tagName; } set { tagName = value; } }
        public Collider2D collider2D => GetComponent<Collider2D>();

        public void SetActive(bool value)
        {
            if (self == value) return;
            self = value;
            Engine.RefreshTree(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (destroyed) throw new InvalidOperationException("The GameObject has been destroyed.");
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(tr is RectTransform)) Engine.MakeRect(this);
                return tr;
            }
            Component c = Engine.Attach(this, componentType);
            if (c is MonoBehaviour mb) Engine.Refresh(mb);
            return c;
        }

        public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));

        internal Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>() where T : Component
        {
            var list = new List<T>();
            foreach (Component c in components)
                if (!c.destroyed && c is T t) list.Add(t);
            return list.ToArray();
        }

        public void SendMessage(string methodName) => Engine.SendMessage(this, methodName, null, false);

        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.objects)
                if (go.name == name && Engine.Live(go)) return go;
            return null;
        }
    }
}

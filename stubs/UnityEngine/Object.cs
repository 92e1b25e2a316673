// Stand-in for the Unity engine (not the real engine; no rendering/audio/physics): Object, Component, Behaviour, MonoBehaviour.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string objName = "";
        internal readonly long id = Engine.seq++;
        internal bool destroyed;
        internal bool dying;

        public string name
        {
            get { return this is Component c && c.gameObject is not null ? c.gameObject.name : objName; }
            set { if (this is Component c && c.gameObject is not null) c.gameObject.name = value; else objName = value; }
        }

        internal static bool IsNull(Object o) => o is null || o.destroyed;

        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            if (xn || yn) return xn && yn;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public static implicit operator bool(Object o) => !IsNull(o);

        public override bool Equals(object other) => other is Object o ? this == o : other is null && destroyed;

        public override int GetHashCode() => base.GetHashCode();

        public override string ToString() => destroyed ? "null" : name + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj)
        {
            if (IsNull(obj)) return;
            Engine.pendingDestroys.Add(obj);
        }

        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (IsNull(go)) return;
            go.transform.root.gameObject.keep = true;
        }

        internal Object ShallowCopy() => (Object)MemberwiseClone();

        public static Object Instantiate(Object original) => Engine.Clone(original);
    }

    public class Component : Object
    {
        internal GameObject owner;

        /// <summary>
        /// No warning is given when a component is made with new, unlike Unity, which warns for a
        /// MonoBehaviour; the owner is whatever Engine.newOwner holds at that moment.
        /// </summary>
        public Component()
        {
            owner = Engine.newOwner;
            Engine.newOwner = null;
        }

        public GameObject gameObject => owner;
        public Transform transform => owner?.transform;
        /// <summary>
        /// The tag can only be set through a component here, while Unity's Component.tag can also
        /// be read.
        /// </summary>
        public string tag { set { owner.tag = value; } }
        public bool active { set { owner.active = value; } }
        public Animation animation => GetComponent<Animation>();
        public Collider2D collider2D => GetComponent<Collider2D>();

        public T GetComponent<T>() where T : Component => owner.GetComponent<T>();
        public void SendMessage(string methodName, object value) => Engine.SendMessage(owner, methodName, value, true);

        // Copies the engine-held state of src (same type) into this component; user fields are copied by Engine.Clone.
        internal virtual void CopyFrom(Component src) { }
    }

    public class Behaviour : Component
    {
        bool on = true;

        public bool enabled
        {
            get { return on; }
            set
            {
                if (on == value) return;
                on = value;
                if (this is MonoBehaviour mb) Engine.Refresh(mb);
            }
        }

        internal override void CopyFrom(Component src) => on = ((Behaviour)src).on;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, onEnabled, started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public void StopAllCoroutines() => Engine.StopCoroutines(this);

        public void Invoke(string methodName, float time)
        {
            MethodInfo m = Engine.FindMethod(GetType(), methodName, 0);
            if (m == null)
            {
                Debug.LogError("Trying to Invoke method: " + GetType().Name + "." + methodName + " couldn't be called.");
                return;
            }
            Engine.invokes.Add(new Engine.Invocation { target = this, method = m, due = Engine.time + time });
        }

        public static void print(object message) => Debug.Log(message);
    }
}

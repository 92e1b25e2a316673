// Stand-in for the Unity engine (not the real engine; no rendering/audio/physics): components and assets that hold state.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentTr;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 localPos, scale = Vector3.one;

        public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
        public Vector3 localScale { get { return scale; } set { scale = value; } }
        /// <summary>
        /// The value is dropped and no rotation is kept, so position and lossyScale ignore
        /// rotation, unlike Unity, where a parent's rotation turns its child's offset.
        /// </summary>
        public Quaternion rotation { set { } }
        internal Vector3 lossyScale => parentTr is null ? scale : Mul(parentTr.lossyScale, scale);

        public Vector3 position
        {
            get { return parentTr is null ? localPos : parentTr.position + Mul(parentTr.lossyScale, localPos); }
            set { localPos = parentTr is null ? value : Div(value - parentTr.position, parentTr.lossyScale); }
        }

        public Transform parent { get { return parentTr; } set { SetParent(value, true); } }

        internal Transform root
        {
            get
            {
                Transform t = this;
                while (t.parentTr is not null) t = t.parentTr;
                return t;
            }
        }

        public int childCount => children.Count;

        public void SetParent(Transform p, bool worldPositionStays)
        {
            for (Transform t = p; t is not null; t = t.parentTr)
                if (ReferenceEquals(t, this))
                {
                    Debug.LogError("Cannot make '" + name + "' a child of itself or of its own child.");
                    return;
                }
            Vector3 wp = position, ws = lossyScale;
            if (parentTr is not null) parentTr.children.RemoveAll(c => ReferenceEquals(c, this));
            parentTr = p;
            if (p is not null) p.children.Add(this);
            if (worldPositionStays)
            {
                position = wp;
                scale = p is null ? ws : Div(ws, p.lossyScale);
            }
            Engine.RefreshTree(gameObject);
        }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= children.Count) throw new ArgumentOutOfRangeException(nameof(index), "Transform child out of bounds");
            return children[index];
        }

        public Transform FindChild(string name)
        {
            Transform t = this;
            foreach (string part in name.Split('/'))
            {
                t = t.children.Find(c => c.name == part);
                if (t is null) return null;
            }
            return t;
        }

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        internal override void CopyFrom(Component src)
        {
            var s = (Transform)src;
            localPos = s.localPos; scale = s.scale;
        }

        static Vector3 Mul(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        static float D(float a, float b) => b == 0f ? 0f : a / b;
        static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(D(a.x, b.x), D(a.y, b.y), D(a.z, b.z));
    }

    public class RectTransform : Transform { }

    public class Collider2D : Behaviour
    {
        /// <summary>
        /// The flag is ignored: Engine.CheckTriggers treats every live box collider as a trigger,
        /// whereas in Unity a pair raises OnTriggerEnter2D only when one of them is a trigger.
        /// </summary>
        public bool isTrigger { set { } }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);

        internal override void CopyFrom(Component src)
        {
            base.CopyFrom(src);
            size = ((BoxCollider2D)src).size;
        }
    }

    public class Renderer : Component
    {
        Material mat;
        /// <summary>
        /// A renderer with no material gets a blank default material here, while Unity returns a
        /// per-renderer copy of its shared material.
        /// </summary>
        public Material material { get { return mat ??= new Material(); } }

        internal override void CopyFrom(Component src)
        {
            var s = (Renderer)src;
            if (s.mat is not null) mat = s.mat.Copy();
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
        public Sprite sprite { get; set; }

        internal override void CopyFrom(Component src)
        {
            base.CopyFrom(src);
            var s = (SpriteRenderer)src;
            color = s.color; sprite = s.sprite;
        }
    }

    public class Material : Object
    {
        Dictionary<string, Color> colors = new Dictionary<string, Color>();

        internal Material() { name = "Default-Material (Instance)"; }

        public Color color { get { return colors.TryGetValue("_Color", out Color c) ? c : Color.white; } }
        public void SetColor(string propertyName, Color color) => colors[propertyName] = color;

        internal Material Copy() => new Material { name = name, colors = new Dictionary<string, Color>(colors) };
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;

        internal override void CopyFrom(Component src)
        {
            var s = (TextMesh)src;
            text = s.text; color = s.color;
        }
    }

    public class Animator : Behaviour
    {
        Dictionary<string, object> values = new Dictionary<string, object>();

        public float speed { get; set; } = 1f;

        public void SetBool(string name, bool value) => values[name] = value;
        public bool GetBool(string name) => values.TryGetValue(name, out object v) && v is bool b && b;

        internal override void CopyFrom(Component src)
        {
            base.CopyFrom(src);
            var s = (Animator)src;
            speed = s.speed; values = new Dictionary<string, object>(s.values);
        }
    }

    public class AnimationState
    {
        internal AnimationState() { }

    }

    public class Animation : Behaviour
    {
        Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        internal string playing;

        public AnimationState this[string name]
        {
            get
            {
                if (!states.TryGetValue(name, out AnimationState s)) states[name] = s = new AnimationState();
                return s;
            }
        }

        public bool isPlaying => playing != null;

        /// <summary>
        /// Any name is accepted and playing is never cleared, so isPlaying stays true after one
        /// call; Unity returns false for an unknown clip and stops when the clip ends.
        /// </summary>
        public bool Play(string animation)
        {
            playing = animation;
            return true;
        }

        internal override void CopyFrom(Component src)
        {
            base.CopyFrom(src);
            var s = (Animation)src;
            playing = s.playing;
        }
    }

    public class ParticleSystem : Component
    {
        public Color startColor { set { } }
        public void Play() { }
        public void Stop() { }
    }

    public class AudioSource : Behaviour
    {
        public float volume { get; set; } = 1f;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Pause() => isPlaying = false;

        internal override void CopyFrom(Component src)
        {
            base.CopyFrom(src);
            var s = (AudioSource)src;
            volume = s.volume; isPlaying = s.isPlaying;
        }
    }

    public class Camera : Behaviour
    {
        float? size;

        /// <summary>
        /// With no size set, this stub uses half the screen height in pixels (384 at the default
        /// 768), while a Unity camera defaults to 5.
        /// </summary>
        public float orthographicSize { get { return size ?? Screen.height / 2f; } set { size = value; } }

        /// <summary>
        /// When no enabled camera is tagged MainCamera, this stub falls back to the first enabled
        /// camera found, where Unity returns null.
        /// </summary>
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (GameObject go in Engine.objects)
                {
                    if (!Engine.Live(go)) continue;
                    foreach (Component c in go.components)
                        if (c is Camera cam && !cam.destroyed && cam.enabled)
                        {
                            if (go.tag == "MainCamera") return cam;
                            first ??= cam;
                        }
                }
                return first;
            }
        }

        float K => 2f * orthographicSize / Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            return new Vector3(p.x + (position.x - Screen.width / 2f) * K, p.y + (position.y - Screen.height / 2f) * K, position.z);
        }

        internal override void CopyFrom(Component src)
        {
            base.CopyFrom(src);
            size = ((Camera)src).size;
        }
    }

    public class Texture : Object
    {
        internal Texture() { }

        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    public class Texture2D : Texture
    {
        internal Texture2D() : this(8, 8) { }

        internal Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Sprite : Object
    {
        internal Sprite() { }

        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);

        /// <summary>
        /// Rect, pivot and pixelsPerUnit are ignored and only the texture is kept, unlike Unity,
        /// where they set the sprite's area and size.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => new Sprite { texture = texture };
    }

    public class TextAsset : Object
    {
        internal TextAsset() : this("") { }

        public TextAsset(string text) { this.text = text; }

        public string text { get; private set; }
    }

    public class AssetBundle : Object
    {
        internal readonly List<string> levels = new List<string>();

        internal AssetBundle() { }

        public void Unload(bool unloadAllLoadedObjects)
        {
            Engine.bundles.RemoveAll(b => ReferenceEquals(b, this));
            destroyed = true;
        }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Class)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Class)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    public class AndroidJavaObject
    {
        internal AndroidJavaObject() { }

        internal static Exception NotHere() => new Exception("AndroidJavaObject is not supported on this platform");

        public void Call(string methodName, params object[] args) => throw NotHere();
        public ReturnType Call<ReturnType>(string methodName, params object[] args) => throw NotHere();
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) => throw NotHere();
        public FieldType GetStatic<FieldType>(string fieldName) => throw NotHere();
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { throw NotHere(); }
    }

    public delegate void AndroidJavaRunnable();
}

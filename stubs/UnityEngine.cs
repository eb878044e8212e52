// A stand-in for the Unity engine and TextMeshPro, not the engine itself: only the members that src/
// calls, plus Engine, the GameObject constructor and Set for the host (example/). It loads scenes that
// the host builds in code and runs frames; it draws nothing, plays no sound (PlayOneShot writes the
// clip's name), and has no gravity and no collisions (the host sends the trigger messages).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        public static GameObject Instantiate(GameObject original) => Engine.Clone(original, null);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        /// <summary>
        /// Components on inactive descendants are included, while Unity's GetComponentsInChildren()
        /// leaves them out unless includeInactive is true.
        /// </summary>
        public T[] GetComponentsInChildren<T>() =>
            gameObject.Descendants().SelectMany(g => g.components.OfType<T>()).ToArray();

        public bool CompareTag(string tag) => gameObject.tag == tag;

        public void SendMessage(string methodName, object value) => gameObject.SendMessage(methodName, value);
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
    }

    public class Transform : Component
    {
        Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion rotation = Quaternion.identity;

        /// <summary>Setting it keeps the world position, as the engine does.</summary>
        public Transform parent
        {
            get => _parent;
            set
            {
                var world = position;
                if (_parent == null) Engine.Roots.Remove(gameObject); else _parent.children.Remove(this);
                _parent = value;
                // A null parent throws here; Unity accepts null and moves the object to the scene
                // root.
                value.children.Add(this);
                position = world;
            }
        }

        public Vector3 position
        {
            // Only the parents' offsets are added: parent rotation and scale are ignored, unlike
            // Unity, where the parent's rotation and scale apply to the child's world position.
            get => _parent == null ? localPosition : _parent.position + localPosition;
            set => localPosition = _parent == null ? value : value - _parent.position;
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();
        bool active = true;

        /// <summary>A new object is in the scene; a prefab stays out of it until instantiated.</summary>
        public GameObject(string name, bool prefab = false)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            if (!prefab) Engine.Roots.Add(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        internal Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) => active = value;

        /// <summary>
        /// Only the whole name is compared; Unity's Find also accepts a hierarchy path with
        /// slashes.
        /// </summary>
        public static GameObject Find(string name) =>
            Engine.Objects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);

        public void SendMessage(string methodName, object value)
        {
            foreach (var b in components.OfType<MonoBehaviour>().ToList())
                b.GetType().GetMethod(methodName, Engine.Flags)?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, new[] { value }, null);
        }

        internal IEnumerable<GameObject> Descendants() =>
            transform.children.ToList().SelectMany(c => c.gameObject.Descendants()).Prepend(this);
    }

    /// <summary>The host's side of the stand-in: scenes, frames and serialized fields.</summary>
    public static class Engine
    {
        internal const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        internal static readonly List<GameObject> Roots = new List<GameObject>();
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static string pending;

        public static string Scene { get; private set; }

        public static void Register(string scene, Action build) => builders[scene] = build;

        /// <summary>Drops the scene's objects and builds the named scene with its registered builder.</summary>
        public static void Load(string scene)
        {
            Console.WriteLine($"[scene] {scene}");
            Roots.Clear();
            pending = null;
            Scene = scene;
            builders[scene]();
        }

        /// <summary>Every object of the scene, active or not; prefabs are not in it.</summary>
        public static IEnumerable<GameObject> Objects() => Roots.ToList().SelectMany(r => r.Descendants());

        public static void Step(float dt)
        {
            Time.deltaTime = dt;
            Time.time += dt;
            var live = Objects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).ToList();
            // Every MonoBehaviour on an active object is called, even one whose enabled is false,
            // whereas Unity does not call Start or the update methods on disabled behaviours;
            // Awake and OnEnable are never called in this stub.
            var scripts = live.OfType<MonoBehaviour>().ToList();
            foreach (var s in scripts.Where(s => !s.started))
            {
                s.started = true;
                Call(s, "Start");
            }
            // FixedUpdate runs exactly once per step here, while Unity runs it on its own fixed
            // timestep, zero or more times per frame.
            foreach (var s in scripts) Call(s, "FixedUpdate");
            foreach (var b in live.OfType<Rigidbody2D>().Where(b => b.simulated && !b.isKinematic))
                b.transform.position += (Vector3)(b.velocity * dt);
            foreach (var s in scripts) Call(s, "Update");
            foreach (var s in scripts) Call(s, "LateUpdate");
            Input.ButtonsDown.Clear();
            if (pending != null) Load(pending);
        }

        static void Call(MonoBehaviour s, string method) =>
            s.GetType().GetMethod(method, Flags, Type.EmptyTypes)?.Invoke(s, BindingFlags.DoNotWrapExceptions, null, null, null);

        /// <summary>Copies the object, its children and their components' serialized fields.</summary>
        internal static GameObject Clone(GameObject original, Transform parent)
        {
            var copy = new GameObject(parent == null ? original.name + "(Clone)" : original.name) { tag = original.tag };
            if (parent != null) copy.transform.parent = parent;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.rotation = original.transform.rotation;
            copy.SetActive(original.activeSelf);
            foreach (var c in original.components.Where(c => !(c is Transform)))
            {
                var n = copy.AddComponent(c.GetType());
                for (var t = c.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (var f in t.GetFields(Flags | BindingFlags.DeclaredOnly).Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField))))
                        f.SetValue(n, f.GetValue(c));
            }
            foreach (var child in original.transform.children) Clone(child.gameObject, copy.transform);
            return copy;
        }

        /// <summary>Sets a serialized field by name, as the engine fills it from the scene.</summary>
        public static T Set<T>(this T target, string field, object value) where T : Object
        {
            target.GetType().GetField(field, Flags).SetValue(target, value);
            return target;
        }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static Vector2 zero => new Vector2(0, 0);
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public override string ToString() => $"({x:F2}, {y:F2})";
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
        public Vector3 normalized => magnitude > 0 ? this * (1 / magnitude) : zero;
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public static Quaternion identity => new Quaternion { w = 1 };

        /// <summary>Rotates z degrees about z, then x about x, then y about y.</summary>
        public static Quaternion Euler(float x, float y, float z)
        {
            float h = MathF.PI / 360;
            float cx = MathF.Cos(x * h), sx = MathF.Sin(x * h), cy = MathF.Cos(y * h), sy = MathF.Sin(y * h);
            float cz = MathF.Cos(z * h), sz = MathF.Sin(z * h);
            return new Quaternion
            {
                x = sx * cy * cz + cx * sy * sz,
                y = cx * sy * cz - sx * cy * sz,
                z = cx * cy * sz - sx * sy * cz,
                w = cx * cy * cz + sx * sy * sz,
            };
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);
        public static float Sin(float f) => MathF.Sin(f);
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
    }

    public static class Time
    {
        public static float deltaTime, time;
    }

    /// <summary>The host sets the axes and the buttons pressed in this frame.</summary>
    public static class Input
    {
        public static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();
        public static readonly HashSet<string> ButtonsDown = new HashSet<string>();

        public static float GetAxis(string axisName) => Axes.TryGetValue(axisName, out var v) ? v : 0;
        public static bool GetButtonDown(string buttonName) => ButtonsDown.Contains(buttonName);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public enum SystemLanguage { English, Japanese, Unknown }

    public static class Application
    {
        /// <summary>
        /// Only Japanese and English are told apart here; any other culture gives Unknown, where
        /// Unity would report that language, e.g. French.
        /// </summary>
        public static SystemLanguage systemLanguage => CultureInfo.CurrentUICulture.TwoLetterISOLanguageName switch
        {
            "ja" => SystemLanguage.Japanese,
            "en" => SystemLanguage.English,
            _ => SystemLanguage.Unknown,
        };
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        public bool isKinematic, freezeRotation, simulated = true;

        /// <summary>Mass 1: the force acts for this frame's time.</summary>
        public void AddForce(Vector2 force) => velocity += force * Time.deltaTime;
        public void AddTorque(float torque) => angularVelocity += torque * Time.deltaTime;
    }

    public class Collider2D : Behaviour { }

    public struct JointAngleLimits2D
    {
        public float min, max;
    }

    public class HingeJoint2D : Component
    {
        public JointAngleLimits2D limits;
    }

    public class Sprite : Object { }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public Color color = new Color(1, 1, 1, 1);
    }

    public class AudioClip : Object { }

    public class AudioSource : Component
    {
        public void PlayOneShot(AudioClip clip) => Console.WriteLine($"[sound] {clip?.name}");
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        /// <summary>
        /// The required type is ignored and AddComponent adds nothing else, while Unity adds the
        /// required component automatically.
        /// </summary>
        public RequireComponent(Type type) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Loads at the end of the frame.</summary>
        public static void LoadScene(string sceneName) => Engine.pending = sceneName;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Component
    {
        public string text = "";
        public UnityEngine.Color color = new UnityEngine.Color(1, 1, 1, 1);
    }
}

// Stand-in for the Unity engine: only the members that the game's scripts call, with the plain
// behaviour they rely on. Engine.Step plays one frame; nothing here renders, plays sound or
// simulates physics beyond boxes that overlap and a raycast against them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        public static implicit operator bool(Object o)
        {
            return o != null;
        }
    }

    public class GameObject : Object
    {
        /// <summary>
        /// Any string is accepted here; Unity throws when a tag that the project does not define is
        /// assigned.
        /// </summary>
        public string tag = "Untagged";
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();
        bool activeSelf = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public Rigidbody rigidbody
        {
            get { return GetComponent<Rigidbody>(); }
        }

        public void SetActive(bool value)
        {
            // Only sets the flag; Unity also runs OnEnable or OnDisable at once, and Awake on the
            // first activation.
            activeSelf = value;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        /// <summary>
        /// Components without the method are skipped, and nothing is logged when none has it;
        /// Unity's SendMessage logs an error when no receiver is found.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (Component component in components.ToList())
            {
                Engine.Call(component, methodName, value);
            }
        }

        /// <summary>
        /// A path such as "Cars/truck1" names the object and, from right to left, its parents.
        /// </summary>
        public static GameObject Find(string path)
        {
            string[] names = path.Split('/');
            return Engine.objects.FirstOrDefault(o => o.activeInHierarchy && Matches(o.transform, names, names.Length - 1));
        }

        static bool Matches(Transform t, string[] names, int i)
        {
            return t != null && t.name == names[i] && (i == 0 || Matches(t.parent, names, i - 1));
        }

        public static GameObject FindWithTag(string tag)
        {
            // A tag that is not defined gives null here, where Unity throws.
            return Engine.objects.FirstOrDefault(o => o.activeInHierarchy && o.tag == tag);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return FindWithTag(tag);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public override string name
        {
            get { return gameObject.name; }
        }

        public string tag
        {
            get { return gameObject.tag; }
        }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public Rigidbody rigidbody
        {
            get { return GetComponent<Rigidbody>(); }
        }

        public Animation animation
        {
            get { return GetComponent<Animation>(); }
        }

        public AudioSource audio
        {
            get { return GetComponent<AudioSource>(); }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field: changing it calls no OnEnable or OnDisable, as Unity's enabled property
        /// does.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public void StartCoroutine(IEnumerator routine)
        {
            Engine.Run(this, routine);
        }

        public void StartCoroutine(string methodName, object value = null)
        {
            StartCoroutine((IEnumerator)Engine.Call(this, methodName, value));
        }

        public void StopAllCoroutines()
        {
            Engine.routines.RemoveAll(r => r.owner == this);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }

    /// <summary>
    /// Holds a local pose under its parent; the world pose follows the parent's position and
    /// rotation (a parent's scale is not passed on).
    /// </summary>
    public class Transform : Component
    {
        Transform parentTransform;
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        /// <summary>
        /// Setting the parent keeps the world pose, as in the engine.
        /// </summary>
        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                Vector3 p = position;
                Quaternion r = rotation;
                parentTransform = value;
                position = p;
                rotation = r;
            }
        }

        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + parent.rotation * localPosition; }
            set { localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position); }
        }

        public Quaternion rotation
        {
            get { return parent == null ? localRotation : parent.rotation * localRotation; }
            set { localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
        }

        public void Rotate(float x, float y, float z)
        {
            localRotation = localRotation * Quaternion.Euler(x, y, z);
        }

        public Vector3 TransformDirection(Vector3 direction)
        {
            return rotation * direction;
        }
    }

    /// <summary>
    /// The stand-in's own part, not the engine's API: the scene's objects and the step that plays
    /// one frame of them.
    /// </summary>
    public static class Engine
    {
        public static readonly List<GameObject> objects = new List<GameObject>();
        public static float deltaTime = 0.02f;
        internal static readonly List<Routine> routines = new List<Routine>();
        static HashSet<(BoxCollider, BoxCollider)> touching = new HashSet<(BoxCollider, BoxCollider)>();

        public static void Reset()
        {
            objects.Clear();
            routines.Clear();
            touching.Clear();
            Time.time = 0;
        }

        /// <summary>
        /// One frame: Awake for new behaviours, Start before a first Update, Update, coroutines
        /// whose wait is over, OnCollisionEnter for boxes that begin to overlap, one OnGUI pass.
        /// The input set for this step is cleared at its end.
        /// </summary>
        public static void Step()
        {
            Time.time += deltaTime;
            List<MonoBehaviour> behaviours = objects.SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();
            // Awake waits for the next step here, while Unity runs it inside AddComponent or the
            // GameObject constructor when the object is active.
            foreach (MonoBehaviour b in behaviours.Where(b => !b.awoken && b.gameObject.activeInHierarchy))
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            foreach (MonoBehaviour b in behaviours.Where(b => b.awoken && !b.started && Alive(b)))
            {
                b.started = true;
                Call(b, "Start");
            }
            foreach (MonoBehaviour b in behaviours.Where(b => b.started && Alive(b)))
            {
                Call(b, "Update");
            }
            // A routine started during this step's Updates that yields null or a zero wait is
            // advanced again here, in the same step; Unity resumes it in the next frame.
            foreach (Routine r in routines.ToList())
            {
                if (routines.Contains(r) && Time.time >= r.resumeAt - 0.001f)
                {
                    Advance(r);
                }
            }
            Collide();
            GUI.drawn.Clear();
            // One OnGUI call per behaviour per step; Unity calls OnGUI once for each GUI event,
            // several times a frame.
            foreach (MonoBehaviour b in behaviours.Where(b => b.started && Alive(b)))
            {
                Call(b, "OnGUI");
            }
            Input.mouseDown = Input.mouseUp = false;
            Input.key = KeyCode.None;
        }

        static bool Alive(Behaviour b)
        {
            return b.enabled && b.gameObject.activeInHierarchy;
        }

        /// <summary>
        /// Calls the named method, public or not, with the value converted to its one parameter;
        /// an exception it throws is printed, as the engine logs it, and null is returned.
        /// </summary>
        internal static object Call(object target, string methodName, object value = null)
        {
            MethodInfo method = target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method == null)
            {
                return null;
            }
            ParameterInfo[] parameters = method.GetParameters();
            try
            {
                return method.Invoke(target, parameters.Length == 0 ? null : new[] { Convert.ChangeType(value, parameters[0].ParameterType) });
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine(e.InnerException);
                return null;
            }
        }

        /// <summary>
        /// The enabled boxes of active objects.
        /// </summary>
        internal static IEnumerable<BoxCollider> Boxes()
        {
            return objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<BoxCollider>().Where(b => b.enabled);
        }

        internal static void Run(MonoBehaviour owner, IEnumerator routine)
        {
            Routine r = new Routine { owner = owner, routine = routine };
            routines.Add(r);
            Advance(r);
        }

        static void Advance(Routine r)
        {
            try
            {
                if (r.routine.MoveNext())
                {
                    WaitForSeconds wait = r.routine.Current as WaitForSeconds;
                    r.resumeAt = Time.time + (wait == null ? 0 : wait.seconds);
                    return;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
            routines.Remove(r);
        }

        static void Collide()
        {
            List<BoxCollider> boxes = Boxes().ToList();
            HashSet<(BoxCollider, BoxCollider)> now = new HashSet<(BoxCollider, BoxCollider)>();
            // Only objects with a Rigidbody are tested as movers, and isKinematic is ignored;
            // Unity needs a non-kinematic body for OnCollisionEnter and pushes the bodies apart,
            // which never happens here.
            foreach (BoxCollider a in boxes.Where(b => b.rigidbody != null))
            {
                foreach (BoxCollider b in boxes)
                {
                    if (a.gameObject != b.gameObject && !now.Contains((b, a)) && a.Overlaps(b))
                    {
                        now.Add((a, b));
                        if (!touching.Contains((a, b)) && !touching.Contains((b, a)))
                        {
                            a.gameObject.SendMessage("OnCollisionEnter", new Collision { collider = b });
                            b.gameObject.SendMessage("OnCollisionEnter", new Collision { collider = a });
                        }
                    }
                }
            }
            touching = now;
        }
    }

    internal class Routine
    {
        public MonoBehaviour owner;
        public IEnumerator routine;
        public float resumeAt;
    }

    public class WaitForSeconds
    {
        public readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public struct Vector3
    {
        public float x, y, z;
        public static readonly Vector3 up = new Vector3(0, 1, 0);
        public static readonly Vector3 one = new Vector3(1, 1, 1);

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public float this[int i]
        {
            get { return i == 0 ? x : i == 1 ? y : z; }
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
        public static Vector3 operator *(Vector3 a, float f) { return new Vector3(a.x * f, a.y * f, a.z * f); }

        internal static Vector3 Cross(Vector3 a, Vector3 b)
        {
            return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        }

        public override string ToString()
        {
            return "(" + x.ToString("0.##") + ", " + y.ToString("0.##") + ", " + z.ToString("0.##") + ")";
        }
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public static readonly Quaternion identity = new Quaternion(0, 0, 0, 1);

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        /// <summary>
        /// Degrees, applied z first, then x, then y, as in the engine.
        /// </summary>
        public static Quaternion Euler(float x, float y, float z)
        {
            return Axis(y, Vector3.up) * Axis(x, new Vector3(1, 0, 0)) * Axis(z, new Vector3(0, 0, 1));
        }

        static Quaternion Axis(float degrees, Vector3 axis)
        {
            double half = degrees * Math.PI / 360;
            Vector3 v = axis * (float)Math.Sin(half);
            return new Quaternion(v.x, v.y, v.z, (float)Math.Cos(half));
        }

        public static Quaternion Inverse(Quaternion q)
        {
            return new Quaternion(-q.x, -q.y, -q.z, q.w);
        }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
                a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Vector3 u = new Vector3(q.x, q.y, q.z);
            Vector3 t = Vector3.Cross(u, v) * 2;
            return v + t * q.w + Vector3.Cross(u, t);
        }
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public override string ToString()
        {
            return "(" + x.ToString("0.##") + ", " + y.ToString("0.##") + ", " + width.ToString("0.##") + ", " + height.ToString("0.##") + ")";
        }
    }

    public struct Bounds
    {
        public Vector3 min, max;
    }

    public static class Time
    {
        /// <summary>
        /// Advanced only by Engine.Step, by a fixed 0.02 each time; Unity's Time.time is read-only
        /// and follows real frame times.
        /// </summary>
        public static float time;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 800x480, where Unity reports the real screen or window size.
        /// </summary>
        public static int width = 800, height = 480;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        /// <summary>
        /// Empty here; Unity draws the line in the editor's Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end)
        {
        }
    }

    public static class Application
    {
        public static event Action quitting;

        public static void Quit()
        {
            // Only raises quitting; Unity's Quit also shuts the player down.
            if (quitting != null)
            {
                quitting();
            }
        }
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
    }

    public class Collider : Behaviour
    {
    }

    /// <summary>
    /// An axis-aligned box of the given size around its transform's position.
    /// </summary>
    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        /// <summary>
        /// The box ignores the transform's rotation and scale and has no centre offset, where
        /// Unity's box collider turns and scales with its transform.
        /// </summary>
        Vector3 min
        {
            get { return transform.position - size * 0.5f; }
        }

        Vector3 max
        {
            get { return transform.position + size * 0.5f; }
        }

        internal bool Overlaps(BoxCollider other)
        {
            Vector3 a = min, b = max, c = other.min, d = other.max;
            return a.x < d.x && b.x > c.x && a.y < d.y && b.y > c.y && a.z < d.z && b.z > c.z;
        }

        /// <summary>
        /// How far along the ray it enters the box, or -1 when the ray misses it or starts inside.
        /// </summary>
        internal float Enter(Vector3 origin, Vector3 direction)
        {
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(direction[i]) < 1e-6f)
                {
                    if (origin[i] < min[i] || origin[i] > max[i])
                    {
                        return -1;
                    }
                    continue;
                }
                float t1 = (min[i] - origin[i]) / direction[i], t2 = (max[i] - origin[i]) / direction[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return near >= 0 && near <= far ? near : -1;
        }
    }

    public class Collision
    {
        public Collider collider;

        public GameObject gameObject
        {
            get { return collider.gameObject; }
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
    }

    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance)
        {
            hit = new RaycastHit();
            foreach (BoxCollider box in Engine.Boxes())
            {
                float t = box.Enter(origin, direction);
                if (t >= 0 && t <= distance)
                {
                    distance = t;
                    hit.collider = box;
                    hit.point = origin + direction * t;
                }
            }
            return hit.collider != null;
        }
    }

    public enum KeyCode
    {
        None,
        Escape,
    }

    /// <summary>
    /// mouseDown, mouseUp and key are set by the stand-in's caller for one step.
    /// </summary>
    public static class Input
    {
        public static Vector3 mousePosition;
        public static bool mouseDown, mouseUp;
        public static KeyCode key;

        /// <summary>
        /// The button number is ignored, where Unity tells buttons 0, 1 and 2 apart.
        /// </summary>
        public static bool GetMouseButtonDown(int button)
        {
            return mouseDown;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return mouseUp;
        }

        public static bool GetKeyDown(KeyCode code)
        {
            return key == code;
        }
    }

    /// <summary>
    /// Draws nothing: drawn keeps a line for each draw of the last OnGUI pass.
    /// </summary>
    public static class GUI
    {
        public static int depth;
        /// <summary>
        /// Null until a script sets it, so Button cannot run before then; Unity's GUI.skin gives
        /// the built-in skin by default.
        /// </summary>
        public static GUISkin skin;
        public static readonly List<string> drawn = new List<string>();

        public static bool Button(Rect position, string text)
        {
            drawn.Add("Button " + position + " " + skin.name);
            float x = Input.mousePosition.x, y = Screen.height - Input.mousePosition.y;
            // True in the step the mouse goes down inside the rectangle; Unity's GUI.Button
            // reports the click when the mouse is released over it.
            return Input.mouseDown && x >= position.x && x <= position.x + position.width && y >= position.y && y <= position.y + position.height;
        }

        public static void Label(Rect position, string text)
        {
            drawn.Add("Label " + position + " " + text);
        }

        public static void DrawTexture(Rect position, Texture2D image)
        {
            drawn.Add("Texture " + position + " " + image.name);
        }

        public static void DrawTextureWithTexCoords(Rect position, Texture2D image, Rect texCoords)
        {
            drawn.Add("Texture " + position + " " + image.name + " coords " + texCoords);
        }
    }

    public class Texture2D : Object
    {
        public int width, height;
    }

    public class Sprite : Object
    {
        public Texture2D texture;
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public class GUIStyleState
    {
        public Texture2D background;
    }

    public class GUIStyle
    {
        public GUIStyleState active = new GUIStyleState();
        public int fontSize;
    }

    public class GUISkin : Object
    {
        public GUIStyle button = new GUIStyle(), label = new GUIStyle();
    }

    /// <summary>
    /// Reads Resources/ beside the program: a .png as a Texture2D, or a Sprite or GUISkin when
    /// that type is asked for; a .guiskin (a PNG) as a GUISkin whose styles use it as background;
    /// a .wav as an AudioClip. A path with no file gives null.
    /// </summary>
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            // The cast throws when the file yields another type; Unity's Load<T> gives null for an
            // asset that is not a T.
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type type = null)
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            string file = Path.GetFileName(path) == "" || !Directory.Exists(folder) ? null : Directory.GetFiles(folder, Path.GetFileName(path) + ".*").FirstOrDefault();
            if (file == null)
            {
                return null;
            }
            byte[] data = File.ReadAllBytes(file);
            if (file.EndsWith(".wav"))
            {
                return new AudioClip { name = path, length = BitConverter.ToInt32(data, 40) / (float)BitConverter.ToInt32(data, 28) };
            }
            Texture2D texture = new Texture2D { name = path, width = BigEndian(data, 16), height = BigEndian(data, 20) };
            if (type == typeof(Sprite))
            {
                return new Sprite { name = path, texture = texture };
            }
            if (type == typeof(GUISkin) || file.EndsWith(".guiskin"))
            {
                GUISkin skin = new GUISkin { name = path };
                skin.button.active.background = skin.label.active.background = texture;
                return skin;
            }
            return texture;
        }

        static int BigEndian(byte[] data, int at)
        {
            return data[at] << 24 | data[at + 1] << 16 | data[at + 2] << 8 | data[at + 3];
        }
    }

    public enum QueueMode
    {
        PlayNow,
    }

    public class AnimationState
    {
        public float speed = 1, time, length;
    }

    /// <summary>
    /// Clips are names with a length, the first added being the default; playing one is logged.
    /// </summary>
    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        string defaultClip;
        public string playing;

        public AnimationState this[string name]
        {
            // An unknown name throws KeyNotFoundException here, and in Play too; Unity's indexer
            // gives null, and Play(name) gives false.
            get { return states[name]; }
        }

        public void AddClip(string name, float length)
        {
            states[name] = new AnimationState { length = length };
            defaultClip = defaultClip ?? name;
        }

        public bool Play()
        {
            return Play(defaultClip);
        }

        public bool Play(string name)
        {
            playing = name;
            Debug.Log(gameObject.name + " plays " + name + (states[name].speed < 0 ? " backwards" : ""));
            return true;
        }

        public AnimationState PlayQueued(string name, QueueMode mode)
        {
            Play(name);
            return states[name];
        }
    }

    public enum AudioRolloffMode
    {
        Linear,
    }

    /// <summary>
    /// Plays nothing: isPlaying holds until the clip's length has passed, or until Stop when
    /// looping.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public AudioRolloffMode rolloffMode;
        bool playing;
        float startedAt;

        public bool isPlaying
        {
            get { return playing && clip != null && (loop || Time.time < startedAt + clip.length); }
        }

        public void Play()
        {
            playing = true;
            startedAt = Time.time;
        }

        public void Stop()
        {
            playing = false;
        }
    }

    /// <summary>
    /// Orthographic, looking along +z from its position.
    /// </summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        /// <summary>
        /// Always orthographic and blind to the camera's rotation; a Unity camera is perspective
        /// unless set otherwise.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            float aspect = (float)Screen.width / Screen.height;
            return new Vector3(c.x + (position.x / Screen.width * 2 - 1) * orthographicSize * aspect, c.y + (position.y / Screen.height * 2 - 1) * orthographicSize, c.z + position.z);
        }
    }

    /// <summary>
    /// The sprite's pixels at 100 to the world unit, centred on its transform.
    /// </summary>
    public class SpriteRenderer : Component
    {
        public Sprite sprite;

        public Bounds bounds
        {
            get
            {
                // Ignores the transform's scale and rotation and the sprite's pivot and
                // pixels-per-unit setting, all of which Unity's bounds take in.
                Vector3 half = new Vector3(sprite.texture.width, sprite.texture.height, 0) * 0.005f;
                return new Bounds { min = transform.position - half, max = transform.position + half };
            }
        }
    }
}

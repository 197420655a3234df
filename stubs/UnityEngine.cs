// Stand-in for the Unity engine (UnityEngine), its player loop (Player) and its Android bridge:
// only the members that src/ and the example call. Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using StbImageWriteSharp;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        internal bool destroyed;
        public virtual string name { get => objectName; set => objectName = value; }
        /// <summary>
        /// Only this conversion treats a destroyed object as missing. Unity also overloads ==, but
        /// here obj == null stays false after Destroy.
        /// </summary>
        public static implicit operator bool(Object o) => o is not null && !o.destroyed;
        public static void Destroy(Object obj) { if (obj is not null) Player.destroyQueue.Add(obj); }
        /// <summary>
        /// Only a GameObject can be copied here; any other argument throws InvalidCastException,
        /// while Unity also instantiates components and other objects.
        /// </summary>
        public static Object Instantiate(Object original, Transform parent) => Player.Clone((GameObject)original, parent);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public bool activeSelf { get; internal set; } = true;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            // Of the listed types only RectTransform is honored, while Unity adds a component for
            // each listed type.
            Attach(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            Player.roots.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public bool activeInHierarchy => activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            activeSelf = value;
            // Deactivating calls no OnDisable, which Unity would call.
            if (!was && activeInHierarchy) Player.Enable(this);
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component
        {
            var component = (T)Attach(Activator.CreateInstance<T>());
            // Unity calls Awake before OnEnable; this stub calls no Awake.
            if (activeInHierarchy) Player.Call(component, "OnEnable");
            return component;
        }

        internal Component Attach(Component component)
        {
            component.owner = this;
            components.Add(component);
            return component;
        }

        /// <summary>
        /// Only an exact name among active objects matches, while Unity also accepts a path with
        /// slashes.
        /// </summary>
        public static GameObject Find(string name) => Player.ActiveObjects().FirstOrDefault(o => o.name == name);
    }

    public class Component : Object
    {
        internal GameObject owner;
        public GameObject gameObject => owner;
        public Transform transform => owner.transform;
        public override string name { get => owner.name; set => owner.name = value; }
        public T GetComponent<T>() => owner.GetComponent<T>();
        public T[] GetComponents<T>() => owner.components.OfType<T>().ToArray();

        public T GetComponentInParent<T>()
        {
            var found = GetComponent<T>();
            return found != null || transform.parent == null ? found : transform.parent.GetComponentInParent<T>();
        }

        public T[] GetComponentsInChildren<T>() => Player.Tree(owner, true).SelectMany(o => o.components.OfType<T>()).ToArray();
    }

    public class Behaviour : Component
    {
        internal bool started;
    }

    public class MonoBehaviour : Behaviour
    {
        public void StartCoroutine(IEnumerator routine) => Player.Resume(this, routine);
        public void StartCoroutine(string methodName) => StartCoroutine((IEnumerator)Player.Call(this, methodName));
        public void Invoke(string methodName, float time) => Player.invokes.Add((this, methodName, Time.now + time));
    }

    public class Transform : Component, IEnumerable
    {
        Transform parentTransform;
        readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get => parentTransform;
            // Unlike Unity's parent setter, which keeps the world position, this one leaves local
            // position, rotation and scale as they are.
            set
            {
                if (parentTransform != null) parentTransform.children.Remove(this);
                else Player.roots.Remove(gameObject);
                parentTransform = value;
                if (value != null) value.children.Add(this);
                else Player.roots.Add(gameObject);
            }
        }

        public int childCount => children.Count;
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
        public void DetachChildren() { foreach (var child in children.ToArray()) child.parent = null; }
        /// <summary>
        /// A root has no parent here, so this throws for it; Unity gives a root's index among the
        /// scene's roots.
        /// </summary>
        public int GetSiblingIndex() => parent.children.IndexOf(this);

        public void SetSiblingIndex(int index)
        {
            var siblings = parent.children;
            siblings.Remove(this);
            siblings.Insert(Math.Min(index, siblings.Count), this);
        }

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        Quaternion rotation => parent == null ? localRotation : parent.rotation * localRotation;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 forward => rotation * Vector3.forward;

        public void Rotate(Vector3 eulers, Space relativeTo) => localRotation =
            Quaternion.Inverse(parent == null ? Quaternion.identity : parent.rotation) * Quaternion.Euler(eulers.x, eulers.y, eulers.z) * rotation;
    }

    public class RectTransform : Transform { }

    public class ScriptableObject : Object { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName;
        public string menuName;
    }

    public enum Space { World }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 right => new Vector3(1, 0, 0);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);
        public static Vector3 operator *(Vector3 v, float f) => new Vector3(v.x * f, v.y * f, v.z * f);
        public override string ToString() => FormattableString.Invariant($"({x:0.#}, {y:0.#}, {z:0.#})");
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            var p = q * new Quaternion(v.x, v.y, v.z, 0) * Inverse(q);
            return new Vector3(p.x, p.y, p.z);
        }

        /// <summary>
        /// The conjugate, which equals Unity's inverse only for unit quaternions.
        /// </summary>
        public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

        /// <summary>Turns about z, then x, then y.</summary>
        public static Quaternion Euler(float x, float y, float z) => About(0, 1, 0, y) * About(1, 0, 0, x) * About(0, 0, 1, z);

        static Quaternion About(float ax, float ay, float az, float degrees)
        {
            float s = (float)Math.Sin(degrees * Math.PI / 360);
            return new Quaternion(ax * s, ay * s, az * s, (float)Math.Cos(degrees * Math.PI / 360));
        }

        public Vector3 eulerAngles => new Vector3(
            Degrees(Math.Asin(Math.Clamp(-2 * (y * z - w * x), -1, 1))),
            Degrees(Math.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y))),
            Degrees(Math.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z))));

        static float Degrees(double radians) => (float)((radians * 180 / Math.PI + 360) % 360);
    }

    public struct Color
    {
        public float r, g, b, a;
        public static Color white => new Color { r = 1, g = 1, b = 1, a = 1 };
    }

    public struct Rect
    {
        /// <summary>
        /// All four values are dropped, while Unity's Rect keeps them.
        /// </summary>
        public Rect(float x, float y, float width, float height) { }
    }

    public static class Time
    {
        /// <summary>
        /// Fixed at 1/30 s, unlike Unity's measured frame time.
        /// </summary>
        public static float deltaTime => 1f / 30;
        internal static double now => Player.frames / 30.0;
    }

    public enum ScreenOrientation { Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight }

    public static class Screen
    {
        static ScreenOrientation current = ScreenOrientation.Portrait;
        /// <summary>
        /// Fixed sizes that do not swap when the orientation turns, unlike Unity's.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;

        public static ScreenOrientation orientation
        {
            get => current;
            set
            {
                if (value == current) return;
                current = value;
                Player.Broadcast("OnRectTransformDimensionsChange");
            }
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class Application
    {
        public static string persistentDataPath;
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame { }

    public class AsyncOperation
    {
        public bool isDone { get; internal set; }
    }

    public class AssetBundle : Object
    {
        GameObject holder;

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            // Unity reads a binary bundle asynchronously. Here the file is text, a UnityFS line
            // and then one asset name per line, and the request is finished on return.
            var lines = File.Exists(path) ? File.ReadAllLines(path) : new string[0];
            AssetBundle bundle = null;
            if (lines.Length > 0 && lines[0] == "UnityFS")
            {
                bundle = new AssetBundle { name = Path.GetFileNameWithoutExtension(path), holder = new GameObject("AssetBundle") };
                bundle.holder.SetActive(false);
                foreach (var asset in lines.Skip(1).Select(l => l.Trim()).Where(l => l != ""))
                {
                    var o = new GameObject(asset);
                    o.AddComponent<Renderer>();
                    o.transform.parent = bundle.holder.transform;
                }
            }
            return new AssetBundleCreateRequest { assetBundle = bundle, isDone = true };
        }

        public AssetBundleRequest LoadAllAssetsAsync<T>() => new AssetBundleRequest
        {
            allAssets = holder.transform.Cast<Transform>().Select(t => (Object)t.gameObject).Where(o => o is T).ToArray(),
            isDone = true,
        };

        public void Unload(bool unloadAllLoadedObjects) => Destroy(holder);
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object[] allAssets { get; internal set; }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public enum TextureFormat { RGB24 }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { this.width = width; this.height = height; }

        /// <summary>
        /// Copies nothing, so the texture holds no pixels.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }

        public byte[] EncodeToJPG()
        {
            var jpeg = new MemoryStream();
            // Encodes an all-black image of the texture's size at quality 75, whatever was
            // rendered.
            new ImageWriter().WriteJpg(new byte[width * height * 3], width, height, ColorComponents.RedGreenBlue, jpeg, 75);
            return jpeg.ToArray();
        }
    }

    public enum RenderTextureFormat { ARGB32 }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth) { }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Never null, unlike Unity, which gives null for an unknown shader name.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Texture mainTexture;
        public Material(Shader shader) { name = shader.name; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
    }

    public class Camera : Behaviour
    {
        public RenderTexture targetTexture;
        public float aspect;
        /// <summary>
        /// The first active Camera in tree order, while Unity picks the first enabled camera tagged
        /// MainCamera.
        /// </summary>
        public static Camera main => Player.ActiveObjects().Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        public void Render() { }
    }

    public class Animator : Behaviour
    {
        readonly SortedDictionary<string, bool> parameters = new SortedDictionary<string, bool>();
        public void SetBool(string name, bool value) => parameters[name] = value;
        /// <summary>
        /// The trigger stays true until ResetTrigger, while Unity clears a trigger once a
        /// transition consumes it.
        /// </summary>
        public void SetTrigger(string name) => parameters[name] = true;
        public void ResetTrigger(string name) => parameters[name] = false;
        public override string ToString() => "animator" + string.Concat(parameters.Select(p => " " + p.Key + "=" + p.Value));
    }

    /// <summary>Logs each call; what it returns is a new stand-in object named after the call.</summary>
    public class AndroidJavaObject
    {
        protected string name;
        protected AndroidJavaObject() { }
        public AndroidJavaObject(string className, params object[] args) { name = className; Result<string>("new " + className, args); }
        public void Call(string methodName, params object[] args) => Call<AndroidJavaObject>(methodName, args);
        public T Call<T>(string methodName, params object[] args) => Result<T>(name + "." + methodName, args);
        public void CallStatic(string methodName, params object[] args) => Call(methodName, args);
        public T CallStatic<T>(string methodName, params object[] args) => Call<T>(methodName, args);
        public T GetStatic<T>(string fieldName) => Result<T>(name + "." + fieldName, null);
        public override string ToString() => name;

        static T Result<T>(string call, object[] args)
        {
            if (args != null) call += "(" + string.Join(", ", args.Select(a => a is string[] list ? "[" + string.Join(", ", list) + "]" : a?.ToString() ?? "null")) + ")";
            Debug.Log("Android: " + call);
            return (T)(typeof(T) == typeof(string) ? call : (object)new AndroidJavaObject { name = call });
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { name = className; }
    }

    /// <summary>The player loop: the scene's roots, frames of 1/30 s, coroutines, Invoke and Destroy.</summary>
    public static class Player
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<(MonoBehaviour owner, string method, double time)> invokes = new List<(MonoBehaviour, string, double)>();
        static readonly List<(MonoBehaviour owner, IEnumerator body, Func<bool> ready)> routines = new List<(MonoBehaviour, IEnumerator, Func<bool>)>();
        internal static long frames;

        public static IEnumerable<GameObject> Roots => roots.ToArray();
        public static IEnumerable<GameObject> ActiveObjects() => roots.ToArray().Where(r => r.activeSelf).SelectMany(r => Tree(r, true));

        internal static IEnumerable<GameObject> Tree(GameObject root, bool activeOnly)
        {
            yield return root;
            foreach (Transform child in root.transform)
                if (!activeOnly || child.gameObject.activeSelf)
                    foreach (var o in Tree(child.gameObject, activeOnly)) yield return o;
        }

        static List<Behaviour> Behaviours() => ActiveObjects().SelectMany(o => o.components.OfType<Behaviour>()).ToList();

        internal static object Call(object target, string method) => target.GetType()
            .GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)?.Invoke(target, null);

        internal static void Broadcast(string method) { foreach (var b in Behaviours()) Call(b, method); }

        internal static void Enable(GameObject root)
        {
            foreach (var o in Tree(root, true).ToList())
                foreach (var b in o.components.OfType<Behaviour>().ToList()) Call(b, "OnEnable");
        }

        internal static void Resume(MonoBehaviour owner, IEnumerator body)
        {
            try { if (!body.MoveNext()) return; }
            catch (Exception e) { Debug.LogError(e.Message); return; }
            long frame = frames;
            double start = Time.now;
            Func<bool> ready = body.Current switch
            {
                WaitForSeconds wait => () => Time.now >= start + wait.seconds - 1e-4,
                WaitForEndOfFrame => null,
                AsyncOperation operation => () => operation.isDone,
                _ => () => frames > frame,
            };
            routines.Add((owner, body, ready));
        }

        static void Step(bool endOfFrame)
        {
            foreach (var routine in routines.Where(r => (r.ready == null) == endOfFrame).ToList())
            {
                // A coroutine stops here only when its owner is destroyed; Unity also stops it
                // when the object is deactivated.
                if (routine.owner && !endOfFrame && !routine.ready()) continue;
                routines.Remove(routine);
                if (routine.owner) Resume(routine.owner, routine.body);
            }
        }

        /// <summary>Runs one frame, with input at its start.</summary>
        public static void Frame(Action input = null)
        {
            var began = DateTime.UtcNow;
            frames++;
            input?.Invoke();
            foreach (var b in Behaviours().Where(b => !b.started)) { b.started = true; Call(b, "Start"); }
            foreach (var b in Behaviours()) Call(b, "Update");
            foreach (var due in invokes.Where(i => Time.now >= i.time - 1e-4).ToList())
            {
                invokes.Remove(due);
                if (due.owner) Call(due.owner, due.method);
            }
            Step(false);
            Step(true);
            foreach (var o in destroyQueue.ToList()) Erase(o);
            destroyQueue.Clear();
            var rest = TimeSpan.FromSeconds(Time.deltaTime) - (DateTime.UtcNow - began);
            if (rest > TimeSpan.Zero) Thread.Sleep(rest);
        }

        static void Erase(Object o)
        {
            // No OnDisable or OnDestroy is called, unlike Unity.
            o.destroyed = true;
            if (o is not GameObject gameObject) return;
            gameObject.transform.parent = null;
            roots.Remove(gameObject);
            foreach (var each in Tree(gameObject, false))
            {
                each.destroyed = true;
                each.components.ForEach(c => c.destroyed = true);
            }
        }

        /// <summary>Copies public fields; references into the copy point at the copies; events are new.</summary>
        internal static GameObject Clone(GameObject original, Transform parent)
        {
            var copies = new Dictionary<Object, Object>();
            var copy = Copy(original, copies);
            copy.name += "(Clone)";
            foreach (var (from, to) in copies)
                foreach (var field in from.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                {
                    var value = field.GetValue(from);
                    if (value is Events.UnityEvent) value = Activator.CreateInstance(value.GetType());
                    else if (value is Object o && copies.TryGetValue(o, out var mapped)) value = mapped;
                    field.SetValue(to, value);
                }
            copy.transform.parent = parent;
            if (copy.activeInHierarchy) Enable(copy);
            return copy;
        }

        static GameObject Copy(GameObject original, Dictionary<Object, Object> copies)
        {
            var copy = new GameObject(original.name, original.transform.GetType());
            copy.activeSelf = original.activeSelf;
            copies[original] = copy;
            copies[original.transform] = copy.transform;
            foreach (var c in original.components.Skip(1)) copies[c] = copy.Attach((Component)Activator.CreateInstance(c.GetType()));
            foreach (Transform child in original.transform) Copy(child.gameObject, copies).transform.parent = copy.transform;
            return copy;
        }
    }
}

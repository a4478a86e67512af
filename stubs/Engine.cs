// Stand-in for the Unity engine: the members that the mod and the game stand-in call, in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// Takes only a GameObject, since a component fails the cast, and keeps that object alone,
        /// not its children; Unity takes either and keeps the whole hierarchy.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) => ((GameObject)target).kept = true;
    }

    public class GameObject : Object
    {
        internal bool kept;
        bool active = true;
        internal List<Component> components = new();

        public Transform transform { get; }

        // Every object gets a RectTransform, the one type that callers name.
        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            Engine.objects.Add(this);
            // The types argument is never read; Unity would add each listed component.
            transform = AddComponent<RectTransform>();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            (component as MonoBehaviour)?.Call("Awake");
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public void SetActive(bool value) => active = value;

        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        /// <summary>
        /// Inactive children are included, unlike Unity's default, which skips them.
        /// </summary>
        public T[] GetComponentsInChildren<T>() =>
                gameObject.components.OfType<T>().Concat(transform.children.SelectMany(c => c.GetComponentsInChildren<T>())).ToArray();
    }

    public class Transform : Component
    {
        internal List<Transform> children = new();
        public Transform parent { get; private set; }
        public Vector3 localPosition;
        public Vector3 localScale;
        public Quaternion rotation;

        public int childCount => children.Count;

        public Vector3 position
        {
            // Sums parent positions only; Unity also applies parent rotation and scale.
            get => (parent?.position ?? Vector3.zero) + localPosition;
            set => localPosition = value - (parent?.position ?? Vector3.zero);
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            var world = position;
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays) position = world;
        }

        public void SetSiblingIndex(int index)
        {
            parent.children.Remove(this);
            parent.children.Insert(index, this);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        internal void Call(string method) => Method(method)?.Invoke(this, null);

        MethodInfo Method(string name) => GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

        public void StartCoroutine(string methodName) => StartCoroutine((IEnumerator)Method(methodName).Invoke(this, null));

        // Runs to the first yield at once; Engine.Frame resumes it when due.
        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                var wait = (routine.Current as WaitForSeconds)?.seconds ?? Engine.FrameTime;
                Engine.routines.Add((this, routine, Engine.time + wait));
            }
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class WaitForEndOfFrame { }

    // Stand-in only: plays frames and starts fresh runs.
    public static class Engine
    {
        public const float FrameTime = 0.02f;
        internal static List<GameObject> objects = new();
        internal static List<(MonoBehaviour owner, IEnumerator routine, float due)> routines = new();
        internal static float time;

        public static void Reset()
        {
            objects.Clear();
            routines.Clear();
            AssetBundle.loaded.Clear();
            SceneManager.sceneLoaded = null;
        }

        public static void Frame(int count)
        {
            for (var i = 0; i < count; i++)
            {
                time += FrameTime;
                GUI.labels.Clear();
                Each(b =>
                {
                    if (!b.started)
                    {
                        b.started = true;
                        b.Call("Start");
                    }
                    b.Call("Update");
                });
                // FixedUpdate runs exactly once per frame, after Update; Unity runs it on its own
                // fixed step before Update.
                Each(b => b.Call("FixedUpdate"));
                foreach (var r in routines.ToArray())
                {
                    // The routine of an inactive owner stays queued and resumes when the owner is
                    // active again; Unity stops the coroutines of a deactivated object.
                    if (r.due <= time + 0.001f && r.owner.gameObject.activeInHierarchy && routines.Remove(r))
                    {
                        r.owner.StartCoroutine(r.routine);
                    }
                }
                Each(b => b.Call("OnGUI"));
            }
        }

        static void Each(Action<MonoBehaviour> call)
        {
            foreach (var g in objects.ToArray())
            {
                if (!objects.Contains(g) || !g.activeInHierarchy) continue;
                foreach (var b in g.components.OfType<MonoBehaviour>().ToArray())
                {
                    call(b);
                }
            }
        }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) => (this.x, this.y) = (x, y);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);

        public static Vector3 zero => default;
        public static Vector3 left => new Vector3(-1, 0, 0);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

        public static float Distance(Vector3 a, Vector3 b)
        {
            var d = a - b;
            return MathF.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
        }

        /// <summary>
        /// Prints the shortest form, such as (2, 5, 0); Unity rounds to a fixed number of decimals.
        /// </summary>
        public override string ToString() => FormattableString.Invariant($"({x}, {y}, {z})");
    }

    public struct Quaternion { }

    public struct Color
    {
        public float r, g, b, a;

        public static Color black => new Color { a = 1 };
        public static Color green => new Color { g = 1, a = 1 };
    }

    public struct Rect
    {
        public Rect(float x, float y, float width, float height) { }
    }

    public static class Resources
    {
        public static T[] FindObjectsOfTypeAll<T>() => Engine.objects.SelectMany(g => g.components).OfType<T>().ToArray();
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    // The stand-in's screen: the labels drawn in the last frame.
    public static class GUI
    {
        public static List<string> labels = new();

        public static void Label(Rect position, string text) => labels.Add(text);
    }

    public static class Application
    {
        public static string dataPath;
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, string> values = new();

        public static string GetString(string key, string defaultValue) => values.GetValueOrDefault(key, defaultValue);

        public static void SetString(string key, string value) => values[key] = value;

        public static void DeleteKey(string key) => values.Remove(key);

        /// <summary>
        /// Does nothing, so values live only in memory for the process; Unity writes them to disk.
        /// </summary>
        public static void Save() { }
    }

    // A level file stands in for a bundle holding one scene: a line per object, "name x y z [parent]".
    public class AssetBundle
    {
        internal static HashSet<string> loaded = new();
        string path;

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path) || !loaded.Add(path)) return null;
            var lines = File.ReadAllLines(path);
            SceneManager.builders[path] = () =>
            {
                var made = new Dictionary<string, Transform>();
                foreach (var line in lines)
                {
                    var f = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    var t = new GameObject(f[0]).transform;
                    if (f.Length > 4) t.SetParent(made[f[4]], false);
                    t.position = new Vector3(Number(f[1]), Number(f[2]), Number(f[3]));
                    made[f[0]] = t;
                }
            };
            return new AssetBundle { path = path };
        }

        static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

        public string[] GetAllScenePaths() => new[] { path };

        public void Unload(bool unloadAllLoadedObjects) => loaded.Remove(path);
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        public static Action<Scene, LoadSceneMode> sceneLoaded;

        // Stand-in only: how the host builds each of its scenes.
        public static Dictionary<string, Action> builders = new();
        static Scene active;

        public static Scene GetActiveScene() => active;

        public static void LoadScene(string name, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (mode == LoadSceneMode.Single)
            {
                Engine.objects.RemoveAll(g => !g.kept);
                Engine.routines.RemoveAll(r => !Engine.objects.Contains(r.owner.gameObject));
                active = new Scene { name = name };
            }
            // Builds the scene and raises sceneLoaded at once; Unity completes LoadScene on the
            // next frame.
            builders[name]();
            sceneLoaded?.Invoke(new Scene { name = name }, mode);
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        UnityAction calls;

        public void AddListener(UnityAction call) => calls += call;

        public void Invoke() => calls?.Invoke();
    }
}

namespace UnityEngine.UI
{
    public struct ColorBlock { }

    public class Button : MonoBehaviour
    {
        public UnityEvent onClick = new UnityEvent();
        public ColorBlock colors;
    }
}

namespace UnityEngine.EventSystems { }

namespace TMPro
{
    public class TMP_FontAsset : UnityEngine.Object { }

    public class TextMeshProUGUI : UnityEngine.MonoBehaviour
    {
        public string text;
        public TMP_FontAsset font;
        public float fontSize;
        public UnityEngine.Color color;
    }
}

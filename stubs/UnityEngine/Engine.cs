// A plain stand-in for the Unity engine: the frame loop that the host drives, time, input,
// scenes, the application, the screen, the log and resources. Nothing here is Unity's own code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    // The host's entry point: it registers scenes, runs frames and sends application events.
    public static class Engine
    {
        private const float FrameTime = 1 / 60f;

        // Layer names that LayerMask.NameToLayer looks up, set by the host.
        public static readonly string[] LayerNames = new string[32];

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<(MonoBehaviour target, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        internal static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        internal static string activeScene = "", pendingScene;
        internal static bool building;
        // Counts changes to the hierarchy, its components and their active state.
        internal static int changes;
        private static int _listedChanges = -1;
        private static List<Component> _components;
        private static readonly Dictionary<Type, object> _lists = new Dictionary<Type, object>();
        private static float _fixedTimeLeft;
        private static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();

        public static void RegisterScene(string name, Action build) => scenes.Add((name, build));

        // Marks an object built by a scene as a prefab: outside every scene, never found or updated.
        public static GameObject Prefab(GameObject go)
        {
            go.prefab = true;
            roots.Remove(go);
            changes++;
            return go;
        }

        // One frame of 1/60 s of unscaled time.
        public static void Frame()
        {
            Time.unscaledDeltaTime = FrameTime;
            Time.unscaledTime += FrameTime;
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.time += Time.deltaTime;
            RunStarts();

            // Each fixed step takes fixedDeltaTime of scaled time, so a higher time scale asks for more.
            _fixedTimeLeft += FrameTime;
            while (Time.timeScale > 0 && _fixedTimeLeft >= Time.fixedUnscaledDeltaTime)
            {
                _fixedTimeLeft -= Time.fixedUnscaledDeltaTime;
                SendAll("FixedUpdate");
                Physics2D.Step();
            }

            RunStarts();
            SendAll("Update");
            foreach (var invoke in invokes.Where(i => i.time <= Time.time).ToList())
            {
                invokes.Remove(invoke);
                if (invoke.target)
                    Send(invoke.target, invoke.method);
            }
            Animator.RunEvents();
            foreach (AudioSource source in All<AudioSource>())
                source.Advance(Time.unscaledDeltaTime);
            SendAll("LateUpdate");
            Input.EndFrame();
            if (pendingScene != null)
                LoadPendingScene();
        }

        public static void Quit() => SendAll("OnApplicationQuit", true);
        public static void Pause(bool pauseStatus) => SendAll("OnApplicationPause", true, pauseStatus);

        // Destroys everything and starts the clock again, for tests.
        public static void Reset()
        {
            foreach (GameObject root in roots.ToArray())
                root.DestroyTree();
            invokes.Clear();
            scenes.Clear();
            Animator.events.Clear();
            Physics2D.contacts.Clear();
            Input.touchList.Clear();
            Input.heldKeys.Clear();
            SceneManager.sceneLoaded = null;
            activeScene = "";
            pendingScene = null;
            _fixedTimeLeft = 0;
            Time.time = Time.unscaledTime = 0;
            Time.timeScale = 1;
        }

        private static void LoadPendingScene()
        {
            string name = pendingScene;
            pendingScene = null;
            foreach (GameObject root in roots.Where(r => !r.persistent).ToArray())
                root.DestroyTree();
            var kept = new HashSet<GameObject>(roots);
            activeScene = name;
            building = true;
            try
            {
                scenes.First(s => s.name == name).build();
            }
            finally
            {
                building = false;
            }
            foreach (GameObject root in roots.Where(r => !kept.Contains(r)).ToArray())
                Activate(root);
            SceneManager.sceneLoaded?.Invoke(new Scene(name), LoadSceneMode.Single);
        }

        // The active objects, in hierarchy order.
        public static IEnumerable<GameObject> ActiveObjects()
        {
            var stack = new Stack<GameObject>(roots.AsEnumerable().Reverse());
            while (stack.Count > 0)
            {
                GameObject go = stack.Pop();
                if (!go.activeSelf)
                    continue;
                yield return go;
                for (int i = go.transform.childCount - 1; i >= 0; i--)
                    stack.Push(go.transform.GetChild(i).gameObject);
            }
        }

        // The components of type T on active objects, in hierarchy order; listed again after a change.
        internal static List<T> All<T>()
        {
            if (_listedChanges != changes)
            {
                _components = ActiveObjects().SelectMany(o => o.components).ToList();
                _lists.Clear();
                _listedChanges = changes;
            }
            if (!_lists.TryGetValue(typeof(T), out object list))
                _lists[typeof(T)] = list = _components.OfType<T>().ToList();
            return (List<T>)list;
        }

        // Awake and OnEnable for the behaviours of an object that became active.
        internal static void Activate(GameObject go)
        {
            if (building || go.InPrefab)
                return;
            foreach (MonoBehaviour behaviour in go.GetComponentsInChildren<MonoBehaviour>())
                if (behaviour && behaviour.gameObject.activeInHierarchy)
                    Wake(behaviour);
            foreach (AudioSource source in go.GetComponentsInChildren<AudioSource>())
                if (source.playOnAwake && source.enabled)
                    source.Play();
        }

        internal static void Wake(MonoBehaviour behaviour)
        {
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
            }
            if (behaviour && behaviour.enabled)
                Send(behaviour, "OnEnable");
        }

        private static void RunStarts()
        {
            foreach (MonoBehaviour behaviour in All<MonoBehaviour>())
                if (behaviour && behaviour.awoken && !behaviour.started && behaviour.enabled && behaviour.gameObject.activeInHierarchy)
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
        }

        private static void SendAll(string method, bool evenIfDisabled = false, params object[] args)
        {
            foreach (MonoBehaviour behaviour in All<MonoBehaviour>())
                if (behaviour && (evenIfDisabled || behaviour.started && behaviour.enabled && behaviour.gameObject.activeInHierarchy))
                    Send(behaviour, method, args);
        }

        // Calls the named method of every behaviour on the object, as the engine's messages do.
        internal static void SendMessage(GameObject go, string method, params object[] args)
        {
            foreach (MonoBehaviour behaviour in go.GetComponents<MonoBehaviour>())
                if (behaviour)
                    Send(behaviour, method, args);
        }

        // Calls the method if the behaviour has it; an exception is logged, as the engine does.
        internal static void Send(MonoBehaviour behaviour, string method, params object[] args)
        {
            Type type = behaviour.GetType();
            if (!_methods.TryGetValue((type, method), out MethodInfo info))
                _methods[(type, method)] = info = type.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                info?.Invoke(behaviour, info.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        // As the engine's serializer does, null public list, array and string fields become empty.
        internal static void FillSerializedDefaults(Component component)
        {
            if (component.GetType().Assembly == typeof(Engine).Assembly)
                return;
            foreach (FieldInfo f in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                Type t = f.FieldType;
                if (f.GetValue(component) != null || typeof(Object).IsAssignableFrom(t))
                    continue;
                if (t == typeof(string))
                    f.SetValue(component, "");
                else if (t.IsArray)
                    f.SetValue(component, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                    f.SetValue(component, Activator.CreateInstance(t));
            }
        }
    }

    public static class Time
    {
        /// <summary>
        /// Unlike Unity, where time, deltaTime, unscaledTime and unscaledDeltaTime are read-only
        /// properties driven by the real clock, these are plain fields that Engine.Frame and the
        /// host write.
        /// </summary>
        public static float time, deltaTime, unscaledTime, unscaledDeltaTime;
        public static float timeScale = 1;
        public static float fixedDeltaTime = 0.02f;
        public static float fixedUnscaledDeltaTime => fixedDeltaTime / timeScale;
    }

    public enum TouchPhase { Moved, Stationary }

    public enum KeyCode { R, Escape }

    public struct Touch
    {
        public Vector2 position, deltaPosition;
        public TouchPhase phase;
    }

    // Input state, set by the host before a frame.
    public static class Input
    {
        public static readonly List<Touch> touchList = new List<Touch>();
        public static readonly HashSet<KeyCode> heldKeys = new HashSet<KeyCode>();
        public static readonly bool[] mouseButtons = new bool[3];
        public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static Vector3 mousePosition;

        public static int touchCount => touchList.Count;
        public static Touch GetTouch(int index) => touchList[index];
        public static bool GetKey(KeyCode key) => heldKeys.Contains(key);
        public static bool GetMouseButton(int button) => mouseButtons[button];
        /// <summary>
        /// An axis name that was never set gives 0 here, whereas Unity throws an ArgumentException
        /// for an axis that is not set up in its input settings.
        /// </summary>
        public static float GetAxisRaw(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0;

        // A finger that stays down becomes a stationary touch until the host lifts it.
        internal static void EndFrame()
        {
            for (int i = 0; i < touchList.Count; i++)
                touchList[i] = new Touch { position = touchList[i].position, phase = TouchPhase.Stationary };
        }
    }

    public enum RuntimePlatform { OSXEditor, WindowsEditor, LinuxPlayer }

    public static class Application
    {
        /// <summary>
        /// These values are fixed: isPlaying is always true, isEditor always false and platform
        /// always LinuxPlayer, while Unity reports where the code actually runs.
        /// </summary>
        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;

        public static string persistentDataPath
        {
            get
            {
                // The folder comes from the PERSISTENT_DATA_PATH environment variable, or else is
                // a Game folder under the local application data folder, and it is created on
                // every read; Unity derives it from the platform and the company and product
                // names.
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH") ??
                    Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Game");
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }

    public static class Screen
    {
        /// <summary>
        /// These are writable fields fixed at 1920 by 1080 until the host changes them, whereas
        /// Unity's are read-only and follow the real window.
        /// </summary>
        public static int width = 1920, height = 1080;
        public static int sleepTimeout;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        /// <summary>
        /// This only prints a line to the console and ignores color and duration, where Unity draws
        /// the ray in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) =>
            Console.WriteLine("ray from " + start + " along " + dir);
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public static class Resources
    {
        // A text asset from Resources/PATH.json (or .txt) beside the program; null when absent.
        public static Object Load(string path)
        {
            // Only .json and .txt files are found here, so every result is a TextAsset, while
            // Unity's Load returns whatever asset sits at the path.
            string file = new[] { ".json", ".txt" }.Select(e => Path.Combine(AppContext.BaseDirectory, "Resources", path + e)).FirstOrDefault(File.Exists);
            return file == null ? null : new TextAsset { name = Path.GetFileNameWithoutExtension(file), text = File.ReadAllText(file) };
        }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Public fields and properties are read here, whereas Unity's JsonUtility ignores
        /// properties and also fills private fields marked [SerializeField].
        /// </summary>
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true });
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public struct Scene
    {
        public Scene(string name) { this.name = name; }
        public string name { get; }
    }

    public static class SceneManager
    {
        public static Action<Scene, LoadSceneMode> sceneLoaded;

        public static int sceneCountInBuildSettings => Engine.scenes.Count;
        public static Scene GetActiveScene() => new Scene(Engine.activeScene);

        // Takes effect at the end of the frame.
        public static void LoadScene(string sceneName)
        {
            if (Engine.scenes.Any(s => s.name == sceneName))
                Engine.pendingScene = sceneName;
            else
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
        }
    }

    public static class SceneUtility
    {
        /// <summary>
        /// The path is built from a fixed Assets/Scenes folder and the registered name, whereas
        /// Unity returns the scene's real path from the build settings.
        /// </summary>
        public static string GetScenePathByBuildIndex(int buildIndex) => "Assets/Scenes/" + Engine.scenes[buildIndex].name + ".unity";
    }
}

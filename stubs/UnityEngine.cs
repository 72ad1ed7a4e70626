// Stand-in for the Unity engine: a plain engine with no renderer, no physics and no editor. It keeps
// the scene's objects, calls MonoBehaviour's lifecycle methods by name as Unity does, runs coroutines
// in a frame loop of game time, has the host build each scene that is loaded, keeps PlayerPrefs in one
// file (its path: the PLAYERPREFS setting) and posts WWW forms over real HTTP. What the player would
// see or hear change is printed as a line.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string _name;
        public virtual string name { get { return _name; } set { _name = value; } }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b) { return ReferenceEquals(Live(a), Live(b)); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        static Object Live(Object o) { return o is null || o.destroyed ? null : o; }
        public override bool Equals(object other) { return base.Equals(other); }
        public override int GetHashCode() { return base.GetHashCode(); }

        /// <summary>
        /// Copies the object with its children and its components' fields; references inside the
        /// copied hierarchy point at the copies, as Unity does.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            var copies = new Dictionary<object, object>();
            GameObject clone = Copy(original, copies);
            foreach (var pair in copies)
            {
                if (!(pair.Key is Component) || pair.Key is Transform)
                    continue;
                for (Type t = pair.Key.GetType(); t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
                {
                    // Every instance field is copied, private and non-serialized ones too, whereas
                    // Unity's Instantiate copies only serialized fields.
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object value = f.GetValue(pair.Key);
                        f.SetValue(pair.Value, value != null && copies.ContainsKey(value) ? copies[value] : value);
                    }
                }
            }
            clone.name = original.name + "(Clone)";
            clone.transform.parent = parent;
            Engine.Awaken(clone);
            return clone;
        }

        static GameObject Copy(GameObject original, Dictionary<object, object> copies)
        {
            var clone = new GameObject(original.name) { active = original.active };
            copies[original] = clone;
            copies[original.transform] = clone.transform;
            clone.transform.localPosition = original.transform.localPosition;
            clone.transform.localScale = original.transform.localScale;
            foreach (Component c in original.components)
            {
                var copy = (Component)Activator.CreateInstance(c.GetType());
                copy.gameObject = clone;
                clone.components.Add(copy);
                copies[c] = copy;
            }
            foreach (Transform child in original.transform.children)
                Copy(child.gameObject, copies).transform.parent = clone.transform;
            return clone;
        }

        /// <summary>
        /// Destroys the object and its children at once; OnDisable runs on their live behaviours.
        /// </summary>
        public static void Destroy(GameObject obj)
        {
            if (obj.destroyed)
                return;
            foreach (Transform child in obj.transform.children.ToArray())
                Destroy(child.gameObject);
            foreach (Component c in obj.components)
            {
                // OnDestroy is never called here, though Unity calls it when it destroys a
                // behaviour that has been active.
                if (c is MonoBehaviour mb && mb.awoken && obj.activeInHierarchy)
                    Engine.Call(mb, "OnDisable");
                c.destroyed = true;
            }
            obj.transform.parent = null;
            Engine.roots.Remove(obj);
            Engine.kept.Remove(obj);
            obj.destroyed = true;
        }

        /// <summary>
        /// Frees an object that is not in a scene, such as a texture.
        /// </summary>
        public static void Destroy(Object obj)
        {
            // Only a flag is set: a component passed here stays in its object's list, whereas
            // Unity removes it.
            obj.destroyed = true;
        }

        public static void DontDestroyOnLoad(GameObject target)
        {
            Engine.kept.Add(target);
        }

        /// <summary>
        /// The first active component of the type in the loaded scenes, or null.
        /// </summary>
        public static Object FindObjectOfType(Type type)
        {
            return Engine.Behaviours<Component>().FirstOrDefault(type.IsInstanceOfType);
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Engine.roots.Add(this);
        }

        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (active != value && !Engine.building)
                Console.WriteLine(name + (value ? " shown" : " hidden"));
            // No Awake, OnEnable or OnDisable runs when this switches the object, whereas Unity
            // calls them on activation and deactivation.
            active = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            Engine.Awaken(this);
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// The active object with this name in the loaded scenes, or null.
        /// </summary>
        public static GameObject Find(string name)
        {
            // A name with '/' is compared whole here, whereas Unity reads it as a path through the
            // hierarchy.
            return Engine.Objects().FirstOrDefault(o => o.name == name);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform _parent;
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return _parent; }
            set
            {
                if (_parent != null)
                    _parent.children.Remove(this);
                else
                    Engine.roots.Remove(gameObject);
                // localPosition is left as it is, while Unity's parent setter keeps the world
                // position and changes the local one.
                _parent = value;
                if (value != null)
                    value.children.Add(this);
                else if (!gameObject.destroyed)
                    Engine.roots.Add(gameObject);
            }
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public T[] GetComponentsInChildren<T>()
        {
            // Components on inactive children are included, whereas Unity's parameterless
            // GetComponentsInChildren leaves them out.
            return gameObject.components.OfType<T>().Concat(children.SelectMany(c => c.GetComponentsInChildren<T>())).ToArray();
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        /// <summary>
        /// Runs the routine to its first yield at once; the frame loop resumes it.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // This runs even on an inactive object, where Unity refuses to start a coroutine and
            // logs an error.
            var coroutine = new Coroutine { owner = this, routine = routine };
            Engine.coroutines.Add(coroutine);
            Engine.Step(coroutine);
            return coroutine;
        }

        public void StopAllCoroutines()
        {
            Engine.coroutines.RemoveAll(c => c.owner == this);
        }

        public static void print(object message)
        {
            Console.WriteLine(message);
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int frame;
        internal float resumeAt;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForEndOfFrame { }

    /// <summary>
    /// The frame loop, scene loads and lifecycle calls; the host and tests run it.
    /// </summary>
    public static class Engine
    {
        public const float FrameTime = 0.02f;
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly HashSet<GameObject> kept = new HashSet<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static string pendingScene;
        internal static bool building;
        static int frameCount;

        internal static IEnumerable<GameObject> Objects()
        {
            var open = new Stack<GameObject>(roots.AsEnumerable().Reverse());
            while (open.Count > 0)
            {
                GameObject go = open.Pop();
                if (!go.active || go.destroyed)
                    continue;
                yield return go;
                for (int i = go.transform.children.Count - 1; i >= 0; i--)
                    open.Push(go.transform.children[i].gameObject);
            }
        }

        internal static List<T> Behaviours<T>()
        {
            return Objects().SelectMany(o => o.components.OfType<T>()).ToList();
        }

        internal static void Call(MonoBehaviour behaviour, string method)
        {
            MethodInfo m = behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            try
            {
                m?.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine("Exception: " + e.InnerException);
            }
        }

        /// <summary>
        /// Awake and OnEnable for every behaviour of the object's active hierarchy that has not had
        /// them; while the host builds a scene they wait until it is built, so fields are set first.
        /// </summary>
        internal static void Awaken(GameObject go)
        {
            GameObject root = go;
            while (root.transform.parent != null)
                root = root.transform.parent.gameObject;
            if (building || !roots.Contains(root) || !go.activeInHierarchy)
                return;
            foreach (MonoBehaviour mb in go.transform.GetComponentsInChildren<MonoBehaviour>())
            {
                if (!mb.awoken && mb.gameObject.activeInHierarchy && !mb.destroyed)
                {
                    mb.awoken = true;
                    Call(mb, "Awake");
                    Call(mb, "OnEnable");
                }
            }
        }

        internal static void Step(Coroutine c)
        {
            bool more;
            try
            {
                // Only the owner's destruction ends a coroutine here, while Unity also stops
                // coroutines when the object is deactivated.
                more = !c.owner.destroyed && c.routine.MoveNext();
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception: " + e);
                more = false;
            }
            if (!more)
            {
                coroutines.Remove(c);
                return;
            }
            c.frame = frameCount;
            // Any other yielded value, a started Coroutine included, resumes next frame, whereas
            // Unity waits for that coroutine to finish.
            if (c.routine.Current is WaitForSeconds wait)
                c.resumeAt = Time.time + wait.seconds;
        }

        /// <summary>
        /// One frame: game time passes, then Start, Update, the coroutines, the end of the frame and
        /// a queued scene load, in Unity's order.
        /// </summary>
        public static void Frame()
        {
            frameCount++;
            // Each frame is a fixed 0.02 seconds scaled by timeScale, where Unity's deltaTime is
            // the measured frame time.
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.timeSinceLevelLoad += Time.deltaTime;
            foreach (MonoBehaviour mb in Behaviours<MonoBehaviour>())
            {
                if (mb.awoken && !mb.started && !mb.destroyed)
                {
                    mb.started = true;
                    Call(mb, "Start");
                }
            }
            foreach (MonoBehaviour mb in Behaviours<MonoBehaviour>())
            {
                if (mb.started && !mb.destroyed)
                    Call(mb, "Update");
            }
            foreach (Coroutine c in coroutines.ToArray())
            {
                object wait = c.routine.Current;
                if (coroutines.Contains(c) && !(wait is WaitForEndOfFrame) && c.frame < frameCount && !(wait is WaitForSeconds && Time.time < c.resumeAt))
                    Step(c);
            }
            foreach (Coroutine c in coroutines.Where(c => c.routine.Current is WaitForEndOfFrame).ToArray())
            {
                if (coroutines.Contains(c))
                    Step(c);
            }
            Input.pressed.Clear();
            if (pendingScene != null)
                Load();
        }

        public static void Run(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds / FrameTime) && !Application.quitRequested; i++)
                Frame();
        }

        static void Load()
        {
            string scene = pendingScene;
            pendingScene = null;
            DestroyUnkept();
            Time.timeSinceLevelLoad = 0;
            Console.WriteLine("Scene " + scene + " loads");
            SceneManagement.SceneManager.activeScene = scene;
            building = true;
            SceneManagement.SceneManager.builder(scene);
            building = false;
            foreach (GameObject root in roots.ToArray())
                Awaken(root);
        }

        static void DestroyUnkept()
        {
            foreach (GameObject root in roots.ToArray())
            {
                if (!kept.Contains(root))
                    Object.Destroy(root);
            }
        }

        /// <summary>
        /// A restart of the app: every object goes, kept or not, and the stand-ins start afresh;
        /// only what PlayerPrefs saved remains.
        /// </summary>
        public static void Reset()
        {
            kept.Clear();
            DestroyUnkept();
            coroutines.Clear();
            pendingScene = null;
            Time.time = Time.timeSinceLevelLoad = 0;
            Time.timeScale = 1;
            Application.quitRequested = false;
            PlayerPrefs.values = null;
            Facebook.Unity.FB.IsInitialized = false;
            GoogleMobileAds.Api.RewardBasedVideoAd.instance = null;
            Billing.paid.Clear();
        }
    }

    public static class Time
    {
        public static float timeScale = 1;
        public static float time;
        public static float deltaTime;
        public static float timeSinceLevelLoad;
        /// <summary>
        /// The clock starts when Time's static fields are initialised, not at application start as
        /// in Unity.
        /// </summary>
        static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();

        /// <summary>
        /// Real time, which goes on while no frames run.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
    }

    public enum KeyCode { Escape }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key)
        {
            return pressed.Contains(key);
        }

        /// <summary>
        /// The host presses a key; GetKeyDown answers true during the next frame only.
        /// </summary>
        public static void Press(KeyCode key)
        {
            pressed.Add(key);
        }
    }

    public static class Application
    {
        public static bool quitRequested;

        public static void OpenURL(string url)
        {
            Console.WriteLine("Opens " + url);
        }

        public static void Quit()
        {
            Console.WriteLine("Application quits");
            // Nothing exits: the flag only stops Engine.Run and Program's input loop, and
            // PlayerPrefs are not written, though Unity saves them on quit.
            quitRequested = true;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine(message); }
    }

    public static class PlayerPrefs
    {
        internal static Dictionary<string, string> values;

        static string Path
        {
            // Prefs live in one JSON file of strings, not in Unity's per-platform store such as
            // the registry or a plist.
            get { return Environment.GetEnvironmentVariable("PLAYERPREFS") ?? System.IO.Path.Combine(System.IO.Path.GetTempPath(), "playerprefs.json"); }
        }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                    values = File.Exists(Path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(Path)) : new Dictionary<string, string>();
                return values;
            }
        }

        static string Get(string key)
        {
            return Values.TryGetValue(key, out string value) ? value : null;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            // A key stored with SetString is parsed here and a non-number throws, whereas Unity
            // returns the default for a key of another type.
            return Get(key) is string v ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0)
        {
            return Get(key) is string v ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Get(key) ?? defaultValue;
        }

        public static void SetInt(string key, int value) { Values[key] = value.ToString(CultureInfo.InvariantCulture); }
        public static void SetFloat(string key, float value) { Values[key] = value.ToString(CultureInfo.InvariantCulture); }
        public static void SetString(string key, string value) { Values[key] = value; }

        public static void Save()
        {
            File.WriteAllText(Path, JsonSerializer.Serialize(Values));
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }
    }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        internal readonly List<KeyValuePair<string, byte[]>> files = new List<KeyValuePair<string, byte[]>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName)
        {
            // The field name is dropped, and WWW posts only the text fields, so this data is never
            // sent; Unity posts it as multipart form data.
            files.Add(new KeyValuePair<string, byte[]>(fileName, contents));
        }
    }

    /// <summary>
    /// Posts the form's fields at once, in its constructor; a yield on it resumes next frame.
    /// </summary>
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        public readonly string text = string.Empty;
        public readonly string error;

        public WWW(string url, WWWForm form)
        {
            try
            {
                // The calling thread blocks until the reply arrives, where Unity's WWW downloads
                // in the background; on failure text stays empty.
                HttpResponseMessage response = client.PostAsync(url, new FormUrlEncodedContent(form.fields)).Result;
                text = response.Content.ReadAsStringAsync().Result;
                if (!response.IsSuccessStatusCode)
                    error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (AggregateException e)
            {
                error = e.GetBaseException().Message;
            }
        }

        public void Dispose() { }
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return "Desktop host"; } }
        public static string deviceUniqueIdentifier { get { return Environment.MachineName; } }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed sizes, whereas Unity's Screen width and height follow the actual window.
        /// </summary>
        public const int width = 1280;
        public const int height = 720;
    }

    public enum TextureFormat { RGB24 }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    /// <summary>
    /// A renderer stand-in: nothing is drawn, so the pixels read from the screen are blank.
    /// </summary>
    public class Texture2D : Object
    {
        readonly byte[] pixels;

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            pixels = new byte[width * height * 3];
        }

        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }

        /// <summary>
        /// The blank pixels as they are; no image encoding is done.
        /// </summary>
        public byte[] EncodeToJPG()
        {
            return pixels;
        }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class HideInInspectorAttribute : Attribute { }

    /// <summary>
    /// A sound stand-in: playing and stopping are printed with the object's name.
    /// </summary>
    public class AudioSource : Component
    {
        public void Play() { Console.WriteLine(name + " plays"); }
        public void Stop() { Console.WriteLine(name + " stops"); }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// The host's scene builder: it makes the named scene's objects and sets their fields.
        /// </summary>
        public static Action<string> builder;
        public static string activeScene;

        /// <summary>
        /// At the end of the frame every object not kept is destroyed and the scene is built.
        /// </summary>
        public static void LoadSceneAsync(string sceneName)
        {
            // Nothing is returned and the build is a single step, where Unity loads over several
            // frames and returns an AsyncOperation.
            Engine.pendingScene = sceneName;
        }
    }
}

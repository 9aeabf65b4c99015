// A stand-in of the Unity engine, not the engine itself: objects, components, frames, coroutines,
// Invoke and the small services that the scripts in src/ call. EngineHost is the host's side.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
    }

    public class GameObject : Object
    {
        readonly List<Component> _components = new List<Component>();
        public Transform transform { get; private set; }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            EngineHost.Objects.Add(this);
            transform = AddComponent<Transform>();
            foreach (var type in components)
                AddComponent(type);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>Runs the component's Awake at once; its Start waits for the next frame.</summary>
        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            component.name = name;
            _components.Add(component);
            EngineHost.Added(component);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (var component in _components)
                if (component is T)
                    return (T)(object)component;
            return default(T);
        }

        public static GameObject Find(string name)
        {
            // Any object with exactly this name matches, and the first one added wins; Unity's
            // Find skips inactive objects and also accepts hierarchy paths.
            return EngineHost.Objects.Find(o => o.name == name);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Transform : Component
    {
        readonly List<Transform> _children = new List<Transform>();
        public Transform parent { get; private set; }

        public void SetParent(Transform newParent)
        {
            if (parent != null)
                parent._children.Remove(this);
            parent = newParent;
            if (parent != null)
                parent._children.Add(this);
        }

        public Transform GetChild(int index)
        {
            return _children[index];
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs the routine up to its first yield now; each later frame resumes it once.</summary>
        public void StartCoroutine(IEnumerator routine)
        {
            var coroutine = new KeyValuePair<MonoBehaviour, IEnumerator>(this, routine);
            // What the routine yields is ignored: it resumes on every next frame, even after
            // yielding a WaitForSeconds, where Unity would wait that long.
            if (routine.MoveNext())
                EngineHost.Coroutines.Add(coroutine);
        }

        public void StopAllCoroutines()
        {
            EngineHost.Coroutines.RemoveAll(c => c.Key == this);
        }

        public void Invoke(string methodName, float time)
        {
            EngineHost.Invokes.Add(new EngineHost.Call { Target = this, Method = methodName, Due = EngineHost.Now + time });
        }

        public void CancelInvoke(string methodName)
        {
            EngineHost.Invokes.RemoveAll(c => c.Target == this && c.Method == methodName);
        }
    }

    /// <summary>What the engine does around the scripts: a fresh run, and one frame at a time.</summary>
    public static class EngineHost
    {
        internal class Call
        {
            public MonoBehaviour Target;
            public string Method;
            public double Due;
        }

        internal const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        static readonly List<AudioSource> Sources = new List<AudioSource>();
        static readonly List<KeyValuePair<Component, MethodInfo>> AudioFilters = new List<KeyValuePair<Component, MethodInfo>>();
        internal static readonly List<KeyValuePair<MonoBehaviour, IEnumerator>> Coroutines = new List<KeyValuePair<MonoBehaviour, IEnumerator>>();
        internal static readonly List<Call> Invokes = new List<Call>();
        static readonly List<Component> PendingStarts = new List<Component>();
        static long _samplesDelivered;

        /// <summary>Seconds of frame time since the run began.</summary>
        public static double Now { get; private set; }

        /// <summary>Forgets every object, pending call, clock and PlayerPrefs key, as a new run of the app.</summary>
        public static void Restart()
        {
            Objects.Clear();
            Sources.Clear();
            AudioFilters.Clear();
            Coroutines.Clear();
            Invokes.Clear();
            PendingStarts.Clear();
            PlayerPrefs.Keys.Clear();
            Now = 0;
            _samplesDelivered = 0;
            Time.deltaTime = 0;
        }

        internal static void Added(Component component)
        {
            if (component is AudioSource)
                Sources.Add((AudioSource)component);
            var filter = component.GetType().GetMethod("OnAudioFilterRead", AnyInstance);
            if (filter != null)
                AudioFilters.Add(new KeyValuePair<Component, MethodInfo>(component, filter));
            Send(component, "Awake");
            PendingStarts.Add(component);
        }

        static void Send(object target, string method)
        {
            var info = target.GetType().GetMethod(method, AnyInstance);
            if (info != null)
                info.Invoke(target, null);
        }

        /// <summary>Advances one frame of deltaTime seconds: Starts, coroutines, due Invokes, then audio.</summary>
        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Now += deltaTime;
            var starts = PendingStarts.ToArray();
            PendingStarts.Clear();
            foreach (var component in starts)
                Send(component, "Start");
            foreach (var coroutine in Coroutines.ToArray())
                if (Coroutines.Contains(coroutine) && !coroutine.Value.MoveNext())
                    Coroutines.Remove(coroutine);
            var due = Invokes.FindAll(c => c.Due <= Now);
            Invokes.RemoveAll(due.Contains);
            foreach (var call in due)
                Send(call.Target, call.Method);

            int rate = AudioSettings.outputSampleRate;
            // The audio filters run here on the calling thread, once a frame, with a buffer that
            // holds exactly this frame's share of samples; Unity calls OnAudioFilterRead on its
            // audio thread in fixed-size blocks.
            long samples = (long)Math.Round(Now * rate);
            var data = new float[(samples - _samplesDelivered) * 2];
            _samplesDelivered = samples;
            foreach (var source in Sources)
                source.Mix(data, rate, deltaTime);
            foreach (var filter in AudioFilters)
                filter.Value.Invoke(filter.Key, new object[] { data, 2 });
        }
    }

    public static class Time
    {
        public static float deltaTime;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            // Writes to standard output, which the tests capture; Unity writes to its own console
            // and log instead.
            Console.WriteLine(message);
        }
    }

    public static class Application
    {
        /// <summary>The player's data folder; a host or test may point it elsewhere.</summary>
        public static string persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "drum-pads");
    }

    /// <summary>Keeps its keys in memory for the run.</summary>
    public static class PlayerPrefs
    {
        internal static readonly Dictionary<string, object> Keys = new Dictionary<string, object>();

        public static bool HasKey(string key)
        {
            return Keys.ContainsKey(key);
        }

        public static int GetInt(string key)
        {
            object value;
            return Keys.TryGetValue(key, out value) && value is int ? (int)value : 0;
        }

        public static void SetInt(string key, int value)
        {
            Keys[key] = value;
        }

        public static void SetString(string key, string value)
        {
            Keys[key] = value;
        }
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max)
        {
            return value < min ? min : value > max ? max : value;
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public struct Color32
    {
        public byte r, g, b, a;

        public Color32(byte r, byte g, byte b, byte a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static implicit operator Color(Color32 c)
        {
            return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
        }
    }

    public static class Screen
    {
        public static int sleepTimeout;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    /// <summary>Art is not drawn here: a sprite is only a name.</summary>
    public class Sprite : Object
    {
    }
}

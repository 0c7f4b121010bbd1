// A plain stand-in for the Unity engine, which cannot be had here: the frame loop that the host
// drives, time, keys, coroutines, logs, saved values and the few plain components the scripts use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// What the host calls: Step runs one frame, Press and Release feed the keys between frames,
    /// Prefab makes an object that is kept out of the scene until it is instantiated.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<(GameObject target, float due)> doomed = new List<(GameObject, float)>();
        internal static readonly List<Routine> routines = new List<Routine>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static int frame;

        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public int frame;
            public float time;
        }

        public static GameObject Prefab(string name) => new GameObject(name, false);
        public static void Press(KeyCode key) => Input.pressed.Add(key);
        public static void Release(KeyCode key) => Input.released.Add(key);

        public static void Step(float seconds)
        {
            frame++;
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;
            Input.NextFrame();
            foreach (var script in Scripts().Where(s => !s.awoken))
            {
                script.awoken = true;
                Send(script, "Awake");
            }
            foreach (var script in Scripts().Where(s => !s.started))
            {
                script.started = true;
                Send(script, "Start");
            }
            Physics2D.Step(Time.deltaTime);
            foreach (var script in Scripts().Where(s => s.started))
            {
                if (script.gameObject.activeInHierarchy)
                    Send(script, "Update");
            }
            foreach (var routine in routines.ToArray())
            {
                if (routine.owner.destroyed)
                    routines.Remove(routine);
                else if (frame >= routine.frame && Time.time >= routine.time)
                    Advance(routine);
            }
            foreach (var entry in doomed.Where(d => d.due <= Time.time).ToArray())
            {
                doomed.Remove(entry);
                Kill(entry.target);
            }
            SceneManager.EndOfFrame();
        }

        internal static IEnumerable<GameObject> Live() => objects.Where(g => g.activeInHierarchy).ToArray();

        static MonoBehaviour[] Scripts() => Object.FindObjectsOfType<MonoBehaviour>();

        // Messages are found by name, whatever their access; an exception is logged and the frame goes on.
        internal static void Send(MonoBehaviour script, string message, object argument = null)
        {
            var key = (script.GetType(), message);
            if (!messages.TryGetValue(key, out var method))
                messages[key] = method = script.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null)
                Guard(() => method.Invoke(script, method.GetParameters().Length == 0 ? null : new[] { argument }));
        }

        // Runs a coroutine to its next yield: null waits a frame, WaitForSeconds that much game time.
        internal static void Advance(Routine routine)
        {
            routines.Remove(routine);
            bool more = false;
            Guard(() => more = routine.body.MoveNext());
            if (!more)
                return;
            routine.frame = frame + 1;
            routine.time = routine.body.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0f;
            routines.Add(routine);
        }

        static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.GetBaseException());
            }
        }

        internal static void Kill(GameObject target)
        {
            if (target.destroyed)
                return;
            target.destroyed = true;
            foreach (var component in target.components)
                component.destroyed = true;
            foreach (var child in target.transform.children)
                Kill(child.gameObject);
            objects.Remove(target);
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public static class Time
    {
        public static float timeScale = 1f;
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public enum KeyCode { A, D, J, K, Q, Space, Escape }

    /// <summary>A key pressed is down for its first frame and held until released; its release is up for one frame.</summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>(), released = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);

        internal static void NextFrame()
        {
            down.Clear();
            up.Clear();
            up.UnionWith(released.Where(held.Remove));
            down.UnionWith(pressed.Where(held.Add));
            pressed.Clear();
            released.Clear();
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine(message);
    }

    /// <summary>Saved values, kept in memory for the process.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> values = new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue) => values.TryGetValue(key, out var value) ? value : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value;
        public static void DeleteKey(string key) => values.Remove(key);
        public static void Save() { }
    }

    public static class Random
    {
        static readonly System.Random source = new System.Random();

        public static float value => (float)source.NextDouble();
        public static float Range(float min, float max) => min + (max - min) * value;
    }

    public class Animator : Component
    {
        readonly Dictionary<string, bool> values = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) => values[name] = value;
        public void SetTrigger(string name) => values[name] = true;
        public bool GetBool(string name) => values.TryGetValue(name, out var value) && value;
    }

    /// <summary>Nothing is drawn, so Play has nothing to start.</summary>
    public class ParticleSystem : Component
    {
        public void Play() { }
    }

    /// <summary>Art is not had here: a sprite is a blank placeholder with a name.</summary>
    public class Sprite : Object { }
}

// Stand-in for the engine's scripts and player loop (UnityEngine): MonoBehaviour messages found by name,
// coroutines, Invoke, time, the log, and the loop that the host drives in fixed frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>A script: gets its messages by name while its game object is active in the scene.</summary>
    public class MonoBehaviour : Component
    {
        private static readonly Dictionary<string, MethodInfo> s_messages = new Dictionary<string, MethodInfo>();
        private bool m_awoken;
        internal bool m_started;

        internal bool isLive { get { return !m_destroyed && gameObject.isLive; } }

        internal override void SetLive(bool live)
        {
            if (!live)
            {
                EngineLoop.s_coroutines.RemoveAll(c => c.m_owner == this);
                return;
            }
            if (!m_awoken)
            {
                m_awoken = true;
                Send("Awake");
            }
            Send("OnEnable");
            if (!m_started && !EngineLoop.s_starts.Contains(this))
            {
                EngineLoop.s_starts.Add(this);
            }
        }

        /// <summary>Sends OnDestroy to a script that has woken.</summary>
        internal void Destroyed()
        {
            if (m_awoken)
            {
                Send("OnDestroy");
            }
        }

        /// <summary>Calls the script's method of that name, private ones too, and logs what it throws.</summary>
        internal void Send(string message, params object[] args)
        {
            string key = GetType().FullName + "." + message;
            MethodInfo method;
            if (!s_messages.TryGetValue(key, out method))
            {
                for (Type t = GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message);
                }
                s_messages[key] = method;
            }
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(this, method.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        /// <summary>Runs the routine to its first yield now, and on from each yield in a later frame.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { m_owner = this, m_routine = routine };
            if (c.Step())
            {
                EngineLoop.s_coroutines.Add(c);
            }
            return c;
        }

        /// <summary>Calls the named method after time seconds.</summary>
        public void Invoke(string methodName, float time)
        {
            EngineLoop.s_invokes.Add(Tuple.Create(this, methodName, Time.time + time));
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }

    /// <summary>A running coroutine.</summary>
    public sealed class Coroutine
    {
        internal MonoBehaviour m_owner;
        internal IEnumerator m_routine;
        private float m_resumeAt;
        private int m_frame;

        /// <summary>Whether the coroutine may go on in this frame.</summary>
        internal bool isDue { get { return m_frame < EngineLoop.s_frame && Time.time >= m_resumeAt; } }

        /// <summary>Runs to the next yield; false once the routine has ended or thrown.</summary>
        internal bool Step()
        {
            try
            {
                if (!m_routine.MoveNext())
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                return false;
            }
            var wait = m_routine.Current as WaitForSeconds;
            m_resumeAt = wait == null ? 0 : Time.time + wait.m_seconds;
            m_frame = EngineLoop.s_frame;
            return true;
        }
    }

    /// <summary>Yielded by a coroutine to wait for seconds of game time.</summary>
    public sealed class WaitForSeconds
    {
        internal readonly float m_seconds;

        public WaitForSeconds(float seconds)
        {
            m_seconds = seconds;
        }
    }

    /// <summary>Yielded by a coroutine to go on at the end of a later frame.</summary>
    public sealed class WaitForEndOfFrame
    {
    }

    /// <summary>Game time, advanced by the player loop.</summary>
    public static class Time
    {
        public static float time { get { return EngineLoop.s_frame * EngineLoop.k_frameTime; } }
        public static float deltaTime { get { return EngineLoop.k_frameTime; } }
    }

    /// <summary>The engine's log, written to standard error.</summary>
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }
    }

    /// <summary>
    /// The player loop, driven by the host: each frame starts new scripts, sends FixedUpdate, steps the physics,
    /// sends Update, then goes on with coroutines and Invoke calls.
    /// </summary>
    public static class EngineLoop
    {
        public const float k_frameTime = 0.02f;
        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_starts = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        internal static readonly List<Tuple<MonoBehaviour, string, float>> s_invokes = new List<Tuple<MonoBehaviour, string, float>>();
        internal static int s_frame;

        /// <summary>The scene's game objects, active or not, in the order they were made.</summary>
        public static GameObject[] Objects
        {
            get { return s_objects.Where(g => g.inScene).ToArray(); }
        }

        /// <summary>Runs frames until seconds of game time have passed.</summary>
        public static void Advance(float seconds)
        {
            for (int n = (int)Math.Round(seconds / k_frameTime); n > 0; n--)
            {
                Frame();
            }
        }

        /// <summary>Runs one frame.</summary>
        public static void Frame()
        {
            s_frame++;
            while (s_starts.Count > 0)
            {
                MonoBehaviour b = s_starts[0];
                s_starts.RemoveAt(0);
                if (b.isLive && !b.m_started)
                {
                    b.m_started = true;
                    b.Send("Start");
                }
            }
            Broadcast("FixedUpdate");
            Physics2D.Simulate(k_frameTime);
            Broadcast("Update");
            foreach (Coroutine c in s_coroutines.ToArray())
            {
                if (c.isDue && s_coroutines.Contains(c) && !c.Step())
                {
                    s_coroutines.Remove(c);
                }
            }
            foreach (var call in s_invokes.Where(i => i.Item3 <= Time.time).ToArray())
            {
                s_invokes.Remove(call);
                if (!call.Item1.m_destroyed)
                {
                    call.Item1.Send(call.Item2);
                }
            }
        }

        /// <summary>Sends OnApplicationFocus to the running scripts.</summary>
        public static void SendFocus(bool focus)
        {
            Broadcast("OnApplicationFocus", focus);
        }

        /// <summary>Sends OnApplicationQuit to the running scripts.</summary>
        public static void SendQuit()
        {
            Broadcast("OnApplicationQuit");
        }

        private static void Broadcast(string message, params object[] args)
        {
            foreach (MonoBehaviour b in Object.FindObjectsOfType<MonoBehaviour>())
            {
                if (b.isLive)
                {
                    b.Send(message, args);
                }
            }
        }

        /// <summary>Destroys the scene and the prefabs, and starts time, physics and saved data afresh.</summary>
        public static void Clear()
        {
            foreach (GameObject g in s_objects.Where(g => g.transform.parent == null).ToArray())
            {
                Object.Destroy(g);
            }
            s_objects.Clear();
            s_starts.Clear();
            s_coroutines.Clear();
            s_invokes.Clear();
            s_frame = 0;
            Resources.s_prefabs.Clear();
            Physics2D.Reset();
            PlayerPrefs.s_path = null;
        }
    }
}

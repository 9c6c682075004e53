// A plain stand-in for Unity's engine (no registry serves Unity): time, keys, resources and the frame loop,
// with only the members that the scripts call and the few that the host needs to run them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode
    {
        W,
        E,
        Escape
    }

    public static class Time
    {
        public static float time { get; internal set; }

        public static float deltaTime { get; internal set; }
    }

    public static class Input
    {
        static HashSet<KeyCode> m_held = new HashSet<KeyCode>();

        static HashSet<KeyCode> m_down = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) { return m_held.Contains(key); }

        public static bool GetKeyDown(KeyCode key) { return m_down.Contains(key); }

        internal static void SetKeys(KeyCode[] keys)
        {
            m_down = new HashSet<KeyCode>(keys.Except(m_held));

            m_held = new HashSet<KeyCode>(keys);
        }
    }

    public static class Screen
    {
        public static int width { get { return 1600; } }

        public static int height { get { return 1000; } }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
    }

    public static class Resources
    {
        static Dictionary<string, GameObject> m_prefabs = new Dictionary<string, GameObject>();

        public static Object Load(string path) { return m_prefabs[path]; }

        // For the host: the object and its children leave the scene and become the prefab at this path
        public static void Register(string path, GameObject prefab)
        {
            prefab.LeaveScene();

            m_prefabs[path] = prefab;
        }
    }

    public static class Application
    {
        public static void Quit() { quitCalled = true; }

        // For the host: whether a script called Quit
        public static bool quitCalled { get; private set; }

        // For the host: an empty scene, no keys held, the time at 0
        public static void NewScene()
        {
            GameObject.m_scene.Clear();

            GameObject.m_destroyed.Clear();

            Input.SetKeys(new KeyCode[0]);

            Time.time = 0;

            quitCalled = false;
        }

        // For the host: one frame of deltaTime seconds with these keys held. Every new object is awoken,
        // then started, then each one started before this frame is updated; the destroyed ones leave last.
        public static void RunFrame(float deltaTime, params KeyCode[] keys)
        {
            Input.SetKeys(keys);

            Time.deltaTime = deltaTime;

            Time.time += deltaTime;

            ForEachBehaviour(int.MaxValue, b => b.Awaken());

            ForEachBehaviour(int.MaxValue, b => { if (!b.m_started) { b.m_started = true; b.Send("Start"); } });

            ForEachBehaviour(GameObject.m_scene.Count, b => b.Send("Update"));

            foreach (GameObject go in GameObject.m_destroyed)
                go.LeaveScene();

            GameObject.m_destroyed.Clear();
        }

        // Objects added on the way are reached too, up to count
        static void ForEachBehaviour(int count, Action<MonoBehaviour> action)
        {
            for (int i = 0; i < count && i < GameObject.m_scene.Count; i++)
                foreach (MonoBehaviour behaviour in GameObject.m_scene[i].m_components.OfType<MonoBehaviour>())
                    action(behaviour);
        }
    }
}

// Stand-in for the Unity engine: only the types and members that the game's scripts call, with a
// frame loop, game time, PlayerPrefs in a plain file and scene loading. It renders nothing and
// says what it is asked to do as lines on standard output, as the engine's log would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum KeyCode { None, T }

    public struct Vector3 { public float x, y, z; }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public class SpaceAttribute : Attribute { public SpaceAttribute(float height) { } }
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public class HideInInspector : Attribute { }

    public class GameObject
    {
        public string name;
        public bool activeSelf = true;
        public Transform transform;
        readonly List<Component> components = new List<Component>();

        public GameObject(string name) { this.name = name; transform = AddComponent<Transform>(); }

        /// <summary>
        /// Only the flag changes here, whereas Unity's SetActive also calls OnEnable or OnDisable
        /// on the object's behaviours and affects its children.
        /// </summary>
        public void SetActive(bool value) { activeSelf = value; }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            // Awake waits here for the next EngineHost.Frame, whereas Unity calls Awake inside
            // AddComponent when the object is active.
            if (component is MonoBehaviour behaviour) EngineHost.awaking.Add(behaviour);
            return component;
        }
    }

    public class Component
    {
        public GameObject gameObject;
        public Transform transform { get { return gameObject.transform; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
    }

    public class Transform : Component { public Vector3 position; }
    public class Material { public string name; }
    public class SkinnedMeshRenderer : Component { public Material material; }
    public class AudioSource : Component { }

    public class Animator : Component
    {
        public string state;
        public void Play(string stateName) { state = stateName; }
    }

    public class WaitForSeconds
    {
        public readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class MonoBehaviour : Component
    {
        internal bool destroyed;

        // As in the engine, a behaviour whose scene has ended compares equal to null.
        public static bool operator ==(MonoBehaviour a, MonoBehaviour b)
        {
            return (a is null || a.destroyed) ? (b is null || b.destroyed) : ReferenceEquals(a, b);
        }
        public static bool operator !=(MonoBehaviour a, MonoBehaviour b) { return !(a == b); }

        public static void print(object message) { Console.WriteLine(message); }

        public void StartCoroutine(IEnumerator routine) { EngineHost.Step(this, routine); }

        public void Invoke(string methodName, float time) { StartCoroutine(Later(methodName, time)); }

        IEnumerator Later(string methodName, float time)
        {
            yield return new WaitForSeconds(time);
            EngineHost.Send(this, methodName);
        }
    }

    public static class Time { public static float timeScale = 1; }

    public static class Input
    {
        internal static KeyCode down;
        public static bool GetKeyDown(KeyCode key) { return key != KeyCode.None && key == down; }
    }

    public static class Application
    {
        public static void OpenURL(string url) { Console.WriteLine("Open URL: " + url); }

        public static void Quit()
        {
            foreach (MonoBehaviour behaviour in EngineHost.behaviours) EngineHost.Send(behaviour, "OnApplicationQuit");
            PlayerPrefs.Save();
        }
    }

    public static class PlayerPrefs
    {
        static readonly string path = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
        static readonly Dictionary<string, string> values = File.Exists(path)
            ? File.ReadAllLines(path).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1])
            : new Dictionary<string, string>();

        public static int GetInt(string key) { return int.TryParse(GetString(key), out int i) ? i : 0; }
        public static void SetInt(string key, int value) { values[key] = value.ToString(); }
        public static string GetString(string key) { return values.GetValueOrDefault(key, ""); }
        public static void SetString(string key, string value) { values[key] = value; }
        public static void Save() { File.WriteAllLines(path, values.Select(p => p.Key + "=" + p.Value)); }
    }

    // The host's part: runs frames of 1/64 s of real time, each adding that times Time.timeScale
    // to game time, and presses a key for the next frame.
    public static class EngineHost
    {
        internal static readonly List<MonoBehaviour> awaking = new List<MonoBehaviour>(), behaviours = new List<MonoBehaviour>();
        static readonly List<(MonoBehaviour owner, IEnumerator routine, double at)> routines = new List<(MonoBehaviour, IEnumerator, double)>();
        static double time;
        static KeyCode pressed;

        public static void Press(KeyCode key) { pressed = key; }

        public static void Run(double seconds)
        {
            for (int frame = 0; frame < seconds * 64; frame++) Frame();
        }

        public static void Frame()
        {
            time += Time.timeScale / 64.0;
            Input.down = pressed;
            pressed = KeyCode.None;
            MonoBehaviour[] woken = awaking.ToArray();
            awaking.Clear();
            behaviours.AddRange(woken);
            foreach (MonoBehaviour behaviour in woken) Send(behaviour, "Awake");
            foreach (MonoBehaviour behaviour in woken) Send(behaviour, "Start");
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                if (!behaviour.destroyed && behaviour.gameObject.activeSelf) Send(behaviour, "Update");
            }
            foreach (var r in routines.ToArray())
            {
                if (r.at <= time && !r.owner.destroyed && routines.Remove(r)) Step(r.owner, r.routine);
            }
            Input.down = KeyCode.None;
        }

        internal static void Step(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine.MoveNext()) routines.Add((owner, routine, time + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
        }

        internal static void Send(MonoBehaviour behaviour, string methodName)
        {
            behaviour.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, null);
        }

        internal static void EndScene()
        {
            foreach (MonoBehaviour behaviour in behaviours.Concat(awaking)) behaviour.destroyed = true;
            behaviours.Clear();
            awaking.Clear();
            routines.Clear();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
        public int buildIndex;
    }

    public static class SceneManager
    {
        static Scene active;

        public static Scene GetActiveScene() { return active; }
        /// <summary>
        /// The old scene ends at once here, whereas Unity's LoadScene finishes loading in the next
        /// frame. The name here is "#" plus the index, not the scene's real name.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex) { Load(new Scene { name = "#" + sceneBuildIndex, buildIndex = sceneBuildIndex }); }
        /// <summary>
        /// A load by name gives build index -1 here, whereas Unity reports the scene's own build
        /// index.
        /// </summary>
        public static void LoadScene(string sceneName) { Load(new Scene { name = sceneName, buildIndex = -1 }); }

        static void Load(Scene scene)
        {
            EngineHost.EndScene();
            active = scene;
            Console.WriteLine("Scene loaded: " + scene.name);
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component { public string text; }
    public class Button : Component { public bool interactable = true; }

    public class Image : Component
    {
        public Color color = new Color(1, 1, 1, 1);
        public float fillAmount = 1;
    }
}

namespace UnityEngine.Video
{
    public class VideoPlayer : Component { }
}

// Stand-in for the Unity engine and Unity Ads, which no registry serves: not Unity. It holds only the
// members that src/ and the host in example/ call, and a plain frame loop that the host drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var from = ((Component)(object)original).gameObject;
            var copy = new GameObject(from.name + "(Clone)") { tag = from.tag };
            // Position and angles are not tied to the parent here; in Unity a child's world
            // position follows its parent.
            copy.transform.position = position;
            copy.transform.eulerAngles = rotation.eulerAngles;
            foreach (var c in from.components)
                copy.Add((Component)c.MemberwiseClone());
            return (T)(object)copy.components[from.components.IndexOf((Component)(object)original)];
        }

        public static void Destroy(Object obj)
        {
            // Unlike Unity, only a whole GameObject can be destroyed here, so a component throws
            // on this cast; the object also stops counting as active at once, not at the end of
            // the frame.
            var go = (GameObject)obj;
            go.destroyed = true;
            Engine.coroutines.RemoveAll(c => c.owner.gameObject == go);
        }

        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().ToArray();
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public bool activeSelf = true;
        public bool destroyed;
        public Transform transform;
        public List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Engine.objects.Add(this);
        }

        public bool activeInHierarchy =>
            activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public T AddComponent<T>() where T : Component, new() => (T)Add(new T());

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        internal Component Add(Component component)
        {
            component.gameObject = this;
            if (component is MonoBehaviour script)
            {
                script.born = Engine.frame;
                script.started = false;
            }
            components.Add(component);
            return component;
        }

        public void SetActive(bool value)
        {
            bool was = activeSelf;
            activeSelf = value;
            // Deactivating sends no OnDisable here, unlike Unity.
            if (!value)
                Engine.coroutines.RemoveAll(c => c.owner.gameObject == this);
            else if (!was && activeInHierarchy)
                foreach (var script in components.OfType<MonoBehaviour>().Where(s => s.started).ToList())
                    Engine.Send(script, "OnEnable");
        }

        public void SendMessage(string methodName, object value)
        {
            foreach (var script in components.OfType<MonoBehaviour>().ToList())
                Engine.Send(script, methodName, value);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Vector3 eulerAngles;
        public Transform parent;

        public void Translate(Vector3 translation) =>
            position = new Vector3(position.x + translation.x, position.y + translation.y, position.z + translation.z);

        /// <summary>
        /// The angles are simply added and never wrapped to 0–360, unlike Unity, so a turn of -25
        /// reads back as -25.
        /// </summary>
        public void Rotate(float xAngle, float yAngle, float zAngle) =>
            eulerAngles = new Vector3(eulerAngles.x + xAngle, eulerAngles.y + yAngle, eulerAngles.z + zAngle);
    }

    public class MonoBehaviour : Component
    {
        internal int born;
        internal bool started;

        public void StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Engine.Coroutine { owner = this, routine = routine };
            Engine.coroutines.Add(coroutine);
            Engine.Step(coroutine);
        }

        public void StopCoroutine(IEnumerator routine) => Engine.coroutines.RemoveAll(c => c.routine == routine);
    }

    public class Collider : Component { }
    public class AudioSource : Component { public float volume = 1; }
    public class Sprite : Object { }
    public class AsyncOperation { public bool isDone; public float progress; }

    public class WaitForSeconds
    {
        public float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 forward => new Vector3(0, 0, 1);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    }

    public struct Quaternion
    {
        public Vector3 eulerAngles;
        public static Quaternion Euler(float x, float y, float z) => new Quaternion { eulerAngles = new Vector3(x, y, z) };
    }

    public static class Mathf
    {
        public static float Clamp01(float value) => Math.Clamp(value, 0f, 1f);
    }

    public static class Random
    {
        static System.Random random = new System.Random();
        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
    }

    public static class Time
    {
        public static float deltaTime;
        public static float timeScale = 1;
    }

    public enum TouchPhase { Moved }
    public enum KeyCode { Escape }
    public struct Touch { public TouchPhase phase; }

    // The host sets these for one frame; the frame loop clears them.
    public static class Input
    {
        public static List<Touch> touches = new List<Touch>();
        public static Dictionary<string, float> axes = new Dictionary<string, float>();
        public static List<KeyCode> keysDown = new List<KeyCode>();

        public static int touchCount => touches.Count;
        public static Touch GetTouch(int index) => touches[index];
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var value) ? value : 0;
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
    }

    public static class PlayerPrefs
    {
        public static SortedDictionary<string, object> values = new SortedDictionary<string, object>();

        public static int GetInt(string key, int defaultValue) => values.TryGetValue(key, out var v) ? (int)v : defaultValue;
        public static float GetFloat(string key, float defaultValue) => values.TryGetValue(key, out var v) ? (float)v : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value;
        public static void SetFloat(string key, float value) => values[key] = value;
        public static void DeleteAll() => values.Clear();
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static int targetFrameRate;
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static bool quitRequested;

        /// <summary>
        /// Only a flag is set; the process keeps running, unlike Unity's Quit in a player build.
        /// </summary>
        public static void Quit() => quitRequested = true;
        public static void LoadLevel(int index) => SceneManager.LoadScene(index);
    }

    // The frame loop: the host calls Frame once a frame.
    public static class Engine
    {
        public class Coroutine { public MonoBehaviour owner; public IEnumerator routine; public float until; }

        public static int frame;
        public static float clock;
        public static List<GameObject> objects = new List<GameObject>();
        public static List<Coroutine> coroutines = new List<Coroutine>();
        public static List<Action> later = new List<Action>();

        public static void Frame(float seconds)
        {
            frame++;
            Time.deltaTime = seconds * Time.timeScale;
            clock += Time.deltaTime;
            var due = later.ToList();
            later.Clear();
            foreach (var action in due)
                action();
            SceneManager.Advance();
            foreach (var coroutine in coroutines.ToList())
                if (coroutines.Contains(coroutine) && clock >= coroutine.until)
                    Step(coroutine);
            var scripts = objects.ToList().SelectMany(o => o.components).OfType<MonoBehaviour>().Where(s => s.born < frame).ToList();
            foreach (var script in scripts.Where(s => !s.started))
                if (script.gameObject.activeInHierarchy)
                {
                    script.started = true;
                    Send(script, "OnEnable");
                    Send(script, "Start");
                }
            foreach (var script in scripts)
                if (script.started && script.gameObject.activeInHierarchy)
                    Send(script, "Update");
            objects.RemoveAll(o => o.destroyed);
            Input.touches.Clear();
            Input.axes.Clear();
            Input.keysDown.Clear();
        }

        public static void Step(Coroutine coroutine)
        {
            if (!coroutine.routine.MoveNext())
                coroutines.Remove(coroutine);
            else
                coroutine.until = clock + (coroutine.routine.Current is WaitForSeconds wait ? wait.seconds : 0);
        }

        // Calls a message on a script by name, even when private; an exception is printed and the loop goes on.
        public static void Send(MonoBehaviour script, string message, params object[] args)
        {
            var method = script.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                method?.Invoke(script, args);
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine(script.GetType().Name + "." + message + ": " + e.InnerException.Message);
            }
        }

        public static void Reset()
        {
            objects.Clear();
            coroutines.Clear();
            later.Clear();
            Time.timeScale = 1;
            Application.quitRequested = false;
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Advertisement.result = ShowResult.Finished;
            Advertisement.played.Clear();
            SceneManager.loading = null;
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component { public string text = ""; }
    public class Slider : Component { public float value; }
    public class Scrollbar : Component { public float value; }
    public class Image : Component { public Sprite sprite; }
}

namespace UnityEngine.SceneManagement
{
    // Scenes by build index: the host registers a builder for each.
    public static class SceneManager
    {
        public static List<Action> scenes = new List<Action>();
        public static int activeScene;
        internal static AsyncOperation loading;
        static int loadingIndex;

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            loadingIndex = sceneBuildIndex;
            return loading = new AsyncOperation();
        }

        /// <summary>
        /// The scene is built at once inside this call; Unity loads it in the next frame.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            foreach (var o in Engine.objects)
                o.destroyed = true;
            Engine.objects.Clear();
            Engine.coroutines.Clear();
            activeScene = sceneBuildIndex;
            scenes[sceneBuildIndex]();
        }

        internal static void Advance()
        {
            if (loading == null)
                return;
            if (loading.progress < 0.9f)
            {
                loading.progress = Math.Min(0.9f, loading.progress + 0.1f);
                return;
            }
            var done = loading;
            loading = null;
            LoadScene(loadingIndex);
            done.isDone = true;
        }
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions { public Action<ShowResult> resultCallback; }

    public static class Advertisement
    {
        // How the host has the next ads end, and the placements played so far.
        public static ShowResult result = ShowResult.Finished;
        public static List<string> played = new List<string>();

        public static bool IsReady(string placementId) =>
            Application.internetReachability != NetworkReachability.NotReachable;

        public static void Show(string placementId, ShowOptions options)
        {
            played.Add(placementId);
            var end = result;
            Engine.later.Add(() => options.resultCallback?.Invoke(end));
        }
    }
}

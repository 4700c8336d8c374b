// A stand-in for the Unity engine, written for the scripts in src/: only the members they call,
// plus the host's part (Frame runs one frame of the player loop, GameObject.scene is the one scene).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 down => new Vector3(0, -1, 0);
        public static Vector3 operator *(Vector3 v, float f) => new Vector3(v.x * f, v.y * f, v.z * f);
        public override string ToString() => $"({x}, {y}, {z})";
    }

    public class Object
    {
        public string name;
        /// <summary>
        /// Makes a bare GameObject named after the original, copying no components, and gives null
        /// for any T other than GameObject; Unity clones the object with its components.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object => new GameObject(original.name + "(Clone)") as T;
    }

    public class GameObject : Object
    {
        public static readonly List<GameObject> scene = new List<GameObject>();
        public readonly Transform transform = new Transform();
        internal readonly List<Component> components = new List<Component>();
        public GameObject(string name) : this(name, true) { }
        internal GameObject(string name, bool inScene) { this.name = name; if (inScene) scene.Add(this); }
        public static GameObject Find(string name) => scene.FirstOrDefault(g => g.name == name);
        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            return c;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
    }

    public class Transform
    {
        public Vector3 eulerAngles;
        public void Rotate(Vector3 eulers)
        {
            // Adds the angles per axis; Unity's Rotate turns the object about its local axes.
            eulerAngles = new Vector3(Wrap(eulerAngles.x + eulers.x), Wrap(eulerAngles.y + eulers.y), Wrap(eulerAngles.z + eulers.z));
        }

        static float Wrap(float angle) => (angle % 360 + 360) % 360;
    }

    public class MonoBehaviour : Component
    {
        static readonly List<KeyValuePair<MonoBehaviour, IEnumerator>> routines = new List<KeyValuePair<MonoBehaviour, IEnumerator>>();
        public static int frameCount { get; private set; }
        bool started;

        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext()) routines.Add(new KeyValuePair<MonoBehaviour, IEnumerator>(this, routine));
        }

        public void StopAllCoroutines() => routines.RemoveAll(r => r.Key == this);

        void Call(string method) => GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);

        // One frame: Start where not yet called, the input (a click), Update, then one step of each routine begun before this frame.
        public static bool Frame(Action input = null)
        {
            frameCount++;
            var behaviours = GameObject.scene.SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();
            var waiting = routines.ToList();
            foreach (var b in behaviours.Where(b => !b.started)) { b.started = true; b.Call("Start"); }
            input?.Invoke();
            foreach (var b in behaviours) b.Call("Update");
            // Each routine steps once per frame whatever it yields; Unity waits on what a routine
            // yields, such as WaitForSeconds.
            foreach (var r in waiting)
                if (routines.Contains(r) && !r.Value.MoveNext()) routines.Remove(r);
            return routines.Count > 0;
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
        static readonly string exe = (Assembly.GetEntryAssembly() ?? typeof(Application).Assembly).Location;
        public static string productName { get; set; } = Path.GetFileNameWithoutExtension(exe);
        public static string dataPath { get; set; } = Path.GetDirectoryName(exe) + "/" + productName + "_Data";
        public static string streamingAssetsPath => dataPath + "/StreamingAssets";
        public static bool hasQuit { get; set; }
        public static void Quit() => hasQuit = true;
        public static void OpenURL(string url) => Process.Start(url);
    }

    public static class Resources
    {
        /// <summary>
        /// Does nothing here; Unity's unloads unused assets and returns an AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets() { }
    }

    public class AssetBundle
    {
        internal List<string> assets;
        // Asset names match whatever their case, so "cube" finds the asset Cube.
        public T LoadAsset<T>(string name) where T : Object => assets.Where(a => string.Equals(a, name, StringComparison.OrdinalIgnoreCase)).Select(a => new GameObject(a, false) as T).FirstOrDefault();
        /// <summary>
        /// The argument is ignored; in Unity, true also destroys the objects loaded from the
        /// bundle.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) => assets.Clear();
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text;
    }

    public class Button : MonoBehaviour
    {
        public readonly ButtonClickedEvent onClick = new ButtonClickedEvent();
        public class ButtonClickedEvent
        {
            Action listeners;
            public void AddListener(Action call) => listeners += call;
            public void Invoke() => listeners?.Invoke();
        }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data;
    }

    public class UnityWebRequest : IDisposable
    {
        readonly WebClient client = new WebClient();
        string uri;
        System.Threading.Tasks.Task<byte[]> download;
        int sentFrame;
        public float downloadProgress { get; private set; }
        // Done no sooner than the frame after it was sent, as in the player.
        public bool isDone => download != null && download.IsCompleted && MonoBehaviour.frameCount > sentFrame;
        public string error => download.IsFaulted ? download.Exception.InnerException.Message : null;
        public DownloadHandler downloadHandler => new DownloadHandler { data = download.Result };

        public static UnityWebRequest Get(string uri) => new UnityWebRequest { uri = uri };

        public void SendWebRequest()
        {
            client.DownloadProgressChanged += (s, e) => downloadProgress = e.ProgressPercentage / 100f;
            sentFrame = MonoBehaviour.frameCount;
            download = client.DownloadDataTaskAsync(new Uri(uri));
        }

        public void Dispose() => client.Dispose();
    }

    public static class UnityWebRequestAssetBundle
    {
        public static UnityWebRequest GetAssetBundle(string uri) => UnityWebRequest.Get(uri);
    }

    // No real bundle format can be had here: a bundle is a text file whose first line is UnityFS and whose other lines name its assets.
    public static class DownloadHandlerAssetBundle
    {
        public static AssetBundle GetContent(UnityWebRequest request)
        {
            var lines = Encoding.UTF8.GetString(request.downloadHandler.data).Split('\n').Select(l => l.Trim()).ToList();
            return lines[0] == "UnityFS" ? new AssetBundle { assets = lines.Skip(1).ToList() } : null;
        }
    }
}

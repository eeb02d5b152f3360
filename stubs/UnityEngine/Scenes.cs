// Stands in for the Unity engine's scene management so that the game's scripts run here without
// Unity. The host registers the scenes of the build (name and a builder that creates what the
// scene holds); loads replace the objects of the old scene, as Unity does.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>
    /// Scene loads are queued and run together by ProcessPendingLoads, which on a Single load
    /// destroys every root outside DontDestroyOnLoad, runs the scene's builder and then awakens its
    /// active components. Unlike Unity's AsyncOperation, which also has progress,
    /// allowSceneActivation and a completed event, this one has only isDone, which turns true once
    /// its load has run.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal const int DontDestroyHandle = -1;
        readonly int handle;

        internal Scene(int handle) { this.handle = handle; }

        public int buildIndex { get { return SceneManager.BuildIndexOf(handle); } }
        public string name { get { int i = buildIndex; return i < 0 ? (handle == DontDestroyHandle ? "DontDestroyOnLoad" : "") : SceneManager.NameAt(i); } }

        public GameObject[] GetRootGameObjects()
        {
            int h = handle;
            return GameObject.Roots.Where(g => !g.destroyed && g.sceneHandle == h).ToArray();
        }
    }

    public static class SceneUtility
    {
        public static string GetScenePathByBuildIndex(int buildIndex)
        {
            // For an index outside the build list this gives "Assets/Scenes/.unity", where Unity
            // gives an empty string; inside it, the path is built from the name rather than read
            // from build settings.
            return "Assets/Scenes/" + SceneManager.NameAt(buildIndex) + ".unity";
        }
    }

    public static class SceneManager
    {
        class Pending
        {
            public int index;
            public LoadSceneMode mode;
            public AsyncOperation operation;
        }

        static readonly List<KeyValuePair<string, Action>> build = new List<KeyValuePair<string, Action>>();
        static readonly Dictionary<int, int> indexOfHandle = new Dictionary<int, int>();
        static readonly List<Pending> pending = new List<Pending>();
        static int nextHandle = 1;
        static int activeHandle;
        internal static int handleForNewObjects;
        internal static bool building;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>The host's part: adds a scene to the build list (its index is the order of
        /// registration) with the builder that creates what the scene holds.</summary>
        public static void RegisterScene(string name, Action builder)
        {
            build.Add(new KeyValuePair<string, Action>(name, builder));
        }

        public static int sceneCountInBuildSettings { get { return build.Count; } }

        internal static string NameAt(int index) { return index >= 0 && index < build.Count ? build[index].Key : ""; }

        internal static int BuildIndexOf(int handle)
        {
            int index;
            return indexOfHandle.TryGetValue(handle, out index) ? index : -1;
        }

        public static Scene GetActiveScene() { return new Scene(activeHandle); }

        public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { LoadScene(IndexOf(sceneName), mode); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { Queue(sceneBuildIndex, mode); }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return LoadSceneAsync(IndexOf(sceneName), mode); }
        /// <summary>
        /// The whole load runs within one ProcessPendingLoads call, not spread over several frames
        /// as in Unity.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) { return Queue(sceneBuildIndex, mode); }

        static int IndexOf(string sceneName)
        {
            string plain = System.IO.Path.GetFileNameWithoutExtension(sceneName);
            return build.FindIndex(s => s.Key == plain);
        }

        static AsyncOperation Queue(int index, LoadSceneMode mode)
        {
            if (index < 0 || index >= build.Count)
            {
                Debug.LogError("Scene with build index " + index + " couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            var op = new AsyncOperation();
            pending.Add(new Pending { index = index, mode = mode, operation = op });
            return op;
        }

        /// <summary>Loads the scenes asked for since the last frame.</summary>
        internal static void ProcessPendingLoads()
        {
            while (pending.Count > 0)
            {
                Pending p = pending[0];
                pending.RemoveAt(0);
                Load(p.index, p.mode);
                p.operation.isDone = true;
            }
        }

        static void Load(int index, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (GameObject root in GameObject.Roots.ToArray())
                    if (root.sceneHandle != Scene.DontDestroyHandle) Engine.DestroyNow(root);
            int handle = nextHandle++;
            indexOfHandle[handle] = index;
            if (mode == LoadSceneMode.Single)
            {
                activeHandle = handle;
            }
            handleForNewObjects = handle;
            building = true;
            try
            {
                build[index].Value();
            }
            finally
            {
                building = false;
                handleForNewObjects = activeHandle;
            }
            foreach (GameObject root in new Scene(handle).GetRootGameObjects())
                foreach (Transform t in root.transform.SelfAndDescendants().ToArray())
                    if (t.gameObject.activeInHierarchy)
                        foreach (Component c in t.gameObject.components.ToArray()) Engine.Awaken(c);
            if (sceneLoaded != null) sceneLoaded(new Scene(handle), mode);
        }

        internal static void Clear()
        {
            pending.Clear();
            indexOfHandle.Clear();
            build.Clear();
            activeHandle = 0;
            handleForNewObjects = 0;
            sceneLoaded = null;
        }
    }
}

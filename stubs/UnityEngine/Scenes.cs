// Stand-in for the Unity engine's scene management (UnityEngine.SceneManagement): a scene is a
// builder the host registers under a name and build index; loading runs it (objects made then
// belong to the scene), unloading destroys the scene's objects.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    /// <summary>A scene by name.</summary>
    public struct Scene
    {
        readonly string sceneName;
        public Scene(string name) { sceneName = name; }
        public string name { get { return sceneName; } }
        public bool isLoaded { get { return sceneName != null && SceneManager.loaded.Contains(sceneName); } }
        public bool IsValid() { return sceneName != null; }
        public int buildIndex { get { return SceneManager.buildScenes.IndexOf(sceneName); } }
    }

    /// <summary>Loads and unloads the scenes the host registered.</summary>
    public static class SceneManager
    {
        /// <summary>The scenes of the build, by index (the host fills it).</summary>
        public static readonly List<string> buildScenes = new List<string>();
        /// <summary>What each scene holds: code that makes its objects (the host fills it).</summary>
        public static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static readonly HashSet<string> loaded = new HashSet<string>();
        internal static string activeSceneName = "";
        /// <summary>Frames a load takes.</summary>
        public static int loadFrames = 3;

        internal static void Reset() { loaded.Clear(); activeSceneName = ""; }

        public static Scene GetActiveScene() { return new Scene(activeSceneName); }
        public static Scene GetSceneByName(string name) { return new Scene(name); }
        public static Scene GetSceneByBuildIndex(int index) { return new Scene(index >= 0 && index < buildScenes.Count ? buildScenes[index] : null); }
        public static bool SetActiveScene(Scene scene) { if (!scene.isLoaded) return false; activeSceneName = scene.name; return true; }

        public static void LoadScene(int index) { LoadScene(buildScenes[index], LoadSceneMode.Single); }
        public static void LoadScene(string name) { LoadScene(name, LoadSceneMode.Single); }
        public static void LoadScene(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject go in Engine.objects.ToList())
                    if (go.transform.parent == null && go.sceneName != "DontDestroyOnLoad") Object.Destroy(go);
                loaded.Clear();
            }
            Build(name, mode == LoadSceneMode.Single);
        }

        static void Build(string name, bool makeActive)
        {
            if (!builders.TryGetValue(name, out Action build)) { Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings"); return; }
            string previous = activeSceneName;
            activeSceneName = name;
            loaded.Add(name);
            build();
            if (!makeActive) activeSceneName = previous;
        }

        public static AsyncOperation LoadSceneAsync(int index, LoadSceneMode mode) { return LoadSceneAsync(buildScenes[index], mode); }
        public static AsyncOperation LoadSceneAsync(string name) { return LoadSceneAsync(name, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode)
        {
            int due = Time.frameCount + loadFrames;
            return new AsyncOperation
            {
                progressSource = () => Mathf.Clamp01(1f - (due - Time.frameCount) / (float)loadFrames),
                onDone = () => LoadScene(name, mode),
            };
        }
        public static AsyncOperation UnloadSceneAsync(string name)
        {
            foreach (GameObject go in Engine.objects.ToList())
                if (go.transform.parent == null && go.sceneName == name) Object.Destroy(go);
            loaded.Remove(name);
            return new AsyncOperation();
        }
    }
}

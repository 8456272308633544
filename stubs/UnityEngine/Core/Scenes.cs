// Stand-in for Unity's SceneManagement: a build list of scene names, the active scene, LoadScene (done at the
// start of the next frame: objects not kept by DontDestroyOnLoad are destroyed, the scene's registered content
// from Engine.SceneContent is built, then sceneLoaded is raised), and SceneUtility's path of a build scene.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static partial class SceneManager
    {
        private static string[] buildScenes = { "Boot" };
        private static Scene active = new Scene { name = "Boot", buildIndex = 0 };
        private static int? pendingIndex;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => active;

        /// <summary>Stand-in setup: the scenes of the build, in build order; the first one is open at start.</summary>
        public static void SetBuildScenes(params string[] names)
        {
            buildScenes = names;
            active = new Scene { name = names[0], buildIndex = 0 };
        }

        public static string GetSceneNameByBuildIndex(int index) => index >= 0 && index < buildScenes.Length ? buildScenes[index] : null;

        public static void LoadScene(string sceneName)
        {
            int index = System.Array.IndexOf(buildScenes, sceneName);
            if (index < 0)
            {
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            pendingIndex = index;
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= buildScenes.Length)
            {
                Debug.LogError($"Scene with build index {sceneBuildIndex} couldn't be loaded because it is not in the build settings.");
                return;
            }
            pendingIndex = sceneBuildIndex;
        }

        internal static void LoadPending()
        {
            if (!pendingIndex.HasValue)
                return;
            int index = pendingIndex.Value;
            pendingIndex = null;
            foreach (GameObject go in Engine.SceneObjects())
                if (go.transform.parent == null && !go.dontDestroyOnLoad)
                    Engine.DestroyNow(go);
            active = new Scene { name = buildScenes[index], buildIndex = index };
            Time.timeSinceLevelLoad = 0f;
            if (Engine.SceneContent.TryGetValue(active.name, out System.Action build))
                build();
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }

        internal static void Reset()
        {
            buildScenes = new[] { "Boot" };
            active = new Scene { name = "Boot", buildIndex = 0 };
            pendingIndex = null;
            sceneLoaded = null;
        }
    }

    public static class SceneUtility
    {
        // Unity gives "" for an index outside the build list.
        public static string GetScenePathByBuildIndex(int buildIndex)
        {
            string name = SceneManager.GetSceneNameByBuildIndex(buildIndex);
            return name == null ? "" : "Assets/Scenes/" + name + ".unity";
        }
    }
}

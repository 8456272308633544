// Stand-in for Unity's SceneUtility: the path of a build scene, from the names SceneManager.SetBuildScenes gives.
namespace UnityEngine.SceneManagement
{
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

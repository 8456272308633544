using UnityEngine;

/// <summary>
/// Debug overlay of the multiplayer ids, switched on and off from the settings; created on first use
/// and kept across scenes.
/// </summary>
public class MultiplayerIDVisualizer : MonoBehaviour
{
    private static MultiplayerIDVisualizer instance;

    public static MultiplayerIDVisualizer Instance
    {
        get { return instance; }
    }

    public bool GameObjectActive
    {
        get { return gameObject.activeSelf; }
        set { gameObject.SetActive(value); }
    }

    public static void CreateInstance()
    {
        GameObject visualizer = new GameObject(nameof(MultiplayerIDVisualizer));
        instance = visualizer.AddComponent<MultiplayerIDVisualizer>();
        DontDestroyOnLoad(visualizer);
    }
}

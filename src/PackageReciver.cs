using UnityEngine;

/// <summary>
/// Debug view of the network packages received, switched on and off from the settings; created on
/// first use and kept across scenes.
/// </summary>
public class PackageReciver : MonoBehaviour
{
    public static PackageReciver instance;

    public bool GameObjectActive
    {
        get { return gameObject.activeSelf; }
        set { gameObject.SetActive(value); }
    }

    public static void CreateInstance()
    {
        GameObject reciver = new GameObject(nameof(PackageReciver));
        instance = reciver.AddComponent<PackageReciver>();
        DontDestroyOnLoad(reciver);
    }
}

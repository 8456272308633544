using UnityEngine;

/// <summary>
/// On a placed level-editor object: when the object is destroyed, its record leaves the level.
/// </summary>
public class LEDestoy : MonoBehaviour
{
    private void OnDestroy()
    {
        if (ObjectsManager.instance != null)
            ObjectsManager.instance.Remove(gameObject);
    }
}

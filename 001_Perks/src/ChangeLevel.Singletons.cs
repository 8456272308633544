using UnityEngine;

/// <summary>
/// ChangeLevel's calls to the singletons that live beside it on the persistent root.
/// </summary>
public partial class ChangeLevel
{
    /// <summary>
    /// The dialog panel starts inactive, so it gets no Awake of its own.
    /// </summary>
    [SerializeField] private DialogSystem dialogSystem;

    partial void InitializeSingletons()
    {
        dialogSystem.Initialize();
    }

    /// <summary>
    /// AudioManager in turn resets the dialog and question systems for the new scene.
    /// </summary>
    partial void LevelLoadedHooks()
    {
        AudioManager.instance.LevelLoaded();
    }
}

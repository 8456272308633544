/*
 * Pushes the configured min and max camera bounds, and whether the camera should jump there, to
 * the menu camera when UpdateBounds is called. MoveCamera.instance must be a CameraMoveMenu for
 * the cast to work.
 */
using UnityEngine;

public class CameraBoundsChanger : MonoBehaviour
{
    [Header("Ограничения для движения камеры")]
    [SerializeField]
    private Vector2 newMinCameraBounds;
    [SerializeField]
    private Vector2 newMaxCameraBounds;

    [Space]
    [SerializeField]
    private bool teleportCamera;

    public void UpdateBounds ()
    {
        (MoveCamera.instance as MainMenu.CameraMoveMenu).SetNewCameraProperites(newMinCameraBounds, newMaxCameraBounds, teleportCamera);
    }
}

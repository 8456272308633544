/*
 * Teleports the player when something enters the door's trigger. A coroutine disables camera
 * movement and starts a screen fade. While the screen is dark, it optionally applies new player
 * limits, moves the General to the first child's position, resets the camera bounds and optionally
 * its size, and raises OnScreenFaded. It re-enables the camera near the end of the fade-out. The
 * teleporting flag and the camera reference are static and shared by all doors, so a door cannot
 * start a teleport while another is running.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class Door : MonoBehaviour
{
    [Header("Ограничения для движения камеры")]
    [SerializeField]
    private Vector2 newMinCameraBounds;
    [SerializeField]
    private Vector2 newMaxCameraBounds;

    [Header("Размер камеры")]
    [Space]
    [SerializeField]
    private bool setNewCameraSize;

    [Header("Ограничения для движения игрока")]
    [Space]
    [SerializeField]
    private bool setNewPlayerMaxMinPositions;
    [SerializeField]
    private Vector2 newMaxPlayerPos;
    [SerializeField]
    private Vector2 newMinPlayerPos;

    [Header("Параметры затухания при входе в дверь")]
    [SerializeField]
    [Range(0.1f, 10f)]
    private float fadedDelayTime = 0.75f;
    [SerializeField]
    [Range(0.1f, 10f)]
    private float fadeInTime = 0.5f;
    [SerializeField]
    [Range(0.1f, 10f)]
    private float fadeOutTime = 0.5f;

    [SerializeField]
    private bool flipxOnExit = true;
    [SerializeField]
    private float newCameraSize = 1.5f;

    public UnityEvent OnScreenFaded = new UnityEvent();

    private Transform teleportTarget;

    private static bool teleporting;
    private static MainMenu.CameraMoveMenu cameraMove;

    private void Start()
    {
        teleportTarget = transform.GetChild(0);
        cameraMove = MoveCamera.instance as MainMenu.CameraMoveMenu;
    }

    /// <summary>
    /// Any 2D collider that enters starts the teleport; which collider it was is not checked.
    /// </summary>
    private void OnTriggerEnter2D()
    {
        if (!teleporting)
        {
            StartCoroutine(TeleportPlayer());
        }
    }

    private IEnumerator TeleportPlayer()
    {
        teleporting = true;
        cameraMove.CameraEnabled = false;

        ChangeLevel.instance.FadeInOut(fadeInTime, fadeOutTime, fadedDelayTime);

        // Waiting fadeInTime plus 0.1 s places the move after the fade-in's duration.
        yield return new WaitForSeconds(fadeInTime + 0.1f);

        if (setNewPlayerMaxMinPositions)
        {
            MainMenu.General.instance.MinPosition = newMinPlayerPos;
            MainMenu.General.instance.MaxPosition = newMaxPlayerPos;
        }

        MainMenu.General.instance.TeleportTo(teleportTarget.position, flipxOnExit);

        if (setNewCameraSize)
        {
            cameraMove.SetNewCameraProperites(newMinCameraBounds, newMaxCameraBounds, newCameraSize, true);
        }
        else
        {
            cameraMove.SetNewCameraProperites(newMinCameraBounds, newMaxCameraBounds, true);
        }

        OnScreenFaded.Invoke();

        yield return new WaitForSeconds(fadedDelayTime);
        // Camera control returns after the faded delay plus 80% of the fade-out, which with the
        // defaults is 0.75 + 0.4 = 1.15 s after the move.
        yield return new WaitForSeconds(fadeOutTime * 0.8f);
        cameraMove.CameraEnabled = true;
        teleporting = false;
    }
}

/*
 * Takes over the camera at the end of a battle. It disables MoveCamera, borrows its parallax
 * settings, and each frame moves the camera toward targetToMove at 80 units per second while
 * placing three hill layers from the camera's x. Once the camera arrives, CameraOnBase fades music
 * and screen, plays the winning song, spawns the single-player or multiplayer winner screen and
 * turns this component off.
 */
using System.Collections;
using UnityEngine;

public class MoveCameraToBase : MonoBehaviour
{
    private Transform camTransform;
    public Vector3 targetToMove;
    Camera camera;
    public float[] SpeedCoefficient;
    Vector3[] HillsPos;

    [HideInInspector] public Transform NearNear;
    [HideInInspector] public Transform NearFar;
    [HideInInspector] public Transform FarHills;

    bool coroutineStarted = false;

    private void Start()
    {
        camTransform = GetComponent<Transform>();
        camera = GetComponent<Camera>();

        MoveCamera moveCamera = GetComponent<MoveCamera>();
        moveCamera.enabled = false;

        CanvasManager.instance.DisableCanvas();

        HillsPos = new Vector3[3];
        SpeedCoefficient = moveCamera.SpeedCoefficient;
        NearNear = moveCamera.NearNear;
        NearFar = moveCamera.NearFar;
        FarHills = moveCamera.FarHills;
    }
    private void Update()
    {
        // MoveTowards returns the target exactly once it is within one step, so the equality test
        // below is reached.
        camTransform.position = Vector3.MoveTowards(camTransform.position, targetToMove, 80 * Time.deltaTime);

        for (int i = 0; i < 3; i++)
        {
            // Only x is set. HillsPos starts as zero vectors, so each layer sits at y and z 0, at
            // the camera's x times its coefficient.
            HillsPos[i].x = camTransform.position.x * SpeedCoefficient[i];
        }

        NearNear.position = HillsPos[0];
        NearFar.position = HillsPos[1];
        FarHills.position = HillsPos[2];

        // The flag keeps the coroutine from being restarted on the frames before it disables this
        // component.
        if (!coroutineStarted && camTransform.position == targetToMove)
        {
            StartCoroutine(CameraOnBase());
        }

        CachedMath.UpdateCameraPosition();
    }
    IEnumerator CameraOnBase()
    {
        coroutineStarted = true;
        AudioManager.instance.FadeOutBackgroundMusic();
        yield return CachedWaitTime.OneAndHalfSeconds;

        ChangeLevel.instance.FadeInOut(1, 1, 0);
        yield return CachedWaitTime.GetWaitTime(1.1f);
        AudioManager.instance.PlayWinnerSong(LevelSettings.instance.Team1Win);

        //Dead bodies hill and button
        if (!LevelSettings.instance.IsMultiplayerLevel)
        {
            //Standard
            Instantiate(EnviormentManager.instance.GetWinnerScreenInLevel(), new Vector3(LevelSettings.instance.CameraEndPose / 2, 0), Quaternion.identity);
        }
        else
        {
            // Both winner screens are spawned at half of CameraEndPose on x.
            Instantiate(EnviormentManager.instance.GetWinnerScreenMultiplayer(), new Vector3(LevelSettings.instance.CameraEndPose / 2, 0), Quaternion.identity);
        }
        // Stops Update, so the camera and hills are no longer driven once the winner screen
        // exists.
        enabled = false;
    }
}

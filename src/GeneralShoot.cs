/*
 * Plays a scripted shot by the player. It locks the camera, stops the player and makes them face
 * unflipped. After 0.2 s it fires the Aim trigger with a random ready voice clip. Two seconds
 * later it fires the Shoot trigger with a random fire clip. After 1.3 s more it unlocks the
 * camera. The generalShooting flag makes any call during the sequence do nothing.
 */
using MainMenu;
using UnityEngine;

public class GeneralShoot : MonoBehaviour
{
    [SerializeField]
    private AudioClip[] voiceReady;

    [SerializeField]
    private AudioClip[] voiceFire;

    private CameraMoveMenu cameraMove;
    private General player;

    private Animator playerAnimator;

    private SpriteRenderer playerSpriteRenderer;

    private AudioSource audioSource;

    private bool generalShooting = false;

    private void Start()
    {
        cameraMove = MoveCamera.instance as CameraMoveMenu;
        player = General.instance;

        playerSpriteRenderer = player.GetComponent<SpriteRenderer>();
        playerAnimator = player.GetComponent<Animator>();
        audioSource = player.GetComponent<AudioSource>();
    }

    public void GeneralStartShoot()
    {
        if (generalShooting)
            return;

        StartCoroutine(GeneralShootRoutine());
    }

    private global::System.Collections.IEnumerator GeneralShootRoutine()
    {
        generalShooting = true;

        cameraMove.CameraEnabled = false;
        player.StopMoving();
        playerSpriteRenderer.flipX = false;

        yield return CachedWaitTime.PointTwoSeconds;
        playerAnimator.SetTrigger("Aim");

        // Random.Range with ints excludes its upper bound, so any element can be picked. The array
        // must hold at least one clip.
        audioSource.clip = voiceReady[Random.Range(0, voiceReady.Length)];
        audioSource.Play();

        yield return CachedWaitTime.TwoSeconds;
        playerAnimator.SetTrigger("Shoot");

        audioSource.clip = voiceFire[Random.Range(0, voiceFire.Length)];
        audioSource.Play();

        yield return CachedWaitTime.GetWaitTime(1.3f);

        cameraMove.CameraEnabled = true;

        // Cleared only after the full sequence, about 3.5 s, so the next GeneralStartShoot call
        // can run.
        generalShooting = false;
    }


}

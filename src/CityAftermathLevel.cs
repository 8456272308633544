/*
 * Runs a scripted level: an opening chain of dialogs and a question, then door transitions that
 * swap the weather tint, music and ambient sound. Start sets the generals-room tint, hooks each
 * door's OnScreenFaded to a handler and starts StartLevel. StartLevel waits a frame, caches the
 * AudioManager and the menu camera, locks the camera and plays the first dialog. When that dialog
 * ends, the second dialog, the question and the third dialog follow, and the camera is unlocked.
 * The question's answer is passed to desertersQuest.
 */
using UnityEngine;
using UnityEngine.Events;

using System.Collections;

using MainMenu;

public class CityAftermathLevel : MonoBehaviour
{
    [SerializeField] private SpriteRenderer weather;

    [Space]

    [SerializeField] private Dialog startDialog;
    [SerializeField] private Dialog startDialog2;
    [SerializeField] private Dialog startDialog3;
    [SerializeField] private Question startQuestion;

    [Space]

    [SerializeField] private AudioClip generalsMusic;
    [SerializeField] private AudioClip streetMusic;
    [SerializeField] private AudioClip deadRoomMusic;

    [Space]

    [SerializeField] private AudioClip streetAmbient;
    [SerializeField] private AudioClip partyAmbient;

    [Space]

    [SerializeField] private Color generalsRoom;
    [SerializeField] private Color firstFloor;
    [SerializeField] private Color street;

    [Space]

    [SerializeField] private Door fromSecondToFirst;
    [SerializeField] private Door fromFirstToSecond;
    [SerializeField] private Door fromFirstToStreet;
    [SerializeField] private Door fromStreetToFirst;

    [Space]

    [SerializeField] private Door fromStreetToDeadRoom;
    [SerializeField] private Door fromDeadRoomToSteet;

    [Space]

    [SerializeField] private DesertersQuest desertersQuest;

    private AudioManager audioManager;
    private CameraMoveMenu camera;

    // Start is called before the first frame update
    void Start()
    {
        weather.color = generalsRoom;
        weather.gameObject.SetActive(true);

        fromSecondToFirst.OnScreenFaded.AddListener(FromSecondToFirstFloor);
        fromFirstToSecond.OnScreenFaded.AddListener(FromFirstToSecondFloor);
        fromFirstToStreet.OnScreenFaded.AddListener(FromFirstFloorToStreet);
        fromStreetToFirst.OnScreenFaded.AddListener(FromStreetToFirstFloor);

        fromStreetToDeadRoom.OnScreenFaded.AddListener(FromStreetToDeadRoom);
        fromDeadRoomToSteet.OnScreenFaded.AddListener(FromDeadRoomToStreet);

        StartCoroutine(StartLevel());
    }

    private IEnumerator StartLevel()
    {
        // The singleton lookups below wait one frame after Start.
        yield return null;

        audioManager = AudioManager.instance;
        audioManager.LoopMusic = true;
        audioManager.ChangeMusicSmooth(generalsMusic, 1);

        // The as cast yields null if the active camera is not a CameraMoveMenu.
        camera = MoveCamera.instance as CameraMoveMenu;
        camera.CameraEnabled = false;

        DialogSystem.instance.OnDialogEnd.AddListener(OnStartDialogEnd);
        DialogSystem.instance.StartDialog(startDialog);
    }

    #region Dialog

    private void OnStartDialogEnd()
    {
        // Removed here so that the later dialogs do not run this handler again when they end.
        DialogSystem.instance.OnDialogEnd.RemoveListener(OnStartDialogEnd);
        StartCoroutine(WaitToStartDialog2());
    }


    private IEnumerator WaitToStartDialog2()
    {
        audioManager.ChangeBackgroundAmbient(partyAmbient, 0.8f);

        yield return CachedWaitTime.TwoSeconds;

        DialogSystem.instance.StartDialog(startDialog2);

        // The question starts half a second after dialog 2 starts, without waiting for that dialog
        // to end.
        yield return CachedWaitTime.HalfSecond;

        QuestionSystem.instance.OnQuestionAnswered.AddListener(OnQuestionEnd);
        QuestionSystem.instance.StartQuestrion(startQuestion);

        yield return CachedWaitTime.HalfSecond;

        camera.CameraEnabled = true;

        DialogSystem.instance.StartDialog(startDialog3);
    }

    private void OnQuestionEnd(int index)
    {
        // The answer handler also runs only once.
        QuestionSystem.instance.OnQuestionAnswered.RemoveListener(OnQuestionEnd);

        desertersQuest.GeneralAnswered(index);
    }

    #endregion

    #region Doors transport

    /// <summary>
    /// Going down from the generals room: street music, the first-floor tint, and the party ambient
    /// faded out.
    /// </summary>
    private void FromSecondToFirstFloor()
    {
        audioManager.ChangeMusicImidiatly(streetMusic);

        // This call reuses the first-floor tint and ambient change.
        FromStreetToFirstFloor();

        audioManager.ChangeBackgroundAmbient(null, 0.5f);
    }

    private void FromStreetToFirstFloor()
    {
        weather.color = firstFloor;

        audioManager.ChangeBackgroundAmbient(null, 0.5f);
    }

    /// <summary>
    /// Going back up restores the generals music, the room tint and the party ambient at 0.8.
    /// </summary>
    private void FromFirstToSecondFloor()
    {
        audioManager.ChangeMusicImidiatly(generalsMusic);

        weather.color = generalsRoom;

        audioManager.ChangeBackgroundAmbient(partyAmbient, 0.8f);
    }

    private void FromFirstFloorToStreet()
    {
        weather.color = street;

        audioManager.ChangeBackgroundAmbient(streetAmbient, 0.5f);
    }


    //////////////////////// DeadRoomDoor

    private void FromStreetToDeadRoom()
    {
        // The dead room has no music and no ambient; the street tint stays because this handler
        // leaves weather untouched.
        audioManager.ChangeMusicImidiatly(null);

        audioManager.ChangeBackgroundAmbient(null, 0.5f);
    }

    private void FromDeadRoomToStreet()
    {
        // Coming back out restores the street music and ambient; the tint is still the street
        // tint.
        audioManager.ChangeMusicImidiatly(streetMusic);
        audioManager.ChangeBackgroundAmbient(streetAmbient, 0.5f);
    }

    #endregion
}

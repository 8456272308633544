/*
 * Runs a scripted quest sequence. First it pauses for 1.5 seconds with camera control off, then it
 * plays the opening dialog, turns the camera back on, and seven seconds later activates the group
 * of repeating phrases. Entering the general's dialog trigger moves the quest into its answered
 * state: the repeating phrases are hidden and, unless the artillery flag is set, the follow-up
 * dialog and the survived ending appear. Both ending triggers share one handler, which only
 * detaches itself from them.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class ArtilleryQuest : MonoBehaviour
{
    [SerializeField] private Dialog startDialog;

    [Space]
    [SerializeField] private MessageOnEnter endSurvived;
    [SerializeField] private MessageOnEnter endDead;

    [Header("Повторяющиеся фразы после старта и доп. диалоги")]
    [SerializeField] private GameObject repeatedDialogs;
    [SerializeField] private GameObject attentionBackDialog;

    [Header("Диалог с генералом")]
    [SerializeField] private MessageOnEnter generalsDialog;

    private bool hasGeneralAnswer;
    private bool artilleryKilled;

    private MainMenu.CameraMoveMenu cameraMenu;
    private DialogSystem dialogSystem;

    public bool HasGeneralAnswer => hasGeneralAnswer;
    public bool ArtilleryKilled => artilleryKilled;

    private void Awake()
    {
        endSurvived.gameObject.SetActive(false);
        endDead.gameObject.SetActive(false);
    }

    private void Start()
    {
        // The cast requires the camera singleton to be a CameraMoveMenu; any other type throws
        // InvalidCastException here.
        cameraMenu = (MainMenu.CameraMoveMenu)MoveCamera.instance;
        dialogSystem = DialogSystem.instance;

        repeatedDialogs.SetActive(false);
        attentionBackDialog.SetActive(false);

        // Listeners are attached only after the singletons are cached, because the handlers can
        // run as soon as a trigger is entered.
        generalsDialog.OnGeneralEntered.AddListener(GeneralAnswered);
        endSurvived.OnGeneralEntered.AddListener(EndLevel);
        endDead.OnGeneralEntered.AddListener(EndLevel);
        StartCoroutine(StartQuest());
    }

    private IEnumerator StartQuest()
    {
        cameraMenu.CameraEnabled = false;
        yield return CachedWaitTime.OneAndHalfSeconds;

        dialogSystem.StartDialog(startDialog);

        cameraMenu.CameraEnabled = true;
        yield return new WaitForSeconds(7f);

        repeatedDialogs.SetActive(true);
    }

    private void GeneralAnswered()
    {
        // Detaching first means a second entry into the general's trigger cannot repeat this state
        // change.
        generalsDialog.OnGeneralEntered.RemoveListener(GeneralAnswered);
        hasGeneralAnswer = true;
        repeatedDialogs.SetActive(false);
        // The follow-up dialog and the survived ending appear only while the artillery flag is
        // still false.
        attentionBackDialog.SetActive(!artilleryKilled);
        endSurvived.gameObject.SetActive(!artilleryKilled);
    }

    private void KillArtillery()
    {
        artilleryKilled = true;
        repeatedDialogs.SetActive(false);
        attentionBackDialog.SetActive(false);
        endSurvived.gameObject.SetActive(false);
        endDead.gameObject.SetActive(true);
    }

    private void EndLevel()
    {
        // Whichever ending fires, both subscriptions are removed, so the handler runs at most
        // once.
        endSurvived.OnGeneralEntered.RemoveListener(EndLevel);
        endDead.OnGeneralEntered.RemoveListener(EndLevel);
    }
}

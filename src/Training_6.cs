/*
 * Scripts a flag-capture training level that ends in an ambush. StartTraining locks the engineer
 * button, the AI, the camera range and the enemy base, and subscribes to the flag's owner change.
 * The first change, to any owner, completes the objective and starts Traped. Traped reveals the
 * hidden squads two seconds apart and then lifts every restriction.
 */
using AI;
using System.Collections;
using UnityEngine;

public class Training_6 : MonoBehaviour
{
    [Header("Задаиня на уровне")]
    [SerializeField] ObjectivesSO missions;
    [Header("Стартовый диалог")]
    [SerializeField] Dialog startDialog;
    [Header("Засада русских")]
    [SerializeField] Dialog russiansTrap;


    [Space, SerializeField] GameObject[] hiddenSquads;

    private DialogSystem dialog;

    void Start()
    {
        dialog = DialogSystem.instance;

        StartCoroutine(StartTraining());
    }
    IEnumerator StartTraining()
    {
        yield return null;

        CanvasManager.instance.engineerButton.Interactable = false;

        if (AI.AiManager.team2)
            AI.AiManager.team2.AIEnabled = false;

        MoveCamera.instance.CameraEndMoveRight = 33;

        SoldiersBase.team2.gameObject.SetActive(false);

        // Two more frames pass after the enemy base is deactivated, before the team button is
        // hidden.
        yield return null;
        yield return null;

        CanvasManager.instance.TeamButton.gameObject.SetActive(false);

        yield return new WaitForSeconds(1);

        CaptureFlag.instance.OnFlagOwnerChanged.AddListener(FlagCaptured);

        dialog.StartDialog(startDialog);

        Objective.instance.Set(missions.Get("capture_flag"));
    }

    /// <summary>
    /// newOwner is not checked, so any owner change counts as the capture. The handler removes
    /// itself so this runs only once.
    /// </summary>
    private void FlagCaptured(CaptureFlag.VillageOwner newOwner)
    {
        CaptureFlag.instance.OnFlagOwnerChanged.RemoveListener(FlagCaptured);

        StartCoroutine(Traped());

        Objective.instance.Complete();
    }

    IEnumerator Traped()
    {
        yield return new WaitForSeconds(1);

        for (int i = 0; i < hiddenSquads.Length; i++)
        {
            hiddenSquads[i].SetActive(true);

            yield return new WaitForSeconds(2);

            // The ambush dialog starts after the second squad's two-second wait, so it only plays
            // if hiddenSquads holds at least two entries.
            if (i == 1)
            {
                dialog.StartDialog(russiansTrap);
            }
        }

        CanvasManager.instance.engineerButton.Interactable = true;
        MoveCamera.instance.CameraEndMoveRight = 100;
        SoldiersBase.team2.gameObject.SetActive(true);

        if (AI.AiManager.team2)
            AI.AiManager.team2.AIEnabled = true;
    }
}

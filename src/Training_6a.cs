/*
 * Waits timeBeforeStart seconds and starts the officer dialog. timeForFrenchSquadSpawn seconds
 * later it creates a 25-soldier line infantry squad. The Range attributes keep both delays between
 * 1 and 20 seconds in the Inspector.
 */
using UnityEngine;
using System.Collections;

public class Training_6a : MonoBehaviour
{
    [SerializeField, Range(1, 20)] float timeBeforeStart = 5;
    [SerializeField, Range(1, 20)] float timeForFrenchSquadSpawn = 7;
    [SerializeField] Dialog russianOfficerDialog;

    private void Start()
    {
        StartCoroutine(StartDialog());
    }
    IEnumerator StartDialog()
    {
        yield return CachedWaitTime.GetWaitTime(timeBeforeStart);

        DialogSystem.instance.StartDialog(russianOfficerDialog);

        yield return CachedWaitTime.GetWaitTime(timeForFrenchSquadSpawn);

        AllSquadsController.instance.InstantiateSquad(InfantrySquadType.LineInfantry, true, 25,
            true, true, true, default, false, false, false);
    }
}

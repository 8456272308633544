/*
 * Runs a timed defence scenario in which enemies come from a fixed list rather than from the AI.
 * After the start delay and the invasion announcement, each SquadSpawnInfo entry in order waits
 * its own delay and then asks the second team's AI manager to spawn that squad type. The manager's
 * AI and base defence are switched off at the start and stay off for the whole coroutine. After
 * the last squad, a further wait precedes the end dialog, objective completion, the end event and
 * the optional 1000 hit on the enemy base.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class DefenceLevelDeterministic : MonoBehaviour
{
    [Serializable]
    private class SquadSpawnInfo 
    {
        [Range(0.1f, 60f)]
        public float waitBeforeSpawn = 10f;

        public InfantrySquadType squadType;

        [Range(1, 25)]
        public int count = 10;
        public bool officer = true;
        public bool flagman = true;
        public bool fleitman;
    }

    #region fields
    [SerializeField] private ObjectivesSO objective;

    [Space]
    [SerializeField] private Dialog invasionStartDialog;
    [SerializeField] private Dialog invasionEndDialog;

    [SerializeField] private UnityEvent onInvasionStart = new UnityEvent();
    [SerializeField] private UnityEvent invasionEnd = new UnityEvent();

    [SerializeField] private bool winOnInvasionEnd = true;
    [Space]
    [Range(0, 30)]
    [SerializeField] private float minusCameraMaxPosition = 20f;

    [Space]
    [Range(0.1f, 120)]
    [SerializeField] private float timeBeforeInvasion = 20f;
    [Space]
    [SerializeField] private SquadSpawnInfo[] squadsToSpawn = new SquadSpawnInfo[0];
    [Space]
    [Range(0.1f, 60)]
    [SerializeField] private float timeAfterInvasion = 30f;

    [Range(0.1f, 10f)]
    [SerializeField] private float lastDialogWaitTime = 5f;
    #endregion fields
    public UnityEvent OnInvasionStart => onInvasionStart;

    private void Start()
    {
        StartCoroutine(StartInvasion());
    }

    private IEnumerator StartInvasion()
    {
        yield return null;

        MoveCamera.instance.CameraEndMoveRight = LevelSettings.instance.CameraEndPose - minusCameraMaxPosition;

        AI.AiManager team2 = AI.AiManager.team2;

        if (team2 != null)
        {
            team2.AIEnabled = false;
            team2.CanDefendBase = false; 
        }
        SoldiersBase.team2.gameObject.SetActive(false);

        if (objective != null)
        {
            Objective.instance.Set(objective.Get(0));
        }

        yield return new WaitForSeconds(timeBeforeInvasion);

        onInvasionStart?.Invoke();
        if (invasionStartDialog != null) DialogSystem.instance.StartDialog(invasionStartDialog);

        yield return CachedWaitTime.OneSecond;

        for (int i = 0; i < squadsToSpawn.Length; i++)
        {
            SquadSpawnInfo squad = squadsToSpawn[i];

            // Delays add up: entries with waits 10, 5 and 20 spawn 10, 15 and 35 s after the loop
            // starts. The scripted invasion therefore lasts the sum of all waits plus
            // timeAfterInvasion.
            yield return new WaitForSeconds(squad.waitBeforeSpawn);

            // Without a second-team AI manager the waits still run, but nothing spawns.
            if (team2 != null)
            {
                switch (squad.squadType)
                {
                    case InfantrySquadType.LineInfantry:
                        team2.InstantiatePvtSquad(squad.count, squad.officer, squad.flagman, squad.fleitman); 
                        break;
                    case InfantrySquadType.Snipers:
                        team2.InstantiateSniperSquad(squad.count, squad.officer, squad.fleitman); 
                        break;
                    case InfantrySquadType.Grenadiers:
                        team2.InstantiateGrenadierSquad(squad.count, squad.officer, squad.flagman, squad.fleitman); 
                        break;
                    case InfantrySquadType.Shotgun:
                        // Shotgun squads ignore the entry's officer, flagman and fleitman flags.
                        team2.InstantiateShotgunSquad(squad.count, false, false, false); 
                        break;
                    // A squad type with no case here throws, which ends the coroutine at that
                    // entry, so the end dialog and win never run.
                    default: throw new NotImplementedException("Попытка создать отряд, который не прописан в switch!");
                }
            }
        }

        yield return new WaitForSeconds(timeAfterInvasion);
        if (invasionEndDialog != null) DialogSystem.instance.StartDialog(invasionEndDialog);
        if (objective != null)
        {
            Objective.instance.Complete();
        }
        invasionEnd?.Invoke();
        yield return new WaitForSeconds(lastDialogWaitTime);
        if (winOnInvasionEnd) SoldiersBase.team2.Hited(1000f, false);
    }
}

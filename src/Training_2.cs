/*
 * Runs an artillery tutorial in stages. The player destroys spikes with cannon fire, then hires
 * infantry, after which enemy squads spawn until the game ends. StartTraining hides money, parts
 * of team 2's base and the team button, disables team 2's AI and starts the opening dialog. Later
 * steps are one-shot listeners on DialogSystem.OnDialogEnd, ExplosiveManager.OnCanonShootEnd, each
 * spike's OnDestroy and AllSquadsController.squadCreated. Two flags link the handlers:
 * spikeDestroyed chooses what the end of a player cannon shot leads to, and baseShooted, set after
 * a shot near the base, suppresses the next spike reminder.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;


public class Training_2 : MonoBehaviour
{
    [Header("Задания на уровень")]
    [SerializeField] private ObjectivesSO missions;

    [Header("Диалог при старте уровня")]
    [SerializeField] private Dialog StartDialog;
    [Header("Диалог, если шипы не уничтожены")]
    [SerializeField] private Dialog SpikesNotDestroyed;
    [Header("Шипы уничтожены")]
    [SerializeField] private Dialog SpikesDestroyed;
    [Header("Предупреждение о деньгах")]
    [SerializeField] private Dialog MoneyAttention;
    [Header("Фразы при обстреле возле базы")]
    [SerializeField] private Dialog[] ArtilleryNearBase;

    [Space]

    [Header("Шипы для уничтожения")]
    [SerializeField] private Spikes[] spikes;

    private AllSquadsController allSquads;
    private DialogSystem dialog;
    /// <summary>
    /// Set by the first spike destruction; it switches OnCanonShootEnd from repeating the reminder
    /// to finishing the spike stage.
    /// </summary>
    private bool spikeDestroyed;
    /// <summary>
    /// Set by CanonShootNeraBase and cleared by SpikesNotDestroyedRoutine.
    /// </summary>
    private bool baseShooted;

    private void Start()
    {
        dialog = DialogSystem.instance;
        StartCoroutine(StartTraining());
    }

    IEnumerator StartTraining()
    {
        yield return null;
        if (AI.AiManager.team2)
        {
            AI.AiManager.team2.AIEnabled = false;
        }

        if (AllSquadsController.instance)
        {
            allSquads = AllSquadsController.instance;
            // This listener is never removed, so near-base dialogs can play for the rest of the
            // level.
            allSquads.OnCanonShoot.AddListener(OnCanonShoot);
        }

        yield return null;

        if (AviableSoldiers.instance)
        {
            AviableSoldiers.instance.ShowMoneyAndWoodCount(false);
        }

        if (allSquads == null)
        {
            allSquads = AllSquadsController.instance;
        }

        if(SoldiersBase.team2 != null)
        {
            // Hides the tower and both tent parts of team 2's base for this mission.
            SoldiersBase.team2.BaseDestoy.HideObjects(new BaseDestroying.DestroyablePart[]
            {
                BaseDestroying.DestroyablePart.Tower,
                BaseDestroying.DestroyablePart.TentFront,
                BaseDestroying.DestroyablePart.TentSide,
            });
        }

        MoveCamera.instance.CameraEndMoveRight = 10f;
        // Coin sounds and the money display stay off until OnMoneyAttentionDialogEnd turns them
        // back on.
        MoneyManager.instance.PlayCoinsSound = false;
        CanvasManager.instance.TeamButton.gameObject.SetActive(false);
        yield return new WaitForSeconds(2.5f);

        dialog.OnDialogEnd.AddListener(OnStartDialogEnd);
        dialog.StartDialog(StartDialog);
        Objective.instance.Set(missions.Get("destroy_spikes"));
    }

    /// <summary>
    /// Cannon buttons and the shot and spike listeners are armed only after the opening dialog, so
    /// earlier events are not seen.
    /// </summary>
    void OnStartDialogEnd()
    {
        dialog.OnDialogEnd.RemoveListener(OnStartDialogEnd);
        AviableSoldiers.instance.SetButtonsActive(true, AviableSoldiers.ButtonType.CanonArtillery);
        ExplosiveManager.instance.OnCanonShootEnd.AddListener(OnCanonShootEnd);

        for(int a = 0; a < spikes.Length; a++)
        {
            spikes[a].OnDestroy.AddListener(OnSpikeDestroyed);
        }
    }

    /// <summary>
    /// One shot can destroy several spikes; the flag makes only the first call complete the
    /// objective, and stripping the other spikes' listeners stops further calls.
    /// </summary>
    void OnSpikeDestroyed()
    {
        if (spikeDestroyed == false)
        {
            spikeDestroyed = true;

            for(int a = 0; a < spikes.Length; a++)
            {
                // The Unity null check skips spikes whose objects are already destroyed.
                if (spikes[a])
                {
                    spikes[a].OnDestroy.RemoveAllListeners();
                }
            }

            Objective.instance.Complete();
        }
    }

    /// <summary>
    /// Only team 1 shots count. Before any spike falls, each shot schedules a reminder; after that,
    /// the first shot removes this listener, eliminates the remaining spikes and moves to the next
    /// dialog.
    /// </summary>
    void OnCanonShootEnd(bool team1)
    {
        if (team1 == false)
        {
            return;
        }

        if (spikeDestroyed == false)
        {
            StartCoroutine(SpikesNotDestroyedRoutine());
        }
        else
        {
            ExplosiveManager.instance.OnCanonShootEnd.RemoveListener(OnCanonShootEnd);

            for(int a = 0; a < spikes.Length; a++)
            {
                if(spikes[a] != null)
                {
                    spikes[a].Eliminate(Vector2.zero, true);
                }
            }

            StartCoroutine(SpikesDestroyedRoutine());
        }
    }

    IEnumerator SpikesNotDestroyedRoutine()
    {
        yield return new WaitForSeconds(2f);

        // CanonShootNeraBase waits 1 second and this routine waits 2, so a near-base line started
        // by the same shot has already set baseShooted and this reminder is skipped.
        if(LevelSettings.instance.GameEnded == false && baseShooted == false)
        {
            dialog.StartDialog(SpikesNotDestroyed);
        }

        // Cleared in both cases, so a near-base shot suppresses only one reminder.
        baseShooted = false;
    }

    IEnumerator SpikesDestroyedRoutine()
    {
        yield return new WaitForSeconds(2f);
        dialog.StartDialog(SpikesDestroyed);
        dialog.OnDialogEnd.AddListener(OnSpikesDestroyedDialogEnd);
    }

    void OnSpikesDestroyedDialogEnd()
    {
        dialog.OnDialogEnd.RemoveListener(OnSpikesDestroyedDialogEnd);
        MoveCamera.instance.CameraEndMoveRight = 100f;
        StartCoroutine(MoneyAttentionRoutine());
    }

    IEnumerator MoneyAttentionRoutine()
    {
        yield return new WaitForSeconds(2f);
        dialog.StartDialog(MoneyAttention);
        dialog.OnDialogEnd.AddListener(OnMoneyAttentionDialogEnd);
    }

    void OnMoneyAttentionDialogEnd()
    {
        dialog.OnDialogEnd.RemoveListener(OnMoneyAttentionDialogEnd);
        AviableSoldiers.instance.SetButtonsActive(true, AviableSoldiers.ButtonType.LineInf);
        AviableSoldiers.instance.ShowMoneyAndWoodCount(true);
        MoneyManager.instance.PlayCoinsSound = true;
        allSquads.squadCreated += OnSquadCreated;
    }

    /// <summary>
    /// Only the first squad created matters; the parameters are ignored and the handler removes
    /// itself.
    /// </summary>
    void OnSquadCreated(int squadType, int count, bool off, bool flag, bool fleit, Vector2 targetToMove, bool team1Squad, byte squadId, ushort soldierStartId)
    {
        allSquads.squadCreated -= OnSquadCreated;
        StartCoroutine(CreateRussians());
    }

    IEnumerator CreateRussians()
    {
        // The first enemy squad appears 7 seconds after the player's squad (5 plus 2) and always
        // has 25 soldiers.
        yield return new WaitForSeconds(5f);

        if (AI.AiManager.team2)
        {
            yield return new WaitForSeconds(2f);
            AI.AiManager.team2.InstantiatePvtSquad(25, true, RandBool, RandBool);

            while (!LevelSettings.instance.GameEnded)
            {
                // Float Random.Range includes both ends, giving 25–40 seconds; the integer call
                // below yields 10–25 soldiers.
                yield return new WaitForSeconds(Random.Range(25f, 40f));
                AI.AiManager.team2.InstantiatePvtSquad(Random.Range(10, 26), true, RandBool, RandBool);
            }
        }
    }

    void OnCanonShoot(Vector2 position)
    {
        // Only shots whose x is below -7.5 start the near-base dialog.
        if(position.x < -7.5f)
        {
            StartCoroutine(CanonShootNeraBase());
        }
    }

    IEnumerator CanonShootNeraBase()
    {
        yield return new WaitForSeconds(1f);

        if(!LevelSettings.instance.GameEnded)
        {
            // The integer upper bound is exclusive, so the index covers every element of
            // ArtilleryNearBase.
            dialog.StartDialog(ArtilleryNearBase[Random.Range(0, ArtilleryNearBase.Length)]);
            baseShooted = true;
        }
    }

    /// <summary>
    /// Random.Range(0, 2) returns 0 or 1, so this is true about half the time.
    /// </summary>
    bool RandBool => Random.Range(0, 2) == 1;
}

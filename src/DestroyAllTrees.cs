/*
 * Tracks how many resource objects under the environment transform are destroyed. When their
 * rounded percentage reaches treePercentageToDestroy, it shows a dialog, completes the objective
 * set in Start and hits the enemy base for 1000. Reaching half that threshold first shows a
 * one-time dialog.
 */
using UnityEngine;

public class DestroyAllTrees : MonoBehaviour
{
    [Space]
    [SerializeField]
    [Range(0, 100)]
    private int treePercentageToDestroy = 80;

    [SerializeField]
    private Dialog treesDestroyedDialog;

    [SerializeField]
    private Dialog halfTreesDestroyedDialog;

    [SerializeField]
    private ObjectivesSO destroyTreeObjective;

    [Space]
    [SerializeField]
    private Transform enviorment;

    private int totalTreeCount;
    private int destroyedTreeCount;
    private bool halfTreesDialogShowed;

    void Start()
    {
        Objective.instance.Set(destroyTreeObjective.Get(0));
        SubscribeToTreeDestroyEvent();
    }

    private void SubscribeToTreeDestroyEvent()
    {
        int childCount = enviorment.childCount;

        for (int i = 0; i < childCount; i++)
        {
            Transform treeTransfrom = enviorment.GetChild(i);

            // Only direct children with a RecourceDestroy component are counted and subscribed;
            // deeper descendants are not looked at.
            if (treeTransfrom.GetComponent<RecourceDestroy>() != null)
            {
                treeTransfrom.GetComponent<RecourceDestroy>().OnRecourceDestroyed
                    .AddListener(OnTreeDestroyed);

                totalTreeCount++;
            }
        }
    }

    private void OnTreeDestroyed()
    {
        destroyedTreeCount++;

        CheckTreesDestroyedAndTryEndGame();
    }

    private void CheckTreesDestroyedAndTryEndGame()
    {
        // With 12 trees and 5 destroyed, 5 × (100 / 12) = 41.67, which rounds to 42%. With the
        // default 80, the half threshold is 80 / 2 = 40, so the half dialog shows.
        int destroyedTreePercentage = Mathf.RoundToInt(destroyedTreeCount * (100f / totalTreeCount));

        if (!LevelSettings.instance.GameEnded && destroyedTreePercentage >= treePercentageToDestroy)
        {
            if (treesDestroyedDialog != null) DialogSystem.instance.StartDialog(treesDestroyedDialog);
            Objective.instance.Complete();
            SoldiersBase.team2.Hited(1000f, false);
        }
        else if (!halfTreesDialogShowed && destroyedTreePercentage >= treePercentageToDestroy / 2)
        {
            halfTreesDialogShowed = true;
            if (halfTreesDestroyedDialog != null) DialogSystem.instance.StartDialog(halfTreesDestroyedDialog);
        }
    }
}

/*
 * Links destroying the level's trees to a backdrop of background trees and then to a cannon stage.
 * Each destroyed level tree raises a scaled percentage. Background trees are swapped for a
 * destroyed sprite until their own percentage catches up. Once none remain, the cannons are shown;
 * when they arrive, the second objective and the cannon artillery buttons are enabled. Separately,
 * destroying every listed village house hits the enemy base for 1000 two seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DestroyTreesQuest : MonoBehaviour
{
    [Space]
    [Range(1, 100)]
    [SerializeField] private int treeToDestroyPercentage = 80;

    [Space]
    [SerializeField] private Dialog canonsReached;

    [SerializeField] private ObjectivesSO missions;

    [SerializeField] private ShowCanonsOnLevel canonsShower;

    [Space]
    [SerializeField] private List<TreeDestroy> levelTrees = new List<TreeDestroy>();

    [SerializeField] private List<Transform> backgroundTrees = new List<Transform>();

    [Space]
    [SerializeField] private VillageHouseDestroy[] villageHouses;

    [Space]
    [SerializeField] private Sprite treeDestroyedSprite;

    private int totalBackgroundTreesDestroyed;
    private int totalLevelTreesDestroyed;
    private float percentagePerOneLevelTreeDestroy;
    private float percentagePerOneLevelTreeDestroyScaled;
    private float percentagePerOneBackgeroundTreeDestroy;
    private const float MAXPERCANTAGE = 100f;

    private bool treeDestroyed;

    private int destroyedHousesCount;
    private int targetDestroyedHouses;

    private void Start()
    {
        // After Sort.Components and Reverse, the list is consumed from its end, so whatever the
        // sort puts first is destroyed first.
        Sort.Components(backgroundTrees, 0, backgroundTrees.Count - 1);
        backgroundTrees.Reverse();

        int backgroundTreesCount = backgroundTrees.Count;
        int levelTreesCount = levelTrees.Count;
        for (int i = 0; i < levelTrees.Count; i++)
        {
            levelTrees[i].OnRecourceDestroyed.AddListener(OnLevelTreeDestroyed);
        }

        percentagePerOneLevelTreeDestroy = MAXPERCANTAGE / levelTreesCount;
        // Scaling by 100 / treeToDestroyPercentage empties the background when that share of level
        // trees has fallen. For example, 10 level trees at 80% give 10 × 1.25 = 12.5 per tree, so
        // the 8th tree reaches 100.
        percentagePerOneLevelTreeDestroyScaled = percentagePerOneLevelTreeDestroy * (MAXPERCANTAGE / (float)treeToDestroyPercentage);
        percentagePerOneBackgeroundTreeDestroy = MAXPERCANTAGE / backgroundTreesCount;
        Objective.instance.Set(missions.Get(0));

        targetDestroyedHouses = villageHouses.Length;

        for (int i = 0; i < villageHouses.Length; i++)
        {
            villageHouses[i].HouseDestroyed.AddListener(HouseDestroyed);
        }
    }

    private void OnLevelTreeDestroyed()
    {
        totalLevelTreesDestroyed++;
        TryDestroyBackgroundTree();
        // Completion depends on the background list becoming empty, not on the level tree count.
        // treeDestroyed keeps CompleteQuest from running again.
        if (!treeDestroyed && backgroundTrees.Count == 0)
        {
            CompleteQuest();
        }
    }

    /// <summary>
    /// Tries to destroy background tree, if percantage level tree destroying is greated than percantage background destrotying. 
    /// </summary>
    private void TryDestroyBackgroundTree()
    {
        float totalLevelTreePercantage = percentagePerOneLevelTreeDestroyScaled * totalLevelTreesDestroyed;
        float totalBackgroundTreePercantage = percentagePerOneBackgeroundTreeDestroy * totalBackgroundTreesDestroyed;

        // With 4 background trees (25 each) and 12.5 per level tree, every second level tree
        // removes one. A single call can remove several when each background tree's share is
        // smaller than a level tree's.
        while (totalLevelTreePercantage > totalBackgroundTreePercantage && backgroundTrees.Count > 0)
        {
            totalBackgroundTreesDestroyed++;

            if (backgroundTrees.Count != 0)
            {
                DestroyTree(backgroundTrees[backgroundTrees.Count - 1]);
                backgroundTrees.RemoveAt(backgroundTrees.Count - 1);

            }
            totalBackgroundTreePercantage = percentagePerOneBackgeroundTreeDestroy * totalBackgroundTreesDestroyed;
        }
    }

    private void CompleteQuest()
    {
        treeDestroyed = true;
        canonsShower.CanonsReached.AddListener(CanonsMoved);

        canonsShower.ShowCanons();
    }

    private void CanonsMoved ()
    {
        canonsShower.CanonsReached.RemoveListener(CanonsMoved);
        Objective.instance.Set(missions.Get(1));
        DialogSystem.instance.StartDialog(canonsReached);
        AviableSoldiers.instance.SetButtonsActive(true, AviableSoldiers.ButtonType.CanonArtillery);
    }

    private void DestroyTree(Transform tree)
    {
        Destroy(tree.GetChild(0).gameObject);
        SpriteRenderer treeSprite = tree.GetComponent<SpriteRenderer>();
        // The very low sorting order draws the destroyed sprite behind renderers with higher
        // orders.
        treeSprite.sortingOrder = -12000;
        treeSprite.sprite = treeDestroyedSprite;
    }

    private void HouseDestroyed()
    { 
        destroyedHousesCount++;

        if (destroyedHousesCount == targetDestroyedHouses)
        {
            StartCoroutine(KillEnemyBase());
        }
    }

    private IEnumerator KillEnemyBase()
    {
        yield return CachedWaitTime.TwoSeconds;
        SoldiersBase.team2.Hited(1000f, false);
    }
}

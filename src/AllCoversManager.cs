/*
 * Keeps a scene-wide registry of covers, reached through the static instance that Awake sets.
 * Adding a cover schedules one deferred sort. Lookups scan the list for a free cover near a
 * soldier. Update refreshes soldier occupancy for one cover per frame, in rotation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AllCoversManager : MonoBehaviour
{
    public static AllCoversManager instance;
    [SerializeField] private List<CoverManager> allCovers = new List<CoverManager>();

    /// <summary>
    /// Mirrors allCovers.Count; the loops in TryFindCoverForSoldier and Update bound their indices
    /// by this counter rather than by the list.
    /// </summary>
    private int coversCount = 0;
    int maxCoverSize = 10;
    bool sortingStarted;
    CoverManager currentCover;

    private int currentCoverIndex = 0;

    public List<CoverManager> AllCovers => allCovers;

    public void AddCover(CoverManager cover)
    {
        allCovers.Add(cover);
        coversCount++;
        SortCovers();
    }

    public void RemoveCover(CoverManager cover)
    {
        allCovers.Remove(cover);
        coversCount--;
    }

    public CoverManager TryFindCoverForSoldier(Vector2 soldierPosition)
    {
        for (int i = 0; i < coversCount; i++)
        {
            currentCover = allCovers[i];
            float coverPos = currentCover.PositionX;
            // Early exit: once a cover lies more than maxCoverSize to the right of the soldier,
            // later covers are taken to be farther still, which holds only while allCovers is
            // ordered by ascending PositionX.
            if (coverPos > soldierPosition.x + maxCoverSize)
            {
                return null;
            }

            if (CachedMath.PositionInBounds(soldierPosition.x, coverPos, maxCoverSize) &&
                currentCover.HasFreeCover && currentCover.SoldierPositionInCover(soldierPosition))
            {
                return currentCover;
            }
        }
        return null;
    }

    void Update()
    {
        if (coversCount == 0)
            return;
        // Keeps the index in range after covers were removed since the last frame.
        if (currentCoverIndex >= coversCount)
        {
            currentCoverIndex = 0;
        }

        if (allCovers[currentCoverIndex] != null)
        {
            allCovers[currentCoverIndex].CheckSoldiersInCover();
        }
        currentCoverIndex++;
        if (currentCoverIndex >= coversCount)
        {
            currentCoverIndex = 0;
        }
    }

    private void SortCovers()
    {
        // Collapses many AddCover calls into one sort; the flag stays set until the coroutine
        // finishes two frames later.
        if (!sortingStarted)
        {
            sortingStarted = true;
            StartCoroutine(SortAfterDelay());
        }
    }

    IEnumerator SortAfterDelay()
    {
        yield return null;
        yield return null;
        Sort.Components(allCovers, 0, allCovers.Count - 1);
        sortingStarted = false;
    }

    private void Awake()
    {
        instance = this;
    }
}

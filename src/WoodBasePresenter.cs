/*
 * Shows a share of a base's wood objects in proportion to its team's wood count. Start finds the
 * team through the parent SoldiersBase, subscribes to wood changes, shuffles the objects, sets
 * their sorting order and applies the current count.
 */
using System.Collections;
using UnityEngine;

public class WoodBasePresenter : MonoBehaviour {
    private int maxWoodCount = 4000;

    [SerializeField] private GameObject[] wood;

    private RecourceOfTeam recourceOfTeam;

    private IEnumerator Start() {
        // Setup waits one frame before it begins.
        yield return null;

        bool team1 = GetComponentInParent<SoldiersBase>().InTeam1;

        recourceOfTeam = team1 ? RecourceOfTeam.team1 : RecourceOfTeam.team2;

        recourceOfTeam.WoodCountChanged += OnWoodCountChanged;

        maxWoodCount = recourceOfTeam.MaxWoodCount;

        wood.Shuffle();
        
        InitializeWoodSortingOrder();

        OnWoodCountChanged(recourceOfTeam.WoodCount);
    }

    private void OnWoodCountChanged(int newAmount) {
        float percent = ((float)newAmount) / maxWoodCount;
        // Truncates: with 20 objects and 1500 of 4000 wood, 0.375 × 20 = 7.5, so the first 7
        // objects are shown.
        int count = (int)(wood.Length * percent);

        for (int i = 0; i < count; i++) {
            wood[i].SetActive(true);
        }

        for (int i = count; i < wood.Length; i++) {
            wood[i].SetActive(false);
        }
    }

    private void InitializeWoodSortingOrder() {
        foreach (var go in wood) {
            var renderer = go.GetComponent<SpriteRenderer>();
            var y = go.transform.position.y;
            // Sorting order depends on y, so objects lower on screen are drawn according to their
            // height.
            renderer.sortingOrder = CachedMath.GetSortingOrderByPosition(y);
        }
    }
}

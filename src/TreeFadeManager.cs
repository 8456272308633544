/*
 * Singleton that drives every registered TreeFadeCover: each frame it advances all their fades,
 * then runs the soldier check on three trees in rotation.
 */
using System.Collections.Generic;
using UnityEngine;

public class TreeFadeManager : MonoBehaviour
{
    public static TreeFadeManager instance;

    [SerializeField]
    private List<TreeFadeCover> treeToFade = new List<TreeFadeCover>();

    private int treeCount;
    private int currentTree;
    private TreeFadeCover currentFadeTree;
    private float deltaTime;
    public void AddNewTree(TreeFadeCover treeFade)
    {
        treeToFade.Add(treeFade);
        treeCount++;
    }
    public void RemoveTree(TreeFadeCover treeFade)
    {
        if(treeToFade.Remove(treeFade))
        {
            treeCount--;
        }
    }
    private void Awake()
    {
        instance = this;
    }
    void Update()
    {
        deltaTime = Time.deltaTime;
        // The backward loop means removing a destroyed tree does not shift entries still to be
        // visited.
        for (int i = treeCount - 1; i >= 0; i--)
        {
            currentFadeTree = treeToFade[i];
            if (currentFadeTree == null)
            {
                treeToFade.Remove(currentFadeTree);
                treeCount--;
            }
            else currentFadeTree.RenderUpdate(deltaTime);
        }

        if (treeCount <= 0) return;
        // The cursor is reset after removals have shrunk the list.
        if (currentTree >= treeCount) currentTree = 0;

        // With fewer than three trees some are checked twice in a frame: with two, the order is 0,
        // 1, 0.
        for (int i = 0; i < 3; i++)
        {
            currentFadeTree = treeToFade[currentTree];
            currentFadeTree.CheckForSoldiersBehind();

            currentTree++;
            if (currentTree >= treeCount) currentTree = 0;
        }
    }
}

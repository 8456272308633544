/*
 * Holds replacement sprites for damaged and destroyed base parts: barrels, gabions, tower, wood,
 * boxes and tent. It only stores references.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "BasePartsManager", menuName = "Managers/BasePartsManager")]
public class BasePartsSO : ScriptableObject
{
    [Header("Спрайты бочек")]
    public Sprite DestroyedBarrels;

    [Header("Спрайты габиона")]
    public Sprite HitedGabion;
    public Sprite DestroyedGabion;

    [Header("Спрайты башни")]
    public Sprite Tower75;
    public Sprite Tower50;
    public Sprite Tower25;
    public Sprite Tower0;
    [Space]
    public Sprite TowerSide75;
    public Sprite TowerSide50;
    public Sprite TowerSide25;

    [Header("Спрайты дерева")]
    public Sprite WoodFrontDestroyed;
    public Sprite WoodSideDestroyed;

    [Header("Спрайты ящиков")]
    public Sprite ThreeBoxDestroyed;

    [Header("Спрайты палатки")]
    public Sprite TentSideDestroyed;
    [Space]
    public Sprite TentFront75;
    public Sprite TentFront50;
    public Sprite TentFront25;
}

/*
 * Stores groups of sprites for destroyable objects, each group indexable by position and carrying
 * its own team-rotation flag.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "NewDestroyableSprites", menuName = "Managers/DestroyableSprites")]
public class DestroyableSpritesManagerSO : ScriptableObject
{
    /// <summary>
    /// Neither indexer checks bounds, so an out-of-range index throws IndexOutOfRangeException. The
    /// outer array starts empty, so any index throws until groups are added.
    /// </summary>
    public DestroyableSprites this[int index] => destroyableSprites[index];
    public DestroyableSprites[] destroyableSprites = Array.Empty<DestroyableSprites>();
}

[Serializable]
public class DestroyableSprites
{
    public Sprite this[int index] => destroyableSprites[index];
    
    public Sprite[] destroyableSprites;

    public bool onlyRotateOnTeam2;
}

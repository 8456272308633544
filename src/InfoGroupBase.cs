/*
 * Gives every info group a shared count and indexer over its Descriptions array.
 */
using UnityEngine;

public abstract class InfoGroupBase : ScriptableObject
{
    public abstract IDescriptable[] Descriptions { get; }

    public int ItemsCount => Descriptions.Length;
    public IDescriptable this[int index] => Descriptions[index];
}

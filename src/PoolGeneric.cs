/*
 * Keeps a queue of idle instances of one prefab so callers can reuse components instead of
 * instantiating them each time. The constructor prebuilds startCount items. GetItem dequeues an
 * item, or builds a new one when the queue is empty. ReturnItem puts an item back. The IPoolable
 * callbacks tell each item when it leaves or enters the queue.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Non-generic base with no members that PoolGeneric&lt;T&gt; derives from.
/// </summary>
public abstract class PoolGeneric
{

}

public class PoolGeneric<T> : PoolGeneric where T : MonoBehaviour, IPoolable
{
	private GameObject prefab;
	private Transform parent;
	private Queue<T> pooledItems = new Queue<T>();
	
	public PoolGeneric(GameObject prefab, int startCount, Transform parent)
	{
		this.prefab = prefab;
		this.parent = parent;

		for (int i =0; i < startCount;++i)
		{
			T _newItem = CreateNewItem();
			pooledItems.Enqueue(_newItem);
			_newItem.OnReturnedToPool();
		}
	}

	public T GetItem(Vector2 position, bool byTeam1)
	{
		T _getedItem;
		if (pooledItems.Count > 0)
			_getedItem = pooledItems.Dequeue();
		else
			_getedItem = CreateNewItem();

		_getedItem.OnGetedFromPool(position, byTeam1);

		return _getedItem;
	}

	public void ReturnItem(T itemToReturn)
	{
		itemToReturn.OnReturnedToPool();
		pooledItems.Enqueue(itemToReturn);
	}

	private T CreateNewItem()
	{
		T _newIScript = UnityEngine.Object.Instantiate(prefab, parent).GetComponent<T>();
		_newIScript.Initialize(false);

		return _newIScript;
	}
}

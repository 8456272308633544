/*
 * Builds a fixed-length vertical list from one template item. The template itself becomes the
 * first entry, and clones are stacked below it under the background. When canChangeItemHeight is
 * set, each item's height becomes the background height divided by itemsInList; for example, 500 /
 * 5 = 100, with clones at y −100, −200 and so on. NewItemCreated fires for every entry, the
 * template included. CreateUI runs only once, from Start or from an earlier call.
 */
using System;
using UnityEngine;

public class StaticListUI : MonoBehaviour
{
    [SerializeField] private GameObject item;

    [SerializeField] private int itemsInList = 5;
    
    [SerializeField] private RectTransform listBackground;
    [Space, SerializeField] private bool canChangeItemHeight = true;

    public bool UiCreated { get; private set; }

    public GameObject[] Items { get; private set; } = Array.Empty<GameObject>();
    
    public int ItemsInList => itemsInList;

    public event Action<GameObject> NewItemCreated;

    private void Start()
    {
        CreateUI();
    }

    public void CreateUI()
    {
        if (UiCreated)
            return;

        Items = new GameObject[itemsInList];
        
        var rectTransform = item.GetComponent<RectTransform>();
        var itemHeight = rectTransform.sizeDelta.y;

        if (canChangeItemHeight)
        {
            itemHeight = Mathf.Abs(listBackground.sizeDelta.y / itemsInList);
            rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, itemHeight);
        }
        
        
        var parent = listBackground.GetComponent<Transform>();
        
        
        Items[0] = item;
        NewItemCreated?.Invoke(item);
        for (int i = 1; i < itemsInList; i++)
        {
            var newItem = Instantiate(item, parent).GetComponent<RectTransform>();
            newItem.anchoredPosition = new Vector2(newItem.anchoredPosition.x, itemHeight * -i);
            Items[i] = newItem.gameObject;
            NewItemCreated?.Invoke(newItem.gameObject);
        }

        UiCreated = true;
    }
}

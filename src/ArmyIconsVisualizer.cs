/*
 * Shows a fixed set of Image slots as small icons for the armies picked in an army selector.
 * UpdateFromArmySelector hides every slot, refills a reused description list from the selector,
 * and then fills the slots in order through AddIcon.
 */
using UnityEngine;
using UnityEngine.UI;


public class ArmyIconsVisualizer : MonoBehaviour
{
    [SerializeField] ArmySelector.ContentItems armySelector;

    [Space]
    [SerializeField] Image[] icons;

    [Space]
    [SerializeField] GameObject selectingArmy;

    private void Awake()
    {
        Clear();
    }

    public void Clear()
    {
        currentUsedIndex = -1;

        foreach (var item in icons)
        {
            item.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Index of the last filled slot. A value of -1 means no slot is filled, so the first AddIcon
    /// fills slot 0.
    /// </summary>
    int currentUsedIndex = -1;
    public void AddIcon(Sprite iconSprite)
    {
        currentUsedIndex++;

        // With 4 slots, a fifth call raises the index to 4, steps it back to 3 and logs an error
        // instead of throwing.
        if (currentUsedIndex >= icons.Length)
        {
            currentUsedIndex--;
            Debug.LogError("Trying Add New Icon, When All Are USED");
            return;
        }

        Image item = icons[currentUsedIndex];
        item.gameObject.SetActive(true);
        item.sprite = iconSprite;
    }

    public void SetSelectingArmyTextVisible(bool value)
    {
        selectingArmy.SetActive(value);
    }

    System.Collections.Generic.List<DescriptionSO> descriptions = new System.Collections.Generic.List<DescriptionSO>(16);
    [NaughtyAttributes.Button]
    public void UpdateFromArmySelector()
    {
        Clear();

        descriptions.Clear();
        armySelector.FillListWithSelectedDescriptions(ref descriptions);

        ShowIcons();
    }

    void ShowIcons()
    {
        for (int i = 0; i < descriptions.Count; i++)
        {
            AddIcon(descriptions[i].SmallIcon);
        }
    }
}

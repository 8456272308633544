using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// An item lying in a story level: when the general walks onto it, he takes it into the given
/// hand and OnGeneralEntered is raised. Hiding the item is left to the quest.
/// </summary>
public class ActivateItemInHand : FindGeneral
{
    [SerializeField] private MainMenu.General.Hand hand = MainMenu.General.Hand.FarHand;
    [SerializeField] private RuntimeAnimatorController itemInHand;

    public UnityEvent OnGeneralEntered = new UnityEvent();

    protected override void OnGeneralEnter()
    {
        MainMenu.General.instance.AddItemToHand(hand, itemInHand);
        OnGeneralEntered.Invoke();
    }
}

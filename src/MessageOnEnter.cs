using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Starts its dialog when the general walks into the zone, then raises OnGeneralEntered so a quest
/// can move on. Without a dialog it only raises the event.
/// </summary>
public class MessageOnEnter : FindGeneral
{
    [SerializeField] private Dialog message;

    public UnityEvent OnGeneralEntered = new UnityEvent();

    protected override void OnGeneralEnter()
    {
        if (message != null)
        {
            DialogSystem.instance.StartDialog(message);
        }
        OnGeneralEntered.Invoke();
    }
}

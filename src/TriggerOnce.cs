/*
 * Invokes a UnityEvent when something enters its 2D trigger. Unless multiple is set, it then
 * deactivates its GameObject, so it fires once until TurnOn reactivates it.
 */
using UnityEngine;
using UnityEngine.Events;

public class TriggerOnce : MonoBehaviour
{
    [SerializeField] private UnityEvent doOnEnter = new UnityEvent();
    [SerializeField] private bool multiple;

    private void OnTriggerEnter2D()
    {
        doOnEnter.Invoke();
        if(!multiple)
        {
            TurnOff();
        }
    }

    public void TurnOn()
    {
        gameObject.SetActive(true);
    }

    public void TurnOff()
    {
        gameObject.SetActive(false);
    }
}

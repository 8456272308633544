/*
 * Invokes a serialized UnityEvent after a delay, either passed in or taken from the inspector
 * default. Each call starts its own coroutine, so repeated calls schedule independent invocations.
 * Deactivating the GameObject stops any that are pending.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class DelayedAction : MonoBehaviour
{
    [Range(0f,1000f)] [SerializeField] private float standartWaitTime = 1f;
    [Space]
    [SerializeField] private UnityEvent Action = new UnityEvent();

    public void StartActionWithDelay(float delay)
    {
        StartCoroutine(ActivateDelayedAction(delay));
    }

    public void StartActionWithStandartWaitTime()
    {
        StartCoroutine(ActivateDelayedAction(standartWaitTime));
    }

    private IEnumerator ActivateDelayedAction(float waitTime)
    {
        yield return CachedWaitTime.GetWaitTime(waitTime);
        Action.Invoke();
    }
}

/*
 * Counts activations of the LevelTrap components on this object's direct children. Each trap
 * counts once because it is unsubscribed on its first event. When the disabled fraction exceeds
 * trapsToAlmostAllDisablePercent, almostAllTrapsDisabled is raised; when all traps are counted,
 * allTrapsDisabled is raised. Each event is raised at most once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class DisableAllTraps : MonoBehaviour
{
    [Range(0f, 1f)]
    [SerializeField] private float trapsToAlmostAllDisablePercent = 0.75f;

    [SerializeField] private UnityEvent almostAllTrapsDisabled = new UnityEvent();
    [SerializeField] private UnityEvent allTrapsDisabled = new UnityEvent();

    private List<LevelTrap> traps = new List<LevelTrap>();

    private int disabledTrapsCount;

    bool almostAllEventInvoked;
    bool allDisabledEventInvoked;

    private void Start()
    {
        int childCount = transform.childCount;

        for (int i = 0; i < childCount; i++)
        {
            LevelTrap trap = transform.GetChild(i).GetComponent<LevelTrap>();
            if (trap != null)
            {
                trap.TrapActivated += OnTrapActivated;
                traps.Add(trap);
            }
            
        }
    }

    private void OnTrapActivated(LevelTrap trap)
    {
        trap.TrapActivated -= OnTrapActivated;
        disabledTrapsCount++;
        // The check is strictly greater. With 4 traps and 0.75, the third trap gives 0.75 and does
        // not fire; the fourth gives 1.0 and fires together with the all-disabled event.
        if (((float)disabledTrapsCount / traps.Count) > trapsToAlmostAllDisablePercent && !almostAllEventInvoked)
        {
            almostAllEventInvoked = true;
            almostAllTrapsDisabled.Invoke();
            Debug.Log("ALMOST DESTROYED");
        }
        
        if (disabledTrapsCount == traps.Count && !allDisabledEventInvoked)
        {
            allDisabledEventInvoked = true;
            allTrapsDisabled.Invoke();
            Debug.Log("ALL DESTROYED");
        }
    }

    private void OnDestroy()
    {
        for (int i = 0; i < traps.Count; i++)
        {
            traps[i].TrapActivated -= OnTrapActivated;
        }
    }
}

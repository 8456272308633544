/*
 * Counts Builded events from the listed targets and raises AllTargetsBuilded a single time, when
 * the count reaches the array length.
 */
using System;
using UnityEngine;

public class CreateAllTargets : MonoBehaviour
{
    public event Action AllTargetsBuilded;

    [SerializeField] private BuildTarget[] targetsToBuild;

    private int buildedTargetsCount;

    private void Start()
    {
        foreach (BuildTarget target in targetsToBuild)
        {
            target.Builded += OnTargetBuilded;
        }
    }

    private void OnTargetBuilded (BuildTarget buildedTarget)
    {
        // Unsubscribing each target after its first event keeps a target from being counted twice,
        // so the count can reach but not pass the array length.
        buildedTarget.Builded -= OnTargetBuilded;
        buildedTargetsCount++;
        if (buildedTargetsCount == targetsToBuild.Length)
        {
            AllTargetsBuilded?.Invoke();
            AllTargetsBuilded = null;
        }
    }

    private void OnDestroy()
    {
        AllTargetsBuilded = null;
        foreach (BuildTarget target in targetsToBuild)
        {
            target.Builded -= OnTargetBuilded;
        }
    }
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shared WaitForSeconds values for coroutines, so the usual waits are not allocated each time.
/// GetWaitTime keeps one per duration; random waits are new each time, since their durations rarely
/// repeat.
/// </summary>
public static class CachedWaitTime
{
    public static readonly WaitForSeconds PointPointFiveSeconds = new WaitForSeconds(0.05f);
    public static readonly WaitForSeconds PointOneSeconds = new WaitForSeconds(0.1f);
    public static readonly WaitForSeconds PointTwoSeconds = new WaitForSeconds(0.2f);
    public static readonly WaitForSeconds PointThreeSeconds = new WaitForSeconds(0.3f);
    public static readonly WaitForSeconds HalfSecond = new WaitForSeconds(0.5f);
    public static readonly WaitForSeconds OneSecond = new WaitForSeconds(1f);
    public static readonly WaitForSeconds OneAndHalfSeconds = new WaitForSeconds(1.5f);
    public static readonly WaitForSeconds TwoSeconds = new WaitForSeconds(2f);

    private static readonly Dictionary<float, WaitForSeconds> waitTimes = new Dictionary<float, WaitForSeconds>();

    public static WaitForSeconds GetWaitTime(float seconds)
    {
        if (!waitTimes.TryGetValue(seconds, out WaitForSeconds waitTime))
        {
            waitTime = new WaitForSeconds(seconds);
            waitTimes.Add(seconds, waitTime);
        }
        return waitTime;
    }

    public static WaitForSeconds GetRandomWaitTimeInRange(float minSeconds, float maxSeconds)
    {
        return new WaitForSeconds(Random.Range(minSeconds, maxSeconds));
    }

    /// <summary>
    /// x is the shortest wait and y the longest.
    /// </summary>
    public static WaitForSeconds GetRandomWaitTimeInRange(Vector2 range)
    {
        return GetRandomWaitTimeInRange(range.x, range.y);
    }
}

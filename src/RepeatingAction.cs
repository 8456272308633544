/*
 * Runs a callback periodically: after an optional number of skipped Update calls, elapsed time
 * accumulates and the action fires whenever the total reaches the wait time.
 */
using System;

public class RepeatingAction : IUpdate {
    System.Action action;
    float timerWaitTime;
    float passedTime;
    int framesToDelay;

    public RepeatingAction(float timerWaitTime, System.Action action, int startFramesDelay) {
        this.action = action;
        this.timerWaitTime = timerWaitTime;
        framesToDelay = Math.Max(startFramesDelay, 0);
    }

    public RepeatingAction(float timerWaitTime, System.Action action) : this(timerWaitTime, action, 0) { }

    public void Update(float deltaTime) {
        if(framesToDelay > 0) {
            framesToDelay--;
            return;
        }
        passedTime += deltaTime;

        if(passedTime >= timerWaitTime) {
            // Subtracting instead of zeroing carries overshoot into the next period: wait 1,
            // passed 1.3 fires once and leaves 0.3.
            passedTime -= timerWaitTime;
            action.Invoke();
        }
    }
}

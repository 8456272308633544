/*
 * Soldier whose speed is startSpeed times an AnimationCurve evaluated at the horizontal distance
 * to its move target. It switches the Rush animator bool when the speed crosses speedToStartRush,
 * with at least half a second between switches.
 */
using MainMenu;
using UnityEngine;

public class PlayerRunningSoldier : General
{
    [SerializeField] private float speedToStartRush = 4;
    [SerializeField] private AnimationCurve speedMultiplyerByDistance = null;

    private Vector2 rushDirection = new Vector2(1, 0);
    public Vector2 RushDirection
    {
        get => rushDirection;
        set
        {
            rushDirection = value;
            // Also updates AviableMovingDirection on the base class, keeping the two in step.
            AviableMovingDirection = rushDirection;
        }
    }

    private bool isRushing = false;
    private float timeSinceAnimationChanged;
    protected override void UpdateSpeed()
    {
        // Only the x difference counts; height is ignored.
        var distnace = Mathf.Abs(transform.position.x - targetToMove.x);
        speed = speedMultiplyerByDistance.Evaluate(distnace) * startSpeed;

        timeSinceAnimationChanged += Time.deltaTime;

        // Speed is still updated every call; only the animation switch waits. A drop below the
        // threshold 0.2 s after rushing began takes effect at 0.5 s.
        if (timeSinceAnimationChanged < 0.5f)
            return;

        if (speed >= speedToStartRush && !isRushing)
        {
            isRushing = true;
            unityAnimator.SetBool("Rush", true);
            timeSinceAnimationChanged = 0;
        }
        else if (speed < speedToStartRush && isRushing)
        {
            isRushing = false;
            unityAnimator.SetBool("Rush", false);
            timeSinceAnimationChanged = 0;
        }
    }
}

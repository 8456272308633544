/*
 * Moves a flag on a background pole down and back up when its owner changes, and swaps sprites or
 * animator controllers to match the owner. ChangeFlagTo stores the target owner and the travel
 * time. Update then lowers the flag to the bottom, switches the owner and raises ownerChanged. It
 * then raises the flag back to the top and raises flagRaisedUp. The flag's local position is
 * lerped between the bottom and top points on every active frame. Start applies the initial visual
 * and can set a sorting order based on height.
 */
using UnityEngine;

public class BackgroundFlagPole : MonoBehaviour
{
    [SerializeField] private CaptureFlag.VillageOwner flagOwner = CaptureFlag.VillageOwner.None;

    [SerializeField] private bool flagIsRaised = true;

    /// <summary>
    /// 0 is the bottom point and 1 is the top point; Update lerps the flag between them.
    /// </summary>
    [Range(0, 1)]
    [SerializeField] private float flagPositionNormalized = 1;
    [SerializeField] private Vector2 topFlagPosition = new Vector2(0, 3.43f);
    [SerializeField] private Vector2 bottomFlagPosition = new Vector2(0, 0.2f);

    [Space]
    [SerializeField] private Transform flagTransform;
    [SerializeField] private FlagManagerSO flagManager;

    [Space]
    [SerializeField] private bool setSortingOrder = true;

    private SpriteRenderer flagSpriteRenderer;
    private Animator flagAnimator;

    private CaptureFlag.VillageOwner targetFlagOwner;
    private bool changeFlagPosition = false;

    /// <summary>
    /// Seconds for one full trip in either direction, so a change from the top takes this long down
    /// and then this long back up.
    /// </summary>
    private float secondsToRemoveFlag = 5;

    #region Events

    public System.Action<CaptureFlag.VillageOwner> ownerChanged;
    public System.Action<CaptureFlag.VillageOwner> flagRaisedUp;

    #endregion

    #region Unity functions

    private void Start()
    {
        flagSpriteRenderer = flagTransform.GetComponent<SpriteRenderer>();
        flagAnimator = flagTransform.GetComponent<Animator>();

        ChangeFlagVisualTo(flagOwner, flagIsRaised);

        if (setSortingOrder)
        {
            int order = CachedMath.GetSortingOrderByPosition(transform.position.y);

            GetComponent<SpriteRenderer>().sortingOrder = order;
            // The flag draws 10 orders above its pole, so it stays in front of it.
            flagSpriteRenderer.sortingOrder = order + 10;
        }
    }
    #endregion

    public void ChangeFlagTo(CaptureFlag.VillageOwner newFlagOwner, float secondsToChange)
    {
        secondsToRemoveFlag = secondsToChange;

        targetFlagOwner = newFlagOwner;
        changeFlagPosition = true;

        // A pole with no owner skips lowering: the flag jumps to the bottom under the new owner
        // and only rises.
        if(flagOwner == CaptureFlag.VillageOwner.None)
        {
            flagOwner = newFlagOwner;
            flagPositionNormalized = 0;
            ownerChanged?.Invoke(newFlagOwner);
            ChangeFlagVisualTo(newFlagOwner, false);
        }
    }

    private void Update()
    {
        if (!changeFlagPosition)
            return;

        if(flagOwner != targetFlagOwner)
        {
            // Example: with deltaTime 0.02 and 5 seconds, each frame removes 0.004, so lowering
            // from the top takes 250 frames. Clamp01 makes exactly 0 reachable for the check
            // below.
            flagPositionNormalized = Mathf.Clamp01(flagPositionNormalized - Time.deltaTime / secondsToRemoveFlag);

            if(flagPositionNormalized == 0)
            {
                flagOwner = targetFlagOwner;
                ownerChanged?.Invoke(targetFlagOwner);
                ChangeFlagVisualTo(targetFlagOwner, false);
            }
        }
        else
        {
            // Runs once the owner matches the target; Clamp01 stops the value at exactly 1, so the
            // top check can match.
            flagPositionNormalized = Mathf.Clamp01(flagPositionNormalized + Time.deltaTime / secondsToRemoveFlag);

            if(flagPositionNormalized == 1)
            {
                flagRaisedUp?.Invoke(flagOwner);
                ChangeFlagVisualTo(flagOwner, true);
            }
        }

        flagTransform.localPosition = Vector2.Lerp(bottomFlagPosition, topFlagPosition, flagPositionNormalized);
    }

    private void ChangeFlagVisualTo(CaptureFlag.VillageOwner ownerVisual, bool raised)
    {
        // The animator only runs for a raised flag with a real owner; a lowered flag shows a
        // static empty sprite instead.
        flagAnimator.enabled = ownerVisual != CaptureFlag.VillageOwner.None && raised;

        switch (ownerVisual)
        {
            case CaptureFlag.VillageOwner.France:

                if (raised)
                    flagAnimator.runtimeAnimatorController = flagManager.French;
                else
                    flagSpriteRenderer.sprite = flagManager.FrenchEmpty;

                break;

            case CaptureFlag.VillageOwner.Russia:

                if (raised)
                    flagAnimator.runtimeAnimatorController = flagManager.Russian;
                else
                    flagSpriteRenderer.sprite = flagManager.RussianEmpty;

                break;

            case CaptureFlag.VillageOwner.None:

                // With no owner the flag sprite is cleared, so nothing is drawn.
                flagSpriteRenderer.sprite = null;

                break;
        }
    }

    private void OnDestroy()
    {
        // Clearing the delegates drops references to subscribers when the pole is destroyed.
        ownerChanged = null;
        flagRaisedUp = null;
    }
}

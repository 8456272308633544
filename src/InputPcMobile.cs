using UnityEngine;

/// <summary>
/// Only touch 0 is ever read.
/// </summary>
public static class InputPcMobile
{
    /// <summary>
    /// Gives last needed first touch point on the screen or mouse position
    /// </summary>
    public static Vector2 ScreenClickPosition
    {
        get
        {
            // Falls back to the mouse when there are no touches. The Get* methods below still
            // return false without a touch.
            if (Input.touchCount == 0)
                return Input.mousePosition;

            return Input.GetTouch(0).position;
        }
    }

    /// <summary>
    /// true the first frame when we touch the screen
    /// </summary>
    public static bool GetClickDown()
    {
        if (Input.touchCount > 0)
        {
            return Input.GetTouch(0).phase == TouchPhase.Began;
        }

        return false;
    }

    /// <summary>
    /// true for each frame, excluding the first and last when player swipes through the screen
    /// </summary>
    public static bool GetClick()
    {
        if (Input.touchCount == 0)
        {
            return false;
        }
        
        Touch touch = Input.GetTouch(0);
        return touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary;
    }

    /// <summary>
    /// true the last frame where player swipes through the screen
    /// </summary>
    public static bool GetClickUp()
    {
        if (Input.touchCount == 0)
        {
            return false;
        }
        
        Touch touch = Input.GetTouch(0);
        // Canceled counts as a release here, the same as Ended.
        return touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled;
    }
}

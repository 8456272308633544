/*
 * Counts clicks in any click state. On exactly the fifth click it stores 100 under
 * ChangeLevel.DemoSavePlayerPrefs, sets DevMode to 1 and shows child 0. Later clicks only keep
 * counting.
 */
using UnityEngine;

public class OpenAllGame : MonoBehaviour, IClickable
{
    private int clickCount = 0;

    public int ClickPriority { get; } = 0;
    public Vector2 Position => transform.position;

    void IClickable.OnClick(ClickState clickState)
    {
        clickCount++;

        if (clickCount == 5)
        {
            PlayerPrefs.SetInt(ChangeLevel.DemoSavePlayerPrefs, 100);
            PlayerPrefs.SetInt("DevMode", 1);
            transform.GetChild(0).gameObject.SetActive(true);
        }
    }
}

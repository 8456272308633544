using UnityEngine;

/// <summary>
/// Parent of a row of buildings. Each child FindSoldiersBuilding reports by its index whether units
/// of the current team stand behind it; that building's cover then fades out, or back in when they
/// leave.
/// </summary>
public class FadeBuildings : MonoBehaviour
{
    [SerializeField] private FadeCover[] buildings;

    public void SetHasSoldiers(int index, bool hasSoldiers)
    {
        FadeCover cover = buildings[index];
        if (cover.Fade != hasSoldiers)
        {
            cover.Fade = hasSoldiers;
            cover.enabled = true;
        }
    }
}

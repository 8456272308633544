/*
 * Trigger zone that adds itself to the General singleton's standing grounds when a collider with a
 * General component enters it, and removes itself when that collider leaves. It exposes its
 * groundType as a public field.
 */
using MainMenu;
using UnityEngine;

public class Ground : MonoBehaviour
{
    public GroundGeneralType groundType;

    private void OnTriggerEnter2D(Collider2D col)
    {
        if (col.transform.GetComponent<MainMenu.General>() != null)
        {
            General.instance.AddStandingGround(this);
        }
    }

    private void OnTriggerExit2D(Collider2D col)
    {
        if (col.transform.GetComponent<MainMenu.General>() != null)
        {
            General.instance.RemoveStandingGroound(this);
        }
    }
}

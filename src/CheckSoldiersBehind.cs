/*
 * Counts colliders overlapping this trigger and keeps FadeCover faded while the count is above
 * zero, re-enabling it on every enter and exit so it runs again.
 */
using UnityEngine;
using UnityEngine.UI;

public class CheckSoldiersBehind : MonoBehaviour
{
    private FadeCover fadeCover;

    [SerializeField]
    private byte SoldiersBehind;
    void Start()
    {
        fadeCover = GetComponent<FadeCover>();
        gameObject.layer = LayerMask.NameToLayer("FindTeam1AndSoldier");
    }
    private void OnTriggerEnter2D()
    {
        SoldiersBehind += 1;
        fadeCover.Fade = true;
        fadeCover.enabled = true;
    }

    private void OnTriggerExit2D()
    {
        SoldiersBehind -= 1;
        fadeCover.enabled = true;
        if (SoldiersBehind == 0) fadeCover.Fade = false;
        else fadeCover.Fade = true;
    }


}

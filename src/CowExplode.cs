/*
 * Picks a random cow from the yard and places it at this object. When the opening dialog ends, the
 * cow walks to the trap. Update then polls its distance each frame, and within 0.2 units it fires
 * the trap and eliminates the cow; one second later it starts the explosion dialog and destroys
 * this object.
 */
using System.Collections;
using UnityEngine;


public class CowExplode : MonoBehaviour
{
    [SerializeField] private Dialog onCowExplode;
    [Space]
    [SerializeField] private Trap trap;
    [SerializeField] private CowYard cowYard;

    private Cow cowToExplode;
    private Vector2 trapPosition;
    private bool checkCowPosition;

    private void Start()
    {
        cowToExplode = cowYard.RandomCow;
        trapPosition = trap.transform.position;

        cowToExplode.TeleportTo(transform.position);
        cowToExplode.TimeToChill = 1000f;
        DialogSystem.instance.OnDialogEnd.AddListener(OnStartDialogEnd);
    }


    private void OnStartDialogEnd()
    {
        // Unsubscribes first, so a later dialog ending does not send the cow to the trap a second
        // time.
        DialogSystem.instance.OnDialogEnd.RemoveListener(OnStartDialogEnd);
        cowToExplode.MoveTo(trapPosition);
        checkCowPosition = true;
    }

    private void Update()
    {
        if (checkCowPosition && Vector2.Distance(trapPosition, cowToExplode.Position) < 0.2f)
        {
            // Cleared before anything else, so the trap fires once even though Update keeps
            // running during the one-second wait before destruction.
            checkCowPosition = false;
            trap.Activate();
            cowToExplode.Eliminate();
            StartCoroutine(AfterExplosion());
        }
    }
    IEnumerator AfterExplosion()
    {
        yield return CachedWaitTime.OneSecond;
        DialogSystem.instance.StartDialog(onCowExplode);
        Destroy(gameObject);
    }
}

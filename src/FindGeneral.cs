using UnityEngine;

/// <summary>
/// Trigger zone of a story level that reacts to the player's general walking into it. Only the
/// first entry counts; other colliders are ignored.
/// </summary>
public abstract class FindGeneral : MonoBehaviour
{
    private bool generalFound;

    private void OnTriggerEnter2D(Collider2D col)
    {
        // The General component must be on the collider's own object, as Ground expects too.
        if (!generalFound && col.GetComponent<MainMenu.General>() != null)
        {
            generalFound = true;
            OnGeneralEnter();
        }
    }

    protected abstract void OnGeneralEnter();
}

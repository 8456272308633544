/*
 * Passes every trigger entry to the Killable on the entering collider's parent as a shot.
 */
using UnityEngine;

public class DeathZone : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D col)
    {
        col.transform.parent.GetComponent<Killable>().Shooted(LevelSettings.instance.IsMainPlayer);
    }
}

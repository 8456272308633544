/*
 * Tracks whether the parent Engineer is inside a collider tagged TeamZone. Entering sets OnBase
 * and then calls RecourceDelivered, and leaving clears OnBase.
 */
using UnityEngine;

public class DeliverRecource : MonoBehaviour
{
    private Engineer engineer;
    private void Awake()
    {
        engineer = GetComponentInParent<Engineer>();
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        if (col.CompareTag("TeamZone"))
        {
            engineer.OnBase = true;
            engineer.RecourceDelivered();
        }
    }

    private void OnTriggerExit2D(Collider2D col)
    {
        if (col.CompareTag("TeamZone"))
        {
            engineer.OnBase = false;
        }
    }
}

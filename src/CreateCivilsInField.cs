/*
 * One frame after Start, asks AllSquadsController for a civilian squad of count times four at this
 * position, then destroys the marker.
 */
using System.Collections;
using UnityEngine;

public class CreateCivilsInField : MonoBehaviour
{
    [SerializeField] private bool inTeam1;
    [Range(0, 30)]
    [SerializeField] private int count;

    private void Start()
    {
        StartCoroutine(LateStart());
    }

    private IEnumerator LateStart()
    {
        yield return null;

        // Example: count 40 becomes 10, which is sent as 40 civilians.
        if (count > 30)
        {
            count /= 4;
        }
        AllSquadsController.instance.CreateCivilsSquad(inTeam1, count * 4, transform.position);

        Destroy(gameObject);
    }
}

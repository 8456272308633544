/*
 * Spawns one field cannon at this marker's position through AllSquadsController, one frame after
 * Start, then destroys the marker object.
 */
using System.Collections;
using UnityEngine;

public class CreateCanonInField : MonoBehaviour
{
    [SerializeField] private FieldCanonType canonType;
    [Space]
    [SerializeField] private bool inTeam1;
    [SerializeField] private bool faceRight = true;
    [SerializeField] private bool hasAmmo = true;
    [SerializeField] private bool addAi = true;

    private void Start()
    {
        StartCoroutine(LateStart());
    }

    private IEnumerator LateStart()
    {
        yield return null;

        // Convert.ToSingle gives 1 when faceRight is off, which turns the cannon 180 degrees about
        // Y.
        Quaternion lookRotation = Quaternion.Euler(new Vector3(0, System.Convert.ToSingle(!faceRight) * 180, 0));

        AllSquadsController.instance.CreateCanonInField(canonType, transform.position, inTeam1, lookRotation, hasAmmo, addAi);
        Destroy(gameObject);
    }
}

/*
 * Tips this object over once, the first time its trigger is entered. Update runs only after the
 * trigger enables it, rotating the z angle toward -90 or +90 depending on which side the General
 * is on. It raises bottleFlipped when the rotation is done.
 */
using UnityEngine;
using UnityEngine.Events;

public class FlipBottleOnEnter : MonoBehaviour
{
    [SerializeField] private float secondsToFall = 0.3f;

    [SerializeField] private UnityEvent bottleFlipped = new UnityEvent();

    private Transform myTransform;

    private bool flipped;
    private float startZAngle;
    private float targetZAngle;
    private float fallT;

    private void Start()
    {
        myTransform = transform;

        enabled = false;
    }

    private void Update()
    {
        fallT += Time.deltaTime / secondsToFall;
        // Squaring fallT makes the fall speed up. With secondsToFall 0.3, after 0.15 s half the
        // time has passed but only a quarter of the angle is covered.
        float currentAngle = Mathf.Lerp(startZAngle, targetZAngle, fallT * fallT);
        myTransform.localRotation = Quaternion.Euler(0f, 0f, currentAngle);
        

        if (fallT >= 1f)
        {
            bottleFlipped.Invoke();
            enabled = false;
        }
    }

    private void OnTriggerEnter2D ()
    {
        if (!flipped)
        {
            flipped = true;
            enabled = true;
            if (MainMenu.General.instance.Position.x < myTransform.position.x)
            {
                targetZAngle = -90f;
            }
            else
            {
                targetZAngle = 90f;
            }
        }
    }
}

/*
 * Turns two clicks no more than timeToDoubleClick seconds apart into a shot from the RifleInHand
 * on the same object, and ignores them while a dialog is open.
 */
using UnityEngine;

public class RifleInHandInput : MonoBehaviour
{
    [SerializeField]
    private float timeToDoubleClick = 0.4f;

    private bool hasFirstClick;
    private float lastClickedTime;
    private RifleInHand rifle;

    void Start()
    {
        rifle = GetComponent<RifleInHand>();
    }
    void Update()
    {

        if (InputPcMobile.GetClickDown())
        {
            if (!hasFirstClick)
            {
                hasFirstClick = true;
                lastClickedTime = Time.time;
            }
            else
            {
                hasFirstClick = false;
                OnDoubleClicked();
            }
        }

        // A lone click older than the window is dropped. With 0.4 s, a click 0.5 s later starts a
        // new pair.
        if (hasFirstClick && Time.time - lastClickedTime > timeToDoubleClick)
        {
            hasFirstClick = false;
        }
    }

    private void OnDoubleClicked()
    {
        if (DialogSystem.instance.InDialog)
        {
            return;
        }

        rifle.Shoot();
    }
}

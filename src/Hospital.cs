/*
 * Fades the sprite's alpha toward a requested value over one second of game time.
 * SetHospitalsAlpha takes the current color as the start, resets t and re-enables the component.
 * Update then lerps until t reaches 1 and disables itself.
 */
using UnityEngine;

public class Hospital : MonoBehaviour
{
    private SpriteRenderer hospital;
    private Color targetColor = new Color(1f, 1f, 1f, 1f);
    private Color prevColor = new Color(1f, 1f, 1f, 1f);
    private float t;

    private void Start()
    {
        hospital = GetComponent<SpriteRenderer>();
        hospital.color = prevColor;
    }
    public void SetHospitalsAlpha(float alpha)
    {
        enabled = true;
        prevColor = hospital.color;
        targetColor.a = alpha;
        t = 0;
    }
    private void Update()
    {
        t += Time.deltaTime;
        hospital.color = Color.Lerp(prevColor, targetColor, t);
        if (t >= 1)
        {
            enabled = false;
        }
    }
}

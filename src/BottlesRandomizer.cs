/*
 * Gives each direct child sprite a random grey tint and a sorting order taken from its local
 * height, so lower bottles draw in front.
 */
using UnityEngine;

public class BottlesRandomizer : MonoBehaviour
{
    private void Start()
    {
        Transform tr = GetComponent<Transform>();

        int length = tr.childCount;

        Vector3 startPos;
        Transform trChild;

        SpriteRenderer sp;

        float curColor;

        for (int i = 0; i < length; i++)
        {
            trChild = tr.GetChild(i);

            startPos = trChild.localPosition;

            sp = trChild.GetComponent<SpriteRenderer>();
            curColor = Random.Range(0.8f, 1);
            sp.color = new Color(curColor, curColor, curColor);

            // Example: y 0.1 gives 290 − 100 = 190; y −0.05 gives 340.
            sp.sortingOrder = 290 - (int)(startPos.y * 1000);
        }
    }
}

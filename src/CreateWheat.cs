/*
 * Fills the area with staggered rows of wheat, then removes its own sprite and itself. The start
 * point is first walked diagonally up until y reaches 2.8. Rows of xSize plants two units apart
 * are then spawned, each row yDist lower and xDist further right, until y drops to -8.3 or below.
 */
using UnityEngine;

public class CreateWheat : MonoBehaviour
{
    [SerializeField] private GameObject WheatPrefab;

    [SerializeField] private int xSize;
    [SerializeField] private float yDist;
    [SerializeField] private float xDist;

    private Vector2 StartPos;
    private Vector2 NewPos;
    private static float xWheatSize = 2;

    // Start is called before the first frame update
    void Start()
    {
        Destroy(GetComponent<SpriteRenderer>());
        StartPos = transform.position;

        if (StartPos.y + yDist < 2.8)
        {
            while (StartPos.y < 2.8f)
            {
                StartPos.y += yDist;
                StartPos.x -= xDist;
            }
        }

        while (StartPos.y > -8.3f)
        {
            NewPos = StartPos;
            for (int i = 0; i < xSize; i++)
            {
                GameObject GO = Instantiate(WheatPrefab, NewPos, transform.rotation, transform);

                // Column index within the row, which WheatDestroy uses to offset its sorting
                // order.
                GO.GetComponent<WheatDestroy>().LeftSide = i;
                NewPos.x += xWheatSize;
            }

            StartPos.y -= yDist;
            StartPos.x += xDist;
        }
        Destroy(this);
    }
}

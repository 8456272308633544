/*
 * On Start, instantiates a grid of soldier prefabs around the player. There are linesCount lines
 * spaced by distanceBetweenLines, and each line holds soldiersInLine soldiers spaced vertically
 * and centred on the player's y, with positions passed through
 * CachedMath.GetPositionInNonstarightLine. The spot in the first line that lands exactly on the
 * player is skipped. Each soldier gets automatic culling, a random animation speed, sometimes an
 * idle pose, and a sorting order based on its position. The array is shuffled and exposed as
 * Soldiers for other code to read.
 */
using UnityEngine;

public class LineInfantryOnStart : MonoBehaviour
{
    [SerializeField] private GameObject soldierPrefab = default;
    [SerializeField] private Transform playerTranform = default;

    [Space]
    [SerializeField] private int soldiersInLine;
    [SerializeField] private int linesCount;

    [SerializeField] private float distanceBetweenSoldiersY;
    [SerializeField] private Vector2 distanceBetweenLines;

    private Transform[] soldiers;
    public Transform[] Soldiers => soldiers;

    private void Start()
    {
        // The array is one slot smaller than the full grid to account for the single spot skipped
        // at the player's position.
        soldiers = new Transform[(soldiersInLine * linesCount) - 1];

        Vector2 playerPosition = playerTranform.position;
        // Integer division sets the topmost y. With 5 per line and a spacing of 1, the soldiers
        // sit at y+2, y+1, y, y-1 and y-2, so the middle one lands on the player's y. With 4 per
        // line they run from y+2 down to y-1.
        float innerLinePosition = playerPosition.y + (soldiersInLine / 2) * distanceBetweenSoldiersY;

        Transform parent = transform;
        int index = 0;

        for (int i = 0; i < linesCount; i++)
        {
            Vector2 linePosition = playerPosition;
            linePosition += i * distanceBetweenLines;

            for (int j = 0; j < soldiersInLine; j++)
            {
                Vector2 soldierPosition = CachedMath.GetPositionInNonstarightLine(linePosition, 
                    innerLinePosition - (j* distanceBetweenSoldiersY));

                if (i == 0 && soldierPosition == playerPosition)
                    continue;

                Transform soldier = Instantiate(soldierPrefab, soldierPosition, Quaternion.identity, parent).transform;

                SpriteAnimator spriteAnimator = soldier.GetComponent<SpriteAnimator>();

                spriteAnimator.CullMode = SpriteAnimator.CullingMode.CullAutomatic;
                // A random speed between 0.8 and 1.2 keeps neighbouring soldiers' animations out
                // of step.
                spriteAnimator.Speed = Random.Range(0.8f, 1.2f);

                if(CachedMath.RandomBool)
                    spriteAnimator.PlayAnimation("Idle_Stand");

                soldier.GetComponent<SpriteRenderer>().sortingOrder = CachedMath.GetSortingOrderByPosition(soldierPosition.y);
                soldiers[index] = soldier;

                index += 1;
            }
        }

        // Shuffling means consumers such as the rush code take start figures in random order
        // rather than line by line.
        soldiers.Shuffle();
    }
}

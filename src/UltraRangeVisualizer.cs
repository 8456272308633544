/*
 * Shows where an ultra may be aimed along x. VisualizeZones turns the two base offsets into four
 * sized sprites, two available halves and two unavailable margins, and then shows the object.
 * PositionInsideAviableZone tests points against the bounds stored by the latest VisualizeZones
 * call. Initialize must run first to set the base and limit positions.
 */
using UnityEngine;

public sealed class UltraRangeVisualizer : MonoBehaviour
{
    [SerializeField] private float yPosition = -2.4f;
    [Space]
    [SerializeField] private SpriteRenderer leftUnAviable;
    [SerializeField] private SpriteRenderer leftAviable;
    [SerializeField] private SpriteRenderer rightAviable;
    [SerializeField] private SpriteRenderer rightUnAviable;

    private float team1BasePosition;
    private float team2BasePosition;

    // Позиции, между которыми ультра доступна.
    private float currentLeftPosition;
    private float currentRightPosition;

    // Максимальная позиция ультры, после которого она более не доступна.
    private float leftMaxPosition;
    private float rightMaxPosition;


    private const float TopY = 2.8f;
    private const float BottomY = -7f;

    public void Initialize()
    {
        team1BasePosition = 0;
        team2BasePosition = LevelSettings.instance.CameraEndPose;
        // The unavailable margins reach 30 units outside each base, so with CameraEndPose at 100
        // the limits are -30 and 130.
        leftMaxPosition = team1BasePosition - 30;
        rightMaxPosition = team2BasePosition + 30;
        gameObject.SetActive(false);
    }

    public void VisualizeZones(bool team1Ultra, float offsetFromTeamBase, float offsetFromEnemyBase)
    {
        if (team1Ultra)
        {
            // For a team 1 ultra, its own offset is measured from the left base and the enemy
            // offset from the right base. For team 2 the roles swap.
            currentLeftPosition = team1BasePosition + offsetFromTeamBase;
            currentRightPosition = team2BasePosition - offsetFromEnemyBase;
        }
        else
        {
            currentRightPosition = team2BasePosition - offsetFromTeamBase;
            currentLeftPosition = team1BasePosition + offsetFromEnemyBase;
        }

        // Example with bases at 0 and 100, a team 1 ultra and offsets 10 and 20: left is 10, right
        // is 80, the left margin is 40, each available half is 35 and the right margin is 50.
        float unavaibleZoneLeft = Mathf.Abs(currentLeftPosition - leftMaxPosition);
        float avaibleZone = Mathf.Abs(currentRightPosition - currentLeftPosition) / 2;
        float unavaibleZoneRight = Mathf.Abs(currentRightPosition - rightMaxPosition);

        // Both left sprites sit at the left bound and both right sprites at the right bound, and
        // only their widths differ.
        Vector3 positionLeftZone = new Vector3(currentLeftPosition, yPosition, 0);
        Vector3 positionRightZone = new Vector3(currentRightPosition, yPosition, 0);

        leftUnAviable.size = new Vector2(unavaibleZoneLeft, leftUnAviable.size.y);
        leftAviable.size = new Vector2(avaibleZone, leftAviable.size.y);
        rightAviable.size = new Vector2(avaibleZone, rightAviable.size.y);
        rightUnAviable.size = new Vector2(unavaibleZoneRight, rightUnAviable.size.y);
        leftUnAviable.transform.position = positionLeftZone;
        leftAviable.transform.position = positionLeftZone;
        rightAviable.transform.position = positionRightZone;
        rightUnAviable.transform.position = positionRightZone;

        // Shown only after all four sprites are sized and placed.
        gameObject.SetActive(true);
    }

    public void HideZones()
    {
        gameObject.SetActive(false);
    }

    public bool PositionInsideAviableZone(Vector2 position)
    {
        // Uses the bounds from the last VisualizeZones call; in the example above, the split is at
        // 45.
        float middlePos = (currentLeftPosition + currentRightPosition) / 2;

        if (position.x > middlePos)
        {
            // Проверяем в области ограничиваемой нижней линией.

            // Позиция пересечения линии от позиции поинта, к низу. пересечение с высотой
            // двух линий. 
            float lessValueLeft = CachedMath.PositionInNonStraightLoineToOrigin(position, BottomY).x;

            // Right of the middle, the point's projection onto y = -7 must not pass the right
            // bound.
            return (lessValueLeft <= currentRightPosition);
        }
        else
        {
            // Проверяем в области ограничиваемой верхней линией.

            // Позиция пересечения линии от позиции поинта, к верху. пересечение с высотой
            // двух линий. 
            float lessValueLeft = CachedMath.PositionInNonStraightLoineToOrigin(position, TopY).x;

            // Left of the middle, the point's projection onto y = 2.8 must not fall short of the
            // left bound.
            return (lessValueLeft >= currentLeftPosition);
        }
    }
}

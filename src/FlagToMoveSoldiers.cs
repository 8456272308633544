/*
 * Shows a command flag at a clamped point and sends the team's squads or cannons there, hiding the
 * flag after 15 seconds. Start reads the type and team given by SetProperties to choose the flag
 * animation and icon, so those values have to be set first, and it then deactivates the object.
 * Each SetPosition call restarts the hide timer and dispatches by flagMoveType. Infantry squads go
 * along a slanted line through the flag in rows capped at 28 soldiers, and cannons are spread
 * evenly between two fixed heights.
 */
using System.Collections;
using UnityEngine;

public class FlagToMoveSoldiers : MonoBehaviour
{
    private int teamModifyer = 1;

    public int flagMoveType = 0;
    public bool inTeam1;
    private Animator flagAnimator;
    private SpriteRenderer spriteRenderer;
    private SpriteRenderer flagSpriteRenderer;
    private SpriteRenderer upsign;
    private AllSquadsController allSquads;
    /// <summary>
    /// A squad that would push a row past this many soldiers starts a new row
    /// distanceBetweenSquads, 4 units, to the right.
    /// </summary>
    private int maxSoldiersInRow = 28;
    /// <summary>
    /// Per-soldier step along the slanted line: 0.2 right and 0.34 down, about 0.59 in x per unit
    /// of y.
    /// </summary>
    private Vector2 distanceBetween = new Vector2(0.2f, 0.34f);
    private float distanceBetweenSquads = 4f;

    [SerializeField] private Sprite[] icons = new Sprite[4];

    [Space]
    [SerializeField] private FlagManagerSO manager;



    /// <summary>
    /// 0 - всех, 1 - линейная, 2 - снайперов, 3 - гренадёров, 4 - шотганы, 6 - артиллерия
    /// </summary>
    /// <param name="flagType"></param>
    /// <param name="team1"></param>
    public void SetProperties(int flagType, bool team1)
    {
        flagMoveType = flagType;
        inTeam1 = team1;
        teamModifyer = inTeam1 ? 1 : -1;
    }

    private void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        flagAnimator = transform.GetChild(0).GetComponent<Animator>();
        flagSpriteRenderer = flagAnimator.GetComponent<SpriteRenderer>();
        allSquads = AllSquadsController.instance;
        upsign = transform.GetChild(1).GetComponent<SpriteRenderer>();

        if (inTeam1)
        {
            flagAnimator.runtimeAnimatorController = manager.French;
        }
        else
        {
            flagAnimator.runtimeAnimatorController = manager.Russian;
        }

        //flagType 0 for all, 1 for line, 2 for snipers, 3 for grenadiers, 4 for shotgun, 6 for canons
        if(flagMoveType != 0)
        {
            // Type 1 uses icons[0], so icons are indexed by type minus one; type 0 keeps the
            // sprite already on the renderer.
            upsign.sprite = icons[flagMoveType - 1];
        }
        
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 0 - всех, 1 - линейная, 2 - снайперов, 3 - гренадёров, 4 - шотганы, 6 - артиллерия
    /// </summary>
    /// <param name="pos"></param>
    public void SetPosition(Vector3 pos)
    {
        // Clamps y to [-6.9, 2.6] and x to [0, CameraEndPose]; 2.6 is also the top row used by
        // GetStartTopPosition.
        if (pos.y > 2.6f)
        {
            pos.y = 2.6f;
        }
        else if (pos.y < -6.9f)
        {
            pos.y = -6.9f;
        }

        if (pos.x < 0f)
        {
            pos.x = 0f;
        }
        else if (pos.x > LevelSettings.instance.CameraEndPose)
        {
            pos.x = LevelSettings.instance.CameraEndPose;
        }

        pos.z = 0f;

        gameObject.SetActive(true);

        // Stops the pending HideFlag, so each new placement gets a fresh 15-second timer.
        StopAllCoroutines();
        transform.position = pos;

        spriteRenderer.sortingOrder = CachedMath.GetSortingOrderByPosition(transform.position.y);
        flagSpriteRenderer.sortingOrder = spriteRenderer.sortingOrder + 1;
        StartCoroutine(HideFlag());

        // Values outside 0–4 and 6, such as 5, move nothing but still show the flag.
        switch (flagMoveType)
        {
           case 0:
                SetAllSoldiersPositions(pos);
                break;
            case 1:
                SetSquadNearFlagPosition(pos, allSquads.GetTeamInfantrySquadsOfType(inTeam1, InfantrySquadType.LineInfantry));
                break;
            case 2:
                SetSquadNearFlagPosition(pos, allSquads.GetTeamInfantrySquadsOfType(inTeam1, InfantrySquadType.Snipers));
                break;
            case 3:
                SetSquadNearFlagPosition(pos, allSquads.GetTeamInfantrySquadsOfType(inTeam1, InfantrySquadType.Grenadiers));
                break;
            case 4:
                SetSquadNearFlagPosition(pos, allSquads.GetTeamInfantrySquadsOfType(inTeam1, InfantrySquadType.Shotgun));
                break;
            case 6:
                SetCanonsPositions(pos);
                break;
        }
    }

    public void DisableFlag()
    {
        StopAllCoroutines();
        gameObject.SetActive(false);
    }

    private IEnumerator HideFlag()
    {
        yield return CachedWaitTime.GetWaitTime(15f);
        gameObject.SetActive(false);
    }

    private void SetSquadNearFlagPosition(Vector3 pos, SoldiersSquadInfo squadsToPostionate)
    {
        if (squadsToPostionate.Count == 0)
            return;

        int toCalculate;
        int soldiersInTheSquad = 0;
        float halfSquadSize = 0;
        int soldierInRow = 0;

        toCalculate = squadsToPostionate.Count;

        Vector2 startPos = GetStartTopPosition(pos, squadsToPostionate);

        for (int i = 0; i < toCalculate; i++)
        {
            var squadToCalculate = squadsToPostionate[i];
            // Squad sizes count as 1 to 30, so an empty squad still takes one soldier's space.
            soldiersInTheSquad = Mathf.Clamp(squadToCalculate.Soldiers.Count, 1, 30);
            halfSquadSize = soldiersInTheSquad / 2f;

            Vector2 newPosToGo;
            // Example with start (x, y) and two squads of 15: the first goes to (x + 1.5, y −
            // 2.55), centred at 7.5 soldiers. The second would make 30 > 28, so it starts a new
            // row at (x + 4, y) with 15 counted.
            if (soldierInRow + soldiersInTheSquad > maxSoldiersInRow)
            {
                soldierInRow = soldiersInTheSquad;
                startPos.x += distanceBetweenSquads;
                newPosToGo = new Vector2(startPos.x, startPos.y);
            }
            else
            {
                newPosToGo = new Vector2(startPos.x + (soldierInRow +  halfSquadSize) * distanceBetween.x,
                    startPos.y - (soldierInRow + halfSquadSize) * distanceBetween.y);

                soldierInRow += soldiersInTheSquad;
            }

            squadToCalculate.SquadTargetToMove = newPosToGo;
            squadToCalculate.CalculatePosOfSoldier();
        }
    }

    private Vector2 GetStartTopPosition(Vector3 pos, SoldiersSquadInfo squadsToPostionate)
    {
        // Walks from the flag up to y = 2.6 along the slope, so the line through the flag starts
        // at the top. Example: a flag at (10, −2.5) gives a height of 5.1 and a start x of 10 −
        // 5.1 × 0.2/0.34 = 7.
        float halfHeightOfNotUsedPlace = Mathf.Abs(2.6f - pos.y);
        Vector2 startPos = new Vector2(pos.x - halfHeightOfNotUsedPlace * (distanceBetween.x / distanceBetween.y), 2.6f);

        int overflowRowsCount = 0;

        int toCalculate = squadsToPostionate.Count;
        int countSoldierInRow = 0;

        for (int i = 0; i < toCalculate; i++)
        {
            var squadToCalculate = squadsToPostionate[i];
            int soldiersInTheSquad = Mathf.Clamp(squadToCalculate.Soldiers.Count, 1, 30);

            // Counts row breaks against the 28-soldier limit; after a break the counter restarts
            // at 0.
            if (countSoldierInRow + soldiersInTheSquad > maxSoldiersInRow)
            {
                overflowRowsCount++;
                countSoldierInRow = 0;
            }
            else
            {
                countSoldierInRow += soldiersInTheSquad;
            }
        }

        // Shifts left by half the extra rows' width to centre them; two breaks move the start 4
        // units left.
        startPos.x -= (overflowRowsCount / 2f) * distanceBetweenSquads;

        return startPos;
    }

    private void SetCanonsPositions(Vector3 pos)
    {
        CanonSquadsInfo canonList = allSquads.GetTeamCanonSquads(inTeam1);
        int size = canonList.Count;

        if (size == 0)
            return;

        if(size == 1)
        {
            canonList[0].SetTargetToMove(pos);
            return;
        }

        float startPosY = 2f;
        float endPosY = -6f;

        // Cannons are spread from y = 2 down to y = −6 on a line through the flag. Example: 3
        // cannons sit 4 units apart at y 2, −2 and −6, with x starting at pos.x − (2 − pos.y) ×
        // 0.58 and growing 2.32 per cannon.
        float betweenCanons = (startPosY - endPosY) / (size - 1);
        float addToX = betweenCanons * 0.58f;

        float startPosX = pos.x - (startPosY - pos.y) * 0.58f;

        int k = 0;

        // i only counts iterations; k indexes cannons from the top position down.
        for (int i = size - 1; i >= 0; i--)
        {
            canonList[k].SetTargetToMove(new Vector2(startPosX + addToX * k, startPosY - betweenCanons * k));
            k++;
        }
    }

    private float GetSquadsSizeInField(int count)
    {
        // Width from whole rows: 10 soldiers give 4 units, and 30 give (1 + 1) × 4 = 8.
        return ((count / maxSoldiersInRow) + 1) * distanceBetweenSquads;
    }

    private void SetAllSoldiersPositions(Vector3 pos)
    {
        var grenadiers = allSquads.GetTeamInfantrySquadsOfType(inTeam1, InfantrySquadType.Grenadiers);
        // Grenadiers sit at the flag itself, and the other types are offset by half the grenadier
        // and line widths; cannons are not moved by type 0.
        SetSquadNearFlagPosition(pos, grenadiers);

        var line = allSquads.GetTeamInfantrySquadsOfType(inTeam1, InfantrySquadType.LineInfantry);
        var snipers = allSquads.GetTeamInfantrySquadsOfType(inTeam1, InfantrySquadType.Snipers);
        var shotguns = allSquads.GetTeamInfantrySquadsOfType(inTeam1, InfantrySquadType.Shotgun);

        float grenadiersSize = GetSquadsSizeInField(grenadiers.CurrentSoldiersCount) * 0.5f;
        float lineSize = GetSquadsSizeInField(line.CurrentSoldiersCount) * 0.5f;

        // Team 1 puts line and shotgun groups on the +x side and snipers on −x, and team 2 mirrors
        // this. Example for team 1 with 10 grenadiers and 30 line soldiers: line at x + 9,
        // shotguns at x + 16, snipers at x − 7.
        if (inTeam1)
        {
            SetSquadNearFlagPosition(new Vector3(pos.x + grenadiersSize + 7, pos.y), line);
            SetSquadNearFlagPosition(new Vector3(pos.x + grenadiersSize + lineSize + 10f, pos.y), shotguns);
            SetSquadNearFlagPosition(new Vector3(pos.x - grenadiersSize - 5f, pos.y), snipers);
        }
        else
        {
            SetSquadNearFlagPosition(new Vector3(pos.x - grenadiersSize - 7f, pos.y), line);
            SetSquadNearFlagPosition(new Vector3(pos.x - grenadiersSize - lineSize - 10f, pos.y), shotguns);
            SetSquadNearFlagPosition(new Vector3(pos.x + grenadiersSize + 5f, pos.y), snipers);
        }
    }
}

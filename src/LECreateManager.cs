/*
 * Turns a left-button release on the map into placed objects: LateUpdate converts the click to a
 * world point, filters and clamps it, and InstantiateObject hands it to the Create method for the
 * selected kind. Single trees, stones and gabions go straight under this transform. Gabion walls
 * and boxes, fences and squads are built piece by piece under a newly instantiated group parent.
 * Except for trees and stones, which register their own instance, every shape is registered with
 * ObjectsManager as a group parent or single gabion. The helpers share state through fields: each
 * CreateOne method leaves its instance in newObject, which callers read to choose the position
 * they register. StartPos and NewPosition act as the drawing cursor.
 */
using UnityEngine;

public class LECreateManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so other scripts can reach the placement settings through it before any
    /// Start runs.
    /// </summary>
    public static LECreateManager instance;
    /// <summary>
    /// Fetched in Start rather than Awake, because Unity runs every scene object's Awake before any
    /// Start, so ObjectsManager.instance is already assigned by then.
    /// </summary>
    private ObjectsManager objects;

    // Общее
    [SerializeField] private CurrentObject currentObject = CurrentObject.Null;

    // Деревья
    [SerializeField] private TreeType currentTreeType;
    // Ограждения
    [SerializeField] private FenceType currentFenceType = FenceType.Third;

    [SerializeField] private int xFenceCount = 4;
    [SerializeField] private int yFenceCount = 3;

    /// <summary>
    /// Step between consecutive slanted fence pieces: x to the right, y downward along the slant.
    /// </summary>
    private static Vector2 FenceSize45 = new Vector2(0.748878f, 0.952f);
    /// <summary>
    /// Step between straight fence pieces; only its x is used.
    /// </summary>
    private static Vector2 FenceSize0 = new Vector2(1.6f, 0.8181818f);

    // Габионы
    [SerializeField] private GabionType currentGabionType;

    [SerializeField] private int xGabionCount = 3;
    [SerializeField] private int yGabionCount = 3;

    // Отряды.
    private static Vector2 DistBetwSoldier = new Vector2(1.27f, 0.34f);


    [SerializeField] private int SoldiersCount = 13;

    [SerializeField] private bool HasOfficer;
    [SerializeField] private bool HasFlagMan;
    [SerializeField] private bool HasFleitMan;

    [SerializeField] private bool InTeam1 = true;
    /// <summary>
    /// Extra x shift added per soldier index, which slants both soldier columns.
    /// </summary>
    private float DistBetwTo45 = 0.2f;


    /// <summary>
    /// Last instance made by any Create helper; gabion and fence builders read its position right
    /// after a call to decide what they register.
    /// </summary>
    private GameObject newObject;
    private SpriteRenderer newSpriteRenderer;
    private Animator newAnimator;

    /// <summary>
    /// World-space click with z zeroed and y capped at 2.5; CreateGabionBox and CreateFence move it
    /// when they snap a shape to the bottom edge.
    /// </summary>
    public Vector3 ClickPosition;

    /// <summary>
    /// Anchor of the current shape: its first piece, or for squads the spot of the officer, flag
    /// bearer or FleitMan.
    /// </summary>
    private Vector3 StartPos;
    /// <summary>
    /// Moving cursor, advanced before or after each piece depending on the loop.
    /// </summary>
    private Vector3 NewPosition;
    /// <summary>
    /// Group object for the multi-piece shape being built; this, not the pieces, is what gets
    /// registered for walls, boxes, fences and squads.
    /// </summary>
    private GameObject parentGO;
    private Transform parent;

    /// <summary>
    /// X and y for each rank-and-file soldier, index 0 at the top; z stays 0.
    /// </summary>
    private Vector3[] SoldiersPos;

    private void Awake()
    {
        instance = this;
    }

    void Start()
    {
        objects = ObjectsManager.instance;
    }

    private void LateUpdate()
    {
        // Acts on release, and skips releases that ended a camera drag or happened while a menu is
        // open.
        if (Input.GetMouseButtonUp(0) && !MoveCamera.instance.CameraMoved && !Menu.instance.InMenu )
        {
            ClickPosition = Camera.main.ScreenToWorldPoint(InputPcMobile.ScreenClickPosition);
            ClickPosition.z = 0;

            // Clicks at y 3 or above are ignored; those between 2.5 and 3 are pulled down, so 2.8
            // becomes 2.5.
            if (ClickPosition.y < 3f)
            {
                if (ClickPosition.y > 2.5f)
                    ClickPosition.y = 2.5f;

                InstantiateObject();
            }
        }
    }
    private void InstantiateObject()
    {
        switch (currentObject)
        {
            case CurrentObject.Tree: CreateTree(); break;
            case CurrentObject.Stone: CreateStone(); break;
            case CurrentObject.Fence: CreateFence(); break;
            case CurrentObject.Squad: CreateSquad(); break;
            case CurrentObject.Gabion: CreateGabion(); break;
            // Null, the starting selection, places nothing.
            default: return;
        }
    }

    private void CreateTree()
    {
        newObject = Instantiate(objects.TreePrefab, ClickPosition, transform.rotation, transform);
        newSpriteRenderer = newObject.GetComponent<SpriteRenderer>();
        newAnimator = newObject.GetComponent<Animator>();

        int treeType;
        switch (currentTreeType)
        {
            // Integer Random.Range excludes its max, giving 0, 1 or 2, the same indices Oak, Pine
            // and Birch cast to.
            case TreeType.Random: treeType = Random.Range(0, 3); break;
            default: treeType = (int)currentTreeType; break;
        }

        newAnimator.runtimeAnimatorController = objects.GetTreeController(treeType);
        objects.AddTree(newObject, treeType, true);

        newSpriteRenderer.color = GetRandomColor();
        newSpriteRenderer.sortingOrder = GetSortingOrder(newObject.transform.position.y);
        // Each tree animates at a slightly different speed, 0.8 to 1.2.
        newAnimator.speed = Random.Range(0.8f, 1.2f);
    }

    private void CreateStone()
    {
        newObject = Instantiate(objects.StonePrefab, ClickPosition, transform.rotation, transform);
        objects.AddStone(newObject, true);

        newSpriteRenderer = newObject.GetComponent<SpriteRenderer>();
        newSpriteRenderer.sprite = objects.GetRandomStoneSprite();
        newSpriteRenderer.color = GetRandomColor();
        newSpriteRenderer.sortingOrder = GetSortingOrder(newObject.transform.position.y);
    }

    private void CreateGabion()
    {
        switch (currentGabionType)
        {
            case GabionType.One:
                CreateOneGabion(ClickPosition, transform);
                // A single gabion is registered as type 0 with zero counts, and only it gets an
                // LEDestoy component here.
                newObject.AddComponent<LEDestoy>();
                objects.AddGabion(newObject, newObject.transform.position, 0, 0, 0, true);
                break;

            case GabionType.Wall:
                CreateGabionWall();
                // The wall is registered as type 1; newObject at this point is the last gabion the
                // downward loop made, the wall's lowest piece.
                objects.AddGabion(parentGO, newObject.transform.position, 1, 0, 0, true);
                break;

            case GabionType.Box:
                CreateGabionBox();
                break;

            default: return;
        }
    }
    /// <summary>
    /// Lays gabions on a diagonal through the click: 0.23 left per 0.4 up while below y 3, then
    /// from the click 0.23 right per 0.4 down while above -7, so the wall spans the whole band. A
    /// click at y 2.0 adds pieces at 2.4 and 2.8, then stops at 3.2.
    /// </summary>
    private void CreateGabionWall()
    {
        parentGO = Instantiate(objects.GabionParent, transform);
        parent = parentGO.GetComponent<Transform>();

        CreateOneGabion(ClickPosition, parent);
        StartPos = newObject.transform.position;
        NewPosition = StartPos;
        NewPosition.x -= 0.23f;
        NewPosition.y += 0.4f;

        while (NewPosition.y < 3f)
        {
            CreateOneGabion(NewPosition, parent);
            NewPosition.x -= 0.23f;
            NewPosition.y += 0.4f;
        }
        NewPosition = StartPos;
        NewPosition.x += 0.23f;
        NewPosition.y -= 0.4f;

        while (NewPosition.y > -7f)
        {
            CreateOneGabion(NewPosition, parent);
            NewPosition.x += 0.23f;
            NewPosition.y -= 0.4f;
        }
    }
    /// <summary>
    /// Builds a parallelogram outline: a row of xGabionCount pieces 0.6 apart, two sides of
    /// yGabionCount pieces on the 0.23/0.4 slant, and a second row of xGabionCount-2 pieces between
    /// the far corners. With 3 and 3 that is 3 + 2 + 2 + 1 = 8 pieces.
    /// </summary>
    private void CreateGabionBox()
    {
        parentGO = Instantiate(objects.GabionParent, transform);
        parent = parentGO.GetComponent<Transform>();

        // If the sides would end below -7, the click slides down the slant to the bottom and the
        // box is drawn upward from there. At y -6 with 3 rows, -6 - 1.2 = -7.2 < -7, and the loop
        // adds 0.23 to x three times, at -6, -6.4 and -6.8.
        if (ClickPosition.y - yGabionCount * 0.4f < -7f)
        {
            for (float j = ClickPosition.y; j > -7f; j -= 0.4f)
                ClickPosition.x += 0.23f;

            // The bottom row gets a random y near -7.
            ClickPosition.y = Random.Range(-6.8f, -7.2f);
            StartPos = ClickPosition;

            CreateOneGabion(ClickPosition, parent);
            NewPosition = StartPos;
            // The loop plus the piece after it make the row xGabionCount long; counts below 2
            // still yield two pieces.
            for (int i = 2; i < xGabionCount; i++)
            {
                NewPosition.x += 0.6f;
                CreateOneGabion(NewPosition, parent);
            }
            NewPosition.x += 0.6f;
            CreateOneGabion(NewPosition, parent);

            for (int i = 1; i < yGabionCount; i++)
            {
                NewPosition.x -= 0.23f;
                NewPosition.y += 0.4f;
                CreateOneGabion(NewPosition, parent);
            }
            NewPosition = StartPos;
            for (int i = 1; i < yGabionCount; i++)
            {
                NewPosition.x -= 0.23f;
                NewPosition.y += 0.4f;
                CreateOneGabion(NewPosition, parent);
            }

            // Registered after the left side, so newObject is the top-left corner, the same corner
            // the other branch registers.
            objects.AddGabion(parentGO, newObject.transform.position, 2, xGabionCount, yGabionCount, true);
            // The top row fills only the xGabionCount-2 spots between the two side tops.
            for (int i = 2; i < xGabionCount; i++)
            {
                NewPosition.x += 0.6f;
                CreateOneGabion(NewPosition, parent);
            }

            return;
        }

        StartPos = ClickPosition;
        CreateOneGabion(ClickPosition, parent);
        // newObject here is the piece at the click, the top-left corner.
        objects.AddGabion(parentGO, newObject.transform.position, 2, xGabionCount, yGabionCount, true);

        NewPosition = StartPos;

        for (int i = 2; i < xGabionCount; i++)
        {
            NewPosition.x += 0.6f;
            CreateOneGabion(NewPosition, parent);
        }
        NewPosition.x += 0.6f;
        CreateOneGabion(NewPosition, parent);

        // The right side runs down from the end of the top row.
        for (int i = 1; i < yGabionCount; i++)
        {
            NewPosition.x += 0.23f;
            NewPosition.y -= 0.4f;
            CreateOneGabion(NewPosition, parent);
        }
        NewPosition = StartPos;
        for (int i = 1; i < yGabionCount; i++)
        {
            NewPosition.x += 0.23f;
            NewPosition.y -= 0.4f;
            CreateOneGabion(NewPosition, parent);
        }
        // The bottom row starts from the left side's lowest piece and fills between the corners.
        for (int i = 2; i < xGabionCount; i++)
        {
            NewPosition.x += 0.6f;
            CreateOneGabion(NewPosition, parent);
        }
    }
    /// <summary>
    /// Places one tinted gabion under the given parent and leaves it in newObject; it registers
    /// nothing.
    /// </summary>
    private void CreateOneGabion(Vector3 gabionPosition, Transform parent)
    {
        newObject = Instantiate(objects.GabionPrefab, gabionPosition, transform.rotation, parent);

        newSpriteRenderer = newObject.GetComponent<SpriteRenderer>();
        newSpriteRenderer.color = GetRandomColor();
        newSpriteRenderer.sortingOrder = GetSortingOrder(newObject.transform.position.y);
    }

    /// <summary>
    /// Same outline scheme as CreateGabionBox with fence steps: two rows of xFenceCount straight
    /// pieces and two sides of yFenceCount slanted ones, 2*(x+y) pieces, e.g. 14 for the defaults 4
    /// and 3. GetFenceType is called once, so even a Random fence uses one type throughout.
    /// </summary>
    private void CreateFence()
    {
        parentGO = Instantiate(objects.FenceParent, transform);
        parent = parentGO.GetComponent<Transform>();
        int fenceType = GetFenceType();

        // Snap-to-bottom case, tested with the slanted step height.
        if (ClickPosition.y - yFenceCount * FenceSize45.y < -7f)
        {
            float y2 = ClickPosition.y;
            while (y2 > -7f)
            {
                ClickPosition.x += FenceSize45.x;
                y2 -= FenceSize45.y;
            }
            ClickPosition.y = Random.Range(-6.8f, -7.2f);
            StartPos = ClickPosition;

            NewPosition = StartPos;
            for (int i = 0; i < xFenceCount; i++)
            {
                CreateOneFence(NewPosition, fenceType, false, parent);
                NewPosition.x += FenceSize0.x;
            }
            // In this branch the step comes before each slanted piece, so each side starts one
            // step above the row.
            for (int i = 0; i < yFenceCount; i++)
            {
                NewPosition.x -= FenceSize45.x;
                NewPosition.y += FenceSize45.y;
                CreateOneFence(NewPosition, fenceType, true, parent);
            }
            NewPosition = StartPos;
            for (int i = 0; i < yFenceCount; i++)
            {
                NewPosition.x -= FenceSize45.x;
                NewPosition.y += FenceSize45.y;
                CreateOneFence(NewPosition, fenceType, true, parent);
            }

            // Registered once the left side is done, so the position is the top-left slanted
            // piece, where the top row's first straight piece then goes.
            objects.AddFence(parentGO, newObject.transform.position, fenceType, xFenceCount, yFenceCount, true);
            for (int i = 0; i < xFenceCount; i++)
            {
                CreateOneFence(NewPosition, fenceType, false, parent);
                NewPosition.x += FenceSize0.x;
            }
            return;
        }


        StartPos = ClickPosition;
        NewPosition = StartPos;

        CreateOneFence(NewPosition, fenceType, false, parent);
        // Registered with the first straight piece, the top-left corner, the same spot the other
        // branch registers.
        objects.AddFence(parentGO, newObject.transform.position, fenceType, xFenceCount, yFenceCount, true);

        NewPosition.x += FenceSize0.x;
        for (int i = 1; i < xFenceCount; i++)
        {
            CreateOneFence(NewPosition, fenceType, false, parent);
            NewPosition.x += FenceSize0.x;
        }
        // Here each slanted piece is placed before stepping, so the first one takes the spot after
        // the last straight piece.
        for (int i = 0; i < yFenceCount; i++)
        {
            CreateOneFence(NewPosition, fenceType, true, parent);
            NewPosition.x += FenceSize45.x;
            NewPosition.y -= FenceSize45.y;
        }
        NewPosition = StartPos;
        for (int i = 0; i < yFenceCount; i++)
        {
            // The left side's first slanted piece shares StartPos with the first straight piece.
            CreateOneFence(NewPosition, fenceType, true, parent);
            NewPosition.x += FenceSize45.x;
            NewPosition.y -= FenceSize45.y;
        }
        // The bottom row starts where the left side's cursor ended.
        for (int i = 0; i < xFenceCount; i++)
        {
            CreateOneFence(NewPosition, fenceType, false, parent);
            NewPosition.x += FenceSize0.x;
        }
    }
    /// <summary>
    /// Picks the straight or slanted sprite of the given type index and leaves the instance in
    /// newObject.
    /// </summary>
    private void CreateOneFence(Vector3 position, int fenceType, bool Is45Deg, Transform parent)
    {
        newObject = Instantiate(objects.FencePrefab, position, transform.rotation, parent);
        newSpriteRenderer = newObject.GetComponent<SpriteRenderer>();
        newSpriteRenderer.color = GetRandomColor();
        newSpriteRenderer.sortingOrder = GetSortingOrder(newObject.transform.position.y);

        if (Is45Deg)
            newSpriteRenderer.sprite = objects.Get45FenceSprite(fenceType);
        else
            newSpriteRenderer.sprite = objects.Get0FenceSprite(fenceType);
    }
    /// <summary>
    /// Random maps to 0 to 2; otherwise the enum index, so First, Second and Third give 0, 1 and 2.
    /// </summary>
    private int GetFenceType()
    {
        if (currentFenceType == FenceType.Random)
            return Random.Range(0, 3);
        else
            return (int)currentFenceType;
    }

    /// <summary>
    /// Registers the squad with its settings first, then lays out SoldiersCount privates in two
    /// slanted columns and adds the optional officer, flag bearer and FleitMan relative to them.
    /// </summary>
    private void CreateSquad()
    {
        parentGO = Instantiate(objects.SquadParent, transform);
        parent = parentGO.GetComponent<Transform>();

        objects.AddSquad(parentGO, InTeam1, ClickPosition, SoldiersCount, HasOfficer, HasFlagMan, HasFleitMan, true);

        SoldiersPos = new Vector3[SoldiersCount];
        // halfX centers the formation: with 13 soldiers, half is 6 and halfX is 0.2*6 - 0.635 =
        // 0.565.
        int halfSoldiersCount = SoldiersCount / 2;
        float halfX = DistBetwTo45 * halfSoldiersCount - DistBetwSoldier.x / 2;
        // Sideways offset for the flag bearer, mirrored for the second team; 13 soldiers give
        // 2.52.
        float additional = 2 + SoldiersCount * 0.04f;
        if (!InTeam1)
            additional = -additional;

        // Even indices form the left column and odd ones sit 1.27 further right, with 0.2 added
        // per index. With 13 soldiers at click x 0, soldier 0 is at -0.565 and soldier 1 at 0.905.
        for (int i = 0; i < SoldiersCount; i += 2)
            SoldiersPos[i].x = ClickPosition.x + i * DistBetwTo45 - halfX;
        for (int i = 1; i < SoldiersCount; i += 2)
            SoldiersPos[i].x = ClickPosition.x + i * DistBetwTo45 + DistBetwSoldier.x - halfX;

        // Rows step 0.34 down from index 0. Near the top the first row is pinned at 2.6, near -6.9
        // the last row at -6.9 + 0.34. Otherwise the block is centered on the click: 13 soldiers
        // at y 0 run from 1.87 down to -2.21.
        if (ClickPosition.y + halfSoldiersCount * DistBetwSoldier.y >= 3f)
        {
            for (int i = 0; i < SoldiersCount; i++)
                SoldiersPos[i].y = 2.6f - i * DistBetwSoldier.y;
        }
        else if (ClickPosition.y - halfSoldiersCount * DistBetwSoldier.y <= -6.9)
        {
            for (int i = 0; i < SoldiersCount; i++)
                SoldiersPos[i].y = -6.9f + SoldiersCount * DistBetwSoldier.y - i * DistBetwSoldier.y;
        }
        else
        {
            for (int i = 0; i < SoldiersCount; i++)
                SoldiersPos[i].y = ClickPosition.y + halfSoldiersCount * DistBetwSoldier.y - i * DistBetwSoldier.y - DistBetwSoldier.y / 2;
        }

        for (int i = 0; i < SoldiersCount; i++)
            CreateOneSoldier(SoldiersPos[i], ObjectsManager.SoldierType.Pvt, parent);

        // Soldier 0 is always in the left column; CalculateDistanceForOfficer offsets from it.
        if (HasOfficer)
        {
            StartPos = SoldiersPos[0];
            StartPos.x += CalculateDistanceForOfficer();
            CreateOneSoldier(StartPos, ObjectsManager.SoldierType.Officer, parent);
        }

        // The flag bearer goes midway between the first and last soldier, pushed sideways by
        // additional; only StartPos x and y are rewritten.
        if (HasFlagMan)
        {
            StartPos.y = SoldiersPos[0].y / 2 + SoldiersPos[SoldiersPos.Length - 1].y / 2;
            StartPos.x = SoldiersPos[0].x / 2 + SoldiersPos[SoldiersPos.Length - 1].x / 2 + additional;
            CreateOneSoldier(StartPos, ObjectsManager.SoldierType.FlagMan, parent);
        }
        if (HasFleitMan)
        {
            StartPos = SoldiersPos[SoldiersPos.Length - 1];
            StartPos.x += CalculateDistanceForFleitMan();
            CreateOneSoldier(StartPos, ObjectsManager.SoldierType.FleitMan, parent);
        }
    }
    /// <summary>
    /// Gives each soldier a team-specific controller and a random animation speed of 0.7 to 1.3,
    /// and mirrors it with flipX for the second team; soldiers are not tinted.
    /// </summary>
    private void CreateOneSoldier(Vector3 position, ObjectsManager.SoldierType soldierType, Transform SquadTransform)
    {
        newObject = Instantiate(objects.SoldierPrefab, position, transform.rotation, SquadTransform);
        newSpriteRenderer = newObject.GetComponent<SpriteRenderer>();
        newAnimator = newObject.GetComponent<Animator>();
        newAnimator.runtimeAnimatorController = objects.GetSoldierController(soldierType, InTeam1);
        newAnimator.speed = Random.Range(0.7f, 1.3f);

        if (!InTeam1)
            newSpriteRenderer.flipX = true;

        newSpriteRenderer.sortingOrder = GetSortingOrder(newObject.transform.position.y);
    }
    /// <summary>
    /// Parity of SoldiersCount gives the last soldier's column: an odd count makes index count-1
    /// even, the left column. For team 1 that means 2.5 from the left column or 1.5 from the right
    /// one, which is 1.27 further out, so both land near the same spot.
    /// </summary>
    private float CalculateDistanceForFleitMan()
    {
        float dist;

        if (InTeam1)
        {
            if (SoldiersCount % 2 == 1)
                dist = 2.5f;
            else
                dist = 1.5f;
        }
        else
        {
            if (SoldiersCount % 2 == 0)
                dist = -2.5f;
            else
                dist = -1.5f;
        }

        return dist;
    }
    /// <summary>
    /// For the second team -3 + 1.27 = -1.73 from the left column puts the officer 3 left of the
    /// right column.
    /// </summary>
    private float CalculateDistanceForOfficer()
    {
        float dist;

        if (InTeam1)
            dist = 3;
        else
            dist = -3 + DistBetwSoldier.x;

        return dist;
    }

    /// <summary>
    /// Gray tint with equal channels from 0.65 to 1 and alpha 1, so each piece is darkened by its
    /// own random amount.
    /// </summary>
    private Color GetRandomColor()
    {
        float color = Random.Range(0.65f, 1f);

        return new Color(color, color, color);
    }

    /// <summary>
    /// Sorting order depends only on y, using CachedMath's mapping.
    /// </summary>
    private int GetSortingOrder(float yPosition)
    {
        return CachedMath.GetSortingOrderByPosition(yPosition);
    }

    /// <summary>
    /// Setters store values without checks; they apply from the next click.
    /// </summary>
    public void SetNewCurrentObject(CurrentObject current) => currentObject = current;
    public void SetTreeType(TreeType type) => currentTreeType = type;
    public void SetGabionType(GabionType type) => currentGabionType = type;
    public void SetFenceType(FenceType type) => currentFenceType = type;

    public void SetXGabionCount(int xCount) => xGabionCount = xCount;
    public void SetYGabionCount(int yCount) => yGabionCount = yCount;
    public void SetFenceXCount(int count) => xFenceCount = count;
    public void SetFenceYCount(int count) => yFenceCount = count;
    public void SetOffiecr(bool value) => HasOfficer = value;
    public void SetFlagMan(bool value) => HasFlagMan = value;
    public void SetFleitMan(bool value) => HasFleitMan = value;
    public void SetTeam(bool team1) => InTeam1 = team1;
    public void SetSoldiersCount(int count) => SoldiersCount = count;

    /// <summary>
    /// Null is the starting selection and makes clicks do nothing.
    /// </summary>
    public enum CurrentObject  { Tree, Stone, Fence, Squad, Gabion, Null }
    /// <summary>
    /// Oak, Pine and Birch are passed on as 0, 1 and 2; Random is handled separately and never
    /// cast.
    /// </summary>
    public enum TreeType  { Oak, Pine, Birch, Random}
    /// <summary>
    /// One, Wall and Box are registered with type codes 0, 1 and 2.
    /// </summary>
    public enum GabionType  { One, Wall, Box }
    /// <summary>
    /// First, Second and Third are passed on as 0, 1 and 2; Random is resolved by GetFenceType.
    /// </summary>
    public enum FenceType  { First, Second, Third, Random }
}

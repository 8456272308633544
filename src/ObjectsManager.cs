/*
 * Stores, in a static instance set in Awake, the prefabs, parents, sprites and animator
 * controllers that placing code reads, and keeps a list of LevelObject records of placed objects.
 * Each Add method builds one record from its arguments and hands it to the private Add, which
 * stores it only when addToLevel is true; Remove later drops records by their GameObject. Soldier
 * controllers are picked first by team array, then by SoldierType index, so both arrays must
 * follow the enum's order.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Level editor: the prefabs, sprites and animator controllers of the placeable objects, and the
/// record of every object placed in the level (what a save of the level holds).
/// </summary>
public class ObjectsManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it is null before any ObjectsManager has awoken, and a second
    /// ObjectsManager replaces the first.
    /// </summary>
    public static ObjectsManager instance;

    [SerializeField] private GameObject treePrefab;
    [SerializeField] private GameObject stonePrefab;
    [SerializeField] private GameObject fencePrefab;
    [SerializeField] private GameObject fenceParent;
    [SerializeField] private GameObject gabionPrefab;
    [SerializeField] private GameObject gabionParent;
    [SerializeField] private GameObject soldierPrefab;
    [SerializeField] private GameObject squadParent;

    [Space]
    [SerializeField] private RuntimeAnimatorController[] treeControllers = new RuntimeAnimatorController[0];
    [SerializeField] private Sprite[] stoneSprites = new Sprite[0];
    [SerializeField] private Sprite[] fence0Sprites = new Sprite[0];
    [SerializeField] private Sprite[] fence45Sprites = new Sprite[0];

    [Space]
    // Indexed by SoldierType.
    [SerializeField] private RuntimeAnimatorController[] team1SoldierControllers = new RuntimeAnimatorController[0];
    [SerializeField] private RuntimeAnimatorController[] team2SoldierControllers = new RuntimeAnimatorController[0];

    /// <summary>
    /// Records stay in the order they were added; 64 is only the starting capacity and the list
    /// grows past it.
    /// </summary>
    private List<LevelObject> levelObjects = new List<LevelObject>(64);

    public GameObject TreePrefab => treePrefab;
    public GameObject StonePrefab => stonePrefab;
    public GameObject FencePrefab => fencePrefab;
    public GameObject FenceParent => fenceParent;
    public GameObject GabionPrefab => gabionPrefab;
    public GameObject GabionParent => gabionParent;
    public GameObject SoldierPrefab => soldierPrefab;
    public GameObject SquadParent => squadParent;

    /// <summary>
    /// The cast to int in GetSoldierController uses this order as the array index (Pvt 0, Officer
    /// 1, FlagMan 2, FleitMan 3), so reordering it changes which controller each type gets.
    /// </summary>
    public enum SoldierType { Pvt, Officer, FlagMan, FleitMan }

    public enum ObjectKind { Tree, Stone, Fence, Gabion, Squad }

    /// <summary>
    /// One placed object. Type is the tree, fence or gabion kind (gabion: 0 one, 1 wall, 2 box).
    /// </summary>
    public class LevelObject
    {
        public GameObject Object;
        public ObjectKind Kind;
        public Vector3 Position;
        /// <summary>
        /// Squads leave Type at 0 and keep their soldier count in XCount; trees and stones leave
        /// XCount and YCount at 0.
        /// </summary>
        public int Type;
        public int XCount, YCount;
        public bool InTeam1, HasOfficer, HasFlagMan, HasFleitMan;
    }

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// The index is not checked; a treeType outside the array throws IndexOutOfRangeException.
    /// </summary>
    public RuntimeAnimatorController GetTreeController(int treeType) => treeControllers[treeType];

    /// <summary>
    /// The int overload of Random.Range excludes its upper bound, so each sprite can be picked and
    /// the index stays in range; an empty array gives Range(0, 0), which is 0, and indexing it
    /// throws.
    /// </summary>
    public Sprite GetRandomStoneSprite() => stoneSprites[Random.Range(0, stoneSprites.Length)];

    public Sprite Get0FenceSprite(int fenceType) => fence0Sprites[fenceType];

    public Sprite Get45FenceSprite(int fenceType) => fence45Sprites[fenceType];

    public RuntimeAnimatorController GetSoldierController(SoldierType soldierType, bool inTeam1)
    {
        // Example: an Officer of team 2 reads team2SoldierControllers[1].
        return (inTeam1 ? team1SoldierControllers : team2SoldierControllers)[(int)soldierType];
    }

    // With addToLevel false the object is placed but not recorded, so a save leaves it out.
    public void AddTree(GameObject tree, int treeType, bool addToLevel)
    {
        // Trees and stones record the transform's position at the moment of the call, while
        // fences, gabions and squads record the position passed in.
        Add(new LevelObject { Object = tree, Kind = ObjectKind.Tree, Position = tree.transform.position, Type = treeType }, addToLevel);
    }

    public void AddStone(GameObject stone, bool addToLevel)
    {
        Add(new LevelObject { Object = stone, Kind = ObjectKind.Stone, Position = stone.transform.position }, addToLevel);
    }

    public void AddFence(GameObject fence, Vector3 position, int fenceType, int xCount, int yCount, bool addToLevel)
    {
        Add(new LevelObject { Object = fence, Kind = ObjectKind.Fence, Position = position, Type = fenceType, XCount = xCount, YCount = yCount }, addToLevel);
    }

    public void AddGabion(GameObject gabion, Vector3 position, int gabionType, int xCount, int yCount, bool addToLevel)
    {
        Add(new LevelObject { Object = gabion, Kind = ObjectKind.Gabion, Position = position, Type = gabionType, XCount = xCount, YCount = yCount }, addToLevel);
    }

    public void AddSquad(GameObject squad, bool inTeam1, Vector3 position, int soldiersCount, bool hasOfficer, bool hasFlagMan, bool hasFleitMan, bool addToLevel)
    {
        // The squad's soldier count goes into XCount; YCount and Type stay 0.
        Add(new LevelObject { Object = squad, Kind = ObjectKind.Squad, Position = position, InTeam1 = inTeam1, XCount = soldiersCount, HasOfficer = hasOfficer, HasFlagMan = hasFlagMan, HasFleitMan = hasFleitMan }, addToLevel);
    }

    private void Add(LevelObject levelObject, bool addToLevel)
    {
        // With addToLevel false the record is thrown away here; the GameObject itself is left
        // untouched.
        if (addToLevel)
            levelObjects.Add(levelObject);
    }

    /// <summary>
    /// Drops the record of a placed object that is gone (see LEDestoy).
    /// </summary>
    public void Remove(GameObject placedObject)
    {
        // Matches by reference and removes every record of that object, duplicates included; an
        // object with no record changes nothing.
        levelObjects.RemoveAll(o => o.Object == placedObject);
    }
}

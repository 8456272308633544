/*
 * An unmanned field cannon that a squad can take over. It picks or receives its top colour, bottom
 * and wheel sprites and works out standing spots for the officer, aimer and reloader from its
 * position and facing. It also registers itself with AllSquadsController. A double click sends the
 * current team's artillery squad to it. When a squad arrives, SquadCome has the controller create
 * a manned cannon with the same look and ammo, and returns this object to the pool. Cannons in the
 * outer parts of the map count toward a team's empty cannons, and that count drops when the cannon
 * is taken or destroyed.
 */
using UnityEngine;

public class EmptyCanon : MonoBehaviour, IClickable, IPosition {
  [SerializeField] int clickPriority = 1000;
  [SerializeField] FieldCanonType fieldCanonType;
  /// <summary>
  /// -1 means no look has been chosen yet; Start then picks one, while SetProperties sets it
  /// directly.
  /// </summary>
  int topSpriteColorIndex = -1;
  int bottomTypeIndex = -1;
  int wheelTypeIndex = -1;
  bool lookRight;
  bool hasAmmo = true;
  bool belongToTeam;
  bool inTeam1;

  public byte multiplayerIndex;

  SpriteRenderer topSpriteRenderer;
  SpriteRenderer bottomSpriteRenderer;
  SpriteRenderer wheelSpriteRenderer;
  bool componentsInitialized;

  public int ClickPriority {
    get {
      return clickPriority;
    }
  }

  public Vector2 Position { get; private set; }
  public Vector2 OfficerPosition { get; private set; }
  public Vector2 AimerPosition { get; private set; }
  public Vector2 ReloaderPosition { get; private set; }

  public bool LookRight {
    get {
      return lookRight;
    }
  }
  public bool IsEmpty {
    get {
      return gameObject.activeSelf;
    }
  }
  public bool HasAmmo {
    get {
      return hasAmmo;
    }
  }
  public float PositionX {
    get {
      return Position.x;
    }
  }

  /// <summary>
  /// For cannons not set up by SetProperties, Start picks the look. The indices are passed by ref
  /// so that the choice is kept and later handed to CreateCanonInField.
  /// </summary>
  void Start() {
    InitializeComponents();
    lookRight = transform.rotation == CanonInSquad.LookRight;
    SetPositions(transform.position, lookRight);
    if (topSpriteColorIndex == -1) {
      GeneralFieldCanonInfoGroup group = LevelData.Instance.GetAllFieldCanonInfoGroup();
      int sortingOrder = CachedMath.GetSortingOrderByPosition(transform.position.y);
      topSpriteRenderer.sprite = group.GetCanonTopByEnum(fieldCanonType);
      topSpriteRenderer.color = Canon.GetItemInArray(group.AviableTopColors, ref topSpriteColorIndex);
      // Sorting order follows the y position. Bottom, then top (+1), then wheel (+2) are drawn in
      // that order, so the wheel ends up in front.
      topSpriteRenderer.sortingOrder = sortingOrder + 1;
      bottomSpriteRenderer.sprite = Canon.GetItemInArray(group.BottomSprites, ref bottomTypeIndex);
      bottomSpriteRenderer.sortingOrder = sortingOrder;
      wheelSpriteRenderer.sprite = Canon.GetItemInArray(group.Wheels, ref wheelTypeIndex);
      wheelSpriteRenderer.sortingOrder = sortingOrder + 2;
    }
    // Guarded so that a cannon reused from the pool is listed only once.
    if (!AllSquadsController.instance.emptyCanons.Contains(this)) {
      AllSquadsController.instance.emptyCanons.Add(this);
    }
  }
  /// <summary>
  /// The index arguments are used directly as array indexes, so they must lie within the group's
  /// arrays.
  /// </summary>
  public void SetProperties(FieldCanonType fieldCanonType, Vector3 position, Quaternion rotation,
  int canonTopIndex, int canonBottomIndex, int canonwheelIndex, bool HasAmmo) {
    InitializeComponents();
    GeneralFieldCanonInfoGroup group = LevelData.Instance.GetAllFieldCanonInfoGroup();
    this.fieldCanonType = fieldCanonType;
    transform.position = position;
    bool isRightPos = lookRight = rotation == CanonInSquad.LookRight;
    SetPositions(position, isRightPos);
    transform.rotation = rotation;
    int sortingOrder = CachedMath.GetSortingOrderByPosition(position.y);
    hasAmmo = HasAmmo;
    topSpriteColorIndex = canonTopIndex;
    bottomTypeIndex = canonBottomIndex;
    wheelTypeIndex = canonwheelIndex;

    topSpriteRenderer.sprite = group.GetCanonTopByEnum(fieldCanonType);
    topSpriteRenderer.color = group.AviableTopColors[canonTopIndex];
    topSpriteRenderer.sortingOrder = sortingOrder + 1;
    bottomSpriteRenderer.sprite = group.BottomSprites[canonBottomIndex];
    bottomSpriteRenderer.sortingOrder = sortingOrder;
    wheelSpriteRenderer.sprite = group.Wheels[canonwheelIndex];
    wheelSpriteRenderer.sortingOrder = sortingOrder + 2;

    belongToTeam = false;
    // Team ownership by map position: 35 or less belongs to team 1, 65 or more to team 2, and
    // anything between to no team. For example, 20 counts for team 1 and 50 for neither.
    float absMapPosX = CachedMath.WorldPositionToMapLenght(position.x);
    if (absMapPosX <= 35f) {
      belongToTeam = true;
      inTeam1 = true;
    } else if (absMapPosX >= 65f) {
      belongToTeam = true;
      inTeam1 = false;
    }
    if (belongToTeam)
      AllSquadsController.instance.GetTeamCanonSquads(inTeam1).AddEmptyCanon();
    AllSquadsController.instance.CheckCanonsCount();
  }

  /// <summary>
  /// Leaves a wreck sprite, flipped when the cannon is rotated, then returns this object to the
  /// pool.
  /// </summary>
  public void Destroy() {
    GameObject destoyedCanon = Instantiate(EnviormentManager.instance.GetDestroyedCanonPrefab(), transform.position, new Quaternion(), AllSquadsController.instance.DeadBodiesTransform);
    if (transform.rotation != new Quaternion()) {
      destoyedCanon.GetComponent<SpriteRenderer>().flipX = true;
    }
    AllSquadsController.instance.AddDestroyedCanon(destoyedCanon);
    Pool.instance.ReturnEmptyCanon(this);

    if (belongToTeam) {
      AllSquadsController.instance.GetTeamCanonSquads(inTeam1).RemoveEmptyCanon();
      AllSquadsController.instance.CheckCanonsCount();
    }
  }

  void InitializeComponents() {
    if (componentsInitialized) {
      return;
    }
    topSpriteRenderer = transform.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>();
    bottomSpriteRenderer = transform.GetChild(0).GetChild(1).GetComponent<SpriteRenderer>();
    wheelSpriteRenderer = transform.GetChild(0).GetChild(2).GetComponent<SpriteRenderer>();
  }

  /// <summary>
  /// The first click opens the DoubleClickCheck window; a second click while it is open sends the
  /// squad and closes the window.
  /// </summary>
  void IClickable.OnClick(ClickState clickState) {
    if (!coroutineStarted) {
      StartCoroutine(DoubleClickCheck());
    } else {
      AllSquadsController.instance.SquadArtilleryCanonsUpdater.SendSquadTo(AllSquadsController.instance.CurrentTeamIs1, this);
      coroutineStarted = false;
    }
  }

  bool coroutineStarted = false;
  System.Collections.IEnumerator DoubleClickCheck() {
    coroutineStarted = true;
    yield return CachedWaitTime.PointThreeSeconds;
    coroutineStarted = false;
  }

  public void SquadCome(SquadScriptArtillery squad) {
    AllSquadsController.instance.SquadCameToEmptyCanon(this, squad, fieldCanonType);
    SquadCome(squad.inTeam1, squad.IsActive != 0, squad.GetHpAsCanon());
  }
  public void SquadCome(bool inTeam1, bool isActive, int hp) {
    AllSquadsController.instance
    .CreateCanonInField(fieldCanonType, transform.position, topSpriteColorIndex, bottomTypeIndex, wheelTypeIndex, inTeam1, transform.rotation, hasAmmo, true, isActive, hp);
    Pool.instance.ReturnEmptyCanon(this);

    // Uses the field inTeam1, the team whose count this cannon raised, not the arriving squad's
    // team passed as a parameter.
    if (belongToTeam) {
      AllSquadsController.instance.GetTeamCanonSquads(this.inTeam1).RemoveEmptyCanon();
      AllSquadsController.instance.CheckCanonsCount();
    }
  }

  /// <summary>
  /// Each crew spot is the CanonInSquad offset with 1 taken from x, mirrored by facing, while y is
  /// never mirrored. Example: x 10, offset x 3, facing left gives 10 + 2 × -1 = 8.
  /// </summary>
  void SetPositions(Vector2 currentPosition, bool lookRight) {
    this.Position = currentPosition;
    float direction = lookRight ? 1 : -1;
    #region Officer position
    Vector2 officerPos = currentPosition;
    officerPos.x = (currentPosition.x + (CanonInSquad.OfficerOffset.x - 1) * direction);
    officerPos.y = currentPosition.y + CanonInSquad.OfficerOffset.y;
    OfficerPosition = officerPos;
    #endregion
    #region Aimer reloader position
    officerPos.x = (currentPosition.x + (CanonInSquad.AimSoldierOffset.x - 1) * direction);
    officerPos.y = (currentPosition.y + CanonInSquad.AimSoldierOffset.y);
    AimerPosition = officerPos;

    officerPos.x = (currentPosition.x + (CanonInSquad.ReloadSoldierOffset.x - 1) * direction);
    officerPos.y = (currentPosition.y + CanonInSquad.ReloadSoldierOffset.y);
    ReloaderPosition = officerPos;
    #endregion
  }
}

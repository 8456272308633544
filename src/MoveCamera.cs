/*
 * Drives an orthographic 2D camera that pans horizontally by dragging, zooms by mouse wheel or
 * two-finger pinch, shakes on request, and turns short taps into soldier clicks or area selection.
 * Update reads input and writes the target position NewCameraPos, while LateUpdate eases the
 * transform toward it and moves three parallax layers. Zooming recomputes the horizontal pan
 * limits from the camera's half-width, so the limits and the start field marker are refreshed
 * whenever orthographicSize changes. Start must run before Update, since it caches the transform,
 * bounds and selector that the input path uses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MoveCamera : MonoBehaviour
{
    /// <summary>
    /// Static handles set in Awake; if several instances exist, the last one to wake wins.
    /// </summary>
    public static MoveCamera instance;
    public static Camera MainCamera;

    [SerializeField] private AnimationCurve selectCurve;

    [Space]
    public bool CameraMoved;

    /// <summary>
    /// Per-layer parallax factors for NearNear, NearFar and FarHills in that order; each layer's x
    /// is the camera x times its factor, so the array needs at least three entries.
    /// </summary>
    public float[] SpeedCoefficient;

    /// <summary>
    /// Assigned from outside and written on every camera move, so they must be set before the first
    /// move.
    /// </summary>
    [HideInInspector] public Transform NearNear;
    [HideInInspector] public Transform NearFar;
    [HideInInspector] public Transform FarHills;

    [SerializeField] protected bool cameraEnbaled = true;
    private bool canControlSoldiers = true;

    public bool CameraEnabled
    {
        get { return cameraEnbaled; }
        set { cameraEnbaled = value; }
    }
    /// <summary>
    /// Controlls only if you clicked at soldier
    /// </summary>
    public bool CanControlSoldiers
    {
        get { return canControlSoldiers; }
        set { canControlSoldiers = value; }
    }

    public float mouseScrollSpeed = 1.05f;

    /// <summary>
    /// Margin in world units added left of 0 and right of the level's CameraEndPose when the pan
    /// bounds are computed.
    /// </summary>
    private static readonly float cameraOffsetFromEnd = 18f;

    /// <summary>
    /// The target y is always this plus the orthographic size, so the view's lower edge aims at y =
    /// -7 at every zoom.
    /// </summary>
    private float bottomCameraPosition = -7f;
    private float maxOrthographicSize = 8.8f;
    /// <summary>
    /// Replaced in Start by CalculateMinOrthographicSize.
    /// </summary>
    private float minOrthographicSize = 6.6f;
    /// <summary>
    /// State for GetClickedSoldier, which cycles through soldiers overlapping the same point.
    /// </summary>
    private IClickable lastClickedSoldier;
    private int lastClickedSoldierClickedCount;

    protected int clickLayer;
    [Space]
    public float cameraSpeed;

    private AllSquadsController allSquads;
    /// <summary>
    /// Reused buffers so clicks do not allocate; RaycastNonAlloc returns at most 32 hits.
    /// </summary>
    private List<IClickable> allClickedTargets = new List<IClickable>(64);
    private RaycastHit2D[] clickedResult = new RaycastHit2D[32];

    private Transform startField;

    public Transform StartField { get { return startField; } }

    private RuntimePlatform platform;

	private SquadsSelector selector;
    private SelectorVisualizer selectorVisualizer;

	public event Action<float> OrthographicSizeChanged;

    /// <summary>
    /// Publishes the singleton and camera early so other components can use them in Start; the
    /// first child is taken as the start field marker.
    /// </summary>
    private void Awake()
    {
        instance = this;
        startField = transform.GetChild(0);

        MainCamera = GetComponent<Camera>();
        CachedMath.UpdateCamera(MainCamera);
    }

    protected virtual void Start()
    {
        CameraTransform = GetComponent<Transform>();
        cameraEndMoveRight = LevelSettings.instance.CameraEndPose;
        NewCameraPos = CameraTransform.position;
        clickLayer = LayerMask.GetMask("ClickZone");
        HillsPos = new Vector3[3];
        cameraSpeed = PlayerPrefs.GetFloat("cameraSpeed", 1f);
        allSquads = AllSquadsController.instance;

        selectorVisualizer = SelectorVisualizer.CreateInstanceInScene(EnviormentManager.instance.GetSelectionCurve());
        selector = new SquadsSelector(selectorVisualizer);

        // Computed from the scene's current orthographicSize, before LateStart changes it to the
        // maximum.
        minOrthographicSize = CalculateMinOrthographicSize();
        // Example: CameraEndPose 100, aspect 16/9 and size 8.8 give bounds -18 and 118 and a
        // half-width of about 15.64, so the camera centre may range from about -2.36 to 102.36.
        boundsLeftX = 0f - cameraOffsetFromEnd;
        boundsRightX = LevelSettings.instance.CameraEndPose + cameraOffsetFromEnd;
        float CameraSizeX = MainCamera.aspect * MainCamera.orthographicSize;
        minCameraLeftPosition = boundsLeftX + CameraSizeX;
        maxCameraRightPosition = boundsRightX - CameraSizeX;
        // Overwrites the CameraEndPose value read above with the clamped right limit.
        cameraEndMoveRight = maxCameraRightPosition;
        cameraEndMoveLeft = minCameraLeftPosition;

        // The initial target is the left pan limit.
        NewCameraPos.x = cameraEndMoveLeft;

        CameraTransform.position = NewPosition;
        UpdateStartFieldPosition(CameraSizeX, MainCamera.orthographicSize);
        StartCoroutine(LateStart());

        platform = Application.platform;
    }

    /// <summary>
    /// Resumes on the next frame, then sets maximum zoom and teleports (clamped) to the left limit
    /// for team 1 or the right limit otherwise.
    /// </summary>
    private IEnumerator LateStart()
    {
        yield return null;
        SetOrtorgraphicSizeOnStart(maxOrthographicSize, NewCameraPos);
        float cameraCornerXPosition = LevelData.Instance.StartAsTeam1 ? cameraEndMoveLeft : cameraEndMoveRight;

        TeleportTo(cameraCornerXPosition, true);
    }

    public float MaxOrthographicSize { get { return maxOrthographicSize; } }
    public float MinOrthographicSize { get { return minOrthographicSize; } }

    public float CameraEndMoveLeft
    {
        get
        {
            return cameraEndMoveLeft;
        }
        set
        {
            // Clamps into [minCameraLeftPosition, maxCameraRightPosition - 4]; if the camera
            // already sits left of the new limit, its target is pulled onto it.
            if (value < minCameraLeftPosition)
                cameraEndMoveLeft = minCameraLeftPosition;
            else if (value > maxCameraRightPosition - 4)
                cameraEndMoveLeft = maxCameraRightPosition - 4;
            else cameraEndMoveLeft = value;
            //Equal start end position for zoom
            if (CameraTransform.position.x < cameraEndMoveLeft)
                NewCameraPos.x = cameraEndMoveLeft;

        }
    }
    public float CameraEndMoveRight
    {
        get
        {
            return cameraEndMoveRight;
        }
        set
        {
            // Clamps into [4, maxCameraRightPosition]; if the camera already sits right of the new
            // limit, its target is pulled back onto it.
            if (value > maxCameraRightPosition)
                cameraEndMoveRight = maxCameraRightPosition;
            else if (value < 4)
                cameraEndMoveRight = 4;
            else cameraEndMoveRight = value;
            //Equal end start position for zoom
            if (CameraTransform.position.x > cameraEndMoveRight)
                NewCameraPos.x = cameraEndMoveRight;
        }
    }
    private void Update()
    {
        float deltaTime = Time.deltaTime;
        Vector3 oldCameraPosition = CameraTransform.position;

        // While a dialog is open, no zoom, drag, click or selector visual update happens this
        // frame.
        if (DialogSystem.instance.InDialog)
            return;

        Vector2 scrollDelta = Input.mouseScrollDelta;
        // Wheel zoom reuses OnPinch with an old distance of 1: scrolling up divides the size by
        // mouseScrollSpeed (8 becomes about 7.62 at 1.05), scrolling down multiplies it (8 becomes
        // 8.4).
        if (Mathf.Abs(scrollDelta.y) > 0.05f)
        {
            OnPinch(
                              Input.mousePosition,
                              1,
                              scrollDelta.y < 0x00 ? 1 / mouseScrollSpeed : mouseScrollSpeed, Vector2.right);
        }

        int touchCount = Input.touchCount;
        // Off Android the touch count is forced to 1, so mouse input read through InputPcMobile
        // goes down the single-pointer path.
        if (platform != RuntimePlatform.Android)
            touchCount = 1;

        if (touchCount == 1)
        {
            // Press: remembers the camera x and the world click point, and starts a selection box.
            if (InputPcMobile.GetClickDown() && cameraEnbaled)
            {
                Vector2 clickPosition = MainCamera.ScreenToWorldPoint(InputPcMobile.ScreenClickPosition);
                FirstClick(oldCameraPosition.x, clickPosition);
            }
            else if (InputPcMobile.GetClick() && cameraEnbaled)
            {
                Vector2 clickPosition = MainCamera.ScreenToWorldPoint(InputPcMobile.ScreenClickPosition);
                // Covers a hold whose press was not recorded, such as after a two-finger gesture
                // cleared hasFirstClick.
                if (!hasFirstClick)
                    FirstClick(oldCameraPosition.x, clickPosition);
                    

                NewPosition = clickPosition;
                float deltaPosition = NewPosition.x - StartPosition.x;
                targetPos = oldCameraPosition.x - deltaPosition;
                // Drag: the target moves opposite to the pointer's world displacement, then its
                // gap from the press-time camera x is scaled up by cameraSpeed. Example: pressed
                // with the camera at 10, targetPos 9 and cameraSpeed 1 give 9 - (10 - 9) = 8,
                // which is then clamped to the pan limits.
                NewCameraPos.x = Mathf.Clamp(targetPos - (CameraClickedPosition - targetPos) * cameraSpeed, cameraEndMoveLeft, cameraEndMoveRight);
                CameraDifference = CameraClickedPosition - oldCameraPosition.x;
                ClickedDifference = StartPosition - NewPosition;

                // Past the movement threshold the gesture counts as a drag and any selection in
                // progress is dropped; otherwise the selection box keeps updating.
                if (ClickOrCameraMoved())
                {
                    CameraMoved = true;
                    if (selector.SelectionStarted)
                        selector.Reset();
                }
                else
                {
                    if (selector.SelectionStarted)
                        selector.Update(deltaTime);
                }
            }
            else if (InputPcMobile.GetClickUp() && cameraEnbaled && hasFirstClick)
            {
                // Release: the same threshold decides between the end of a drag and a tap.
                CameraDifference = CameraClickedPosition - oldCameraPosition.x;
                ClickedDifference = StartPosition - NewPosition;
                if (ClickOrCameraMoved())
                {
                    CameraMoved = true;
                    selector.Reset();
                }
                else
                {
                    CameraMoved = false;
                    // End reports whether the release finished an area selection; in that case no
                    // single-target raycast or Clicked call is made.
                    bool clickByEndSelection = selector.End();
                    // A release that ends a gesture during which the camera zoomed is not treated
                    // as a tap.
                    if (!wasPinched && allSquads != null)
                    {
                        bool hasSelectedBefore = allSquads.SelectedSquads.HasSquads;
                        Vector3 touchPosition = MainCamera.ScreenToWorldPoint(InputPcMobile.ScreenClickPosition);
                        if (!allSquads.PrepearingToSpawnSomething)
                        {
                            if (!clickByEndSelection)
                                RaycastAndClickOnTarget(touchPosition);
                        }

                        bool hasSelectedAfter = allSquads.SelectedSquads.HasSquads;

                        // Clicked is told whether the raycast changed the selection state, found
                        // by comparing HasSquads before and after.
                        if (!clickByEndSelection)
                            allSquads.Clicked(touchPosition, hasSelectedBefore != hasSelectedAfter);
                    }
                }

                // Reset for the next press, whichever branch the release took.
                hasFirstClick = false;
                wasPinched = false;
            }
            else
            {
                CameraMoved = false;
            }

        }
        else if (touchCount == 2)
        {
            // Clearing hasFirstClick keeps a two-finger gesture from turning into a tap when one
            // finger lifts.
            hasFirstClick = false;
            Touch touchZero = Input.GetTouch(0);
            Touch touchOne = Input.GetTouch(1);

            // A frame in which either finger lifts is skipped.
            if (touchZero.phase == TouchPhase.Ended || touchOne.phase == TouchPhase.Ended) return;

            // Finger spacing last frame (position minus deltaPosition) against now; their ratio
            // scales the size, centred on the midpoint.
            float prevTouchDeltaMag = Vector2.Distance(touchZero.position - touchZero.deltaPosition, touchOne.position - touchOne.deltaPosition);
            float touchDeltaMag = Vector2.Distance(touchZero.position, touchOne.position);

            if (prevTouchDeltaMag != touchDeltaMag)
            {
                OnPinch(
                          (touchZero.position + touchOne.position) / 2f,
                          prevTouchDeltaMag,
                          touchDeltaMag, (touchOne.position - touchZero.position).normalized);
            }
        }

        selectorVisualizer.Update(deltaTime);
    }

    void LateUpdate()
    {
        Vector3 oldCameraPosition = CameraTransform.position;
        if (oldCameraPosition != NewCameraPos)
        {
            // While easing, y is clamped to [minOrthographicSize - 7.75, 2.55].
            float orthographicDelta = -7.75f + minOrthographicSize;
            // Exponential easing: each frame covers 4 * deltaTime of the remaining gap, about 6.7%
            // at 60 fps.
            oldCameraPosition = Vector3.Lerp(oldCameraPosition, NewCameraPos, 4 * Time.deltaTime);
            if (oldCameraPosition.y > 2.55f)
            {
                oldCameraPosition.y = 2.55f;
            }
            else if(oldCameraPosition.y < orthographicDelta)
            {
                oldCameraPosition.y = orthographicDelta;
            }
            CameraTransform.position = oldCameraPosition;
            // HillsPos entries only ever get an x, so the layers are placed at y 0 and z 0.
            for (int i = 0; i < 3; i++)
            {
                HillsPos[i].x = oldCameraPosition.x * SpeedCoefficient[i];
            }

            NearNear.position = HillsPos[0];
            NearFar.position = HillsPos[1];
            FarHills.position = HillsPos[2];
        }

        if (shakeDuration > 0)
        {
            // The transform is offset by a random point in a circle of radius 0.75 * shakePower
            // around the eased x and the target y.
            randomShake = UnityEngine.Random.insideUnitCircle * (.75f * shakePower);
            CameraTransform.position = new Vector3(oldCameraPosition.x + randomShake.x, NewCameraPos.y + randomShake.y, oldCameraPosition.z);

            shakeDuration -= Time.deltaTime;
            // Power drops by deltaTime * power / remaining duration, so it shrinks with the time
            // left; power 1 with 0.5 s left loses about 0.033 in a 1/60 s frame.
            shakePower -= Time.deltaTime / (shakeDuration / shakePower);
        }

        // Called last so it follows every position change made above, shake included.
        CachedMath.UpdateCameraPosition();
    }


    /// <summary>
    /// Starts a gesture: the camera x at press time is the reference for both the drag formula and
    /// the movement threshold.
    /// </summary>
    private void FirstClick(float cameraPositionX, Vector2 clickPosition)
    {
        CameraClickedPosition = cameraPositionX;
        StartPosition = clickPosition;
        selector.Start(clickPosition);
        hasFirstClick = true;
    }

    /// <summary>
    /// hasFirstClick marks a press in progress; wasPinched records a zoom during it so its release
    /// is not handled as a tap.
    /// </summary>
    private bool hasFirstClick = false;
    private bool wasPinched = false;
    private Vector2 StartPosition, NewPosition;

    private float boundsLeftX, boundsRightX,
                   minCameraLeftPosition, maxCameraRightPosition;

    /// <summary>
    /// Zooms about a screen point: the world point under center is taken before and after the size
    /// change, and the camera is shifted by the difference so that point stays put, then clamped to
    /// the new limits.
    /// </summary>
    private void OnPinch(Vector2 center, float oldDistance, float newDistance, Vector2 touchDelta)
    {
        Vector3 hitBefore = MainCamera.ScreenToWorldPoint(center);
        float cameraOrthographicSize = MainCamera.orthographicSize;
        // Size scales by oldDistance / newDistance, so spreading fingers zooms in. If clamping
        // leaves the size unchanged, the method returns and wasPinched is not set.
        float newOrthographicSize = Mathf.Max(0.1f, cameraOrthographicSize * oldDistance / newDistance);
        newOrthographicSize = Mathf.Clamp(newOrthographicSize, minOrthographicSize, maxOrthographicSize);
        if (newOrthographicSize == cameraOrthographicSize)
        {
            return;
        }

        wasPinched = true;
        MainCamera.orthographicSize = newOrthographicSize;

        float cameraSizeX = MainCamera.aspect * newOrthographicSize;
        minCameraLeftPosition = boundsLeftX + cameraSizeX;
        // Limits are recomputed before the setters below, which clamp against them.
        maxCameraRightPosition = boundsRightX - cameraSizeX;

        CameraEndMoveLeft = minCameraLeftPosition;
        CameraEndMoveRight = maxCameraRightPosition;

        Vector3 centerWorldPosition = MainCamera.ScreenToWorldPoint(center);
        NewCameraPos.x -= centerWorldPosition.x - hitBefore.x;
        NewCameraPos.x = Mathf.Clamp(NewCameraPos.x, cameraEndMoveLeft, cameraEndMoveRight);
        NewCameraPos.y = bottomCameraPosition + newOrthographicSize;

        // y is applied at once, while x is left for LateUpdate's easing.
        Vector3 cameraPosition = new Vector3(CameraTransform.position.x, NewCameraPos.y, NewCameraPos.z);
        CameraTransform.position = cameraPosition;

        for (int i = 0; i < 3; i++)
            HillsPos[i].x = cameraPosition.x * SpeedCoefficient[i];

        NearNear.position = HillsPos[0];
        NearFar.position = HillsPos[1];
        FarHills.position = HillsPos[2];

        UpdateStartFieldPosition(cameraSizeX, newOrthographicSize);

        CachedMath.UpdateOrthographicSize(newOrthographicSize);
        OrthographicSizeChanged?.Invoke(newOrthographicSize);
    }

    /// <summary>
    /// Same limit, layer and marker refresh as OnPinch without a focus point; the target becomes
    /// startPosition clamped to the new limits.
    /// </summary>
    private void SetOrtorgraphicSizeOnStart(float newOrtigraphicSize, Vector3 startPosition)
    {
        MainCamera.orthographicSize = newOrtigraphicSize;
        float cameraSize = MainCamera.aspect * newOrtigraphicSize;

        minCameraLeftPosition = boundsLeftX + cameraSize;
        maxCameraRightPosition = boundsRightX - cameraSize;

        CameraEndMoveLeft = minCameraLeftPosition;
        CameraEndMoveRight = maxCameraRightPosition;

        NewCameraPos = startPosition;
        NewCameraPos.x = Mathf.Clamp(NewCameraPos.x, cameraEndMoveLeft, cameraEndMoveRight);
        NewCameraPos.y = bottomCameraPosition + newOrtigraphicSize;

        Vector3 cameraPosition = new Vector3(CameraTransform.position.x, NewCameraPos.y, NewCameraPos.z);
        CameraTransform.position = cameraPosition;

        for (int i = 0; i < 3; i++)
            HillsPos[i].x = cameraPosition.x * SpeedCoefficient[i];

        NearNear.position = HillsPos[0];
        NearFar.position = HillsPos[1];
        FarHills.position = HillsPos[2];

        UpdateStartFieldPosition(cameraSize, newOrtigraphicSize);

        CachedMath.UpdateOrthographicSize(newOrtigraphicSize);
        OrthographicSizeChanged?.Invoke(newOrtigraphicSize);
    }

    /// <summary>
    /// Team 1 keeps the start field unrotated on the negative-x side; the other team turns it 180
    /// degrees around Y, flips the sprite vertically and puts it on the positive side.
    /// UpdateStartFieldPosition keeps the side chosen here.
    /// </summary>
    public void SetStartFieldTeamPosition(bool isTeam1)
    {
        float xScaleStart;
        if (isTeam1)
        {
            StartField.localRotation = Quaternion.identity;
            xScaleStart = -1.0f;
        }
        else
        {
            StartField.localRotation = Quaternion.Euler(0.0f, -180.0f, 0.0f);
            xScaleStart = 1.0f;
        }

        startField.GetComponent<SpriteRenderer>().flipY = !isTeam1;

        Vector3 position = startField.localPosition;
        position.x = Mathf.Abs(position.x) * xScaleStart;
        startField.localPosition = position;
    }

    /// <summary>
    /// Places the marker at the camera's horizontal half-width on its current side and at local y
    /// 4.9 minus the size, for example -3.9 at size 8.8.
    /// </summary>
    private void UpdateStartFieldPosition(float cameraHorizontalSize, float orthographicSize)
    {
        Vector3 position = startField.localPosition;
        float signX = Mathf.Sign(position.x);
        position.x = cameraHorizontalSize * signX;
        position.y = -orthographicSize - 0.1f + 5f;

        startField.localPosition = position;
    }

    /// <summary>
    /// Better way to check clcik 
    /// </summary>
    private bool ClickOrCameraMoved()
    {
        // The gesture counts as movement when the camera or the pointer moved more than 0.6 world
        // units on any axis since the press. During a shake the threshold grows by 1.2 *
        // shakePower, to 1.2 at power 0.5, so jitter alone does not count as a drag.
        float clampOffsetDistance = 0.6f;
        if (shakeDuration > 0)
        {
            clampOffsetDistance += shakePower * 1.2f;
        }

        return Mathf.Abs(CameraDifference) > clampOffsetDistance ||
                Mathf.Abs(ClickedDifference.y) > clampOffsetDistance ||
                Mathf.Abs(ClickedDifference.x) > clampOffsetDistance;
    }

    private float CameraClickedPosition, CameraDifference;
    private Vector2 ClickedDifference;

    /// <summary>
    /// Collects soldier hits from AllSquadsController and colliders on the ClickZone layer, where a
    /// zero-direction raycast tests only the click point, then picks one target.
    /// </summary>
    private void RaycastAndClickOnTarget(Vector2 clickPosition)
    {
        if (allSquads == null)
            return;

        bool isTeam1 = allSquads.CurrentTeamIs1;
        bool hasSelected = allSquads.SelectedSquads.HasSquads;

        allClickedTargets.Clear();
        allSquads.TryFindAndAddAllClickedSoldier(clickPosition, ref allClickedTargets);

        var count = Physics2D.RaycastNonAlloc(clickPosition, Vector2.zero, clickedResult, 20f, clickLayer);
        for (int i = 0; i < count; i++)
        {
            var clickable = clickedResult[i].transform.GetComponentInChildren<IClickable>();
            allClickedTargets.Add(clickable);
        }

        // Targets are gathered even when soldier control is off, but nothing is clicked then.
        if (!canControlSoldiers)
            return;

        if (allClickedTargets.Count == 0)
            return;

        // The highest ClickPriority wins and ties go to the smaller squared distance; A with
        // priority 1 at distance 4 and B with priority 2 at distance 9 gives B.
        IClickable target = allClickedTargets[0];
        float distance = clickPosition.SqrDistance2D(target.Position);
        int targetPriority = target.ClickPriority;
        for (int i = 1; i < allClickedTargets.Count; i++)
        {
            var newTarget = allClickedTargets[i];
            int newPriority = newTarget.ClickPriority;
            if (newPriority > targetPriority) //Priority 0 loose
            {
                target = newTarget;
                distance = clickPosition.SqrDistance2D(target.Position);
                targetPriority = newPriority;
            }
            else if (newPriority == targetPriority)
            {
                float newDistance = clickPosition.SqrDistance2D(newTarget.Position);
                if (newDistance < distance)
                {
                    target = newTarget;
                    distance = newDistance;
                    targetPriority = newPriority;
                }
            }
        }

        // A negative priority on the winner means the click does nothing.
        if (target.ClickPriority < 0)
            return;

        // With nothing selected, the target gets a single-click end. With exactly one infantry
        // squad selected, a clicked squad soldier tries to add squads. Any other case takes no
        // action.
        if (!hasSelected) // First click on unselected soldier
        {
            target.OnClick(ClickState.EndSingle);
        }
        else
        {
            if (allSquads.SelectedSquads.SelectedOnlyOneInfantrySquad && target is SquadSoldier squadSoldier)
                squadSoldier.TryAddSquads();
        }
    }

    /// <summary>
    /// Returns the same soldier for two calls in a row, then the next one in the list, wrapping
    /// around; with [A, B] the calls give A, A, B, B, A.
    /// </summary>
    private IClickable GetClickedSoldier(Vector2 clickPosition)
    {
        AllSquadsController.instance.TryFindAndAddAllClickedSoldier(clickPosition, ref allClickedTargets);

        if (allClickedTargets.Count == 0)
        {
            lastClickedSoldier = null;
            lastClickedSoldierClickedCount = 0;
            return null;
        }

        if (lastClickedSoldier == null || !allClickedTargets.Contains(lastClickedSoldier))
        {
            lastClickedSoldier = allClickedTargets[0];
            lastClickedSoldierClickedCount = 1;
        }
        else
        {
            if (lastClickedSoldierClickedCount >= 2)
            {
                int ind = allClickedTargets.IndexOf(lastClickedSoldier);
                int newInd = 0;
                if (ind >= 0)
                {
                    newInd = ind + 1;
                    if (newInd >= allClickedTargets.Count)
                        newInd = 0;
                }

                lastClickedSoldier = allClickedTargets[newInd];
                lastClickedSoldierClickedCount = 1;
            }
            else
            {
                lastClickedSoldierClickedCount++;
            }
        }

        return lastClickedSoldier;
    }

    #region Move camera to place

    protected Transform CameraTransform;

    protected float cameraEndMoveLeft;
    private float cameraEndMoveRight;

    public void CameraToBase(bool team1Win)
    {
        // Team 1 wins send the added MoveCameraToBase to the right pan limit, otherwise to x 0,
        // both at y 1.8 and z -10.
        MoveCameraToBase move_camera_to_base = gameObject.AddComponent<MoveCameraToBase>();

        if (team1Win)
            move_camera_to_base.targetToMove = new Vector3(cameraEndMoveRight, 1.8f, -10);
        else
            move_camera_to_base.targetToMove = new Vector3(0f, 1.8f, -10);
    }
    #endregion

    /// <summary>
    /// Moves the transform at once, bypassing LateUpdate easing, and refreshes the parallax layers;
    /// without clampPosition the target may lie outside the pan limits.
    /// </summary>
    public void TeleportTo(float xPosition, bool clampPosition = false)
    {
        NewCameraPos.x = xPosition;
        if (clampPosition)
        {
            NewCameraPos.x = Mathf.Clamp(xPosition, cameraEndMoveLeft, cameraEndMoveRight);
        }

        CameraTransform.position = NewCameraPos;

        for (int i = 0; i < 3; i++)
            HillsPos[i].x = CameraTransform.position.x * SpeedCoefficient[i];

        NearNear.position = HillsPos[0];
        NearFar.position = HillsPos[1];
        FarHills.position = HillsPos[2];
    }

    private float targetPos;
    private Vector3 NewCameraPos;
    private Vector3[] HillsPos;

    public Vector2 WorldClickPosition => MainCamera.ScreenToWorldPoint(InputPcMobile.ScreenClickPosition);

    protected Vector2 randomShake;
    protected float shakeDuration = 0;
    protected float shakePower = 0;

    /// <summary>
    /// Replaces any current shake; negative durations are ignored and power is clamped to 0..1.
    /// </summary>
    public void ShakeCamera(float power, float duration)
    {
        if (duration >= 0)
        {
            shakeDuration = duration;
            shakePower = Mathf.Clamp01(power);
        }
    }

    /// <summary>
    /// Extends a running shake, or starts a new one from zero power once shakeDuration has dropped
    /// below zero; power stays within 0..1.
    /// </summary>
    public void AddToShakeCamera(float addPower, float addDuration)
    {
        if (shakeDuration < 0)
        {
            shakePower = 0f;
            shakeDuration = addDuration;
        }
        else
        {
            shakeDuration = shakeDuration + addDuration;
        }

        shakePower = Mathf.Clamp01(shakePower + addPower);
    }

    /// <summary>
    /// Like the overload above, but a running shake's total duration is capped at maxDuration; a
    /// newly started one is not capped.
    /// </summary>
    public void AddToShakeCamera(float addPower, float addDuration, float maxDuration)
    {
        if (shakeDuration < 0)
        {
            shakePower = 0f;
            shakeDuration = addDuration;
        }
        else
        {
            shakeDuration = Mathf.Clamp(shakeDuration + addDuration, 0f, maxDuration);
        }

        shakePower = Mathf.Clamp01(shakePower + addPower);
    }

    /// <summary>
    /// Applies the duration-capped overload, then limits power to maxPower.
    /// </summary>
    public void AddToShakeCamera(float addPower, float addDuration, float maxDuration, float maxPower)
    {
        AddToShakeCamera(addPower, addDuration, maxDuration);
        if (shakePower > maxPower)
            shakePower = maxPower;
    }

    /// <summary>
    /// Derives the smallest zoom from the current size, the world y of the lowest top-canvas UI
    /// point and a 3-unit height. Example: size 5 (height 10), bottom -7 and UI at y 1 give an
    /// offset of (-7 + 10 - 1) / 10 = 0.2 and a result of (3 + 7) / 0.8 / 2 = 6.25.
    /// </summary>
    private float CalculateMinOrthographicSize()
    {
        float cameraHeight = MainCamera.orthographicSize * 2;
        float maxHeightInUnits = 3;
		float worldUiHeight = CanvasManager.instance.GetWorldPointFromTopCanvasPoint(CanvasManager.instance.GetTopLowestPoint().y);
		
        float minCameraoffsetPosition = (bottomCameraPosition + cameraHeight - worldUiHeight) / cameraHeight;
        return (maxHeightInUnits - bottomCameraPosition) / (1 - minCameraoffsetPosition) / 2;
    }


    private void OnDestroy()
    {
        // Clears every OrthographicSizeChanged subscriber when the camera is destroyed.
        OrthographicSizeChanged = default;
    }
}

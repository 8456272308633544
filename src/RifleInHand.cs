/*
 * Animates a rifle sprite held in front of a SniperCamera through a loop of states and fires shots
 * from it. Each frame Update eases the rifle's root toward a point set by where the camera sits
 * inside its bounds, offset against the camera's latest motion. It then moves the visual along a
 * segment from rifleStartPosition to rifleEndPosition, and when that segment ends ChangeState
 * enters the queued nextState. A shot is accepted only while idle shaking, and it runs ShootUp,
 * ShootDown, HideDown and ShowUp before shaking resumes. Start subscribes to the camera's size
 * event so the horizontal limits follow the view, and OnDestroy unsubscribes.
 */
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.Events;


[SelectionBase]
public class RifleInHand : MonoBehaviour
{
    [SerializeField]
    private RifleInHandState currentState = RifleInHandState.IdleShaking;
    [SerializeField]
    private float shakeSpeed = 2f;
    [SerializeField]
    private float showHideTime = 2f;
    [SerializeField]
    private float shootTime = 0.3f;
    [SerializeField]
    private float shootDownTime = 0.3f;

    [Space]
    [SerializeField]
    private Vector2 hidedPosition;
    [SerializeField]
    private float shootUpHeight;

    [Space]
    [SerializeField]
    private float transitionDifferenceMultiplyer = 2f;
    [SerializeField]
    private float transitionSpeed = 1f;
    [Space]
    [SerializeField]
    private float maxNormalHeightPosition;
    [SerializeField]
    private float minNormalHeightPosition;
    [SerializeField]
    private float offsetFromBordersVertical = 1.1f;
    [SerializeField]
    private Vector2 localBoundsMax;
    [SerializeField]
    private Vector2 localBoundsMin;

    [SerializeField]
    private float shakeRadius;

    [Space]
    [SerializeField]
    private LayerMask shootTargetLayer;

    [Space]
    [SerializeField]
    private SniperCamera sniperCamera;
    [SerializeField]
    private Transform rifleVisual;
    [SerializeField]
    private Transform ironSightShootPoint;
    [SerializeField]
    protected Transform shootPoint;
    [SerializeField]
    private Transform sideShootSmokePoint;
    [SerializeField]
    private SpriteAnimator rifleVisualAnimator;
    [SerializeField]
    private ShootGiant[] giantShoots;
    private AudioSource shootSource;

    [Space]
    [SerializeField]
    private Vector3 sideSmokeScale = new Vector3(4f, 4f, 4f);

    [SerializeField]
    private float cameraShakePower = 1f;
    [SerializeField]
    private float cameraShakeDuration = 0.2f;

    [Space]
    [SerializeField]
    private UnityEvent onShooted = new UnityEvent();
    [SerializeField]
    private UnityEvent onReloaded = new UnityEvent();
    [SerializeField]
    private UnityEvent onHiding = new UnityEvent();

    /// <summary>
    /// State entered when the current segment's interpolation reaches 1. ChangeState sets it for
    /// each state, and HideDown overrides it afterwards.
    /// </summary>
    private RifleInHandState nextState;
    private float interpolationTime;
    private float scale;
    /// <summary>
    /// Progress through the current segment: 0 at its start, raised each frame by deltaTime /
    /// interpolationTime, and finished at 1 or more.
    /// </summary>
    private float interpolationValue;
    private Vector3 rifleVisualNormalPosition;
    private Vector3 rifleStartPosition;
    private Vector3 rifleEndPosition;
    private SpriteRenderer rifleVisualSprite;
    private Vector2 maxNormalPosition;
    private Vector2 minNormalPosition;
    private Transform rifleOrigin;
    private Vector2 rifleOriginNormalPosition;
    private Vector3 velocity;
    private Transform cameraTransform;
    private Vector2 lastFrameCameraPosition;
    /// <summary>
    /// Index of the next ShootGiant effect to use, cycling through giantShoots.
    /// </summary>
    private int currentGiantShoot = 0;

    void Start()
    {
        rifleOrigin = transform;

        rifleVisualSprite = rifleVisual.GetComponent<SpriteRenderer>();
        shootSource = GetComponent<AudioSource>();

        // Fill the horizontal limits before the first lerp below, and keep them current whenever
        // the camera's orthographic size changes.
        UpdateMinMaxPosition(sniperCamera.OrtographicalSize);
        sniperCamera.OrtographicalSizeChanged += UpdateMinMaxPosition;
        var normalizedSniperCameraPosition = sniperCamera.GetCameraPositionInBoundsNormilized();
        rifleOriginNormalPosition.x = Mathf.Lerp(minNormalPosition.x, maxNormalPosition.x, normalizedSniperCameraPosition.x);
        rifleOriginNormalPosition.y = Mathf.Lerp(minNormalPosition.y, maxNormalPosition.y, normalizedSniperCameraPosition.y);

        cameraTransform = sniperCamera.transform;
        // Seeding the last camera position makes the first frame's motion offset zero.
        lastFrameCameraPosition = cameraTransform.position;

        // The visual's starting local position is the rest point that ShowUp returns to and
        // IdleShaking shakes around.
        rifleVisualNormalPosition = rifleVisual.localPosition;
        scale = transform.localScale.x;

        // Entering the serialized initial state sets up the first segment. If that state is
        // ShowUp, onReloaded also fires here, because ChangeState tests the state being left,
        // which holds the same value.
        ChangeState(currentState);
        OnStart();
    }

    protected virtual void OnStart()
    {
    }

    [Button]
    public void Shoot()
    {
        // Shots during any other state, including mid-recoil or hidden, are dropped.
        if (currentState != RifleInHandState.IdleShaking)
        {
            return;
        }

        ShootHandle();
    }

    [Button]
    public void ShowUp()
    {
        ChangeState(RifleInHandState.ShowUp);
    }

    [Button]
    public void HideDown()
    {
        ChangeState(RifleInHandState.HideDown);
        // Set after ChangeState, which had queued ShowUp, so this hide ends in Hided instead of
        // coming back up.
        nextState = RifleInHandState.Hided;
    }

    public void SetVisualVisible(bool value)
    {
        rifleVisual.gameObject.SetActive(value);
    }

    void Update()
    {
        UpdateRifleOriginPosition();

        // While Hided the visual stays put, and the zero interpolationTime set for that state is
        // never divided into.
        if (currentState != RifleInHandState.Hided)
        {
            UpdateRifleVisualPosition();
        }
    }

    protected virtual void ShootHandle()
    {
        PlayVisualShoot();
        CastRayAndHitTarget();
    }

    protected void PlayVisualShoot()
    {
        sniperCamera.ShakeCamera(cameraShakePower, cameraShakeDuration);
        // Smoke is drawn one sorting order above the rifle sprite.
        ShootsManager.instance.ShowBulletHit(sideShootSmokePoint.position, rifleVisualSprite.sortingOrder + 1, sideSmokeScale);

        ShootGiant(shootPoint.position);
        shootSource.clip = AudioManager.instance.GetRandomCanonShootSound();
        shootSource.Play();

        rifleVisualAnimator.PlayAnimation("Shoot");

        // Leaving IdleShaking here blocks further shots until the cycle comes back around.
        ChangeState(RifleInHandState.ShootUp);
    }

    private void ChangeState(RifleInHandState newState)
    {
        // Events depend on the state being left: finishing ShowUp counts as reloaded and finishing
        // ShootUp as shot, while entering HideDown signals hiding.
        if (currentState == RifleInHandState.ShowUp)
        {
            onReloaded.Invoke();
        }
        else if (currentState == RifleInHandState.ShootUp)
        {
            onShooted.Invoke();
        }

        if (newState == RifleInHandState.HideDown)
        {
            onHiding.Invoke();
        }

        currentState = newState;
        // Each segment starts from wherever the visual is now, so a state change mid-segment
        // continues without a jump.
        rifleStartPosition = rifleVisual.localPosition;
        interpolationValue = 0f;

        switch (newState)
        {
            case RifleInHandState.ShowUp:
                rifleEndPosition = rifleVisualNormalPosition;
                interpolationTime = showHideTime;
                nextState = RifleInHandState.IdleShaking;
                break;
            case RifleInHandState.IdleShaking:
                // Picks a fresh random point within shakeRadius of rest, divided by the local
                // scale: radius 0.5 with scale 2 gives 0.25. At shakeSpeed 2 each leg lasts 0.5 s,
                // and then the state re-enters itself with a new point.
                rifleEndPosition = rifleVisualNormalPosition + (Vector3)(Random.insideUnitCircle * (shakeRadius / scale));
                interpolationTime = 1f / shakeSpeed;
                nextState = RifleInHandState.IdleShaking;
                break;
            case RifleInHandState.ShootUp:
                // ShootUp rises by shootUpHeight and ShootDown drops by the same amount, so the
                // rifle ends at the height where the shot started.
                rifleEndPosition = rifleStartPosition;
                rifleEndPosition.y += shootUpHeight;
                interpolationTime = shootTime;
                nextState = RifleInHandState.ShootDown;
                break;
            case RifleInHandState.ShootDown:
                rifleEndPosition = rifleStartPosition;
                rifleEndPosition.y -= shootUpHeight;
                interpolationTime = shootDownTime;
                nextState = RifleInHandState.HideDown;
                break;
            case RifleInHandState.HideDown:
                rifleEndPosition = hidedPosition;
                interpolationTime = showHideTime;
                // After the recoil the rifle hides and then shows up again, and finishing that
                // ShowUp fires onReloaded.
                nextState = RifleInHandState.ShowUp;
                break;
            case RifleInHandState.Hided:
                // Snaps straight to the hidden position without playing a segment.
                rifleStartPosition = hidedPosition;
                rifleEndPosition = hidedPosition;
                interpolationTime = 0f;
                rifleVisual.localPosition = hidedPosition;
                break;
        }
    }

    private void ShootGiant(Vector2 position)
    {
        // Uses the effects round robin: with three entries, shots use 0, 1, 2, 0 and so on.
        // giantShoots needs at least one entry.
        giantShoots[currentGiantShoot].Shoot(position);
        currentGiantShoot++;

        if (currentGiantShoot >= giantShoots.Length)
        {
            currentGiantShoot = 0;
        }
    }


    private void CastRayAndHitTarget()
    {
        Vector3 origin = ironSightShootPoint.position;
        // The z is dropped when the origin is used as a 2D point, but it is kept in the point
        // handed to Shooted.
        origin.z = 10f;
        // A zero direction turns the cast into a test for colliders on shootTargetLayer at the
        // iron sight point.
        var allHit = Physics2D.RaycastAll(origin, Vector2.zero, 20f, shootTargetLayer);

        // Every IShootable under the sight is notified, not only the first.
        for (int i = 0; i < allHit.Length; i++)
        {
            IShootable shootable = allHit[i].transform.GetComponent<IShootable>();
            if (shootable != null)
            {
                shootable.Shooted(origin);
            }
        }
    }

    private void UpdateRifleOriginPosition()
    {
        Vector2 cameraPosition = cameraTransform.position;
        // Last minus current position points against the camera's motion this frame.
        Vector2 positionDifference = lastFrameCameraPosition - cameraPosition;
        var normalizedSniperCameraPosition = sniperCamera.GetCameraPositionInBoundsNormilized();
        rifleOriginNormalPosition.x = Mathf.Lerp(minNormalPosition.x, maxNormalPosition.x, normalizedSniperCameraPosition.x);
        rifleOriginNormalPosition.y = Mathf.Lerp(minNormalPosition.y, maxNormalPosition.y, normalizedSniperCameraPosition.y);
        // The motion offset makes the rifle trail the camera. A camera step of +0.5 in x with
        // multiplier 2 shifts the target by -1 in x, before clamping to the local bounds.
        Vector3 targetPosition = rifleOriginNormalPosition + positionDifference * transitionDifferenceMultiplyer;
        targetPosition.z = 10f;
        targetPosition.x = Mathf.Clamp(targetPosition.x, localBoundsMin.x, localBoundsMax.x);
        targetPosition.y = Mathf.Clamp(targetPosition.y, localBoundsMin.y, localBoundsMax.y);

        // transitionSpeed is used as the SmoothDamp smoothing time, so a larger value makes the
        // rifle follow more slowly.
        rifleOrigin.localPosition = Vector3.SmoothDamp(rifleOrigin.localPosition, targetPosition, ref velocity, transitionSpeed);
        lastFrameCameraPosition = cameraPosition;
    }

    private void UpdateRifleVisualPosition()
    {
        // With interpolationTime 0.5 at 60 fps, about 0.033 is added per frame, so the segment
        // ends after about 30 frames.
        interpolationValue += Time.deltaTime / interpolationTime;
        rifleVisual.localPosition = CachedMath.CosineInterpolate(rifleStartPosition, rifleEndPosition, interpolationValue);

        // The state changes on the frame interpolation reaches 1, and the new segment begins from
        // that frame's position.
        if (interpolationValue >= 1f)
        {
            ChangeState(nextState);
        }
    }

    private void UpdateMinMaxPosition(float newOrtographicalSize)
    {
        // The passed size is not read. The camera's horizontal half-width, which is already
        // updated before the event is raised, sets the range instead.
        float horizontalCameraSize = sniperCamera.HorizontalCameraSize;

        minNormalPosition.y = minNormalHeightPosition;
        maxNormalPosition.y = maxNormalHeightPosition;

        // The x limits sit offsetFromBordersVertical inside each edge of the view: half-width 8
        // and offset 1.1 give -6.9 to 6.9. The y limits come straight from the serialized heights.
        minNormalPosition.x = -horizontalCameraSize + offsetFromBordersVertical;
        maxNormalPosition.x = horizontalCameraSize - offsetFromBordersVertical;
    }

    private void OnDestroy()
    {
        sniperCamera.OrtographicalSizeChanged -= UpdateMinMaxPosition;
    }

    private enum RifleInHandState
    {
        ShowUp,
        IdleShaking,
        ShootUp,
        ShootDown,
        HideDown,
        Hided
    }
}

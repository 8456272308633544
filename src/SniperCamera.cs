/*
 * Keeps an orthographic camera inside the rectangle from minBounds to maxBounds and lets the
 * player drag it with a click or touch. Size changes go through UpdateMinMaxCameraPosition, which
 * shrinks the size to fit the bounds, derives the range of allowed centers and raises
 * OrtographicalSizeChanged. GetCameraPositionInBoundsNormilized maps the current center into that
 * range. When control is enabled, the game is not paused and no dialog is open, Update turns
 * pointer drags into a clamped target and lerps toward it. It then adds a decaying random shake
 * and hands the result to CachedMath.UpdateCameraPosition.
 */
using NaughtyAttributes;
using UnityEngine;
using System;

public class SniperCamera : MonoBehaviour
{
    [SerializeField]
    private Vector2 maxBounds;
    [SerializeField]
    private Vector2 minBounds;

    [Space]

    [SerializeField]
    private bool controlEnabled;
    [SerializeField]
    private float cameraSpeed = 3f;

    [Space]
    [SerializeField]
    private float shakePowerDecreaseSpeed = 0.03f;


    private Vector2 maxCameraPosition;
    private Vector2 minCameraPosition;
    private Transform cameraTransform;
    private Camera mainCamera;
    private float ortographicalSize;
    private float horizontalCameraSize;
    private Vector2 cameraStartPosition;
    private Vector2 startClickPosition;
    private Vector2 holdClickPosition;
    private Vector3 targetCameraPosition;
    private bool buttonDownClicked;
    private float shakeDuration;
    private float shakePower;

    public Vector2 Position => cameraTransform.position;

    public bool ControlEnabled { get => controlEnabled; set => controlEnabled = value; }
    public float OrtographicalSize => ortographicalSize;
    public float HorizontalCameraSize => horizontalCameraSize;
    public event Action<float> OrtographicalSizeChanged;


    void Awake()
    {
        cameraTransform = GetComponent<Transform>();
        mainCamera = GetComponent<Camera>();

        // Without control, the allowed position range stays at its defaults until
        // SetCameraPositionAndSize is called.
        if (ControlEnabled)
        {
            SetCameraPositionAndSize(transform.position, mainCamera.orthographicSize);
        }
    }

    public void SetCameraPositionAndSize(Vector3 position, float ortographicSize, Vector2 newMinBounds, Vector2 newMaxBounds)
    {
        minBounds = newMinBounds;
        maxBounds = newMaxBounds; 
        SetCameraPositionAndSize(position, ortographicSize);
    }

    public void SetCameraPositionAndSize(Vector3 position, float ortographicSize)
    {
        // Bounds and size are set first so the clamp below uses the range for the new size.
        UpdateMinMaxCameraPosition(ortographicSize);

        CachedMath.UpdateCamera(mainCamera);

        position.z = -10f;
        position.x = Mathf.Clamp(position.x, minCameraPosition.x, maxCameraPosition.x);
        position.y = Mathf.Clamp(position.y, minCameraPosition.y, maxCameraPosition.y);
        cameraTransform.position = position;

        // Resetting the target and drag anchors stops a drag in progress from pulling the camera
        // back to an older spot.
        targetCameraPosition = position;

        cameraStartPosition = position;
        holdClickPosition = position;
        startClickPosition = position;
    }

    public float GetMaxOrtographicSizePossible()
    {
        // Starts from half the bounds height. If the width is too narrow for the resulting view,
        // the width wins: width 12 gives half-width 6 and, with an aspect ratio of 1.5, size 4.
        // The camera itself is not resized, but the fields and the event are updated.
        ortographicalSize = Mathf.Abs(maxBounds.y - minBounds.y) / 2f;
        horizontalCameraSize = CachedMath.GetCameraHorizontalSize(ortographicalSize);
        if (Mathf.Abs(maxBounds.y - minBounds.y) < ortographicalSize * 2f)
        {
            ortographicalSize = Mathf.Abs(maxBounds.y - minBounds.y) / 2f;
            horizontalCameraSize = CachedMath.GetCameraHorizontalSize(ortographicalSize);
        }

        if (Mathf.Abs(maxBounds.x - minBounds.x) < horizontalCameraSize * 2f)
        {
            horizontalCameraSize = Mathf.Abs(maxBounds.x - minBounds.x) / 2f;
            ortographicalSize = horizontalCameraSize / CachedMath.ScreenAspectRatio;
        }

        OrtographicalSizeChanged?.Invoke(ortographicalSize);

        return ortographicalSize;
    }

    public Vector2 GetCameraPositionInBoundsNormilized()
    {
        var currentPosition = cameraTransform.position;
        Vector2 normalizedPosition;
        // InverseLerp clamps to 0..1: with centers from -4 to 4 and the camera at 2, the result is
        // 0.75. When the view exactly fits the bounds, min equals max and the result is 0.
        normalizedPosition.x = Mathf.InverseLerp(minCameraPosition.x, maxCameraPosition.x, currentPosition.x);
        normalizedPosition.y = Mathf.InverseLerp(minCameraPosition.y, maxCameraPosition.y, currentPosition.y);
        return normalizedPosition;
    }

    public void ShakeCamera(float power, float duration)
    {
        // Negative durations are ignored, and a new shake replaces any running one instead of
        // adding to it.
        if (duration >= 0f)
        {
            shakeDuration = duration;
            shakePower = power;
        }
    }

    void Update()
    {
        if (!ControlEnabled || Time.timeScale == 0f || DialogSystem.instance.InDialog)
        {
            return;
        }

        if (InputPcMobile.GetClickDown())
        {
            FirstClick();
        }
        else if (InputPcMobile.GetClick())
        {
            // If the press began while Update was returning early, the drag anchors are taken on
            // the first held frame.
            if (!buttonDownClicked)
            {
                FirstClick();
            }

            holdClickPosition = mainCamera.ScreenToWorldPoint(InputPcMobile.ScreenClickPosition);
            // First-frame example with cameraSpeed 3: the camera is at 0 and the pointer is
            // dragged from world 0 to 1. That gives current -1 and target -1 - (0 - (-1)) * 3 =
            // -4, so the camera heads opposite the drag by (1 + cameraSpeed) times its length,
            // clamped to the allowed centers.
            Vector2 differenceVector = holdClickPosition - startClickPosition;
            Vector2 currentCameraPosition = (Vector2)cameraTransform.position - differenceVector;
            targetCameraPosition.x = Mathf.Clamp(currentCameraPosition.x - (cameraStartPosition.x - currentCameraPosition.x) * cameraSpeed, minCameraPosition.x, maxCameraPosition.x);
            targetCameraPosition.y = Mathf.Clamp(currentCameraPosition.y - (cameraStartPosition.y - currentCameraPosition.y) * cameraSpeed, minCameraPosition.y, maxCameraPosition.y);
        }
        else if (buttonDownClicked && InputPcMobile.GetClickUp())
        {
            buttonDownClicked = false;
        }

        if (cameraTransform.position != targetCameraPosition)
        {
            // Each frame closes a 4 * deltaTime share of the remaining gap, about 7% at 60 fps.
            cameraTransform.position = Vector3.Lerp(cameraTransform.position, targetCameraPosition, 4f * Time.deltaTime);
        }

        // The shake offsets the already lerped position, and because the target stays put, the
        // next frame's lerp pulls it back. Power falls by shakePowerDecreaseSpeed per second, so
        // power 1 held for 0.2 s ends near 0.994.
        if (shakeDuration > 0f)
        {
            Vector2 insideUnitCircle = UnityEngine.Random.insideUnitCircle;
            Vector3 position = cameraTransform.position;
            position.x += insideUnitCircle.x * shakePower;
            position.y += insideUnitCircle.y * shakePower;
            cameraTransform.position = position;

            float deltaTimeCache = Time.deltaTime;
            shakeDuration -= deltaTimeCache;
            shakePower -= deltaTimeCache * shakePowerDecreaseSpeed;
        }

        CachedMath.UpdateCameraPosition();
    }

    private void FirstClick()
    {
        // Anchors a drag at the camera's position and the pointer's world point at press time.
        cameraStartPosition = cameraTransform.position;
        startClickPosition = mainCamera.ScreenToWorldPoint(InputPcMobile.ScreenClickPosition);
        buttonDownClicked = true;
    }

    private void UpdateMinMaxCameraPosition(float newOrtographicalSize)
    {
        // The requested size shrinks to fit the bounds height, then the width. Bounds y from -5 to
        // 5 with size 7 become size 5, which leaves min and max center y both at 0, so the camera
        // cannot move vertically.
        ortographicalSize = newOrtographicalSize;
        horizontalCameraSize = CachedMath.GetCameraHorizontalSize(ortographicalSize);

        if (Mathf.Abs(maxBounds.y - minBounds.y) < ortographicalSize * 2f)
        {
            ortographicalSize = Mathf.Abs(maxBounds.y - minBounds.y) / 2f;
            horizontalCameraSize = CachedMath.GetCameraHorizontalSize(ortographicalSize);
        }
        if (Mathf.Abs(maxBounds.x - minBounds.x) < horizontalCameraSize * 2f)
        {
            horizontalCameraSize = Mathf.Abs(maxBounds.x - minBounds.x) / 2f;
            ortographicalSize = horizontalCameraSize / CachedMath.ScreenAspectRatio;
        }

        mainCamera.orthographicSize = ortographicalSize;
        // Allowed centers are the bounds inset by the view's half-extents on each side.
        minCameraPosition.x = minBounds.x + horizontalCameraSize;
        minCameraPosition.y = minBounds.y + ortographicalSize;
        maxCameraPosition.x = maxBounds.x - horizontalCameraSize;
        maxCameraPosition.y = maxBounds.y - ortographicalSize;

        OrtographicalSizeChanged?.Invoke(ortographicalSize);
    }

    private void OnDestroy()
    {
        OrtographicalSizeChanged = null;
    }
}

/*
 * Runs the camera while the world map is open. It handles mouse-wheel and two-finger pinch zoom
 * around the pointer, drag panning kept inside minBounds/maxBounds, and taps on ClickZone objects.
 * Awake disables the component, and OpenMap later enables it after turning CameraMoveMenu off.
 * CloseMap fades out and, after a delay, hands control back through CameraMoveMenu.OnMapExit.
 * Update only computes the target NewCameraPos, and LateUpdate eases the transform toward it.
 * SetCameraPositionAndSize is the shared step that refits size and bounds and moves every drag
 * anchor to the new spot.
 */
using UnityEngine;

namespace MainMenu
{
    public class CameraMoveMap : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so the most recent instance to wake is the one CloseMap and other callers
        /// reach.
        /// </summary>
        public static CameraMoveMap instance;
        /// <summary>
        /// Zoom floor for OnPinch and UpdateMinMaxCameraPosition, and the size OpenMap opens at;
        /// the bounds fit can still shrink the view below it.
        /// </summary>
        [SerializeField] private float minOrthographicSize = 3;
        /// <summary>
        /// Passed to OnPinch as the new distance against an old distance of 1. At size 5, scrolling
        /// up gives 5 / 1.05 ≈ 4.76 (zoom in) and scrolling down gives 5 × 1.05 = 5.25.
        /// </summary>
        [SerializeField] private float mouseScrollSpeed = 1.05f;

        /// <summary>
        /// World rectangle the visible area must stay inside; the centre limits are this rectangle
        /// inset by the view's half extents.
        /// </summary>
        [SerializeField] private Vector2 minBounds;
        [SerializeField] private Vector2 maxBounds;
        [SerializeField] private float cameraSpeed;

        [Space]
        [SerializeField] private Arrow arrow;

        [Space]
        [SerializeField] private Vector3[] startPositions;

        /// <summary>
        /// Clamp range for the camera centre, recomputed on every size change.
        /// </summary>
        private Vector2 maxCameraPosition;
        private Vector2 minCameraPosition;

        private Transform cameraTransform;
        private Camera mainCamera;

        /// <summary>
        /// True while a WaitForFade coroutine runs; taps are ignored meanwhile.
        /// </summary>
        private bool fading;

        private int layerId;

        private float ortographicalSize = 0;
        private float horizontalCameraSize = 0;

        public float OrtographicalSize { get { return ortographicalSize; } }
        public float HorizontalCameraSize { get { return horizontalCameraSize; } }

        /// <summary>
        /// Drag anchors: camera and pointer world positions at press, and the latest pointer
        /// position. All three are reset by SetCameraPositionAndSize.
        /// </summary>
        private Vector2 cameraStartPosition;
        private Vector2 fristClickStartPosition;
        private Vector2 lastClickPosition;
        private Vector3 NewCameraPos;

        /// <summary>
        /// Set by any zoom, so a release that ends a pinch or scroll is not treated as a tap;
        /// cleared on release.
        /// </summary>
        private bool wasPinched;
        private bool hasFirstClick;

        private RuntimePlatform platform;

        private void Awake()
        {
            instance = this;
            cameraTransform = GetComponent<Transform>();
            mainCamera = GetComponent<Camera>();
            NewCameraPos = new Vector3(0, 0, -10);

            layerId = LayerMask.GetMask("ClickZone");
            platform = Application.platform;

            // Update and LateUpdate stay off until OpenMap; coroutines still run on a disabled
            // behaviour, so SetStartPoint proceeds.
            this.enabled = false;
            StartCoroutine(SetStartPoint());
        }

        private System.Collections.IEnumerator SetStartPoint()
        {
            // Waiting one frame lets other components' Start run first, including
            // CameraMoveMenu's, which builds its target list.
            yield return null;
            switch (ChangeLevel.StartPoint)
            {
                case ChangeLevel.MainMenuStartPoint.Map:
                    OpenMap();
                    break;
                case ChangeLevel.MainMenuStartPoint.RandomInBase:
                    // Integer Random.Range excludes its maximum, so this picks any start index;
                    // the second call is a 0/1 coin flip for the teleport flag.
                    General.instance.TeleportTo(startPositions[Random.Range(0, startPositions.Length)], Random.Range(0, 2) == 1);
                    GetComponent<CameraMoveMenu>().TeleportToTarget();
                    break;
            }
        }

        /// <summary>ortographicalSize</summary>
        public event System.Action<float> OrtographicalSizeChanged;

        private void Update()
        {
            // Input is ignored for 0.4 s after a level load and while the perk chooser is open.
            if (Time.timeSinceLevelLoad < 0.4f || PerkChooser.instance.InMenu)
                return;

            var deltaScroll = Input.mouseScrollDelta;
            if (Mathf.Abs(deltaScroll.y) > 0.05f)
                OnPinch(Input.mousePosition, 1, deltaScroll.y < 0 ? 1 / mouseScrollSpeed : mouseScrollSpeed, Vector2.right);

            var touchCount = Input.touchCount;
            // Off Android the mouse always takes the single-pointer path, so two-finger pinch
            // happens only on Android.
            if (platform != RuntimePlatform.Android)
                touchCount = 1;

            if (touchCount == 1)
            {
                if (InputPcMobile.GetClickDown())
                {
                    FirstClick();
                }
                else if (InputPcMobile.GetClick())
                {
                    if (!hasFirstClick)
                        FirstClick();

                    // deltaClick is how far the world point under the pointer has shifted since
                    // the press. Subtracting it keeps that point under the finger.
                    lastClickPosition = mainCamera.ScreenToWorldPoint(InputPcMobile.ScreenClickPosition);
                    Vector2 deltaClick = lastClickPosition - fristClickStartPosition;

                    // The offset from the drag start is then amplified by cameraSpeed. Example:
                    // start (0,0), camera at (0,0), deltaClick (1,0), cameraSpeed 0.5 gives
                    // compensated x −1 and a target of −1 − 1 × 0.5 = −1.5 before clamping.
                    Vector2 compensatedPosition = (Vector2)cameraTransform.position - deltaClick;
                    NewCameraPos.x = Mathf.Clamp(compensatedPosition.x - (cameraStartPosition.x - compensatedPosition.x) * cameraSpeed, minCameraPosition.x, maxCameraPosition.x);
                    NewCameraPos.y = Mathf.Clamp(compensatedPosition.y - (cameraStartPosition.y - compensatedPosition.y) * cameraSpeed, minCameraPosition.y, maxCameraPosition.y);
                }
                else if (hasFirstClick && InputPcMobile.GetClickUp())
                {
                    // A release counts as a tap only if neither the camera nor the pointer moved
                    // 0.6 world units or more.
                    bool cameraMoved = (cameraStartPosition - (Vector2)cameraTransform.position).magnitude >= 0.6f;
                    bool clickMoved = (fristClickStartPosition - lastClickPosition).magnitude >= 0.6f;

                    // CastRay is reached only when every other condition holds, so a click handler
                    // fires only on a real tap; the 0.3 s fade then blocks a repeat.
                    if (!cameraMoved && !clickMoved && !fading && !wasPinched && CastRay())
                    {
                        AudioManager.instance.PlayMenuClick();
                        StartCoroutine(WaitForFade(0.3f));
                    }
                    hasFirstClick = false;
                    wasPinched = false;
                }
            }

            if (touchCount == 2)
            {
                // A second finger cancels the single-finger drag.
                hasFirstClick = false;
                var touchZero = Input.GetTouch(0);
                var touchOne = Input.GetTouch(1);

                if (touchZero.phase == TouchPhase.Ended || touchOne.phase == TouchPhase.Ended)
                    return;

                // Previous finger distance is rebuilt from deltaPosition. The prev/current ratio
                // scales the size, so fingers spreading from 100 to 200 px halve it.
                float prevMagnitude = Vector2.Distance(touchZero.position - touchZero.deltaPosition, touchOne.position - touchOne.deltaPosition);
                float currentMagnitude = Vector2.Distance(touchZero.position, touchOne.position);
                if (prevMagnitude != currentMagnitude)
                    OnPinch((touchZero.position + touchOne.position) / 2, prevMagnitude, currentMagnitude, (touchOne.position - touchZero.position).normalized);
            }
            CachedMath.UpdateCameraPosition();
        }

        private void LateUpdate()
        {
            if (cameraTransform.position != NewCameraPos)
                cameraTransform.position = Vector3.Lerp(cameraTransform.position, NewCameraPos, 4 * Time.deltaTime);
        }
        private void FirstClick()
        {
            cameraStartPosition = cameraTransform.position;
            fristClickStartPosition = mainCamera.ScreenToWorldPoint(InputPcMobile.ScreenClickPosition);
            hasFirstClick = true;
        }

        /// <summary>
        /// Point query on ClickZone; among all hits, the highest ClickPriority wins, and on ties
        /// the first hit is kept. Returns true whenever anything was hit.
        /// </summary>
        private bool CastRay()
        {
            Vector3 clickPosition = mainCamera.ScreenToWorldPoint(InputPcMobile.ScreenClickPosition);
            clickPosition.z = 10;
            RaycastHit2D[] hits = Physics2D.RaycastAll(clickPosition, Vector2.zero, 20, layerId);
            if (hits.Length == 0)
                return false;

            IClickable standardClickable = hits[0].transform.GetComponent<IClickable>();
            for (var i = 0; i < hits.Length; i++)
            {
                var hitClickable = hits[i].transform.GetComponent<IClickable>();
                if (hitClickable.ClickPriority > standardClickable.ClickPriority)
                    standardClickable = hitClickable;
            }

            standardClickable.OnClick(ClickState.EndSingle);
            return true;
        }

        /// <summary>
        /// Order matters: the menu camera is switched off first, the view is centred on the current
        /// level at the minimum size, and then the close button is placed for that size. The 0.5 s
        /// fade blocks taps while the map appears.
        /// </summary>
        public void OpenMap()
        {
            GetComponent<CameraMoveMenu>().enabled = false;
            this.enabled = true;

            var currentLevelTransform = Levels.instance.GetCurrentLevel().transform;
            SetCameraPositionAndSize(currentLevelTransform.position, minOrthographicSize);

            arrow.gameObject.SetActive(true);
            arrow.SetTarget(currentLevelTransform);

            NewCameraPos = cameraTransform.position;
            MainMenu.CloseMap.instance.UpdatePositionInCorner();

            StartCoroutine(WaitForFade(0.5f));
            CachedMath.UpdateCamera(mainCamera);
        }

        /// <summary>
        /// Taps stay blocked for 1.3 s, covering the 1.15 s wait before Close hands control back.
        /// </summary>
        public void CloseMap()
        {
            arrow.gameObject.SetActive(false);
            ChangeLevel.instance.FadeInOut(1, 1, 0);
            StartCoroutine(Close());
            StartCoroutine(WaitForFade(1.3f));
        }

        /// <summary>
        /// After the delay this component stops, the menu camera resumes through OnMapExit, and the
        /// close button and money UI are hidden.
        /// </summary>
        private System.Collections.IEnumerator Close()
        {
            yield return new WaitForSeconds(1.15f);
            this.enabled = false;
            GetComponent<CameraMoveMenu>().OnMapExit();
            MainMenu.CloseMap.instance.MapClosed();
        }

        /// <summary>
        /// The size is fitted first because the clamp range depends on it. The camera is then
        /// placed and every drag anchor is snapped to the same point, so a drag or tap test in
        /// progress continues from here without a jump.
        /// </summary>
        public void SetCameraPositionAndSize(Vector3 position, float ortographicSize)
        {
            UpdateMinMaxCameraPosition(ortographicSize);
            // Reads the camera size after UpdateMinMaxCameraPosition has written the fitted value.
            CachedMath.UpdateOrthographicSize(mainCamera.orthographicSize);

            MainMenu.CloseMap.instance.UpdatePositionInCorner();

            position.z = -10;
            position.x = Mathf.Clamp(position.x, minCameraPosition.x, maxCameraPosition.x);
            position.y = Mathf.Clamp(position.y, minCameraPosition.y, maxCameraPosition.y);

            cameraTransform.position = position;
            NewCameraPos = position;
            cameraStartPosition = position;
            lastClickPosition = position;
            fristClickStartPosition = position;
        }

        /// <summary>
        /// Zooms about a screen point. The world point under center is sampled before and after
        /// resizing, and the camera is shifted by the difference so that point stays put.
        /// </summary>
        private void OnPinch(Vector2 center, float oldDistance, float newDistance, Vector2 touchDelta)
        {
            wasPinched = true;

            Vector3 prevCamToWorldPos = mainCamera.ScreenToWorldPoint(center);
            // The 0.1 floor guards the division result. The size handed to
            // SetCameraPositionAndSize is refitted against minOrthographicSize and the bounds.
            float newSize = Mathf.Max(0.1f, mainCamera.orthographicSize * oldDistance / newDistance);
            mainCamera.orthographicSize = Mathf.Max(newSize, minOrthographicSize);

            Vector3 newCamToWorldPos = mainCamera.ScreenToWorldPoint(center);
            Vector3 newCamPos = cameraTransform.position;
            newCamPos -= newCamToWorldPos - prevCamToWorldPos;
            newCamPos.z = -10;

            SetCameraPositionAndSize(newCamPos, newSize);
        }

        /// <summary>
        /// Clamps to the minimum, then shrinks the view if its height and then its width exceed the
        /// bounds. Example: a bounds height of 8 with a request of 5 gives size 4. When the view
        /// exactly fits, min and max centre are equal and panning on that axis stops.
        /// </summary>
        private void UpdateMinMaxCameraPosition(float newOrtographicalSize)
        {
            if (newOrtographicalSize < minOrthographicSize)
                newOrtographicalSize = minOrthographicSize;

            ortographicalSize = newOrtographicalSize;
            horizontalCameraSize = CachedMath.GetCameraHorizontalSize(ortographicalSize);

            if (Mathf.Abs(maxBounds.y - minBounds.y) < ortographicalSize * 2)
            {
                ortographicalSize = Mathf.Abs(maxBounds.y - minBounds.y) / 2;
                horizontalCameraSize = CachedMath.GetCameraHorizontalSize(ortographicalSize);
            }
            
            if (Mathf.Abs(maxBounds.x - minBounds.x) < horizontalCameraSize * 2)
            {
                horizontalCameraSize = Mathf.Abs(maxBounds.x - minBounds.x) / 2;
                // Vertical size is rederived from the capped width, so the aspect ratio holds.
                ortographicalSize = horizontalCameraSize / CachedMath.ScreenAspectRatio;
            }

            mainCamera.orthographicSize = ortographicalSize;

            minCameraPosition.x = minBounds.x + horizontalCameraSize;
            minCameraPosition.y = minBounds.y + ortographicalSize;

            maxCameraPosition.x = maxBounds.x - horizontalCameraSize;
            maxCameraPosition.y = maxBounds.y - ortographicalSize;

            OrtographicalSizeChanged?.Invoke(ortographicalSize);
        }

        /// <summary>
        /// The flag is shared, so whichever running coroutine ends first clears it.
        /// </summary>
        private System.Collections.IEnumerator WaitForFade(float fadeTime = 1.3f)
        {
            fading = true;
            yield return new WaitForSeconds(fadeTime);
            fading = false;
        }

        private void OnDestroy()
        {
            // Drops subscribers so no handler outlives this component.
            OrtographicalSizeChanged = null;
        }
    }
}

/*
 * Follows the player character in the base menu. Each LateUpdate smooth-damps toward the centre of
 * the target transforms plus offset, clamped so the view stays within minBounds/maxBounds. Update
 * turns presses into clicks on ClickZone objects or into move orders. Move points are clamped to
 * the walk area, stopped short of solid CoverZone obstacles, and redirected to a tent entrance or
 * an obstacle's nearest point. While inTent, following stops and taps go only to clickables. Zoom
 * either lerps over about a second or is applied at once; both routes size the view through
 * UpdateMinMaxCameraPosition against the bounds.
 */
using Obstacles;
using System.Collections.Generic;
using UnityEngine;

namespace MainMenu
{
    public class CameraMoveMenu : MoveCamera
    {
        /// <summary>
        /// SmoothDamp smooth time in seconds for following targets.
        /// </summary>
        [SerializeField] private float menuCamSpeed = 0.25f;
        [SerializeField] private Vector3 offset = new Vector3(0, 0, -10);

        /// <summary>
        /// Followed transforms; Start seeds it with the character.
        /// </summary>
        private List<Transform> targets;
        private General general;

        [Space]

        [SerializeField] private Vector2 maxBounds;
        [SerializeField] private Vector2 minBounds;

        [Space]

        [SerializeField] private bool setSizeOnStart = false;
        [SerializeField] private float startSize;

        public Vector2 MaxBounds { get { return maxBounds; } }
        public Vector2 MinBounds { get { return minBounds; } }

        private Vector2 maxCameraPosition;
        private Vector2 minCameraPosition;

        [HideInInspector] private Vector3 NewPos;
        [HideInInspector] private Vector2 cameraStartPosition;
        [HideInInspector] private Vector2 clickStartPosition;
        /// <summary>
        /// SmoothDamp's velocity state, carried between frames.
        /// </summary>
        [HideInInspector] private Vector3 velocity = Vector3.zero;

        /// <summary>
        /// While true, LateUpdate stops following and Update only forwards taps through
        /// TentRaycast.
        /// </summary>
        private bool inTent;

        [Space]
        [SerializeField] private Transform farHills;

        /// <summary>
        /// Zoom lerp state: t runs from 0 to 1, and any value above 1 means no lerp. Start sets 1.2
        /// so nothing animates at first.
        /// </summary>
        private float prevSize;
        private float newSize;
        private float t;
        /// <summary>
        /// Never reset, so input is ignored only during this component's first second of updates.
        /// </summary>
        private float timer = 0;

        private int obstacleLayer;

        /// <summary>
        /// One target gives its position and two give their midpoint. More give the centre of their
        /// x/y bounding box, with z from the first target, and an empty list gives zero. Example:
        /// (0,0), (4,2), (2,6) give min (0,0) and max (4,6), so (2,3).
        /// </summary>
        private Vector3 CameraTarget
        {
            get
            {
                if (targets.Count == 1)
                    return targets[0].position;

                if (targets.Count == 2)
                    return (targets[0].position + targets[1].position) / 2;

                Vector3 minTargetPosition = targets.Count > 0 ? targets[0].position : Vector3.zero;
                Vector3 maxTargetPosition = minTargetPosition;
                for (int i = 0; i < targets.Count; i++)
                {
                    var currentTargetPosition = targets[i].position;
                    if (minTargetPosition.x > currentTargetPosition.x)
                        minTargetPosition.x = currentTargetPosition.x;
                    if (minTargetPosition.y > currentTargetPosition.y)
                        minTargetPosition.y = currentTargetPosition.y;

                    if (maxTargetPosition.x < currentTargetPosition.x)
                        maxTargetPosition.x = currentTargetPosition.x;
                    if (maxTargetPosition.y < currentTargetPosition.y)
                        maxTargetPosition.y = currentTargetPosition.y;
                }

                return (minTargetPosition + maxTargetPosition) / 2;
            }
        }

        public float MenuCameraSpeed { get { return menuCamSpeed; } set { menuCamSpeed = value; } }
        public Vector3 Offset { get { return offset; } set { offset = value; } }

        protected override void Start()
        {
            CameraTransform = GetComponent<Transform>();
            MainCamera = GetComponent<Camera>();
            clickLayer = LayerMask.GetMask("ClickZone");
            obstacleLayer = LayerMask.GetMask("CoverZone");

            targets = new List<Transform>(16)
            {
                General.instance.transform,
            };
            general = General.instance;

            float startSize = setSizeOnStart ? this.startSize : MainCamera.orthographicSize;
            // Teleports instead of easing so the first frame already shows the character.
            TeleportToTarget(startSize);

            prevSize = MainCamera.orthographicSize;
            newSize = prevSize;
            t = 1.2f;
        }

        private void Update()
        {
            timer += Time.deltaTime;
            if (timer < 1f)
                return;

            if (cameraEnbaled)
            {
                // Input is handled only outside tents, while the game is unpaused and no dialog is
                // open.
                if (!inTent && Time.timeScale > 0 && !DialogSystem.instance.InDialog)
                {
                    if (InputPcMobile.GetClickDown())
                    {
                        // Press anchors used by ClickOrCameraMoved.
                        cameraStartPosition = (Vector2)CameraTransform.position;
                        clickStartPosition = (Vector2)MainCamera.ScreenToWorldPoint(InputPcMobile.ScreenClickPosition);
                    }
                    else if (InputPcMobile.GetClick())
                    {
                        Vector2 clickPosition = (Vector2)MainCamera.ScreenToWorldPoint(InputPcMobile.ScreenClickPosition);
                        // While held, ClickZone objects get a Start click first; a consumed press
                        // issues no move.
                        if (CastRay(clickPosition, ClickState.Start, ClickOrCameraMoved(clickPosition, CameraTransform.position)) == false)
                        {
                            Vector2 charaPosition = general.transform.position;

                            var distance = Vector2.Distance(clickPosition, charaPosition);
                            // Far presses walk toward the clamped point. Presses between 0.4 and
                            // 1.2 units step 1.3 units along that direction, and closer presses do
                            // nothing. Example: character (0,0), press (0.8,0), step to (1.3,0).
                            if (distance > 1.2f)
                            {
                                Vector2 clampedPointPosition = general.ClampPointInTargetToMoveBounds(clickPosition);
                                clampedPointPosition = GetUpdatedPositionFromObstacles(charaPosition, clampedPointPosition);

                                TryChangeTargetToMoveInPoint(clampedPointPosition, ref clampedPointPosition);
                                // After clamping and obstacle stops, targets within 0.4 of the
                                // character are dropped.
                                if (Vector2.Distance(charaPosition, clampedPointPosition) > 0.4f)
                                    general.TargetToMove = clampedPointPosition;
                            }
                            else if (distance > 0.4f)
                            {
                                Vector2 dir = (clickPosition - charaPosition).normalized;
                                Vector2 newPos = charaPosition + dir * 1.3f;
                                newPos = general.ClampPointInTargetToMoveBounds(newPos);
                                newPos = GetUpdatedPositionFromObstacles(charaPosition, newPos);

                                TryChangeTargetToMoveInPoint(newPos, ref newPos);
                                if (Vector2.Distance(charaPosition, newPos) > 0.4f)
                                    general.TargetToMove = newPos;
                            }
                        }
                    }
                    else if (InputPcMobile.GetClickUp())
                    {
                        Vector2 clickPosition = (Vector2)MainCamera.ScreenToWorldPoint(InputPcMobile.ScreenClickPosition);
                        // On release, the click becomes EndSingle if nothing moved. Otherwise the
                        // character is sent to the clamped point with no distance checks.
                        if (CastRay(clickPosition, ClickState.End, ClickOrCameraMoved(clickPosition, CameraTransform.position)) == false)
                        {
                            Vector2 clampedPointPosition = general.ClampPointInTargetToMoveBounds(clickPosition);
                            clampedPointPosition = GetUpdatedPositionFromObstacles(general.Position, clampedPointPosition);

                            TryChangeTargetToMoveInPoint(clampedPointPosition, ref clampedPointPosition);
                            general.TargetToMove = clampedPointPosition;
                        }
                    }
                    if (farHills)
                        farHills.position = new Vector3(CameraTransform.position.x * .7f, farHills.position.y, 0);
                }
                else if (inTent && InputPcMobile.GetClickUp())
                {
                    TentRaycast();
                }
            }

            // t advances by deltaTime from 0, so the zoom lasts about a second. Lerp clamps t, so
            // the last step lands exactly on newSize.
            if (t <= 1)
            {
                t += Time.deltaTime;
                MainCamera.orthographicSize = Mathf.Lerp(prevSize, newSize, t);
                CachedMath.UpdateCamera(MainCamera);
            }

            if (shakeDuration > 0)
            {
                // Adds a random offset of radius 0.75 × shakePower each frame until shakeDuration
                // runs out.
                randomShake = Random.insideUnitCircle * (.75f * shakePower);
                CameraTransform.position = new Vector3(CameraTransform.position.x + randomShake.x, CameraTransform.position.y + randomShake.y, CameraTransform.position.z);
                shakeDuration -= Time.deltaTime;
            }
            CachedMath.UpdateCameraPosition();
        }

        private void LateUpdate()
        {
            if (inTent == false)
            {
                // Clamped before and after SmoothDamp, since damping can overshoot the target and
                // leave the range.
                NewPos = CameraTarget + offset;
                NewPos.x = Mathf.Clamp(NewPos.x, minCameraPosition.x, maxCameraPosition.x);
                NewPos.y = Mathf.Clamp(NewPos.y, minCameraPosition.y, maxCameraPosition.y);
                Vector3 newPos2 = Vector3.SmoothDamp(CameraTransform.position, NewPos, ref velocity, menuCamSpeed);
                newPos2.x = Mathf.Clamp(newPos2.x, minCameraPosition.x, maxCameraPosition.x);
                newPos2.y = Mathf.Clamp(newPos2.y, minCameraPosition.y, maxCameraPosition.y);

                CameraTransform.position = newPos2;
            }
        }

        /// <summary>
        /// A point query on ClickZone; a tent swaps in its entry point, an obstacle its
        /// NearestPoint, and anything else leaves the target unchanged.
        /// </summary>
        private void TryChangeTargetToMoveInPoint(Vector2 point, ref Vector2 targetToMove)
        {
            RaycastHit2D hit = Physics2D.Raycast(point, Vector2.zero, 20, clickLayer);
            if (hit)
            {
                if (hit.transform.GetComponent<Tent>())
                {
                    Tent tent = hit.transform.GetComponent<Tent>();
                    targetToMove = tent.GetEnterPoint();
                }
                else if (hit.transform.GetComponent<Obstacle>() != null)
                {
                    targetToMove = hit.transform.GetComponent<Obstacle>().NearestPoint;
                }
            }
        }

        /// <summary>
        /// Casts along the walk path on CoverZone. A SolidObstacle hit stops at the hit point
        /// pushed out along the normal by OffsetFromObstacle. Example: start (0,0), target (5,0),
        /// hit at (3,0), normal (−1,0), offset 0.5 gives (2.5,0). Other hits leave the target as
        /// is.
        /// </summary>
        private Vector2 GetUpdatedPositionFromObstacles(Vector2 startPosition, Vector2 targetPosition)
        {
            Vector2 dir = targetPosition - startPosition;
            Vector2 normDir = dir.normalized;
            var distance = Vector2.Distance(startPosition, targetPosition);
            RaycastHit2D obstacleHit = Physics2D.Raycast(startPosition, normDir, distance, obstacleLayer);

            if (obstacleHit)
            {
                var obstacle = obstacleHit.transform.GetComponent<SolidObstacle>();
                if (obstacle == null)
                    return targetPosition;

                return obstacleHit.point + obstacleHit.normal.normalized * obstacle.OffsetFromObstacle;
            }
            else
                return targetPosition;
        }

        private bool CastRay(Vector2 clickPosition, ClickState clickState, bool clickPositionMoved)
        {
            // A release with no drag becomes a single click.
            if (clickState == ClickState.End && clickPositionMoved == false)
            {
                clickState = ClickState.EndSingle;
            }

            RaycastHit2D hit = Physics2D.Raycast(clickPosition, Vector2.zero, 20, clickLayer);
            if (hit)
            {
                if (hit.transform.GetComponent<Tent>())
                {
                    Tent tent = hit.transform.GetComponent<Tent>();
                    general.TargetToMove = tent.GetEnterPoint();

                    // Tents order a walk to the entry, with the click sound only on release.
                    if (clickState == ClickState.End || clickState == ClickState.EndSingle)
                        AudioManager.instance.PlayMenuClick();

                    return true;
                }
                else if (hit.transform.GetComponent<IClickable>() != null)
                {
                    // Returns false after this, so Update also issues a move order for the same
                    // press.
                    hit.transform.GetComponent<IClickable>().OnClick(clickState);
                }
                else if (hit.transform.GetComponent<Obstacle>() != null)
                {
                    general.TargetToMove = hit.transform.GetComponent<Obstacle>().NearestPoint;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Any hit counts as handled; clickables receive an End click.
        /// </summary>
        private bool TentRaycast()
        {
            Vector3 clickPosition = MainCamera.ScreenToWorldPoint(InputPcMobile.ScreenClickPosition);
            clickPosition.z = 10;
            RaycastHit2D hit = Physics2D.Raycast(clickPosition, Vector2.zero, 20, clickLayer);
            if (hit)
            {
                if (hit.transform.GetComponent<IClickable>() != null)
                    hit.transform.GetComponent<IClickable>().OnClick(ClickState.End);
                return true;
            }
            return false;
        }

        /// <summary>
        /// More than one world unit of pointer or camera travel since the press counts as a drag.
        /// </summary>
        private bool ClickOrCameraMoved(Vector2 currentClickPosition, Vector2 cameraPosition)
        {
            return Vector2.Distance(clickStartPosition, currentClickPosition) > 1 ||
                   Vector2.Distance(cameraStartPosition, cameraPosition) > 1;
        }

        /// <summary>
        /// Fixes the camera pose and size and stops following until a teleport or a bounds change
        /// clears inTent.
        /// </summary>
        public void SetCameraInTentPosition(Vector3 pos, float size)
        {
            inTent = true;
            CameraTransform.position = pos;
            MainCamera.orthographicSize = size;
            CachedMath.UpdateCamera(MainCamera);
        }

        public void OnTentEnter()
        {
            inTent = true;
        }

        /// <summary>
        /// Leaves tent mode, fits the size to the bounds, and snaps straight to the clamped target
        /// without damping.
        /// </summary>
        public void TeleportToTarget(float ortographicSize = 2.5f)
        {
            inTent = false;

            UpdateMinMaxCameraPosition(ortographicSize);

            NewPos = CameraTarget + offset;
            NewPos.x = Mathf.Clamp(NewPos.x, minCameraPosition.x, maxCameraPosition.x);
            NewPos.y = Mathf.Clamp(NewPos.y, minCameraPosition.y, maxCameraPosition.y);
            CameraTransform.position = NewPos;

            CachedMath.UpdateOrthographicSize(MainCamera.orthographicSize);
        }


        public void SetNewCameraProperites(Vector2 minPos, Vector2 maxPos, bool teleportCamera = false)
        {
            SetNewCameraProperites(minPos, maxPos, MainCamera.orthographicSize, teleportCamera);
        }
        /// <summary>
        /// Replaces the bounds and refits the size. Without teleportCamera, LateUpdate glides into
        /// the new range.
        /// </summary>
        public void SetNewCameraProperites(Vector2 minPos, Vector2 maxPos, float camSize, bool teleportCamera)
        {
            inTent = false;

            minBounds = minPos;
            maxBounds = maxPos;

            UpdateMinMaxCameraPosition(camSize);

            CachedMath.UpdateOrthographicSize(MainCamera.orthographicSize);
            if (teleportCamera)
            {
                NewPos = CameraTarget + offset;
                NewPos.x = Mathf.Clamp(NewPos.x, minCameraPosition.x, maxCameraPosition.x);
                NewPos.y = Mathf.Clamp(NewPos.y, minCameraPosition.y, maxCameraPosition.y);
                CameraTransform.position = NewPos;
            }
        }

        public void OnMapExit()
        {
            this.enabled = true;
            // Restores the menu size, moves the character to a fixed point, and snaps the camera
            // to it.
            MainCamera.orthographicSize = 2.5f;
            CachedMath.UpdateCamera(MainCamera);
            general.TeleportTo(new Vector3(-4.8f, -2.21f, 0), false);
            TeleportToTarget(2.5f);
        }

        public void ResetCameraTargets(Transform newTarget)
        {
            targets.Clear();
            targets.Add(newTarget);
        }
        public void AddCameraTarget(Transform target)
        {
            targets.Add(target);
        }
        /// <summary>
        /// Returns false when the target was not in the list; an emptied list makes CameraTarget
        /// zero.
        /// </summary>
        public bool RemoveCameraTarget(Transform target)
        {
            return targets.Remove(target);
        }

        /// <summary>
        /// Starts the about one-second lerp in Update; the bounds are not refitted here.
        /// </summary>
        public void SetNewOrthographicSize(float newSize)
        {
            prevSize = MainCamera.orthographicSize;
            this.newSize = newSize;
            t = 0;
        }

        /// <summary>
        /// Fits the size like the map camera does, but with no minimum or event; the result lives
        /// only in the camera's size. Example: y bounds −3..3 with a request of 4 give size 3, and
        /// min and max centre y both become 0.
        /// </summary>
        private void UpdateMinMaxCameraPosition(float newOrtographicalSize)
        {
            float LocNewOrtographicalSize = newOrtographicalSize;
            float horizontalCameraSize = CachedMath.GetCameraHorizontalSize(LocNewOrtographicalSize);

            if (Mathf.Abs(maxBounds.y - minBounds.y) < LocNewOrtographicalSize * 2)
            {
                LocNewOrtographicalSize = Mathf.Abs(maxBounds.y - minBounds.y) / 2;
                horizontalCameraSize = CachedMath.GetCameraHorizontalSize(LocNewOrtographicalSize);
            }
            if (Mathf.Abs(maxBounds.x - minBounds.x) < horizontalCameraSize * 2)
            {
                horizontalCameraSize = Mathf.Abs(maxBounds.x - minBounds.x) / 2;
                LocNewOrtographicalSize = horizontalCameraSize / CachedMath.ScreenAspectRatio;
            }

            MainCamera.orthographicSize = LocNewOrtographicalSize;

            minCameraPosition.x = minBounds.x + horizontalCameraSize;
            minCameraPosition.y = minBounds.y + LocNewOrtographicalSize;

            maxCameraPosition.x = maxBounds.x - horizontalCameraSize;
            maxCameraPosition.y = maxBounds.y - LocNewOrtographicalSize;
        }

        public void SetNewOrthographicSizeImmidiatly(float newSize)
        {
            prevSize = MainCamera.orthographicSize;
            UpdateMinMaxCameraPosition(newSize);
            this.newSize = MainCamera.orthographicSize;
            // t = 1 lets Update's lerp run once more, which clamps to newSize and rewrites the
            // same fitted size.
            t = 1;
            CachedMath.UpdateCamera(MainCamera);
        }

        /// <summary>
        /// Snaps to the clamped target at the current size; does nothing inside a tent.
        /// </summary>
        public void TeleportCameraToTarget()
        {
            if (inTent == false)
            {
                NewPos = CameraTarget + offset;
                NewPos.x = Mathf.Clamp(NewPos.x, minCameraPosition.x, maxCameraPosition.x);
                NewPos.y = Mathf.Clamp(NewPos.y, minCameraPosition.y, maxCameraPosition.y);
                CameraTransform.position = NewPos;
            }
        }
    }
}

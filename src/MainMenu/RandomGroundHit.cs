/*
 * Shows a bullet impact at a random point around a fixed target whenever any listed soldier fires,
 * and plays a ground-hit sound when that is enabled and the point is in view. Start records the
 * target position once and subscribes OnShoot to each soldier's shoot event, so later moves of the
 * target are ignored.
 */
using UnityEngine;
using UnityEngine.Events;

namespace MainMenu
{
    public class RandomGroundHit : MonoBehaviour
    {
        [Space]
        [SerializeField]
        private Transform targetTransform;
        [SerializeField]
        private Vector2 range;
        private Vector2 position;
        [Space]
        [SerializeField]
        private bool playGroundHitSound = true;

        [Space]
        [SerializeField]
        private SoldierShoot[] soldiers;

        // Start is called before the first frame update
        void Start()
        {
            position = targetTransform.position;
            for (int i = 0; i < soldiers.Length; i++)
            {
                soldiers[i].shoot.AddListener(OnShoot);
            }
        }

        private void OnShoot()
        {
            // range is a half-extent: a range of (2, 1) gives x offsets in [-2, 2] and y offsets
            // in [-1, 1].
            Vector2 offset = new Vector2(Random.Range(-range.x, range.x), Random.Range(-range.y, range.y));
            // Both operands are 2D, so the hit point's z is 0.
            Vector3 calculatedHitPosition = position + offset;
            ShootsManager.instance.ShowBulletHit(calculatedHitPosition, false);
            if (playGroundHitSound && CachedMath.MainMenuInCameraView(calculatedHitPosition.x))
            {
                // The sound receives the hit's x distance from the camera.
                float basePositionToCameraX = calculatedHitPosition.x - CachedMath.CameraPositionX;
                AudioManager.instance.PlayBulletHitGroundSound(basePositionToCameraX);
            }
        }
    }
}

/*
 * Flies a sprite from a given world position to a fixed point near the top of the camera view over
 * 0.3 seconds, then hides it. UpdateCornerPosition must run before Show, since it caches the
 * transform, the renderer and the horizontal offset taken from CachedMath.
 */
using UnityEngine;

public class MoveToCorner : MonoBehaviour
{
    private Transform thisTransform;
    private SpriteRenderer spriteRenderer;
    private float horizontalOffsetFromCamera;
    const float targetY = 8.2f;
    private Vector3 targetPosition;
    private Vector3 startPosition;
    private float t;
    const float timeToMoveToCorner = 0.3f;

    public void UpdateCornerPosition()
    {
        thisTransform = transform;
        spriteRenderer = thisTransform.GetComponent<SpriteRenderer>();
        horizontalOffsetFromCamera = -CachedMath.CameraSizeX + 2;

        gameObject.SetActive(false);
    }

    public void Show(Vector3 position, Sprite sprite)
    {
        spriteRenderer.sprite = sprite;
        gameObject.SetActive(true);
        targetPosition.y = targetY;
		// The target x is fixed when Show is called, so it does not follow later camera moves.
		targetPosition.x = CachedMath.CameraPositionX + horizontalOffsetFromCamera;
        startPosition = position;
        thisTransform.position = position;
        t = 0;
    }

    private void Update()
    {
        // t runs from 0 to 1 over timeToMoveToCorner, about 18 frames at 60 fps.
        t += Time.deltaTime / timeToMoveToCorner;
        thisTransform.position = Vector3.Lerp(startPosition, targetPosition, t);
        if (t >= 1)
            gameObject.SetActive(false);
    }
}

/*
 * Moves the camera target to a fixed point while the player stands inside a rectangle, and back to
 * the player when they leave it. The rectangle is read once from the BoxCollider2D in Start, after
 * which the collider is disabled, so zone membership is tested by hand every frame instead of
 * through physics triggers. The cameraPanoramed flag makes sure ResetCameraTargets is called only
 * when the player crosses the edge.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class CameraPanorama : MonoBehaviour
{
    [SerializeField] private Transform cameraTarget;

    private MainMenu.General player;
    private MainMenu.CameraMoveMenu cameraMenu;
    private bool cameraPanoramed;

    private Vector2 zoneCenter;
    private Vector2 zoneSize;

    private void Start()
    {
        player = MainMenu.General.instance;
        cameraMenu = (MainMenu.CameraMoveMenu)MoveCamera.instance;

        BoxCollider2D boxCollider2D = GetComponent<BoxCollider2D>();
        // The zone centre is the transform position plus the collider offset; the size is taken as
        // stored on the collider.
        zoneCenter = (Vector2)transform.position + boxCollider2D.offset;
        zoneSize = boxCollider2D.size;
        boxCollider2D.enabled = false;
    }

    private void Update()
    {
        if(InsideRectangle(player.Position, zoneCenter, zoneSize))
        {
            if (!cameraPanoramed)
            {
                cameraPanoramed = true;
                cameraMenu.ResetCameraTargets(cameraTarget);
            }
        }
        else if (cameraPanoramed)
        {
            cameraPanoramed = false;
            cameraMenu.ResetCameraTargets(player.transform);
        }
    }

    public static bool InsideRectangle(Vector2 position, Vector2 rectangleCenter, Vector2 rectangleSize)
    {
        rectangleSize /= 2f;

        Vector2 corner1 = rectangleCenter + new Vector2(-rectangleSize.x, rectangleSize.y);
        Vector2 corner2 = rectangleCenter + new Vector2(rectangleSize.x, -rectangleSize.y);
        return corner1.x <= position.x && position.x <= corner2.x && corner1.y >= position.y && position.y >= corner2.y;
    }
}

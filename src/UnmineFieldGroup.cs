/*
 * Placement ghost for a single team 1 build item. SetProperties supplies the start position and
 * list index before Start, which tints the sprites and places the object. Replace follows new
 * positions: above y 3 the ghost turns red and counts as in the sky. Otherwise it snaps to y 0,
 * clamps x between 0 and CameraEndPose and shows semi-transparent. Place either refunds and
 * destroys the ghost or snaps it like Replace, and FinishBuild removes it from BuildingManager and
 * destroys it.
 */
using UnityEngine;

public class UnmineFieldGroup : MonoBehaviour, IBuildable {

    [SerializeField]
    SpriteRenderer[] sprites;

    bool isBuilding;
    Vector3 startPos;
    int indexInList;
    bool inSky;
    BuildingManager build;
    /// <summary>
    /// Tracks the current tint so that SetSpritesColor runs only when the ghost crosses y 3.
    /// </summary>
    bool inRedColor;
    bool created;
    static Color fadeColor = CachedColors.semiTransperent;
    static Color RedColor = Color.red;

    int IBuildable.CurrentMoneyPrice { get => LevelSettings.instance.team1BuildingsPrices.unmineFieldM; }
    int IBuildable.CurrentWoodPrice { get => LevelSettings.instance.team1BuildingsPrices.unmineFieldW; }
    bool IBuildable.InTheSky { get => inSky; }
    public Vector3 Position { get => transform.position; }

    void Start() {
        build = BuildingManager.team1;
        // Replaces the serialized array with every SpriteRenderer on this object and its children.
        sprites = GetComponentsInChildren<SpriteRenderer>();
        if (startPos.y > 3) {
            inSky = true;
            inRedColor = true;
            SetSpritesColor(RedColor);
        } else {
            inSky = false;
            inRedColor = false;
            SetSpritesColor(fadeColor);
        }
        Replace(startPos);
    }

    public void Replace(Vector3 pos) {
        pos.z = 0;
        if (pos.y > 3) {
            inSky = true;
            if (!inRedColor) {
                inRedColor = true;
                SetSpritesColor(RedColor);
            }
        } else {
            inSky = false;
            // Ground placement snaps to y 0; for example, a pos of (-2, 1.5) becomes (0, 0).
            pos.y = 0;
            if (inRedColor) {
                inRedColor = false;
                SetSpritesColor(fadeColor);
            }

            if (pos.x < 0) {
                pos.x = 0;
            } else if (pos.x > LevelSettings.instance.CameraEndPose) {
                pos.x = LevelSettings.instance.CameraEndPose;
            }
        }

        transform.position = pos;
    }

    /// <summary>
    /// Above y 3 the item is dropped and its fixed price refunded; otherwise it gets the same
    /// snapping as Replace.
    /// </summary>
    public void Place(Vector3 pos) {
        if (pos.y > 3) {
            build.RemoveObject(indexInList);
            var t1prices = LevelSettings.instance.team1BuildingsPrices;
            build.ReturnPrice(t1prices.unmineFieldM, t1prices.unmineFieldW);
            Destroy(gameObject);
        }else {
            if (inRedColor) {
                inRedColor = false;
                SetSpritesColor(fadeColor);
            }
            pos.y = 0;
            pos.z = 0;

            if (pos.x < 0) {
                pos.x = 0;
            } else if (pos.x > LevelSettings.instance.CameraEndPose) {
                pos.x = LevelSettings.instance.CameraEndPose;
            }

            transform.position = pos;
        }
    }

    public void SetProperties(Vector3 pos, int index) {
        startPos = pos;
        indexInList = index;
    }

    public GameObject GetTargetGameObject() {
        isBuilding = true;
        return gameObject;
    }

    public void FinishBuild(GameObject target, string engineerTag) {
        // Marks the item done so that Unfinished returns false before Destroy takes effect at the
        // end of the frame.
        created = true;
        build.RemoveObject(indexInList);
        Destroy(gameObject);
    }

    public void SetNewIndex(int index) {
        indexInList = index;
    }

    public bool Building() {
        return isBuilding;
    }

    public bool Unfinished() {
        return !created;
    }

    public void SetBuilding(bool value) {
        isBuilding = value;
    }

    public float GetBuildingTime() {
        return Random.Range(1f, 2f);
    }

    /// <summary>
    /// Always movable, unlike SandbagsGroup, which locks once a builder takes a target.
    /// </summary>
    public bool CanMove() {
        return true;
    }

    void SetSpritesColor(Color color) {
        for (int i = 0; i < sprites.Length; i++) {
            sprites[i].color = color;
        }
    }
}

/*
 * Shows a base's damage by swapping the sprites of its parts. Start caches each part's
 * SpriteRenderer in an array parallel to BaseParts, sets the sorting order from the part's y
 * position, tints each part a random grey, and stacks the Tower's first three children above the
 * Tower itself. Base75HP, Base50HP, Base25HP and Base0HP each run once, guarded by their own flag,
 * and choose sprites from the BasePartsSO according to part type. Some parts change only on a coin
 * flip. Start must run before any stage method, because the stage methods index into sprites.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class BaseDestroying : MonoBehaviour {
    /// <summary>
    /// Each entry's obj needs a SpriteRenderer, and a Tower entry needs at least three children
    /// because Start and the stage methods index children 0 to 2.
    /// </summary>
    [SerializeField] private DestroyableBasePart[] BaseParts;

    /// <summary>
    /// Parallel to BaseParts: sprites[i] is the renderer of BaseParts[i].obj.
    /// </summary>
    private SpriteRenderer[] sprites;

    [SerializeField] private BasePartsSO manager;

    /// <summary>
    /// One-shot flags, so each stage's sprite changes and random rolls happen at most once, however
    /// often the stage method is called.
    /// </summary>
    bool hp75, hp50, hp25, hp0;
    
    /// <summary>
    /// Selects which sprite each part receives in the stage methods; types that a stage's switch
    /// leaves out keep their current sprite.
    /// </summary>
    public enum DestroyablePart {
        TentFront,
        TentSide,
        Tower,
        Gabion,
        Barrels,
        BoxThree,
        WoodThreeFront,
        WoodThreeSide
    }

    private void Start() {
        sprites = new SpriteRenderer[BaseParts.Length]; // забираем объекты с компонентом

        // The same value goes into red, green and blue, so each part is darkened by up to 20%
        // without a color cast. The value is re-rolled at the end of each iteration, so every part
        // gets its own shade.
        float shade = Random.Range(.8f, 1f);
        for (int i = 0; i < BaseParts.Length; i++) {
            sprites[i] = BaseParts[i].obj.GetComponent<SpriteRenderer>();
            sprites[i].sortingOrder = CachedMath.GetSortingOrderByPosition(sprites[i].transform.position.y);
            sprites[i].color = new Color(shade, shade, shade);

            if (BaseParts[i].type == DestroyablePart.Tower) {
                var baseTower = BaseParts[i].obj.transform;

                var order = sprites[i].sortingOrder;
                
                var renGlass = baseTower.GetChild(0).GetComponent<SpriteRenderer>();
                var renHandle = baseTower.GetChild(1).GetComponent<SpriteRenderer>();
                var renPeople = baseTower.GetChild(2).GetComponent<SpriteRenderer>();

                // Glass is drawn at +3, handle at +2 and people at +1, so all three appear above
                // the tower body and in that order.
                renGlass.sortingOrder = order + 3;
                renHandle.sortingOrder = order + 2;
                renPeople.sortingOrder = order + 1;
            }
            
            shade = Random.Range(.8f, 1f);
        }
    }

    public void Base75HP() {
        if (!hp75) {
            for (int i = 0; i < BaseParts.Length; i++) {
                switch (BaseParts[i].type) {
                    case DestroyablePart.TentFront:
                        sprites[i].sprite = manager.TentFront75;
                        break;
                    case DestroyablePart.TentSide:
                        // Random.Range(0, 2) with ints returns 0 or 1, and Convert.ToBoolean(0) is
                        // false. This part is therefore left unchanged about half the time. The
                        // continue skips to the next part in the for loop.
                        if (!Convert.ToBoolean(Random.Range(0, 2))) continue;
                        sprites[i].sprite = manager.TentSideDestroyed;
                        break;
                    case DestroyablePart.Gabion:
                        if (!Convert.ToBoolean(Random.Range(0, 2))) continue;
                        sprites[i].sprite = manager.HitedGabion;
                        break;
                    case DestroyablePart.Barrels:
                        if (!Convert.ToBoolean(Random.Range(0, 2))) continue;
                        sprites[i].sprite = manager.DestroyedBarrels;
                        break;
                    case DestroyablePart.BoxThree:
                        if (!Convert.ToBoolean(Random.Range(0, 2))) continue;
                        sprites[i].sprite = manager.ThreeBoxDestroyed;
                        break;
                    case DestroyablePart.WoodThreeFront:
                        if (!Convert.ToBoolean(Random.Range(0, 2))) continue;
                        sprites[i].sprite = manager.WoodFrontDestroyed;
                        break;
                    case DestroyablePart.WoodThreeSide:
                        if (!Convert.ToBoolean(Random.Range(0, 2))) continue;
                        sprites[i].sprite = manager.WoodSideDestroyed;
                        break;
                    // The tower always changes at this stage, and its child 0 (the glass layer)
                    // gets the matching side sprite.
                    case DestroyablePart.Tower:
                        sprites[i].sprite = manager.Tower75;
                        sprites[i].transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = manager.TowerSide75;
                        break;
                }
            }

            hp75 = true;
        }

    }

    public void Base50HP() {
        if (!hp50) {
            for (int i = 0; i < BaseParts.Length; i++) {
                switch (BaseParts[i].type) {
                    case DestroyablePart.TentFront:
                        sprites[i].sprite = manager.TentFront50;
                        break;
                    // From this stage on, tent sides, gabions, barrels and box stacks change for
                    // certain, so parts that lost the coin flip at 75% catch up here.
                    case DestroyablePart.TentSide:
                        sprites[i].sprite = manager.TentSideDestroyed;
                        break;
                    case DestroyablePart.Gabion:
                        sprites[i].sprite = manager.HitedGabion;
                        break;
                    case DestroyablePart.Barrels:
                        sprites[i].sprite = manager.DestroyedBarrels;
                        break;
                    case DestroyablePart.BoxThree:
                        sprites[i].sprite = manager.ThreeBoxDestroyed;
                        break;
                    case DestroyablePart.WoodThreeFront:
                        if (!Convert.ToBoolean(Random.Range(0, 2))) continue;
                        sprites[i].sprite = manager.WoodFrontDestroyed;
                        break;
                    case DestroyablePart.WoodThreeSide:
                        if (!Convert.ToBoolean(Random.Range(0, 2))) continue;
                        sprites[i].sprite = manager.WoodSideDestroyed;
                        break;
                    case DestroyablePart.Tower:
                        sprites[i].sprite = manager.Tower50;
                        sprites[i].transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = manager.TowerSide50;
                        // Child 2 is the people layer from Start. It is mirrored and its Animator
                        // receives the "Dead" trigger.
                        var left50 = sprites[i].transform.GetChild(2).GetComponent<SpriteRenderer>();
                        left50.flipX = !left50.flipX;
                        left50.GetComponent<Animator>().SetTrigger("Dead");
                        break;
                }
            }

            hp50 = true;
        }
    }

    public void Base25HP() {
        if (!hp25) {
            for (int i = 0; i < BaseParts.Length; i++) {
                // TentSide, Barrels and BoxThree are not listed here, so they keep whatever sprite
                // the earlier stages gave them.
                switch (BaseParts[i].type) {
                    case DestroyablePart.TentFront:
                        if (!Convert.ToBoolean(Random.Range(0, 2))) continue;
                        sprites[i].sprite = manager.TentFront25;
                        break;
                    case DestroyablePart.Gabion:
                        if (!Convert.ToBoolean(Random.Range(0, 2))) continue;
                        sprites[i].sprite = manager.DestroyedGabion;
                        break;
                    case DestroyablePart.WoodThreeFront:
                        sprites[i].sprite = manager.WoodFrontDestroyed;
                        break;
                    case DestroyablePart.WoodThreeSide:
                        sprites[i].sprite = manager.WoodSideDestroyed;
                        break;
                    case DestroyablePart.Tower:
                        sprites[i].sprite = manager.Tower25;
                        sprites[i].transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = manager.TowerSide25;
                        // This stage uses child 1, the handle layer, with the same flip and "Dead"
                        // trigger.
                        var left25 = sprites[i].transform.GetChild(1).GetComponent<SpriteRenderer>();
                        left25.flipX = !left25.flipX;
                        left25.GetComponent<Animator>().SetTrigger("Dead");
                        break;
                }
            }

            hp25 = true;
        }
    }

    public void Base0HP() {
        if (!hp0) {
            for (var i = 0; i < BaseParts.Length; i++) {
                switch (BaseParts[i].type) {
                    case DestroyablePart.TentFront:
                        // At zero hp the front tent keeps the 25% sprite; no separate sprite is
                        // used for it.
                        sprites[i].sprite = manager.TentFront25;
                        break;
                    case DestroyablePart.Gabion:
                        sprites[i].sprite = manager.DestroyedGabion;
                        break;
                    case DestroyablePart.Tower:
                        sprites[i].sprite = manager.Tower0;
                        var t = sprites[i].transform;
                        // Unity defers Destroy until the end of the frame, so all three child
                        // indexes still refer to the original children within this loop.
                        Destroy(t.GetChild(2).gameObject);
                        Destroy(t.GetChild(1).gameObject);
                        Destroy(t.GetChild(0).gameObject);
                        break;
                }
            }

            hp0 = true;
        }
    }

    /// <summary>
    /// Deactivates every part whose type appears in objects. Duplicate types only repeat the work,
    /// and types with no matching part do nothing.
    /// </summary>
    public void HideObjects(params DestroyablePart[] objects) {
        for (int j = 0; j < objects.Length; j++) {
            for (int i = 0; i < BaseParts.Length; i++) {
                if (BaseParts[i].type == objects[j]) {
                    BaseParts[i].obj.SetActive(false);
                }
            }
        }
    }
}

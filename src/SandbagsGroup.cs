/*
 * Placement and construction ghost for a diagonal row of team 1 sandbags. SetProperties stores the
 * count and start position. Start then creates count+1 front and count*2 side ghosts from
 * EnviormentManager and lays them out with Replace, which can be called again with new positions.
 * Place cancels and refunds the group when it is dropped above y 3. Builders take ghosts one at a
 * time through GetTargetGameObject, and each FinishBuild swaps a ghost for a real sandbag until
 * CheckSize removes the emptied group from BuildingManager.
 */
using System.Collections.Generic;
using UnityEngine;

public class SandbagsGroup : MonoBehaviour, IBuildable {

    [SerializeField]
    List<GameObject> frontSandbags = new List<GameObject>();
    [SerializeField]
    List<GameObject> sideSandbags = new List<GameObject>();
    [SerializeField]
    List<SpriteRenderer> frontSprites = new List<SpriteRenderer>();
    [SerializeField]
    List<SpriteRenderer> sideSprites = new List<SpriteRenderer>();

    /// <summary>
    /// Step between consecutive side ghosts: 0.56 right and 1 down, so the row runs diagonally.
    /// </summary>
    static Vector2 dist = new Vector2(0.56f, 1f);
    static Color fadeColor = CachedColors.semiTransperent;
    static Color RedColor = Color.red;
    /// <summary>
    /// Offset of a front ghost from the side ghost it belongs to: 1 left and 0.4 up.
    /// </summary>
    static Vector2 frontdist = new Vector2(1, 0.4f);

    bool isBuilding;
    bool canMove = true;
    int count;
    int indexInList;
    Vector3 startPos;
    bool inSky;
    BuildingManager build;
    float minusDistX;
    float halfCount;
    int y;

    /// <summary>
    /// Price counts pairs of side ghosts using integer division, so it falls as side ghosts are
    /// built. A count of 3 gives 6 side ghosts and a price of 3 times sandbagM.
    /// </summary>
    int IBuildable.CurrentMoneyPrice { get => sideSandbags.Count / 2 * LevelSettings.instance.team1BuildingsPrices.sandbagM; }
    int IBuildable.CurrentWoodPrice { get => sideSandbags.Count / 2 * LevelSettings.instance.team1BuildingsPrices.sandbagW; }
    bool IBuildable.InTheSky { get => inSky; }
    /// <summary>
    /// Anchor is the first remaining side ghost, else the first front ghost, else the origin.
    /// </summary>
    public Vector3 Position {
        get {
            if (sideSandbags.Count != 0) {
                return sideSandbags[0].transform.position;
            } else if(frontSandbags.Count != 0) {
                return frontSandbags[0].transform.position;
            }
            return Vector3.zero;
        }
    }

    void Start() {
        build = BuildingManager.team1;
        // Relies on SetProperties having run first; with count still 0, only one front ghost and
        // no side ghosts are created.
        InstantiateSandbags();
    }

    /// <summary>
    /// Lays the side ghosts diagonally around pos and hangs the front ghosts on them. At or below y
    /// 3 they are semi-transparent with sorting orders from 8000. Example with 4 side ghosts at pos
    /// (0,0): halfCount is 2 and minusDistX is 1.12, so the side ghosts land at x -1.12, -0.56, 0,
    /// 0.56 and y 2, 1, 0, -1.
    /// </summary>
    public void Replace(Vector3 pos) {
        y = 0;
        if (pos.y <= 3) {
            inSky = false;
            halfCount = (sideSandbags.Count / 2f);
            // Top clamp; with 4 side ghosts it triggers above pos.y 0.3. The first ghost is pinned
            // at 2.8 - 0.5 = 2.3, and the row shifts left by the lift converted to x. For example,
            // pos.y 1 gives deltaY 1.8 and minusDistX 1.008.
            if (pos.y + (halfCount * dist.y) + 0.5f * dist.y > 2.8f) {//Інакше вилізає за межі дозволеної території
                float deltaY = Mathf.Abs(2.8f - pos.y);// На скільки піднімаємо пісочниці які зібрані в купу
                float count = deltaY / dist.y;
                minusDistX = count * dist.x;
                for (int i = 0; i < sideSandbags.Count; i++) {
                    sideSandbags[i].transform.position = new Vector2(pos.x + dist.x * i - minusDistX, 2.8f - dist.y * i - dist.y * 0.5f);
                    // Each even-indexed side ghost takes the next front ghost above-left of it. A
                    // last side ghost with an odd index takes one more front ghost below-left,
                    // which is why 2n side ghosts need n+1 front ghosts.
                    if (i % 2 == 0) {
                        frontSandbags[y].transform.position = new Vector3(sideSandbags[i].transform.position.x - frontdist.x, sideSandbags[i].transform.position.y + frontdist.y);
                        frontSprites[y].sortingOrder = 8000 + i;
                        frontSprites[y].color = fadeColor;
                        y++;
                    } else if (i == sideSandbags.Count - 1) {
                        frontSandbags[y].transform.position = new Vector3(sideSandbags[i].transform.position.x - 0.5f, sideSandbags[i].transform.position.y - 0.5f);
                        frontSprites[y].sortingOrder = 8000 + i;
                        frontSprites[y].color = fadeColor;
                    }
                }
            } else if (pos.y - (halfCount * dist.y) < -7.2f) {//Інакше вилізає за межі знизу
                float minY = -7.2f + (sideSandbags.Count * dist.y) - 1;
                float deltaY = Mathf.Abs(minY - pos.y + 1);// На скільки піднімаємо пісочниці які зібрані в купу
                float count = deltaY / dist.y;
                minusDistX = count * dist.x;
                for (int i = 0; i < sideSandbags.Count; i++) {
                    sideSandbags[i].transform.position = new Vector2(pos.x + dist.x * i - minusDistX, minY - dist.y * i  + dist.y * 0.5f);
                    if (i % 2 == 0) {
                        frontSandbags[y].transform.position = new Vector3(sideSandbags[i].transform.position.x - frontdist.x, sideSandbags[i].transform.position.y + frontdist.y);
                        frontSprites[y].sortingOrder = 8000 + i;
                        frontSprites[y].color = fadeColor;
                        y++;
                    } else if (i == sideSandbags.Count - 1) {
                        frontSandbags[y].transform.position = new Vector3(sideSandbags[i].transform.position.x - 0.5f, sideSandbags[i].transform.position.y - 0.5f);
                        frontSprites[y].sortingOrder = 8000 + i;
                        frontSprites[y].color = fadeColor;
                    }
                }
            } else {
                // Unclamped case centres the row on pos, with half the ghosts left of and above
                // it.
                minusDistX = halfCount * dist.x;
                float minY = pos.y + (halfCount * dist.y);
                for (int i = 0; i < sideSandbags.Count; i++) {
                    sideSandbags[i].transform.position = new Vector3(pos.x + dist.x * i - minusDistX, minY - dist.y * i);
                    if (i % 2 == 0) {
                        frontSandbags[y].transform.position = new Vector3(sideSandbags[i].transform.position.x - frontdist.x, sideSandbags[i].transform.position.y + frontdist.y);
                        frontSprites[y].sortingOrder = 8000 + i;
                        frontSprites[y].color = fadeColor;
                        y++;
                    } else if (i == sideSandbags.Count - 1) {
                        frontSandbags[y].transform.position = new Vector3(sideSandbags[i].transform.position.x - 0.5f, sideSandbags[i].transform.position.y - 0.5f);
                        frontSprites[y].sortingOrder = 8000 + i;
                        frontSprites[y].color = fadeColor;
                    }
                }
            }
            // Side sprites come two per side ghost, so their orders run from 8000 to 8000 + 2n -
            // 1.
            for (int i = 0; i < sideSprites.Count; i++) {
                sideSprites[i].color = fadeColor;
                sideSprites[i].sortingOrder = 8000 + i;
            }
        } else {
            // Above y 3 every ghost turns red with sorting order -3000. halfCount keeps its value
            // from the last call made at or below y 3.
            inSky = true;
            minusDistX = halfCount * dist.x;
            float minY = pos.y + (halfCount * dist.y) - 1;
            for (int i = 0; i < sideSandbags.Count; i++) {
                sideSandbags[i].transform.position = new Vector3(pos.x + dist.x * i - minusDistX, minY - dist.y * i, 0);
                if (i % 2 == 0) {
                    frontSandbags[y].transform.position = new Vector3(sideSandbags[i].transform.position.x - frontdist.x, sideSandbags[i].transform.position.y + frontdist.y);
                    frontSprites[y].sortingOrder = -3000;
                    frontSprites[y].color = RedColor;
                    y++;
                } else if (i == sideSandbags.Count - 1) {
                    frontSandbags[y].transform.position = new Vector3(sideSandbags[i].transform.position.x - 0.5f, sideSandbags[i].transform.position.y - 0.5f);
                    frontSprites[y].sortingOrder = -3000;
                    frontSprites[y].color = RedColor;
                }
            }
            for (int i = 0; i < sideSprites.Count; i++) {
                sideSprites[i].color = RedColor;
                sideSprites[i].sortingOrder = -3000;
            }
        }
    }

    /// <summary>
    /// A drop above y 3 removes the group from BuildingManager's list and refunds the current price
    /// before destroying it. A lower drop keeps the layout from the last Replace.
    /// </summary>
    public void Place(Vector3 pos) {
        if (pos.y > 3) {
            build.RemoveObject(indexInList);
            var prices = LevelSettings.instance.team1BuildingsPrices;
            build.ReturnPrice(sideSandbags.Count / 2 * prices.sandbagM, sideSandbags.Count / 2 * prices.sandbagW);
            Destroy(gameObject);
        }
    }

    void InstantiateSandbags() {
        var front = EnviormentManager.instance.GetUncreatedSandbagsFront();
        var side = EnviormentManager.instance.GetUncreatedSandbagsSide();
        for (int i = 0; i < count + 1; i++) {
            frontSandbags.Add(Instantiate(front, startPos, Quaternion.identity, transform));
            frontSprites.Add(frontSandbags[i].GetComponent<SpriteRenderer>());
        }
        // Each side ghost has two child sprites stored consecutively, so side ghost i owns
        // sideSprites 2i and 2i+1.
        for (int i = 0; i < count * 2; i++) {
            sideSandbags.Add(Instantiate(side, startPos, Quaternion.identity, transform));
            sideSprites.Add(sideSandbags[i].transform.GetChild(0).GetComponent<SpriteRenderer>());
            sideSprites.Add(sideSandbags[i].transform.GetChild(1).GetComponent<SpriteRenderer>());
        }
        Replace(startPos);
    }

    /// <summary>
    /// Must be called before Start so that InstantiateSandbags sees the count and start position.
    /// The index is what BuildingManager.RemoveObject later receives.
    /// </summary>
    public void SetProperties(int sandbagsCount, Vector3 pos, int index) {
        count = sandbagsCount;
        startPos = pos;
        indexInList = index;
    }

    public void FinishBuild(GameObject target, string engineerTag) {
        int ind;
        // Front ghosts have no children while side ghosts carry two sprites, and that difference
        // tells the two kinds apart.
        if (target.transform.childCount == 0) {
            ind = frontSandbags.IndexOf(target);
            // The built sandbag is parented to the BuildingManager, so it outlives this group.
            Instantiate(EnviormentManager.instance.GetSandbagsFront(), frontSandbags[ind].transform.position, Quaternion.identity, build.transform);
            Destroy(frontSandbags[ind]);
            frontSandbags.RemoveAt(ind);
            frontSprites.RemoveAt(ind);
        } else {
            ind = sideSandbags.IndexOf(target);
            Instantiate(EnviormentManager.instance.GetSandbagsSide(), sideSandbags[ind].transform.position, Quaternion.identity, build.transform);
            Destroy(sideSandbags[ind]);
            sideSandbags.RemoveAt(ind);
            // The higher sprite index is removed first so that 2i still points at the right entry.
            sideSprites.RemoveAt(ind * 2 + 1);
            sideSprites.RemoveAt(ind * 2);
        }
        CheckSize();
    }

    public GameObject GetTargetGameObject() {
        // Once any builder asks for a target the group stays unmovable; nothing in this class sets
        // canMove back to true.
        canMove = false;
        // Side ghosts are handed out before front ones; null means nothing is left to build.
        if (sideSandbags.Count != 0) {
            isBuilding = true;
            return sideSandbags[0];
        } else if (frontSandbags.Count != 0) {
            isBuilding = true;
            return frontSandbags[0];
        }
        return null;
    }

    /// <summary>
    /// Keeps indexInList matching the group's slot, which RemoveObject uses when the group is
    /// cancelled or emptied.
    /// </summary>
    public void SetNewIndex(int index) {
        indexInList = index;
    }

    void CheckSize() {
        if (frontSandbags.Count == 0 && sideSandbags.Count == 0) {
            build.RemoveObject(indexInList);
            Destroy(gameObject);
        }
    }

    public bool Building() {
        return isBuilding;
    }

    public bool Unfinished() {
        if (frontSandbags.Count == 0 && sideSandbags.Count == 0) {
            return false;
        }
        return true;
    }

    public void SetBuilding(bool value) {
        isBuilding = value;
    }

    public float GetBuildingTime() {
        return Random.Range(3.5f, 5f);
    }

    public bool CanMove() {
        return canMove;
    }
}

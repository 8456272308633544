/*
 * Fills the level background with random hill sprites at Start, stepping right from the level's
 * start position up to a cut-off x taken from the level end. Each hill gets a random sprite,
 * sorting order, grey shade and flip. It is then parented to the near or far container, and
 * MoveCamera is given both containers. Hills are spawned only when the level uses dynamic
 * background creation.
 */
using UnityEngine;

public class BackGroundHills : MonoBehaviour {

    GameObject NewHill;

    [SerializeField]
    HillsSO manager;
    SpriteRenderer HillSpriteRenderer;
    [Header("SortingOrder data")]
    [SerializeField]
    int MaxSortingOrder;
    [SerializeField]
    int MinSortinOrder;

    [Header("Spawing data")]
    [SerializeField]
    float MinDistBetwX;
    [SerializeField]
    float MaxDistBetwX;
    [SerializeField]
    float MinPosY;
    [SerializeField]
    float MaxPosY;

    [Header("Color data")]
    [SerializeField]
    float MinColor;
    [SerializeField]
    float MaxColor;

    Transform NearHills;
    Transform FarHills;

    static float finalX;

    void Start() {
        Vector3 spawnPosition = LevelSettings.instance.StartPos;
        NearHills = transform.GetChild(0).GetComponent<Transform>();
        FarHills = transform.GetChild(1).GetComponent<Transform>();

        MoveCamera.instance.NearNear = NearHills;
        MoveCamera.instance.NearFar = FarHills;    

        int ind = 0;
        int previousIndex = -1;
        float color = 0;
        // Midpoint that splits hills into two layers. For example, orders 0 and 10 give 5: hills
        // below 5 go to FarHills and the rest go to NearHills.
        int sortingOrderSeparator = (MaxSortingOrder + MinSortinOrder) / 2;
        float finalX = LevelSettings.instance.FinalXEndPose;
        // Only end positions 60, 95 and 120 are pulled back, to 50, 80 and 95; any other value is
        // used unchanged.
        if (finalX == 60) {
            finalX -= 10;
        } else if (finalX == 95) {
            finalX -= 15;
        } else if (finalX == 120) {
            finalX -= 25;
        }

        if (LevelSettings.instance.backgroundCreateType == BackGrondCreateType.Dinamic) {
            // Each pass moves x right by a random step, so the loop ends only if the step range is
            // positive.
            while (spawnPosition.x <= finalX) {
                ind = Random.Range(0, manager.HillSprites.Length);
                // A single redraw makes repeating the last sprite less likely, but the second draw
                // may still match it.
                if (ind == previousIndex) {
                    ind = Random.Range(0, manager.HillSprites.Length);
                }

                NewHill = Instantiate(manager.HillPrefab, spawnPosition, transform.rotation);
                HillSpriteRenderer = NewHill.GetComponent<SpriteRenderer>();
                HillSpriteRenderer.sprite = manager.HillSprites[ind];
                HillSpriteRenderer.sortingOrder = Random.Range(MaxSortingOrder, MinSortinOrder);

                // One value for all three channels, so every hill is a shade of grey.
                color = Random.Range(MinColor, MaxColor);
                HillSpriteRenderer.color = new Color(color, color, color);

                if (Random.Range(0, 2) == 0) {
                    HillSpriteRenderer.flipX = true;
                }

                if (HillSpriteRenderer.sortingOrder < sortingOrderSeparator) {
                    NewHill.transform.SetParent(FarHills);
                } else {
                    NewHill.transform.SetParent(NearHills);
                }

                // The next y is drawn between MinPosY and MaxPosY, and z becomes 0.
                spawnPosition = new Vector3(spawnPosition.x + Random.Range(MinDistBetwX, MaxDistBetwX), Random.Range(MaxPosY, MinPosY));
                previousIndex = ind;
            }
        }
    }
}

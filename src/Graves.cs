/*
 * Fills the cemetery hill for the chosen grave type and handles clicks while it is shown.
 * DeadBodiesCemetery sets deads and graveType right after instantiating it, before Start runs.
 * Start caps the count at 125 and then spawns either the open-air prefab or the mass-grave prefab,
 * or it starts CreateGraves. CreateGraves lays out staggered rows of up to 35 graves, and
 * CreateGravesLine fills each row one grave at a time. Update turns a click into either skipping
 * the cemetery's count or finishing the level.
 */
using System.Collections;
using UnityEngine;

public class Graves : MonoBehaviour
{
    public DeadBodiesCemetery.SoldiersGraveType graveType;
    public int deads = 0;

    [SerializeField] GameObject OnAirDeads;
    [SerializeField] GameObject MassGrave;

    [Space]
    [SerializeField] GameObject GravePrefab;
    [SerializeField] Sprite[] GravesSprites;
    [SerializeField] Sprite[] GroundSprites;
    float timer = 0;

    private void Start()
    {
        // Five rows of 35 hold 175 and the four City rows hold 140, so in the individual layout
        // every capped body gets a grave.
        if (deads > 125)
            deads = 125;

        switch (graveType)
        {
            case DeadBodiesCemetery.SoldiersGraveType.OpenAir:
                Instantiate(OnAirDeads, transform);
                if (deads < 100)
                    transform.GetChild(3).GetChild(2).gameObject.SetActive(false);
                break;
            case DeadBodiesCemetery.SoldiersGraveType.MassGrave:
                Instantiate(MassGrave, transform);
                break;
            case DeadBodiesCemetery.SoldiersGraveType.IndividualGrave:
                StartCoroutine(CreateGraves());
                break;
        }
    }
    void Update()
    {
        timer += Time.deltaTime;

        // The 0.5 s timer spaces clicks apart, so one tap cannot both skip the count and leave the
        // scene.
        if (Input.GetMouseButtonUp(0) && timer > 0.5f)
        {
            timer = 0;
            // A click during the count only skips it. A click after the count leaves at once
            // instead of waiting the five seconds in DeadCountShow.
            if (DeadBodiesCemetery.instance.allCounted)
            {
                if (Pool.instance != null)
                    Destroy(Pool.instance.gameObject);

                if (LevelEditorSettings.instance != null)
                    Destroy(LevelEditorSettings.instance.gameObject);

                ChangeLevel.instance.LevelFinished();
                ChangeLevel.instance.LoadNextLevel();
            }
            else
            {
                DeadBodiesCemetery.instance.endCount = true;
            }
        }
    }
    IEnumerator CreateGraves()
    {
        int rows = 5;
        if (LevelSettings.instance.levelType == LevelSettings.LevelType.City)
        {
            transform.GetChild(2).GetChild(0).gameObject.SetActive(true);
            rows = 4;
        }
        yield return CachedWaitTime.OneSecond;

        for (int i = 0; i < rows; ++i)
        {
            // Rows take 35 in turn: 125 deaths give rows of 35, 35, 35 and 20, and later rows add
            // nothing once deads reaches 0. Each row starts 0.8 higher, and odd rows shift 0.4
            // right, half the grave spacing, so their graves fall between those of the row below.
            if (deads <= 35 && deads > 0)
            {
                StartCoroutine(CreateGravesLine(deads, new Vector3(-11.8f + AddForIsometry(i), -4.5f + i * 0.8f)));
                deads = 0;
            }
            else if (deads > 35)
            {
                StartCoroutine(CreateGravesLine(35, new Vector3(-11.8f + AddForIsometry(i), -4.5f + i * 0.8f)));
                deads -= 35;
            }
            // Each row runs as its own coroutine, so the next row starts while earlier ones are
            // still filling.
            yield return CachedWaitTime.GetWaitTime(1.3f);
        }
    }
    IEnumerator CreateGravesLine(int count, Vector3 startPos)
    {
        Transform graves = transform.GetChild(2);

        for (int i = 0; i < count; ++i)
        {
            Transform grave = Instantiate(GravePrefab, graves).transform;
            // Graves are 0.8 apart along the row, with a small random jitter in x and y.
            grave.localPosition = new Vector3(startPos.x + (0.8f * i) + UnityEngine.Random.Range(-0.05f, 0.05f), startPos.y + UnityEngine.Random.Range(-0.03f, 0.03f));
            SpriteRenderer spriteRenderer = grave.GetChild(0).GetComponent<SpriteRenderer>();
            spriteRenderer.sprite = GravesSprites[UnityEngine.Random.Range(0, GravesSprites.Length)];
            // Draw order is derived from each grave's local y, so overlapping rows layer by
            // height.
            spriteRenderer.sortingOrder = CachedMath.GetSortingOrderByPosition(grave.localPosition.y);
            // Each grave gets one random grey level from 0.6 to full brightness.
            float color = UnityEngine.Random.Range(0.6f, 1f);
            spriteRenderer.color = new Color(color, color, color);
            grave.GetChild(1).GetComponent<SpriteRenderer>().sprite = GroundSprites[UnityEngine.Random.Range(0, GroundSprites.Length)];
            yield return CachedWaitTime.PointPointFiveSeconds;
        }
    }
    float AddForIsometry(int i)
    {
        return (i % 2 == 0) ? 0 : 0.4f;
    }
}

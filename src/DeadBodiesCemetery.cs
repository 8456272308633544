/*
 * Runs the burial choice for the fallen after a battle and then the cemetery scene that counts
 * them. SetGraveType takes an int from the UI, stores the matching SoldiersGraveType and shows its
 * localized description. GoToGraveyard starts ToGraveyard, which spawns a Graves hill, gives it
 * the type and the death count, moves the camera there and hides this object's children. Two
 * coroutines then slide a label in and count the number up. endCount and allCounted are shared
 * with Graves: a click there sets endCount to skip the count, and Graves reads allCounted to leave
 * early.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DeadBodiesCemetery : MonoBehaviour
{
    public enum SoldiersGraveType { OpenAir = 0, MassGrave = 1, IndividualGrave = 2 }

    /// <summary>
    /// Set in Start so Graves can reach this object; a later Start overwrites it.
    /// </summary>
    public static DeadBodiesCemetery instance;

    [SerializeField] SoldiersGraveType graveType;
    [SerializeField] Text description;
    [SerializeField] GameObject descBackground;
    [SerializeField] Text DeadsCountText;
    [SerializeField] TransformPositionChanger peopleDied;

    int Deads = 0;
    bool coroutineStarted = false;

    Graves cemetery;
    /// <summary>
    /// Set by Graves on a click; both count coroutines then stop early and jump to their final
    /// values.
    /// </summary>
    public bool endCount = false;
    public bool allCounted = false;

    void Start()
    {
        instance = this;
        // The count is read once here, so deaths recorded later do not change the number shown.
        Deads = AllSquadsController.instance.DeadPeople;
    }
    public void SetGraveType(int type)
    {
        // The UI index does not follow the enum values: 0 gives MassGrave, 1 gives
        // IndividualGrave, and anything else gives OpenAir.
        switch (type)
        {
            case 0:
                graveType = SoldiersGraveType.MassGrave;
                break;
            case 1:
                graveType = SoldiersGraveType.IndividualGrave;
                break;
            default:
                graveType = SoldiersGraveType.OpenAir;
                break;
        }

        AudioManager.instance.PlayGameClick();
        descBackground.SetActive(true);
        description.text = LocalizationManager.GetDeadBodiesGraveyardDescription(graveType);
    }
    public void GoToGraveyard()
    {
        // The flag is set on the coroutine's first step, which StartCoroutine runs at once, so a
        // second click cannot start another transition.
        if (!coroutineStarted)
        {
            AudioManager.instance.PlayMenuClick();
            MoveCamera.instance.GetComponent<Animator>().enabled = false;
            ChangeLevel.instance.FadeInOut(1, 1, 0);
            StartCoroutine(ToGraveyard());
        }
    }
    IEnumerator ToGraveyard()
    {
        coroutineStarted = true;
        // The scene is rebuilt 1.1 seconds after the fade is started in GoToGraveyard.
        yield return CachedWaitTime.GetWaitTime(1.1f);

        cemetery = Instantiate(EnviormentManager.instance.GetCemeteryHill()).GetComponent<Graves>();
        cemetery.graveType = graveType;
        cemetery.deads = Deads;

        Camera camera = MoveCamera.instance.GetComponent<Camera>();
        camera.transform.position = new Vector3(80, -44.9f, -10);
        camera.orthographicSize = 5;

        GetComponent<Animator>().enabled = false;
        for (int i = 0; i < transform.childCount; ++i)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }

        yield return CachedWaitTime.HalfSecond;
        StartCoroutine(ShowPeopleDiedCount());
        StartCoroutine(DeadCountShow());
    }
    IEnumerator ShowPeopleDiedCount()
    {
        RectTransform preopleDiedRect = peopleDied.transform.GetComponent<RectTransform>();

        Vector2 startPosition = peopleDied.startPosition;
        Vector2 endPosition = peopleDied.endPosition;
        float t = 0;
        float lerpTime = peopleDied.moveTime;

        while (t < 1 && !endCount)
        {
            t += Time.deltaTime / lerpTime;
            preopleDiedRect.anchoredPosition = Vector2.Lerp(startPosition, endPosition, t);
            yield return null;
        }
        preopleDiedRect.anchoredPosition = endPosition;
        DeadsCountText.text = Deads + "";
    }
    IEnumerator DeadCountShow()
    {
        DeadsCountText.text = 0 + "";
        yield return CachedWaitTime.HalfSecond;

        // Each tick adds a two-hundredth of the count, kept between 3 and 15: 1000 deaths count by
        // 5, 100 by 3 (100 / 200 is 0), and 5000 by 15.
        int deadsPlus = Mathf.Clamp(Deads / 200, 3, 15);
        WaitForSeconds waitTime = new WaitForSeconds(0.02f);
        for (int i = 0; i <= Deads; i += deadsPlus)
        {
            if (endCount)
                break;

            DeadsCountText.text = i + "";
            yield return waitTime;
        }
        allCounted = true;
        // The step rarely lands exactly on Deads, and a skip breaks out early, so the exact total
        // is written after the loop; with 0 deaths the loop shows 0 once.
        DeadsCountText.text = Deads + "";

        // Without a click, the level moves on by itself five seconds after the count ends, with
        // the same steps as the click path in Graves.Update.
        yield return CachedWaitTime.GetWaitTime(5f);

        if(Pool.instance !=null)
            Destroy(Pool.instance.gameObject);

        if (LevelEditorSettings.instance != null)
            Destroy(LevelEditorSettings.instance.gameObject);

        ChangeLevel.instance.LevelFinished();
        ChangeLevel.instance.LoadNextLevel();
    }
}

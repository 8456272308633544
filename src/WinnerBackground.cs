/*
 * The end-of-battle screen. Start shows the winning side's flag, adds a hill prop sized by the
 * death toll, creates the end-screen canvas and starts a timed sequence. Update raises the flag
 * each frame. The sequence reveals the win/lose text, then the battle time, then starts animations
 * chosen by which team won.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class WinnerBackground : MonoBehaviour
{
    [SerializeField]
    private FlagManagerSO flagManager;

    [SerializeField]
    private Transform flag;

    private Vector3 target;

    [SerializeField]
    private Text WinLoseText;

    [SerializeField]
    private Text battleTimeText;

    private GameObject canvas;

    private void Start() 
    {
        if (LevelSettings.instance.Team1Win)
        {
            flag.GetComponent<Animator>().runtimeAnimatorController = flagManager.French;
        }
        else
        {
            flag.GetComponent<Animator>().runtimeAnimatorController = flagManager.Russian;
        }

        // The flag climbs from y 2.8 to 5.6 at 0.5 units per second, which takes about 5.6 s.
        flag.localPosition = new Vector3(flag.localPosition.x, 2.8f);
        target = new Vector3(flag.localPosition.x, 5.6f, 0);

        int deadMen = AllSquadsController.instance.DeadPeople;

        // Fewer than 100 deaths adds no hill; 100 to 200 uses hill 0, 201 to 500 uses hill 1, and
        // more uses hill 2.
        if (deadMen >= 100)
        {
            if (deadMen <= 200)
            {
                Instantiate(EnviormentManager.instance.GetDeadHill(0), transform, true);
            }
            else if (deadMen <= 500)
            {
                Instantiate(EnviormentManager.instance.GetDeadHill(1), transform, true);
            }
            else Instantiate(EnviormentManager.instance.GetDeadHill(2), transform, true);
        }

        canvas = Instantiate(EnviormentManager.instance.GetEndScreenCanvas());

        StartCoroutine(StartWinLoseText());
    }

    private void Update()
    {
        flag.localPosition = Vector3.MoveTowards(flag.localPosition, target, 0.5f *  Time.deltaTime);
    }

    private IEnumerator StartWinLoseText()
    {
        if (LevelSettings.instance.levelType == LevelSettings.LevelType.City)
        {
            // City levels move the main camera to a fixed spot and zoom before the text appears.
            MoveCamera.MainCamera.transform.position = new Vector3(21f, -40.5f, -10f);
            MoveCamera.MainCamera.orthographicSize = 4.5f;
        }

        yield return new WaitForSeconds(1.5f);
        WinLoseText.text = LocalizationManager.GetWinLoseText(LevelSettings.instance.Team1Win);
        WinLoseText.GetComponent<Animator>().enabled = true;
        yield return new WaitForSeconds(1);

        // Whole seconds since the level loaded, shown as mm:ss with zero padding: 65 s gives
        // "01:05" and 754 s gives "12:34". Minutes are not capped, so 6000 s gives "100:00".
        int battleTime = (int)Time.timeSinceLevelLoad;
        int minutes = battleTime / 60;
        int seconds = battleTime - minutes * 60;
        string time;
        if (minutes < 10)
        {
            time = "0" + minutes.ToString() + ":";
        }
        else time = minutes.ToString() + ":";
        if (seconds < 10)
        {
            time = time + "0" + seconds.ToString();
        }
        else time = time + seconds.ToString();

        battleTimeText.text = LocalizationManager.GetBattleTimeText() + time;
        battleTimeText.GetComponent<Animator>().enabled = true;
        yield return new WaitForSeconds(2);

        // A Team 1 win plays the camera animation and, 6 s later, starts canvas child 1's
        // animator. A loss starts child 0's animator at once.
        if (LevelSettings.instance.Team1Win)
        {
            MoveCamera.instance.GetComponent<Animator>().enabled = true;

            yield return new WaitForSeconds(6f);

            canvas.transform.GetChild(1).GetComponent<Animator>().enabled = true;
        }
        else
        {
            canvas.transform.GetChild(0).GetComponent<Animator>().enabled = true;
        }
    }
}

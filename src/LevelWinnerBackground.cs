/*
 * Plays the single-player end-of-battle screen. A flag rises for the winning side, a hill of
 * bodies sized by the death toll appears, and then the result text, the battle time and, on a win,
 * a camera move follow in turn. Each step is a coroutine that animates until it is done or until
 * currentState has moved past its step. It then snaps to its end pose, advances the state with
 * TrySetNextState and starts the next step. A mouse-up calls SetNextState, which moves one step
 * ahead, so a click cuts the running step short and the chain catches up without going backwards.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LevelWinnerBackground : MonoBehaviour
{
    /// <summary>
    /// The comparisons in TrySetNextState and CurrentStateIsBiggerThen rely on this declaration
    /// order.
    /// </summary>
    enum WinnerScreenStates
    {
        Started,
        ShowingWinLoseText,
        ShowingBattleTime,
        MovingCameraDown,
        Ended
    }


    [SerializeField] float startWaitTime = 0.5f;
    [SerializeField] float flagRiseTime = 4f;
    [Space][SerializeField] Vector3 deadHillOffset = new Vector3(0,-2);
    [Space]
    [SerializeField] FlagManagerSO flagManager;
    [SerializeField] Transform flag;
    [SerializeField] Transform flagpole;
    [Space]
    [SerializeField] TransformPositionChanger winLoseText;
    [SerializeField] TransformPositionChanger battleTimeText;
    /// <summary>
    /// Eases the two texts and the camera; each of those loops ends once the curve gives 1 or more.
    /// </summary>
    [SerializeField] AnimationCurve cameraSpeedCurve;
    [Space]
    [SerializeField] float cameraEndPositionY = -0.88f;

    WinnerScreenStates currentState;
    GameObject canvas;

    void Start()
    {
        Transform bgTransform = GetComponent<Transform>();

        // One above the pole's order, so the flag draws in front of its pole.
        flag.GetComponent<SpriteRenderer>().sortingOrder = CachedMath.GetSortingOrderByPosition(flagpole.position.y) + 1;
        //Real flags
        if (LevelSettings.instance.Team1Win)
            flag.GetComponent<Animator>().runtimeAnimatorController = flagManager.French;
        else
            flag.GetComponent<Animator>().runtimeAnimatorController = flagManager.Russian;

        Vector3 deadHillPosition = flagpole.position + deadHillOffset;
        int dead = AllSquadsController.instance.DeadPeople;

        //Instantioting hills
        Transform deadHill = null;
        //if less than 200 dead, hill not needed
        if (dead >= 200)
        {
            // Under 200 deaths there is no hill. Up to 400 uses index 0, up to 1000 uses index 1,
            // and more uses index 2; for example, 650 deaths picks index 1.
            if (dead <= 400)
                deadHill = Instantiate(EnviormentManager.instance.GetDeadHill(0), deadHillPosition, Quaternion.identity, bgTransform).GetComponent<Transform>();
            else if (dead <= 1000)
                deadHill = Instantiate(EnviormentManager.instance.GetDeadHill(1), deadHillPosition, Quaternion.identity, bgTransform).GetComponent<Transform>();
            else
                deadHill = Instantiate(EnviormentManager.instance.GetDeadHill(2), deadHillPosition, Quaternion.identity, bgTransform).GetComponent<Transform>();
        }

        //Iteration for set sorting order
        if (deadHill != null)
        {
            int children = deadHill.childCount;
            for (int i = 0; i < children; ++i)
            {
                Transform child = deadHill.GetChild(i);
                // Lower pieces get higher orders and draw in front: y = -1.5 gives 1500 and y =
                // 0.5 gives -500, with the cast truncating toward zero.
                child.GetComponent<SpriteRenderer>().sortingOrder = (int)(child.position.y * -1000);
            }
        }

        //Instantiating canvas with buttons
        canvas = Instantiate(EnviormentManager.instance.GetEndScreenCanvas());

        // The flag rises over flagRiseTime while, in parallel, the text chain waits startWaitTime
        // before starting.
        StartCoroutine(RiseFlag());
        StartCoroutine(StartWaitTime(startWaitTime));
    }
    void Update()
    {
        if (Input.GetMouseButtonUp(0))
        {
            //If player click mouse or screen. We go to next state.
            SetNextState();
        }
    }

    //Move by states
    void SetNextState()
    {
        // Ended has no case, so clicks after the end change nothing.
        switch (currentState)
        {
            case WinnerScreenStates.Started:
                currentState = WinnerScreenStates.ShowingWinLoseText;
                break;
            case WinnerScreenStates.ShowingWinLoseText:
                currentState = WinnerScreenStates.ShowingBattleTime;
                break;
            case WinnerScreenStates.ShowingBattleTime:
                currentState = WinnerScreenStates.MovingCameraDown;
                break;
            case WinnerScreenStates.MovingCameraDown:
                currentState = WinnerScreenStates.Ended;
                break;
        }
    }
    void TrySetNextState(WinnerScreenStates newState)
    {
        // Only moves forward, so a coroutine that finishes after a click has already advanced the
        // state cannot pull it back.
        if (newState > currentState)
            currentState = newState;
    }
    bool CurrentStateIsBiggerThen(WinnerScreenStates state)
    {
        return currentState > state;
    }

    //Coroutines
    IEnumerator RiseFlag()
    {
        // The flag climbs from local y 2.8 to 5.6 over flagRiseTime seconds; clicks do not shorten
        // it.
        Vector3 startPosition = new Vector3(flag.localPosition.x, 2.8f);
        flag.localPosition = startPosition;
        Vector3 flagEndPosition = new Vector3(startPosition.x, 5.6f);

        float t = 0;
        while (t <= 1)
        {
            t += Time.deltaTime / flagRiseTime;
            flag.localPosition = Vector3.Lerp(startPosition, flagEndPosition, t);
            yield return null;
        }
        flag.localPosition = flagEndPosition;
    }
    IEnumerator StartWaitTime(float waitTime)
    {
        // The camera starts close in at height 7.7 with an orthographic size of 3, and CachedMath
        // is refreshed after the direct change.
        MoveCamera.MainCamera.transform.position = new Vector3(transform.position.x, 7.7f, -10f);
        MoveCamera.MainCamera.orthographicSize = 3f;
        CachedMath.UpdateCameraPosition();
        CachedMath.UpdateCamera(MoveCamera.MainCamera);

        float t = 0f;
        // A plain startWaitTime timer that a click ends early.
        while (t < 1 && !CurrentStateIsBiggerThen(WinnerScreenStates.Started))
        {
            t += Time.deltaTime / waitTime;
            yield return null;
        }
        TrySetNextState(WinnerScreenStates.ShowingWinLoseText);
        StartCoroutine(ShowStartWinLoseText());
    }
    IEnumerator ShowStartWinLoseText()
    {
        //Setup textText and transform
        RectTransform winLoseRect = winLoseText.transform.GetComponent<RectTransform>();
        winLoseText.transform.GetComponent<Text>().text = LocalizationManager.GetWinLoseText(LevelSettings.instance.Team1Win);

        Vector2 startPosition = winLoseText.startPosition;
        Vector2 endPosition = winLoseText.endPosition;
        float t = 0;
        float lerpTime = winLoseText.moveTime;
        float allTime = 0;

        while (t < 1 && !CurrentStateIsBiggerThen(WinnerScreenStates.ShowingWinLoseText))
        {
            allTime += Time.deltaTime;
            // Elapsed time runs through the curve, so the slide follows its shape; allTime /
            // lerpTime reaches 1 when moveTime has passed.
            t = cameraSpeedCurve.Evaluate(allTime / lerpTime);
            winLoseRect.anchoredPosition = Vector2.Lerp(startPosition, endPosition, t);
            yield return null;
        }
        winLoseRect.anchoredPosition = endPosition;
        TrySetNextState(WinnerScreenStates.ShowingBattleTime);
        StartCoroutine(ShowBattleTime());
    }
    IEnumerator ShowBattleTime()
    {
        //setup text and battle time
        int iSeconds = (int)Time.timeSinceLevelLoad;
        // The battle time is the whole seconds since the scene loaded: 125 s gives 02:05, and 3700
        // s gives 61:40, since minutes are not folded into hours.
        int battleMin = iSeconds / 60;
        int battleSec = iSeconds - battleMin * 60;
        string time;

        if (battleMin < 10)
            time = "0" + battleMin + ":";
        else
            time = battleMin + ":";

        if (battleSec < 10)
            time += "0" + battleSec;
        else
            time += battleSec;

        battleTimeText.transform.GetComponent<Text>().text = LocalizationManager.GetBattleTimeText() + time;
        RectTransform battleTimeRect = battleTimeText.transform.GetComponent<RectTransform>();

        //Lerp to end position.
        Vector2 startPosition = battleTimeText.startPosition;
        Vector2 endPosition = battleTimeText.endPosition;
        float t = 0;
        float lerpTime = battleTimeText.moveTime;
        float allTime = 0;
        while (t < 1 && !CurrentStateIsBiggerThen(WinnerScreenStates.ShowingBattleTime))
        {
            allTime += Time.deltaTime;
            t = cameraSpeedCurve.Evaluate(allTime / lerpTime);

            battleTimeRect.anchoredPosition = Vector2.Lerp(startPosition, endPosition, t);
            yield return null;
        }
        battleTimeRect.anchoredPosition = endPosition;

        //If enemies won, we not moving camera down and go to end. 
        TrySetNextState(WinnerScreenStates.MovingCameraDown);
        // Only a win moves the camera down. A loss enables the first canvas child's animator at
        // once and leaves the state at MovingCameraDown until another click.
        if (LevelSettings.instance.Team1Win)
            StartCoroutine(MoveCameraDown());
        else
            canvas.transform.GetChild(0).GetComponent<Animator>().enabled = true;

    }

    IEnumerator MoveCameraDown()
    {
        //moving camera down if win our suqad
        Transform camera = MoveCamera.instance.transform;
        Vector3 startPosition = camera.position;
        Vector3 endPosition = startPosition;
        // Only y changes, to cameraEndPositionY, over a fixed 3 seconds shaped by the same curve.
        endPosition.y = cameraEndPositionY;
        float t = 0;
        float lerpTime = 3;
        float allTime = 0;

        while (t < 1 && !CurrentStateIsBiggerThen(WinnerScreenStates.MovingCameraDown))
        {
            allTime += Time.deltaTime;
            t = cameraSpeedCurve.Evaluate(allTime / lerpTime);
            camera.position = Vector3.Lerp(startPosition, endPosition, t);
            yield return null;
        }
        camera.position = endPosition;
        // The second canvas child's animator is enabled only after the camera has arrived or the
        // move was skipped.
        canvas.transform.GetChild(1).GetComponent<Animator>().enabled = true;
        TrySetNextState(WinnerScreenStates.Ended);
    }
}

/// <summary>
/// Serializable settings for a UI element that slides between two anchored positions over moveTime
/// seconds; used by the cemetery's death-count label and the winner texts.
/// </summary>
[System.Serializable]
public class TransformPositionChanger
{
    public Transform transform;

    [Space]
    public Vector2 startPosition;
    public Vector2 endPosition;
    [Space]
    public float moveTime = 1f;
}

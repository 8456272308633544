/*
 * Plays the multiplayer end-of-battle screen. Start sets draw order for the scenery, picks the
 * winning side's flag and starts two timed coroutines, while Update raises the flag at a steady
 * rate. StartWinLoseText places the camera, writes the result, names the winner and shows the
 * battle time. It then fades the music and, after about eleven seconds, tells the room manager the
 * screen is done. ShowGeneral dresses a general figure in the winner's skin and slides it in,
 * mirrored for the second team.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Mirror;
public class LevelWinnerMultiplayerBackground : MonoBehaviour
{
    [SerializeField] FlagManagerSO flagManager;
    [SerializeField] Transform flag;
    [SerializeField] Transform setSortingOrder;
    Vector3 target;

    [SerializeField] Text WinLoseText;
    [SerializeField] Text winnerGeneral;
    [SerializeField] Text battleTimeText;

    [Space]
    [SerializeField] GeneralSkin winnerGeneralSkin;
    [SerializeField] Vector2 startPosition;
    [SerializeField] Vector2 targetPosition;

    [Space][SerializeField] float waitBeforeShow = 2f;
    [SerializeField] float showTime = 1f;

    private void Start()
    {
        int children = setSortingOrder.childCount;
        // Each child is ordered by its own world y, with lower ones in front: y = -2 gives 2000.
        for (int i = children - 1; i >= 0; --i)
        {
            Transform child = setSortingOrder.GetChild(i);
            child.GetComponent<SpriteRenderer>().sortingOrder = (int)(child.position.y * -1000);
        }

        Transform parent = flag.parent;
        // The flag takes its order from its parent's y, not from its own position.
        flag.GetComponent<SpriteRenderer>().sortingOrder = (int)(parent.position.y * -1000);
        //Real flags
        if (LevelSettings.instance.Team1Win)
            flag.GetComponent<Animator>().runtimeAnimatorController = flagManager.French;
        else
            flag.GetComponent<Animator>().runtimeAnimatorController = flagManager.Russian;

        flag.localPosition = new Vector3(flag.localPosition.x, 2.8f);
        target = new Vector3(flag.localPosition.x, 5.6f);
        StartCoroutine(StartWinLoseText());
        StartCoroutine(ShowGeneral());
    }
    private void Update()
    {
        // Moves at 0.5 units per second over the 2.8-unit climb set in Start, so the flag reaches
        // the top after 5.6 seconds and then stays there.
        flag.localPosition = Vector3.MoveTowards(flag.localPosition, target, 0.5f * Time.deltaTime);
    }
    IEnumerator StartWinLoseText()
    {
        bool blueWin = LevelSettings.instance.Team1Win;
        MoveCamera.MainCamera.transform.position = new Vector3(transform.position.x, 7.7f, -10f);
        MoveCamera.MainCamera.orthographicSize = 3f;
        CachedMath.UpdateCameraPosition();

        // The text is chosen from the local player's IsTeamMathces result for the winning side,
        // not from Team1Win directly.
        WinLoseText.text = LocalizationManager.GetWinLoseText(MultiplayerPlayer.LocalPlayer.IsTeamMathces(blueWin));
        winnerGeneral.text = NWarsRoomPlayer.GetPlayerByTeam(blueWin).Name + " победил!";

        yield return CachedWaitTime.OneSecond;

        // Same format as the single-player screen: 125 s since load gives 02:05.
        int iSeconds = (int)Time.timeSinceLevelLoad;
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

        battleTimeText.text = LocalizationManager.GetBattleTimeText() + time;
        battleTimeText.GetComponent<Animator>().enabled = true;

        // Timeline: 1 s, battle time shown, 8 s, win music fades out, 1 s, background music fades
        // in, 1 s, then the room manager is told; about 11 s in all.
        yield return CachedWaitTime.GetWaitTime(8);
        AudioManager.instance.FadeOutWinMusic();

        yield return CachedWaitTime.OneSecond;
        AudioManager.instance.FadeInBackgroundMusic();

        yield return CachedWaitTime.OneSecond;
        (NetworkManager.singleton as NWarsRoomManager).LevelMultiplayerBackgroundEnded();
    }
    IEnumerator ShowGeneral()
    {
        Transform generalTransform = winnerGeneralSkin.transform;
        bool blueWin = LevelSettings.instance.Team1Win;
        LoadSkinToGeneral(NWarsRoomPlayer.GetPlayerByTeam(blueWin));
        // The second team's general is flipped, and both x positions are mirrored, so it enters
        // from the other side.
        winnerGeneralSkin.SetFlipX(!blueWin);

        Vector2 startLerpPosition = startPosition;
        Vector2 targetLerpPosition = targetPosition;

        if(!blueWin)
        {
            startLerpPosition.x = -startLerpPosition.x;
            targetLerpPosition.x = -targetLerpPosition.x;
        }

        generalTransform.localPosition = startLerpPosition;
        winnerGeneralSkin.PlayAnimation(GeneralAnimation.IdleBall);

        // After waitBeforeShow seconds, the general eases from start to target over showTime with
        // a cubic in-out curve.
        yield return CachedWaitTime.GetWaitTime(waitBeforeShow);
        float t = 0;
        while (t < 1)
        {
            t += Time.deltaTime / showTime;
            float easeInOut = CachedMath.EaseInOutCubic(t);
            generalTransform.localPosition = Vector2.Lerp(startLerpPosition, targetLerpPosition, easeInOut);
            yield return null;
        }
    }

    void LoadSkinToGeneral(NWarsRoomPlayer winnerPlayer)
    {
        // Each skin item holds a part index in x and a packed colour in y. A negative index leaves
        // that slot with no controller, but the colour is still applied.
        int count = winnerPlayer.SkinItemsCount;
        Skins.SkinPartGroup group = LevelData.Instance.GetSkinPartGroup(winnerPlayer.InTeam1); 
        for (int i = 0; i < count; ++i)
        {
            Vector2Int codeAndSkin = winnerPlayer.GetSkinItemByIndex(i);
            SpriteAnimatorController controller;

            if (codeAndSkin.x >= 0)
            {
                controller = group[i].AllParts[codeAndSkin.x].Controller;
            }
            else
            {
                controller = null;
            }

            Color color = ColorExtentions.IntToColor(codeAndSkin.y);
            winnerGeneralSkin.SetSkin(i, controller, color);
        }
    }
}

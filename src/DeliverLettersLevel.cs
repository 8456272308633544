/*
 * Scripts a letter-delivery level. The intro coroutine disables the camera and walks the General
 * to a start point with the letters item taken out of his hand. It turns the officer and the
 * player toward each other over two dialogs, then gives the item back and restores the camera.
 * Each Message's last-message event counts as one delivered letter, and a dialog plays half a
 * second after all are counted. AskEndLevelQuestion stops the player and asks the end question;
 * answer 0 hides the listed objects, plays a closing dialog, removes the item and loads the map.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using MainMenu;

public class DeliverLettersLevel : MonoBehaviour
{
    [Space]
    [SerializeField] private float distanceToStartTarget = 0.3f;

    [SerializeField] private Dialog stopPlayerDialog;
    [SerializeField] private Dialog startLevelDialog;

    [SerializeField] private Dialog allLettersDeliveredDialog;
    [SerializeField] private Dialog lettersReturnedToOfficerDialog;

    [SerializeField] private Question endLevelQuestion;

    [SerializeField] private SpriteRenderer officerSprite;

    [SerializeField] private Vector2 startTargetToMove;

    [Space]
    [SerializeField] private Message[] allLetterDeliversMessages;

    [SerializeField] private GameObject[] disableOnLevelEnd;

    private int deliveredLettersCount;

    private void Start()
    {
        // The handler gets only an answer index from the shared QuestionSystem, and index 0 is
        // taken as agreeing to end the level.
        QuestionSystem.instance.OnQuestionAnswered.AddListener(OnEndLevelQuestionAnswered);

        for (int i = 0; i < allLetterDeliversMessages.Length; i++)
        {
            allLetterDeliversMessages[i].onLastMessageShowed.AddListener(OnLetterDelivered);
        }

        StartCoroutine(StartLevel());
    }

    private IEnumerator StartLevel()
    {
        MoveCamera.instance.CameraEnabled = false;
        yield return null;

        General player = MainMenu.General.instance;
        player.TargetToMove = startTargetToMove;

        // The item is kept aside so the hand is empty during the walk, and it is put back after
        // the intro dialogs start.
        RuntimeAnimatorController lettersItemInHand = player.GetItemFromHand(General.Hand.NearHand);
        player.RemoveItemFromHand(General.Hand.NearHand);
        // Polls every frame until the player is within distanceToStartTarget (0.3 by default) of
        // the target. If the player never gets there, the intro does not go on and the camera
        // stays disabled.
        while ((player.Position - startTargetToMove).magnitude > distanceToStartTarget)
        {
            yield return null;
        }
        officerSprite.flipX = false;
        yield return CachedWaitTime.PointOneSeconds;
        DialogSystem.instance.StartDialog(stopPlayerDialog);

        yield return CachedWaitTime.PointOneSeconds;
        player.FlipAround();
        yield return CachedWaitTime.PointTwoSeconds;
        
        DialogSystem.instance.StartDialog(startLevelDialog);

        yield return CachedWaitTime.PointOneSeconds;
        player.AddItemToHand(General.Hand.NearHand, lettersItemInHand);
        MoveCamera.instance.CameraEnabled = true;
    }

    public void AskEndLevelQuestion()
    {
        MainMenu.General.instance.StopMoving();
        QuestionSystem.instance.StartQuestrion(endLevelQuestion);
    }

    private void OnEndLevelQuestionAnswered(int answerIndex)
    {
        if (answerIndex == 0)
        {
            for (int i = 0; i < disableOnLevelEnd.Length; i++)
            {
                disableOnLevelEnd[i].SetActive(false);
            }

            StartCoroutine(EndLevel());
        }
    }

    private IEnumerator EndLevel()
    {
        yield return CachedWaitTime.PointThreeSeconds;
        DialogSystem.instance.StartDialog(lettersReturnedToOfficerDialog);
        yield return CachedWaitTime.PointTwoSeconds;
        MainMenu.General.instance.RemoveItemFromHand(General.Hand.NearHand);
        ChangeLevel.instance.LevelFinished();
        ChangeLevel.instance.LoadMainMenu(ChangeLevel.MainMenuStartPoint.Map, 1f);
    }

    private void OnLetterDelivered()
    {
        deliveredLettersCount++;
        // Events are counted rather than distinct messages, and the dialog starts only when the
        // count equals the message count exactly.
        if (deliveredLettersCount == allLetterDeliversMessages.Length)
        {
            StartCoroutine(ShowDialogAllLettersDelivered());
        }
    }

    private IEnumerator ShowDialogAllLettersDelivered()
    {
        yield return CachedWaitTime.HalfSecond;
        DialogSystem.instance.StartDialog(allLettersDeliveredDialog);
    }

    private void OnDestroy()
    {
        for (int i = 0; i < allLetterDeliversMessages.Length; i++)
        {
            allLetterDeliversMessages[i].onLastMessageShowed.RemoveListener(OnLetterDelivered);
        }
    }
}

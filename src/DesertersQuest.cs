/*
 * Stages a scripted execution scene once the general arrives, by overriding FindGeneral's
 * OnGeneralEnter. Start randomizes each deserter's speed, hat variant, pose and death animation,
 * and shades the two shooter rows. On entry the player walks to a dialog point. A dialog coroutine
 * asks up to two questions, and QuestionSystem listeners store the answers in the index fields;
 * GeneralAnswered supplies the general's index from outside. That coroutine then starts the firing
 * sequence, which drives animator triggers, sounds and camera shake through two volleys and
 * finally loads the main menu map.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;



public class DesertersQuest : FindGeneral 
{
    private MainMenu.General player;
    [SerializeField] private Dialog moreauStartDialog;
    [SerializeField] private Question moreauQuestion;
    [SerializeField] private Dialog hasGeneralAnswer;
    [SerializeField] private Dialog noGeneralAnswer;
    [SerializeField] private Question showPaperToMoreau;
    [SerializeField] private Dialog playerConfessToShowPaper;
    [SerializeField] private Dialog generalSigned;
    [SerializeField] private Dialog generalNoSigned;
    [SerializeField] private Dialog dupontCry;
    [Space]
    [SerializeField] private Dialog survivedSodldier;
    [Space]
    [SerializeField] private Dialog afterDead;
    [Space]
    [SerializeField] private Transform dialogPoint;
    [SerializeField] private RuntimeAnimatorController[] desertersAnimators;
    [SerializeField] private GameObject lampLight;
    [Space]
    [SerializeField] private Animator dupont;
    [SerializeField] private Animator[] deserters;
    /// <summary>
    /// One entry per deserter, recording whether Start gave it the hat animator.
    /// </summary>
    private bool[] deserterHasHat;
    [SerializeField] private Animator survivedSoldiers;
    [Space]
    [SerializeField] private Animator[] leftShooters;
    [SerializeField] private Animator[] rightShooters;
    [SerializeField] private Animator officerShooter;
    /// <summary>
    /// Set only through GeneralAnswered; 0 picks the signed reply in DupontDeadDialog, any other
    /// value the unsigned one.
    /// </summary>
    private int generalAnswerIndex;
    private int playerAnswerIndex;
    private int showedPaperAnswerIndex;

    private void Start()
    {
        player = MainMenu.General.instance;

        deserterHasHat = new bool[deserters.Length];

        for (int i = 0; i < deserters.Length; i++)
        {
            // Speeds between 0.6 and 1.4 keep the deserters' animations out of step with each
            // other.
            deserters[i].speed = Random.Range(0.6f, 1.4f);

            bool hasHat = Random.Range(0, 2) == 1;
            // Entry 0 of desertersAnimators is the hat variant and entry 1 the hatless one, so the
            // array needs at least two entries.
            deserters[i].runtimeAnimatorController = hasHat ? desertersAnimators[0] : desertersAnimators[1];
            deserters[i].SetBool("Low", Random.Range(0, 2) == 1);
            deserterHasHat[i] = hasHat;

            if (hasHat)
            {
                // Hat deserters get death animation 0 to 3 with equal odds, since the integer
                // Random.Range excludes its maximum.
                int index = Random.Range(0, 4);
                deserters[i].SetInteger("DeadIndex", index);
            }
            else
            {
                // Hatless deserters roll 0 to 2, and a first roll of 0 is rerolled once. Index 0
                // therefore comes out with chance 1/9, and 1 and 2 with 4/9 each.
                int index = Random.Range(0, 3);
                if (index == 0)
                {
                    index = Random.Range(0, 3);
                }
                deserters[i].SetInteger("DeadIndex", index);
            }
        }

        survivedSoldiers.SetInteger("DeadIndex", 0);


        for (int i = 0; i < leftShooters.Length; i++)
        {
            // Shooter i gets grey level 0.75 + 0.05·i, giving 0.75, 0.80, 0.85 and so on along the
            // row. rightShooters is indexed by the left row's count, so it needs at least as many
            // entries.
            float colorModifier = 0.75f + 0.05f * i;
            leftShooters[i].GetComponent<SpriteRenderer>().color = new Color(colorModifier, colorModifier, colorModifier);
            rightShooters[i].GetComponent<SpriteRenderer>().color = new Color(colorModifier, colorModifier, colorModifier);

            leftShooters[i].speed = Random.Range(0.6f, 1f);
            rightShooters[i].speed = Random.Range(0.6f, 1f);
        }
    }


    public void GeneralAnswered(int answerIndex)
    {
        generalAnswerIndex = answerIndex;
    }


    protected override void OnGeneralEnter()
    {
        // Camera control is switched off for the scripted scene; nothing in this class turns it
        // back on.
        player.TargetToMove = dialogPoint.position;
        MoveCamera.instance.CameraEnabled = false;
        StartCoroutine(DupontDeadDialog());
    }


    IEnumerator DupontDeadDialog()
    {
        DialogSystem dialog = DialogSystem.instance;

        bool showedPaperToMoreau = false;
        
        // Holds the dialog until the general stops walking to dialogPoint.
        while (player.IsMoving)
        {
            yield return null;
        }

        yield return CachedWaitTime.PointThreeSeconds;
        dialog.StartDialog(moreauStartDialog);
        yield return CachedWaitTime.PointOneSeconds;
        QuestionSystem.instance.StartQuestrion(moreauQuestion);
        // The listener removes itself on the first answer, so only this question's answer lands in
        // playerAnswerIndex. The index is read 0.1 seconds later and must already be set by then.
        QuestionSystem.instance.OnQuestionAnswered.AddListener(PlayerAnswered);
        yield return CachedWaitTime.PointOneSeconds;
        // Answer 0 means the paper is shown right away; any other index leads to the follow-up
        // question about showing it.
        if (playerAnswerIndex == 0)
        {
            dialog.StartDialog(hasGeneralAnswer);
            showedPaperToMoreau = true;
        }
        else
        {
            dialog.StartDialog(noGeneralAnswer);
            yield return CachedWaitTime.PointOneSeconds;
            QuestionSystem.instance.StartQuestrion(showPaperToMoreau);
            QuestionSystem.instance.OnQuestionAnswered.AddListener(ShowedPaperToMoreau);
            yield return CachedWaitTime.PointOneSeconds;
            // Only answer 0 to the follow-up counts as showing the paper; otherwise the scene
            // skips straight to Dupont's cry.
            if (showedPaperAnswerIndex == 0)
            {
                showedPaperToMoreau = true;
                dialog.StartDialog(playerConfessToShowPaper);
            }
        }

        // When the paper was shown, the near-hand item is removed and generalAnswerIndex chooses
        // the reply: 0 gives signed, anything else unsigned.
        if (showedPaperToMoreau)//показал файл еим
        {
            player.RemoveItemFromHand(MainMenu.General.Hand.NearHand);
            yield return CachedWaitTime.OneSecond;
            if (generalAnswerIndex == 0)
            {
                dialog.StartDialog(generalSigned);
            }
            else
            {
                dialog.StartDialog(generalNoSigned);
            }
        }
        yield return CachedWaitTime.PointOneSeconds;
        dialog.StartDialog(dupontCry);
        yield return CachedWaitTime.PointOneSeconds;
        // The firing sequence runs as a separate coroutine, and this one ends right after starting
        // it.
        StartCoroutine(ShootDeserters());
    }

    IEnumerator ShootDeserters()
    {
        AudioManager.instance.ChangeMusicSmooth();
        AudioManager.instance.BackgroundSourceVolume = 0.2f;
        yield return CachedWaitTime.TwoSeconds;
        officerShooter.SetTrigger("Ready");
        AudioManager.instance.PlayVoiceFrReady();
        yield return CachedWaitTime.PointTwoSeconds;
        // Each aim trigger is two frames after the previous one, so the row raises its rifles in a
        // ripple rather than all at once.
        for (int i = 0; i < leftShooters.Length; i++)
        {
            leftShooters[i].SetTrigger("Aim");
            yield return null;
            yield return null;
        }
        // Shuffle runs after the aim loop, so any reordering affects only the firing loop and the
        // later loops over this row.
        leftShooters.Shuffle();
        dupont.SetTrigger("No");
        survivedSoldiers.SetTrigger("Before");
        for (int i = 0; i < deserters.Length; i++)
        {
            deserters[i].SetTrigger("Before");
            yield return null;
            yield return null;
        }
        yield return new WaitForSeconds(4f);
        AudioManager.instance.PlayVoiceFrFire();
        dupont.SetTrigger("Before");
        yield return CachedWaitTime.PointTwoSeconds;
        officerShooter.SetTrigger("Shoot");
        yield return CachedWaitTime.PointThreeSeconds;
        int lastIndex = -1;
        // Shot i kills deserter i, and the last shot also kills Dupont, turns off the lamp and
        // stores its index in lastIndex. With 6 shooters and 8 deserters, deserters 0 to 5 fall
        // with the shots and 6 and 7 fall together after the loop.
        for (int i = 0; i < leftShooters.Length; i++)
        {
            leftShooters[i].SetTrigger("Shoot");
            ShootsManager.instance.ShowRifleShoot(leftShooters[i].transform.position, true, leftShooters[i].GetComponent<SpriteRenderer>().sortingOrder);
            AudioManager.instance.PlayLineInfRifleShotSound();
            // The gap after each shot is random between 0.1 and 0.3 seconds and is followed by a
            // small camera shake.
            yield return CachedWaitTime.GetRandomWaitTimeInRange(0.1f, 0.3f);
            MoveCamera.instance.AddToShakeCamera(0.003f, 0.1f);
            if (i < deserters.Length)
            {
                deserters[i].SetTrigger("Dead");
            }
            if (i == leftShooters.Length - 1)//последний
            {
                dupont.SetTrigger("Dead");
                lastIndex = i;
                lampLight.SetActive(false);
            }
        }
        // Kills any deserters left beyond the last shooter's index, all on the same frame. It does
        // nothing when the shooters outnumber the deserters. With no left shooters, lastIndex
        // stays -1 and every deserter dies here.
        for (int i = lastIndex + 1; i < deserters.Length; i++)
        {
            deserters[i].SetTrigger("Dead");
        }
        yield return new WaitForSeconds(3.5f);
        officerShooter.SetTrigger("Ended");
        survivedSoldiers.SetTrigger("Back");
        yield return CachedWaitTime.OneSecond;
        DialogSystem.instance.StartDialog(survivedSodldier);
        yield return CachedWaitTime.OneSecond;
        officerShooter.SetTrigger("Ready");
        AudioManager.instance.PlayVoiceFrReady();
        yield return CachedWaitTime.PointTwoSeconds;
        // The left row sits while the right row aims; both are indexed by the left row's length.
        for (int i = 0; i < leftShooters.Length; i++)
        {
            leftShooters[i].SetTrigger("Sit");
            rightShooters[i].SetTrigger("Aim");
            yield return null;
            yield return null;
        }
        rightShooters.Shuffle();
        yield return CachedWaitTime.TwoSeconds;
        AudioManager.instance.PlayVoiceFrFire();
        survivedSoldiers.SetTrigger("Before");
        yield return CachedWaitTime.PointTwoSeconds;
        officerShooter.SetTrigger("Shoot");
        yield return CachedWaitTime.PointThreeSeconds;
        for (int i = 0; i < rightShooters.Length; i++)
        {
            rightShooters[i].SetTrigger("Shoot");
            ShootsManager.instance.ShowRifleShoot(rightShooters[i].transform.position, true, rightShooters[i].GetComponent<SpriteRenderer>().sortingOrder);
            AudioManager.instance.PlayLineInfRifleShotSound();
            yield return CachedWaitTime.GetRandomWaitTimeInRange(0.1f, 0.3f);
            MoveCamera.instance.AddToShakeCamera(0.003f, 0.1f);
            // The survivor falls after the second right-side shot, so this trigger fires only if
            // the right row has at least two shooters.
            if (i == 1)
            {
                survivedSoldiers.SetTrigger("Dead");
            }
        }
        yield return new WaitForSeconds(3f);
        for (int i = 0; i < leftShooters.Length; i++)
        {
            leftShooters[i].SetTrigger("AimEnd");
            yield return null;
            yield return null;
        }
        officerShooter.SetTrigger("Ended");
        // The right row lowers its rifles in reverse index order, after the whole left row has
        // lowered.
        for (int i = rightShooters.Length - 1; i >= 0; --i)
        {
            rightShooters[i].SetTrigger("AimEnd");
            yield return null;
            yield return null;
        }
        yield return new WaitForSeconds(1.8f);
        DialogSystem.instance.StartDialog(afterDead);
        yield return CachedWaitTime.OneSecond;
        // Marks the level finished before loading the main menu at its map start point.
        ChangeLevel.instance.LevelFinished();
        ChangeLevel.instance.LoadMainMenu(ChangeLevel.MainMenuStartPoint.Map, 3f);
    }

    private void PlayerAnswered(int answerIndex)
    {
        // Removes itself, so the answer to the later paper question cannot overwrite
        // playerAnswerIndex.
        QuestionSystem.instance.OnQuestionAnswered.RemoveListener(PlayerAnswered);
        playerAnswerIndex = answerIndex;
    }
    private void ShowedPaperToMoreau(int answerIndex)
    {
        QuestionSystem.instance.OnQuestionAnswered.RemoveListener(ShowedPaperToMoreau);
        showedPaperAnswerIndex = answerIndex;
    }
}

/*
 * Drives a battle level's opening cutscene and its ambient sound. Start puts the menu camera at
 * startOffset with following disabled, then launches the cutscene plus two background loops for
 * rifle shots and far explosions. The cutscene sets the music, has the officer give the order and
 * the charge, and starts the cannons, the soldier rush and the battle cries in parallel. It then
 * restores the normal camera offset, moves the player and re-enables the camera. SetFrenchRushing
 * selects which side's voices the battle cries use, and EndLevel marks the level finished and
 * loads the main menu map. The background loops keep running while gameEnded is false.
 */
using System.Collections;
using UnityEngine;

public class LevelSoldiersRushStartEnd : MonoBehaviour
{
    [SerializeField] private Dialog startOfficerDialog = default;

    [SerializeField] private AudioClip levelMusic = default;
    [SerializeField] private AudioClip backgroundAmbient = default;

    [SerializeField] private float ambientVolume;


    [Space]
    [SerializeField] private MainMenu.General player = default;
    [SerializeField] private SimpleNPC officer = default;

    [SerializeField] private RandomShoots randomShoots = default;
    [SerializeField] private RandomExplosions randomExplosions = default;

    [SerializeField] private RunningSoldiersUpdater runningSoldiersUpdater = default;

    [SerializeField] private LineInfantryOnStart startSoldiersCreateor = default;
    [SerializeField] private SpriteAnimatorController lineInfController;

    [Space]
    [SerializeField] private Vector3 startOffset;
    [SerializeField] private Vector3 normalOffset;

    [Space]
    [SerializeField] private Canon[] canons = default;


    MainMenu.CameraMoveMenu mainCamera;
    VoiceLanguage voiceLanguage;

    /// <summary>
    /// The battle-cry loop reads this flag on every cry. voiceLanguage keeps its default value
    /// until SetFrenchRushing is called.
    /// </summary>
    bool frenchIsRushing = true;

    bool gameEnded;

    private void Start()
    {
        mainCamera = MoveCamera.instance as MainMenu.CameraMoveMenu;

        mainCamera.Offset = startOffset;
        mainCamera.CameraEnabled = false;

        StartCoroutine(StartCutscene());

        StartCoroutine(PlayBackgroundRifleShots());
        StartCoroutine(PlayBackgroundExplosionsSounds());
    }

    public void SetFrenchRushing(bool value)
    {
        frenchIsRushing = value;

        voiceLanguage =
            value ? VoiceLanguage.Fr : VoiceLanguage.Ru;
    }

    public void EndLevel(float waitTime)
    {
        ChangeLevel.instance.LevelFinished();
        // waitTime is passed straight through as the delay before the main menu loads.
        ChangeLevel.instance.LoadMainMenu(ChangeLevel.MainMenuStartPoint.Map, waitTime);
    }

    IEnumerator StartCutscene()
    {
        yield return null;
        AudioManager.instance.ChangeMusicImidiatly(levelMusic);
        AudioManager.instance.ChangeBackgroundAmbient(backgroundAmbient, ambientVolume);

        yield return CachedWaitTime.OneSecond;

        officer.ActivateLayer(4);
        yield return CachedWaitTime.HalfSecond;

        DialogSystem.instance.StartDialog(startOfficerDialog);
        yield return CachedWaitTime.PointOneSeconds;

        officer.SpriteRenderer.flipX = false;
        officer.Animator.SetBool("Shoot", true);

        AudioManager.instance.PlayVoiceFrCharge();
        yield return CachedWaitTime.HalfSecond;

        // Cannons, the soldier rush and the battle cries each run as independent coroutines, so
        // the cutscene continues without waiting for them.
        StartCoroutine(ShootCanons());
        StartCoroutine(RushSoldiers());

        StartCoroutine(PlayRandomBattleCryes());

        yield return CachedWaitTime.OneAndHalfSeconds;
        mainCamera.Offset = normalOffset;

        Vector2 playerPosition = player.Position;
        // The player is sent 10 units to the right of their current position.
        playerPosition.x += 10;
        player.TargetToMove = playerPosition;
        yield return CachedWaitTime.OneSecond;
        mainCamera.CameraEnabled = true;

        yield return CachedWaitTime.TwoSeconds;
        // The static start lines are hidden two seconds after the camera resumes, by which point
        // the rush coroutine has already repositioned the matching soldiers.
        startSoldiersCreateor.gameObject.SetActive(false);
    }

    IEnumerator ShootCanons()
    {
        for (int i = 0; i < canons.Length; i++)
        {
            canons[i].Shoot();
            yield return CachedWaitTime.GetRandomWaitTimeInRange(0.5f, 1);
        }
    }

    IEnumerator RushSoldiers()
    {
        // Caps the number of live running soldiers at 50. PlayRandomBattleCryes also reads this
        // cap as its percentage chance.
        runningSoldiersUpdater.SetMaxAliveCount(50);
        RunningSoldier[] soldiers = runningSoldiersUpdater.Soldiers;

        Transform[] startSoldiers = startSoldiersCreateor.Soldiers;

        int currentStartSoldierIndex = 0;

        // Pairs the i-th running soldier with the i-th start figure and stops once start figures
        // run out. Only soldiers using the line-infantry controller take over a start figure's
        // position and hide it. Other figures stay visible until the whole start group is
        // deactivated.
        foreach (var item in soldiers)
        {
            if (currentStartSoldierIndex >= startSoldiers.Length)
                break;

            Transform startSoldier = startSoldiers[currentStartSoldierIndex];
            currentStartSoldierIndex++;

            if (item.AnimatorController == lineInfController)
            {
                item.SetNewPosition(startSoldier.position);
                startSoldier.gameObject.SetActive(false);
            }

            yield return CachedWaitTime.GetRandomWaitTimeInRange(0.01f, 0.1f);
        }
    }

    IEnumerator PlayBackgroundRifleShots()
    {
        while (!gameEnded)
        {
            // The delay range is 75% of RandomShoots' range, so a range of 2 to 4 seconds becomes
            // 1.5 to 3 seconds.
            yield return CachedWaitTime.GetRandomWaitTimeInRange(randomShoots.MinDelay * 0.75f, 
                randomShoots.MaxDelay * 0.75f);

            if(CachedMath.RandomBool)
                AudioManager.instance.PlayLineInfRifleShotSound(AudioManager.RandomStereoDistance());
            else
                AudioManager.instance.PlayFarLineInfRifleShotSound(AudioManager.RandomStereoDistance());
        }
    }

    IEnumerator PlayBackgroundExplosionsSounds()
    {
        yield return CachedWaitTime.TwoSeconds;

        while (!gameEnded)
        {
            // The explosion delay range is halved, so a range of 4 to 8 seconds becomes 2 to 4
            // seconds.
            yield return CachedWaitTime.GetRandomWaitTimeInRange(randomExplosions.MinDelay * 0.5f, 
                randomExplosions.MaxDelay * 0.5f);

            AudioManager.instance.PlayFarExplosionSound(AudioManager.RandomStereoDistance());

            // Each explosion sound comes with a small camera shake.
            MoveCamera.instance.AddToShakeCamera(0.1f, 0.1f);
        }
    }

    IEnumerator PlayRandomBattleCryes()
    {
        var audio = AudioManager.instance;
        yield return CachedWaitTime.TwoSeconds;

        audio.PlayVoiceFrBattleCry();

        while (!gameEnded)
        {
            yield return CachedWaitTime.GetWaitTime(1.3f);

            // On each 1.3 second tick a cry plays with a chance equal to MaxAliveCount percent.
            // With the cap of 50 that is about half the ticks, and a cap of 100 or more means
            // every tick.
            if (Random.Range(0, 100) < runningSoldiersUpdater.MaxAliveCount)
            {
                int playAudioOrder = Random.Range(0, 12);

                // When the French are not rushing, each cry picks English with a one-in-three
                // chance and Russian otherwise, overwriting the stored language.
                if(!frenchIsRushing)
                    voiceLanguage = Random.Range(0, 3) == 1 ? VoiceLanguage.En : VoiceLanguage.Ru;

                // There are twelve equally likely outcomes: 0 to 3 give a battle cry (4/12), 4 to
                // 6 a charge (3/12), 7 to 10 one line each, and 11 plays nothing.
                switch (playAudioOrder)
                {
                    case 0:
                    case 1:
                    case 2:
                    case 3:

                        audio.PlayVoiceBattleCry(voiceLanguage);
                        break;

                    case 4:
                    case 5:
                    case 6:
                        audio.PlayVoiceCharge(voiceLanguage);
                        break;

                    case 7:
                        audio.PlayVoiceFire(voiceLanguage);
                        break;

                    case 8:
                        audio.PlayVoiceDeadOfficer(voiceLanguage);
                        break;

                    case 9:
                        audio.PlayVoiceSurrender(voiceLanguage);
                        break;

                    case 10:
                        audio.PlayVoiceGoBack(voiceLanguage);
                        break;
                }
            }
        }
    }
}

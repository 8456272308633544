/*
 * Runs a player-side infantry squad made of lines of SoldierShoot soldiers that fire volleys at an
 * enemy ShootSquad. ShootAllLines starts a volley: each living line stands up, its soldiers fire
 * one after another, and the lines then return to their resting pose. Each shot calls
 * ShootEnemySoldier, which kills a random enemy soldier if any remain. Incoming fire arrives
 * through KillRandomSoldier, which also lowers the enemy's accuracy. Lines are removed as they
 * empty, and squadDied fires when none remain. Trigger contacts mark a general as near, which
 * turns on fast reloading and suppresses surrender cries.
 */
using NaughtyAttributes;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

public class SquadLined : MonoBehaviour
{
    [Space]
    [MinMaxSlider(0.01f, 5)]
    [SerializeField] private Vector2 delayBetweenSoldiersShoot = new Vector2(0.1f, 0.2f);
    [MinMaxSlider(0.1f, 5)]
    [SerializeField] private Vector2 delayBetweenLinesShoot = new Vector2(0.5f, 0.75f);
    [SerializeField] private float startDelay = 1f;

    [Space]
    [SerializeField] private List<SoldiersLine> lines = new List<SoldiersLine>();
    /// <summary>
    /// Subtracted from the enemy's hit chance for each soldier killed here; with 0.75, twenty
    /// deaths take a chance of 15 down to 0.
    /// </summary>
    [SerializeField] private float reduceEnemyAccuracyPerDeath = 0.75f;
    [SerializeField] private bool hasGeneralNear = true;
    [SerializeField] private bool allSoldiersSit;

    [Space]
    [SerializeField] private UnityEvent soldiersStartShooting = new UnityEvent();
    [SerializeField] private UnityEvent soldiersReloaded = new UnityEvent();
    [SerializeField] private UnityEvent squadDied = new UnityEvent();

    [SerializeField] private ShootSquad enemySquad;

    [Space]
    [SerializeField] private bool changeSoldiersVisual = false;
    [SerializeField] private RuntimeAnimatorController soldierController;

    [SerializeField] private bool hasStartDelay = false;

    private bool isShooting;
    private bool checkForReloadingStarted;
    private bool killAllRoutineStarted;
    private bool allLinesDied;

    /// <summary>
    /// True only when every soldier in every line has ammo; an empty squad counts as loaded.
    /// </summary>
    public bool HasAmmo
    {
        get
        {
            for (int i = lines.Count - 1; i >= 0; i--)
            {
                if (!lines[i].HasAmmo)
                {
                    return false;
                }
            }

            return true;
        }
    }

    private void Awake()
    {
        // Done in Awake so the controller is in place before Start sets the sitting and ammo
        // state.
        if (changeSoldiersVisual)
        {
            foreach (var line in lines)
            {
                line.SetSoldierController(soldierController);
            }
        }
    }

    private void Start()
    {
        foreach (var line in lines)
        {
            line.Inintialize(this);
            line.SetSoldiersSitting(allSoldiersSit);
            line.SetSoldiersHasAmmo(true);
        }
    }

    [Button("Shoot")]
    public void ShootAllLines()
    {
        // A new volley is refused while any soldier is still reloading or a volley is already
        // running.
        if (HasAmmo == false || isShooting)
        {
            return;
        }

        StartCoroutine(ShootRoutine());  
    }

    [Button("Kill Random")]
    public void KillRandomSoldier()
    {
        if(lines.Count == 0)
        {
            return;
        }

        float randomValue = Random.Range(0f, 1f);
        float finalValue = randomValue * randomValue;
        finalValue *= finalValue;
        int randomLineIndex = Mathf.RoundToInt(CachedMath.RemapClamped(finalValue, 0, 1, 0, lines.Count - 1));

        var line = lines[randomLineIndex];

        // If the chosen line is empty, the hit is wasted rather than rerolled.
        if(line.IsAlive == false)
        {
            return;
        }

        var soldier = line.soldiers[Random.Range(0, line.soldiers.Count)];
        soldier.Kill();

        if(enemySquad != null)
        {
            enemySquad.SoldierHitChance -= reduceEnemyAccuracyPerDeath;
        }

        var bulletPosition = (Vector2)soldier.transform.position;
        ShootsManager.instance.ShowBulletHit(bulletPosition + Random.insideUnitCircle * 0.7f);

        float signedDistance = bulletPosition.x - CachedMath.CameraPositionX;

        if(CachedMath.RandomBool)
        {
            AudioManager.instance.PlayBulletHumanHit(signedDistance);
        }
        else
        {
            AudioManager.instance.PlayBulletHitGroundSound(signedDistance);
        }

        // When no general is near, a third of deaths start a delayed surrender or retreat cry.
        if(!hasGeneralNear && Random.Range(0, 100) < 33)
        {
            StartCoroutine(SurrenderCry());
        }
    }

    public void CheckIfLinesIsAlive()
    {
        // ShootRoutine walks the lines by index, so removal waits until it finishes; the routine
        // calls this method again at its end.
        if(isShooting)
        {
            return;
        }

        for (int i = lines.Count - 1; i >= 0; i--)
        {
            if (lines[i].IsAlive == false)
            {
                lines.RemoveAt(i);
            }
        }

        if(allLinesDied == false &&
            lines.Count == 0)
        {
            // The flag makes squadDied fire at most once.
            allLinesDied = true;
            squadDied.Invoke();
        }
    }

    [Button]
    public void KillAllSoldiers()
    {
        if(killAllRoutineStarted)
        {
            return;
        }

        StartCoroutine(ShootAllSoldiers());
    }

    private void OnTriggerEnter2D()
    {
        if (!hasGeneralNear && Random.Range(0, 100) < 25)
        {
            // Cases 0 and 1 each get one fifth of the rolls, and the values 2 to 4 fall through to
            // the battle cry.
            switch (Random.Range(0, 5))
            {
                case 0:
                    AudioManager.instance.PlayVoiceFrReady();
                    break;
                case 1:
                    AudioManager.instance.PlayVoiceFrHoldPosition();
                    break;
                default:
                    AudioManager.instance.PlayVoiceFrBattleCry();
                    break;
            }
        }

        // Any trigger entry counts as the general arriving, and any exit clears it again.
        hasGeneralNear = true;

        for (int i = lines.Count - 1; i >= 0; i--)
        {
            lines[i].SetFastReloading(true);
        }
    }

    private void OnTriggerExit2D()
    {
        hasGeneralNear = false;

        for (int i = lines.Count - 1; i >= 0; i--)
        {
            lines[i].SetFastReloading(false);
        }
    }

    private void ShootEnemySoldier()
    {
        if(enemySquad == null)
        {
            return;
        }

        var killedSoldier = enemySquad.KillSoldier();

        if(killedSoldier != null)
        {
            ShootsManager.instance.ShowBulletHit(killedSoldier.transform.position + (Vector3)Random.insideUnitCircle * 0.7f);
        }
        else
        {
            // With no enemy soldiers left, the shot lands somewhere within 4 units of the enemy
            // squad.
            ShootsManager.instance.ShowBulletHit((Vector2)enemySquad.transform.position + 
                Random.insideUnitCircle * 4);
        }   
    }

    private IEnumerator ShootRoutine()
    {
        isShooting = true;
        soldiersStartShooting.Invoke();

        if(hasStartDelay)
        {
            yield return CachedWaitTime.GetWaitTime(startDelay);
        }

        for (int a = 0; a < lines.Count; a++)
        {
            var line = lines[a];

            if (line.IsAlive == false)
            {
                continue;
            }

            line.SetSoldiersSitting(false);

            // Soldiers fire in list order, which Inintialize has already passed through Shuffle.
            for (int i = 0; i < line.soldiers.Count; i++)
            {
                line.soldiers[i].Shoot();
                yield return CachedWaitTime.GetRandomWaitTimeInRange(delayBetweenSoldiersShoot.x,
                    delayBetweenSoldiersShoot.y);
            }

            yield return CachedWaitTime.GetRandomWaitTimeInRange(delayBetweenLinesShoot.x, 
                delayBetweenLinesShoot.y);
        }

        // A fixed pause before the lines return to their resting pose.
        yield return CachedWaitTime.GetWaitTime(4.1f);

        for (int i = 0; i < lines.Count; i++)
        {
            var line = lines[i];

            if (!line.IsAlive)
            {
                continue;
            }

            line.SetSoldiersSitting(allSoldiersSit);
            yield return CachedWaitTime.GetRandomWaitTimeInRange(0.2f, 0.6f);
        }

        isShooting = false;
        
        // Only one reload watcher runs at a time; it fires soldiersReloaded once every soldier has
        // ammo again.
        if(checkForReloadingStarted == false)
        {
            StartCoroutine(WaitForReloadingEnd());
        }

        CheckIfLinesIsAlive();
    }

    private IEnumerator WaitForReloadingEnd() 
    {
        checkForReloadingStarted = true;

        while(HasAmmo == false)
        {
            yield return null;
        }

        soldiersReloaded.Invoke();
        checkForReloadingStarted = false;
    }

    private IEnumerator ShootAllSoldiers()
    {
        killAllRoutineStarted = true;
        // Marking a general as near stops KillRandomSoldier from starting surrender cries while
        // every soldier is shot.
        hasGeneralNear = true;

        // Repeats until CheckIfLinesIsAlive has removed every line.
        while(lines.Count != 0)
        {
            AudioManager.instance.PlayLineInfRifleShotSound(0);

            yield return null;

            KillRandomSoldier();
            yield return CachedWaitTime.GetRandomWaitTimeInRange(0.2f, 1f);
        }

        killAllRoutineStarted = false;
    }

    private IEnumerator SurrenderCry()
    {
        yield return CachedWaitTime.GetRandomWaitTimeInRange(0.2f, 1f);

        if(CachedMath.RandomBool)
        {
            AudioManager.instance.PlayVoiceFrGoBack();
        }
        else
        {
            AudioManager.instance.PlayVoiceFrSurrender();
        }
    }

    private void OnDestroy()
    {
        foreach(var line in lines)
        {
            line.OnDestroy();
        }
    }

    /// <summary>
    /// Holds one rank of soldiers. It passes their Shooted and Died events on to the squad and
    /// applies pose, ammo, aiming and reload settings to all of them.
    /// </summary>
    [Serializable]
    private class SoldiersLine
    {
        public List<SoldierShoot> soldiers = new List<SoldierShoot>();

        private SquadLined squad;

        public bool HasAmmo 
        { 
            get
            {
                for (int i = soldiers.Count - 1; i >= 0; i--)
                {
                    if (soldiers[i].HasAmmo == false)
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// A line counts as alive while it still lists any soldier; dead soldiers are removed in
        /// OnSoldierDied.
        /// </summary>
        public bool IsAlive => soldiers.Count > 0;

        public void Inintialize(SquadLined squad)
        {
            this.squad = squad;
            soldiers.Shuffle();

            foreach (var soldier in soldiers)
            {
                soldier.Shooted += OnSoldierShooted;
                soldier.Died += OnSoldierDied;
            }
        }

        public void SetSoldiersSitting(bool isSitting)
        {
            for (int i = soldiers.Count - 1; i >= 0; i--)
            {
                soldiers[i].SetIsSitting(isSitting);
            }
        }

        public void SetSoldiersHasAmmo(bool hasAmmo)
        {
            for (int i = soldiers.Count - 1; i >= 0; i--)
            {
                soldiers[i].HasAmmo = hasAmmo;
            }
        }

        public void SetSoldiersAiming(bool isAiming)
        {
            for (int i = soldiers.Count - 1; i >= 0; i--)
            {
                soldiers[i].SetIsAiming(isAiming);
            }
        }

        private void OnSoldierShooted(SoldierShoot soldier)
        {
            squad.ShootEnemySoldier();
            // After firing, the soldier drops to sitting and stops aiming.
            soldier.SetIsSitting(true);
            soldier.SetIsAiming(false);
        }

        public void SetFastReloading(bool value)
        {
            for (int i = soldiers.Count - 1; i >= 0; i--)
            {
                soldiers[i].FastReloading = value;
            }
        }

        private void OnSoldierDied(SoldierShoot soldier)
        {
            // Both handlers are detached before removal, so a dead soldier sends no further events
            // to this line.
            soldier.Died -= OnSoldierDied;
            soldier.Shooted -= OnSoldierShooted;

            soldiers.Remove(soldier);

            if (IsAlive == false)
            {
                // Only a line that has just emptied asks the squad to prune its lines.
                squad.CheckIfLinesIsAlive();
            }
        }

        public void OnDestroy()
        {
            // Detaches the handlers from soldiers still listed when the squad is destroyed.
            foreach (var soldier in soldiers)
            {
                soldier.Died -= OnSoldierDied;
                soldier.Shooted -= OnSoldierShooted;
            }
        }

        public void SetSoldierController(RuntimeAnimatorController animatorController)
        {
            foreach (var soldier in soldiers)
            {
                soldier.GetComponent<Animator>().runtimeAnimatorController = animatorController;
            }
        }
    }
}

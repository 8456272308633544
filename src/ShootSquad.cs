/*
 * Simulates an enemy firing line that grows over time. A coroutine adds batches of pending
 * soldiers at random intervals, and Update spawns them one per frame while spawning is allowed.
 * Each spawned soldier's shot rolls against SoldierHitChance and either kills a random soldier of
 * targetSquad or shows a miss near targetShootPosition. SquadLined calls KillSoldier and lowers
 * the hit chance as it takes losses. StopSpawnCompletlyAndKillAllSoldiers ends spawning and shoots
 * the remaining soldiers down one by one.
 */
using NaughtyAttributes;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class ShootSquad : MonoBehaviour
{
    [MinMaxSlider(1f, 60f)]
    [SerializeField] private Vector2 startSpawnDelay = new Vector2(2f, 10f);
    [SerializeField] private int chanceForRandomDelay = 15;

    [Space]
    [MinMaxSlider(1f, 60f)]
    [SerializeField] private Vector2 waitBeforeSpawnNewSoldier = new Vector2(6f, 10f);
    [SerializeField] private int soldiersSpawnRangeMin = 3;
    [SerializeField] private int soldiersSpawnRangeMax = 6;

    [Space]
    [SerializeField] private float decreaseWaitTimeRandomRange = 5f;
    [SerializeField] private int addToRandomSoldiersCountRange = 3;

    [Space]
    [SerializeField] private float soldierHitChance = 15;
    public float SoldierHitChance
    {
        get => soldierHitChance;
        // Clamped at zero, so repeated accuracy reductions from SquadLined cannot make the chance
        // negative.
        set => soldierHitChance = Mathf.Max(value, 0);
    }

    [Space]
    [SerializeField] private Vector2 spawnRegionSize = new Vector2(5, 5);
    [Space]
    [SerializeField] private GameObject soldierPrefab;

    [Space]
    [SerializeField] private SquadLined targetSquad;
    [SerializeField] private Vector2 targetShootPosition;
    [SerializeField] private float targetShootRadius = 3;

    [Space]
    [SerializeField] private UnityEvent soldierSpawned = new UnityEvent();

    private bool canSpawnNewSoldiers = true;
    private int soldiersToSpawn;
    private List<SoldierShoot> soldiers = new List<SoldierShoot>();

    private void Start()
    {
        StartCoroutine(SpawnNewSoldiers());
    }

    public SoldierShoot KillSoldier()
    {
        if (soldiers.Count == 0)
        {
            return null;
        }

        int soldierIndex = Random.Range(0, soldiers.Count);
        var soldier = soldiers[soldierIndex];
        // The listener is removed before Kill, so a dying soldier no longer triggers hit rolls.
        soldier.shoot.RemoveListener(OnSoldierShooted);
        soldier.Kill();
        soldiers.RemoveAt(soldierIndex);
        return soldier;
    }

    public void SetCanSpawnSoldier(bool value)
    {
        canSpawnNewSoldiers = value;
    }

    public void StopSpawnCompletlyAndKillAllSoldiers()
    {
        // Stopping coroutines ends SpawnNewSoldiers, and clearing the pending count stops Update
        // from spawning any more.
        StopAllCoroutines();
        soldiersToSpawn = 0;
        SoldierHitChance = 0;

        if (soldiers.Count != 0)
        {
            StartCoroutine(KillAllSoldiers());
        }
    }

    private void OnSoldierShooted()
    {
        // A shot hits when the roll is below the chance: with 15, a roll of 14.9 hits and a roll
        // of 15.0 or above misses.
        if (Random.Range(0f, 100f) >= soldierHitChance)
        {
            Vector2 targetPosition = targetShootPosition + Random.insideUnitCircle * targetShootRadius;
            ShootsManager.instance.ShowBulletHit(targetPosition);
            AudioManager.instance.PlayBulletHitGroundSound(CachedMath.GetSignedDistanceToCamera(targetPosition.x));
            return;
        }

        targetSquad.KillRandomSoldier();
    }

    private IEnumerator SpawnNewSoldiers()
    {
        while (true)
        {
            yield return CachedWaitTime.GetRandomWaitTimeInRange(waitBeforeSpawnNewSoldier);

            // The int overload excludes the maximum, so the defaults 3 and 6 add 3 to 5 soldiers.
            soldiersToSpawn += Random.Range(soldiersSpawnRangeMin, soldiersSpawnRangeMax);
            UpdateTimeAndSpawnRange();

            // With the default 15, about one round in seven adds an extra wait drawn from
            // startSpawnDelay.
            if (Random.Range(0, 100) < chanceForRandomDelay)
            {
                yield return CachedWaitTime.GetRandomWaitTimeInRange(startSpawnDelay);
            }
        }
    }

    private void Update()
    {
        if (canSpawnNewSoldiers && 
            soldiersToSpawn > 0)
        {
            CreateNewSoldier();
            soldierSpawned.Invoke();
            soldiersToSpawn--;
        }
    }

    private IEnumerator KillAllSoldiers()
    {
        while (soldiers.Count != 0)
        {
            AudioManager.instance.PlayLineInfRifleShotSound(0);
            yield return null;
            var killedSoldier = KillSoldier();
            ShootsManager.instance.ShowBulletHit(killedSoldier.transform.position + (Vector3)Random.insideUnitCircle * 0.7f);
            yield return CachedWaitTime.GetRandomWaitTimeInRange(0.2f, 0.6f);
        }
    }

    private void CreateNewSoldier()
    {
        Vector3 spawnPosition = transform.position;
        spawnPosition.x += Random.Range(-spawnRegionSize.x / 2, spawnRegionSize.x / 2);
        spawnPosition.y += Random.Range(-spawnRegionSize.y / 2, spawnRegionSize.y / 2);

        var soldier = Instantiate(soldierPrefab, spawnPosition, Quaternion.identity, transform).GetComponent<SoldierShoot>();

        float targetPosition = targetSquad.transform.position.x;
        // Soldiers face the target squad's x position, so the sprite is flipped when the target
        // lies to their left.
        bool lookRight = targetPosition > spawnPosition.x;
        soldier.GetComponent<SpriteRenderer>().flipX = !lookRight;

        soldier.gameObject.SetActive(true);
        soldier.shoot.AddListener(OnSoldierShooted);
        soldiers.Add(soldier);
    }

    private void UpdateTimeAndSpawnRange()
    {
        // The wait range shrinks by up to decreaseWaitTimeRandomRange each round but never goes
        // below 7 and 12; with the defaults 6 and 10, the first call sets it to 7 and 12.
        waitBeforeSpawnNewSoldier.x = Mathf.Max(waitBeforeSpawnNewSoldier.x - Random.Range(0, 
            decreaseWaitTimeRandomRange), 7);

        waitBeforeSpawnNewSoldier.y = Mathf.Max(waitBeforeSpawnNewSoldier.y - Random.Range(0, 
            decreaseWaitTimeRandomRange), 12);

        // Batch sizes grow each round: the minimum by 0 or 1, and the maximum by 0 up to
        // addToRandomSoldiersCountRange minus 1.
        soldiersSpawnRangeMin += Random.Range(0, 2);
        soldiersSpawnRangeMax += Random.Range(0, addToRandomSoldiersCountRange);
    }
}

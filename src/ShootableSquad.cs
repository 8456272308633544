/*
 * Keeps a list of SoldierShoot members, optionally filled from child objects, and pairs the squad
 * with enemy squads. Each shot fired by one of its soldiers shows a miss near a random enemy
 * squad's soldier, and every killEveryNthShot-th shot instead tries to kill one of that squad's
 * soldiers. Dead soldiers are unsubscribed and removed, and the last death raises SquadDied and
 * onSquadDied. Enemy squads react to that event by dropping this squad, and once an enemy squad
 * has no enemies left it turns its soldiers' HasSimpleAi off.
 */
using NaughtyAttributes;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class ShootableSquad : MonoBehaviour
{
    [SerializeField]
    private bool fillSoldiersByChildObjects;
    [SerializeField]
    private bool soldiersCanDie = true;
    [SerializeField]
    private SoldierShoot cantDieByOtherSquad;

    [Space]
    [SerializeField]
    private List<SoldierShoot> soldiers = new List<SoldierShoot>();
    [SerializeField]
    private List<ShootableSquad> enemySquads = new List<ShootableSquad>();

    [Space]
    [SerializeField]
    private int killEveryNthShot = 5;
    [SerializeField]
    private float missedHitRadius = 4f;

    [Space]
    [SerializeField]
    private UnityEvent onSquadDied = new UnityEvent();


    public int SoldiersCount => soldiers.Count;
    public event Action SoldierDied;
    public event Action<ShootableSquad> SquadDied;
    public event Action SoldierKilledByPlayer;

    private int currentShotCount;


    void Start()
    {
        if (fillSoldiersByChildObjects)
        {
            Transform thisTransform = transform;
            var childCount = thisTransform.childCount;
            for (int i = 0; i < childCount; i++)
            {
                SoldierShoot soldierShoot = thisTransform.GetChild(i).GetComponent<SoldierShoot>();
                if (soldierShoot != null)
                {
                    soldiers.Add(soldierShoot);
                }
            }
        }

        foreach (var soldier in soldiers)
        {
            soldier.Shooted += OnSoldierShooted;
            soldier.Died += OnSoldierDied;
            soldier.ShootedByPlayer += OnSoldierShootedByPlayer;
        }

        foreach (var enemySquad in enemySquads)
        {
            enemySquad.SquadDied += OnEnemySquadDied;
        }
    }

    [Button]
    private void KillThisSquad()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        // Iterating from the end keeps the indices valid if killing a soldier leads to
        // OnSoldierDied removing it from the list.
        for (int i = soldiers.Count - 1; i >= 0 ; i--)
        {
            soldiers[i].Kill();
        }
    }

    public void KillRandomSoldier()
    {
        if (soldiers.Count == 0 || !soldiersCanDie)
        {
            return;
        }

        // A draw that lands on the protected soldier turns into a miss. With four soldiers and one
        // protected, a kill attempt misses one time in four.
        SoldierShoot soldier = soldiers[UnityEngine.Random.Range(0, soldiers.Count)];
        if (soldier == cantDieByOtherSquad)
        {
            ShowRandomGroundHit();
            return;
        }

        ShootsManager.instance.ShowBulletHit(soldier.Position, false);
        soldier.Kill();
    }

    public void ShowRandomGroundHit()
    {
        if (soldiers.Count == 0)
        {
            return;
        }

        SoldierShoot soldier = soldiers.RandomItem();
        Vector2 position = soldier.Position + UnityEngine.Random.insideUnitCircle * missedHitRadius;
        ShootsManager.instance.ShowBulletHit(position, false);
    }

    public void SoldiersStartShoot()
    {
        foreach (var soldier in soldiers)
        {
            soldier.Shoot();
        }
    }

    public void SetSoldiersFlipX(bool flipX)
    {
        foreach (var soldier in soldiers)
        {
            soldier.SetFlipX(flipX);
        }
    }

    public void SetSoldiersCanDie(bool canDie)
    {
        soldiersCanDie = canDie;
    }

    private void OnSoldierDied(SoldierShoot soldier)
    {
        soldier.Shooted -= OnSoldierShooted;
        soldier.Died -= OnSoldierDied;
        soldier.ShootedByPlayer -= OnSoldierShootedByPlayer;

        soldiers.Remove(soldier);
        // The last death raises the squad events before SoldierDied, so listeners see the squad
        // gone first.
        if (soldiers.Count == 0)
        {
            SquadDied?.Invoke(this);
            onSquadDied.Invoke();
        }

        SoldierDied?.Invoke();
    }

    private void OnSoldierShooted(SoldierShoot soldier)
    {
        // With no enemies left, shots are neither counted nor shown.
        if (enemySquads.Count == 0)
        {
            return;
        }

        currentShotCount++;
        // With killEveryNthShot 5, shots one to four show misses and the fifth tries a kill, after
        // which the count restarts at zero.
        if (currentShotCount >= killEveryNthShot)
        {
            currentShotCount = 0;
            ShootableSquad enemySquad = enemySquads.RandomItem();
            enemySquad.KillRandomSoldier();
        }
        else
        {
            ShootableSquad enemySquad = enemySquads.RandomItem();
            enemySquad.ShowRandomGroundHit();
        }
    }

    private void OnEnemySquadDied(ShootableSquad enemySquad)
    {
        enemySquad.SquadDied -= OnEnemySquadDied;
        enemySquads.Remove(enemySquad);
        // Once every enemy squad is gone, this squad's soldiers stop using their simple AI.
        if (enemySquads.Count == 0)
        {
            foreach (var soldier in soldiers)
            {
                soldier.HasSimpleAi = false;
            }
        }
    }

    private void OnSoldierShootedByPlayer()
    {
        SoldierKilledByPlayer?.Invoke();
    }

    private void OnDestroy()
    {
        // Clears all subscribers so no handler is invoked through this squad after destruction.
        SquadDied = null;
        SoldierKilledByPlayer = null;
        SoldierDied = null;
    }
}

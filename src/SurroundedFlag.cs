/*
 * A destructible flag that belongs to one team. Shots and explosions reduce hp, the flag lowers in
 * proportion to the hp left, and at zero hp the flag and its hit parts are removed and team 1
 * takes a 1000-point hit. Start records the starting hp, sets the tag, layer and animator
 * controller for the team, sorts the sprites and places the flag. HideFlag removes the flag
 * without that hit.
 */
using UnityEngine;

public class SurroundedFlag : Killable
{
    [Space]
    [SerializeField] private bool inTeam1 = true;
    [SerializeField] private int hp = 100;
    [SerializeField] private int damagePerShoot = 1;
    [SerializeField] private int damagePerExplosion = 2;

    private int startHp;

    [Space]
    [SerializeField] private GameObject[] hitParts;
    [Space]
    [SerializeField] private Transform flag;
    [SerializeField] private FlagManagerSO flagManager;

    [SerializeField] private float minFlagHeight;
    [Space]
    [SerializeField] private float maxFlagHeight = 2.8f;

    public override void Shooted(bool canBeKilled)
    {
        // Attacks that are not allowed to kill leave hp and the flag height unchanged.
        if(!canBeKilled)
        {
            return;
        }

        hp -= damagePerShoot;
        CheckDeath();
    }

    public override void Exploded(int damage, bool canBeKilled)
    {
        if (!canBeKilled)
        {
            return;
        }

        // Explosion damage is multiplied: a damage of 3 with the default multiplier of 2 removes 6
        // hp.
        hp -= damagePerExplosion * damage;
        CheckDeath();
    }

    public void HideFlag()
    {
        if(IsAlive)
        {
            DisableFlag();
            DestroyHitParts();
            // HideFlag removes the flag only while it is alive, so a second call does nothing.
            IsAlive = false;
        }
    }

    private void CheckDeath()
    {
        SetFlagPosition();
        if(hp <= 0)
        {
            Died();
        }
    }

    private void Died()
    {
        DisableFlag();
        DestroyHitParts();
        IsAlive = false;

        Team1LoseGame();
    }

    private void Team1LoseGame()
    {
        SoldiersBase.team1.Hited(1000f, false);
    }

    private void DisableFlag()
    {
        flag.gameObject.SetActive(false);
    }

    private void DestroyHitParts()
    {
        for(int i = 0; i < hitParts.Length; i++)
        {
            Destroy(hitParts[i]);
        }
    }

    private void SetFlagPosition()
    {
        // Lerp clamps the hp ratio to between 0 and 1. Example: 50 of 100 hp with heights 0 and
        // 2.8 gives y = 1.4, and negative hp stays at the minimum height.
        flag.localPosition = new Vector3(flag.localPosition.x, Mathf.Lerp(minFlagHeight, maxFlagHeight, (float)hp / (float)startHp));
    }

    private void Start()
    {
        // The starting hp is stored first because SetFlagPosition divides by it.
        startHp = hp;

        int teamLayer;
        if (inTeam1)
        {
            transform.tag = "Team1";
            teamLayer = LayerMask.NameToLayer("Team1AZ");
            flag.GetComponent<Animator>().runtimeAnimatorController = flagManager.French;
        }
        else
        {
            transform.tag = "Team2";
            teamLayer = LayerMask.NameToLayer("Team2AZ");
            flag.GetComponent<Animator>().runtimeAnimatorController = flagManager.Russian;
        }

        SpriteRenderer spriteRenderer = flag.parent.GetComponent<SpriteRenderer>();
        // The pole is sorted by its y position, and the flag is drawn one step above it so it
        // appears in front.
        spriteRenderer.sortingOrder = CachedMath.GetSortingOrderByPosition(spriteRenderer.transform.position.y);
        flag.GetComponent<SpriteRenderer>().sortingOrder = spriteRenderer.sortingOrder + 1;

        for (int i = 0;i < hitParts.Length; i++)
        {
            // The hit parts take the team's AZ layer and the ActiveZone tag.
            hitParts[i].layer = teamLayer;
            hitParts[i].tag = "ActiveZone";
        }

        SetFlagPosition();
    }
}

/*
 * Trigger zone under a Spikes trap that kills units passing more than half a unit horizontally
 * from its starting X, with a chance of 13 percent per spike. It reports each kill to the parent
 * trap, so three spikes give a 39 percent chance from Random.Range(0, 100) < 39.
 */
using UnityEngine;

public class SpikesKillZone : MonoBehaviour
{
    [SerializeField]
    private int deathChance;
    private Spikes spike;
    private float posX;

    private void Start()
    {
        spike = transform.parent.GetComponent<Spikes>();
        
        deathChance = spike.spikesCount * 13;
        posX = transform.position.x;
        if (spike.CompareTag("Team1"))
        {            
            gameObject.layer = LayerMask.NameToLayer("FindTeam2AndSoldier");
        }
        else
        {
            gameObject.layer = LayerMask.NameToLayer("FindTeam1AndSoldier");
            // The quaternion (0, 0, -1, 0) is a 180° turn about Z, which mirrors the zone for the
            // other team.
            transform.rotation = new Quaternion(0, 0, -1, 0);
        }
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        if(Mathf.Abs(posX - col.transform.position.x) > 0.5f && Random.Range(0, 100) < deathChance)
        {            
            var info = col.transform.parent.GetComponent<Killable>();
            info.SetDeathCause(Killable.DiedBy.SpikesOrTrap);
            info.Shooted(LevelSettings.instance.IsMainPlayer);
            spike.Killed();
        }
    }    
}

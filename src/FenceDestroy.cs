using UnityEngine;

public class FenceDestroy : Destroyable
{
    [HideInInspector] //Hide in Inspector because ISA don't like "public bool" in Header in UnityInspectorIncluder
    public bool Is45Deg;

    private void OnTriggerEnter2D(Collider2D col)
    {
        if (col.gameObject.CompareTag("ActiveZone"))
        {
            // Touching the active zone knocks the fence down. The position and team arguments are
            // not used here.
            Eliminate(default, true);
        }
    }

    public override void Eliminate(Vector2 senderPosition, bool byTeam1)
    {
        GetComponent<SpriteRenderer>().sprite = GetComponentInParent<FenceMaker>().GetDestroyedSprite(Is45Deg);
        Destroy(GetComponent<Collider2D>());
        // Removing this component stops later triggers or hits from running Eliminate again.
        Destroy(GetComponent<FenceDestroy>());
    }
}

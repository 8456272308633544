/*
 * When an artillery shell lands, this shows a dirt burst slightly above the impact point and a
 * smoke animation, shakes the camera and may play a hit sound. It then takes an explosive barrel
 * from the pool at that spot for the firing team.
 */
using UnityEngine;

public class CreateBarrelsUltra : UltraBase
{
    [Space, SerializeField] private SpriteAnimatorController hitSmoke;
    [SerializeField] private Vector2 dirtHitPositionOffset = new Vector2(0f, 0.1f);

    public override UltraType Type => UltraType.ExplosiveBarrels;

    private PoolGeneric<PoolItems.ExplosiveBarrel> BarrelsPool => Pool.instance.GetPool<PoolItems.ExplosiveBarrel>();
    
    protected override void OnArtilleryHitedGround(Vector2 position, bool byTeam1)
    {
        ShootsManager.instance.CreateVisualDirtExplosion(position + dirtHitPositionOffset);
        ShootsManager.instance.PlaySimpleAnimation(position, hitSmoke, 1f, false);
        ShakeCamera(position.x);
        TryPlayHitSound(position.x, AudioManager.STANDART_PRIORITY);
        
        BarrelsPool.GetItem(position, byTeam1);
    }
}

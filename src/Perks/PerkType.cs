/*
 * Lists the perks. No member has an explicit value, so each one is numbered by its position from
 * 0; Unity serializes enum fields by that number, so inserting or reordering members would change
 * which perk a stored value names.
 */
namespace Perks
{
    /// <summary>
    /// Which perk a PerkScriptable stands for; PerkScriptable.NewPerk turns it into its Perk class.
    /// </summary>
    public enum PerkType
    {
        SpawnSquadOnLowHp,
        Increase1_5WoodInEngineerBag,
        Increase2WoodInEngineerBag,
        DecreaseCanonReloadTime,
        DecreaseSmallCanonRelaodTime,
        SpawnShrapnelNearExplosion,
        ExplodeTrap,
        DontKillTeamByExplosion,
        DontKillTeamByShrapnel,
        GiantExplosion,
        FieldCanonMoreExplodeHp,
        TrapsDoubleHp,
        ActivateTrapOnExplode,
        DecreaseFieldCanonReloadTime,
        DecreaseSmallFieldCanonReloadTime,
        IncreaseFieldCanonSpeed,
        EngineersHiding,
        SpawnSquadOnStart,
        SoldiersInstantExplodingOnDead,
        GodRifles,
        ShowEnemyTraps,
        CanonShootBetweenPoints,
        ShowSoldiersShootRange
    }
}
